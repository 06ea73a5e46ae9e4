/*
 * Numeric ids for creating states, grouped by thousands: 1001–1007, then 2001–2033 in steps of ten
 * per group, 3001–3003, 4001–4002, 5001–5201 in steps of one hundred, and 6001–6002. Every value
 * is explicit, so reordering members does not change any id.
 */
namespace VLabInteractiveAbility
{
    /// <summary>
    /// the ids which is used to create states
    /// </summary>
    public enum StateId
    {
        CLAMP_HIGHTLIGHT_STATE = 1001,
        POUR_HIGHTLIGHT_STATE = 1002,
        SCOOP_HIGHTLIGHT_STATE = 1003,
        SLICE_HIGHTLIGHT_STATE = 1004,
        Grind_HIGHTLIGHT_STATE = 1005,
        RUB_HIGHTLIGHT_STATE = 1006,
        WASH_HIGHTLIGHT_STATE = 1007,

        SLICE_STATE = 2001,
        SLICED_STATE = 2002,

        SHAKE_STATE = 2011,
        SHAKING_STATE = 2012,

        WASH_STATE = 2021,
        WASHED_STATE = 2022,
        WIPED_STATE = 2023,

        POUR_STATE = 2031,
        POURED_STATE = 2032,
        POUR_AUTO_STATE = 2033,

        DROPPER_STATE = 3001, //可以进行吸液的状态
        DROPPERED_STATE = 3002, //进行了吸液的状态
        DROPPERED_PREABSORB_STATE = 3003, //进行了吸液的状态,并处于预设状态

        RUB_STATE = 4001,
        RUBBED_STATE = 4002,

        PRE_DETECTOR_STATE = 5001,//能进行检测的状态
        PRE_DETECTED_STATE = 5101,//进行检测的状态
        GUIDE_STATE = 5201,//进行引导的状态

        STIR_STATE = 6001,//可以带转
        STIRING_STATE = 6002,//被搅拌的状态
    }
}
