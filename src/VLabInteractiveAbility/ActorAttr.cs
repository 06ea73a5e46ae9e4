namespace VLabInteractiveAbility
{
    /// <summary>
    /// Actor所有属性类
    /// </summary>
    public static class ActorAttr
    {
        /// <summary>
        /// Lua对象ID
        /// </summary>
        public readonly static string LUA_OBJECT_ID = "LUA_OBJECT_ID";
        /// <summary>
        /// Lua对象UID
        /// </summary>
        public readonly static string LUA_OBJECT_UUID = "LUA_OBJECT_UUID";
        /// <summary>
        /// Lua场景容器半径
        /// </summary>
        public readonly static string LUA_CONTAINER_RADIUS = "LUA_CONTAINER_RADIUS";
        /// <summary>
        /// 交互配置表路径
        /// </summary>
        public readonly static string INTERACT_CONFIG_PATH = "INTERACT_CONFIG_PATH";
        /// <summary>
        /// 规则禁止Map
        /// </summary>
        public readonly static string RULES_FORBID_MAP = "RULES_FORBID_MAP";
        /// <summary>
        /// 交互点单独禁止交互
        /// </summary>
        public readonly static string POINTS_FORBID_MAP = "POINTS_FORBID_MAP";
        /// <summary>
        /// 禁止单个交互点的检测交互
        /// </summary>
        public readonly static string POINTS_ACTION_FORBID_MAP_ON_DETECT = "POINTS_ACTION_FORBID_MAP_ON_DETECT";
        /// <summary>
        /// 禁止单个交互点响应检测交互
        /// </summary>
        public readonly static string POINTS_ACTION_FORBID_MAP_ON_DETECTED = "POINTS_ACTION_FORBID_MAP_ON_DETECTED";
        /// <summary>
        /// 夹子交互点
        /// </summary>
        public readonly static string CLAMP_POINT = "CLAMP_POINT";
        /// <summary>
        /// 夹子被交互点
        /// </summary>
        public readonly static string CLAMPED_POINT = "CLAMPED_POINT";
        /// <summary>
        /// 夹子可以夹取的交互点ID列表
        /// </summary>
        public readonly static string CLAMP_PICK_IDS = "CLAMP_PICK_IDS";
        /// <summary>
        /// 夹子可以放置的交互点ID列表
        /// </summary>
        public readonly static string CLAMP_PLACE_PICK_IDS = "CLAMP_PLACE_PICK_IDS";
        /// <summary>
        /// 倾倒交互点偏移
        /// </summary>
        public readonly static string POUR_POINT_OFFSET = "POUR_POINT_OFFSET";
        /// <summary>
        /// 倾倒交互点偏移列表
        /// </summary>
        public readonly static string POUR_POINT_OFFSET_LIST = "POUR_POINT_OFFSET_LIST";
        /// <summary>
        /// 被倾倒交互点偏移
        /// </summary>
        public readonly static string POURED_POINT_OFFSET = "POURED_POINT_OFFSET";
        /// <summary>
        /// 滴管路径
        /// </summary>
        public readonly static string DROPPER_LIQUID_PATH = "LiquidPath"; 
        /// <summary>
        /// 滴管流出速度
        /// </summary>
        public readonly static string DROPPER_LIQUID_OUT = "LiqudOut";
        /// <summary>
        /// 滴管流出时间
        /// </summary>
        public readonly static string DROPPER_LIQUID_TIME = "LiqudTime";
        /// <summary>
        /// 滴管流出液体
        /// </summary>
        public readonly static string DROPPER_LIQUID_OBJ = "LiqudSpill";
        /// <summary>
        /// 滴管单击点击事件
        /// </summary>
        public readonly static string DROPPER_CLICK_NAME = "ClickName";
        /// <summary>
        /// 检测滴管的洗液瓶
        /// </summary>
        public readonly static string DROPPER_PRE_CHECK = "PreCheck";
        /// <summary>
        /// 滴管灌入液体前前置需要展示的东西
        /// </summary>
        public readonly static string DROPPER_PRE_SHOW = "PreShow";
        /// <summary>
        /// 滴管灌入液体的view偏差位置
        /// </summary>
        public readonly static string DROPPER_VIEW_LOCALPOS = "ViewLocalPos";
        /// <summary>
        /// 滴管灌入液体的view高度差距
        /// </summary>
        public readonly static string DROPPER_HALF_ECTENTS = "ViewHalfExtents";
        /// <summary>
        /// 滴管自动选择加液的过程
        /// </summary>
        public readonly static string DROPPER_WATER_AUTO = "WaterAuto";
        /// <summary>
        /// 滴管手动选择加液的过程
        /// </summary>
        public readonly static string DROPPER_WATER_HAND = "WaterHand";
        /// <summary>
        /// 滴管手动选择加液结束后游离试剂的id
        /// </summary>
        public readonly static string DROPPER_ID = "DataID";
        /// <summary>
        /// 滴管可以交互的交互点ID列表
        /// </summary>
        public readonly static string DROPPER_PICK_IDS = "DROPPER_PICK_IDS";
        /// <summary>
        /// 酒精灯开关
        /// </summary>
        public readonly static string DIRP_SWITCH = "DIRP_SWITCH";
        /// <summary>
        /// 酒精灯可以吸取试剂的最小盖子角度
        /// </summary>
        public readonly static string DIRP_MIN_ANGLE = "DIRP_MIN_ANGLE";
        /// <summary>
        /// 酒精灯吸取水时的体积
        /// </summary>
        public readonly static string DIRP_WATER_PATH = "DIRP_WATER_PATH";
        /// <summary>
        /// 酒精燃烧的粒子效果路径
        /// </summary>
        public readonly static string DIRP_HUO_BURN = "DIRP_HUO_BURN";
        /// <summary>
        /// 酒精灯摇晃次数属性
        /// </summary>
        public readonly static string RUB_ROUNDS = "RubRounds";
        /// <summary>
        /// 酒精灯摇晃速度属性
        /// </summary>
        public readonly static string RUB_SPEED = "RubSpeed";
        /// <summary>
        /// 酒精灯摇晃类型属性
        /// </summary>
        public readonly static string RUB_TYPE = "RUBTYPE";
        /// <summary>
        /// 酒精灯摇晃起始角度
        /// </summary>
        public readonly static string RUB_BEGINANGLE = "RubBeginAngle";
        /// <summary>
        /// 酒精灯摇晃结束角度
        /// </summary>
        public readonly static string RUB_ENDANGLE = "RubEndAngle";
        /// <summary>
        /// 酒精灯摇晃开关属性
        /// </summary>
        public readonly static string RUB_SWITCH = "RUBSWITCH";
        /// <summary>
        /// 摇晃速度
        /// </summary>
        public readonly static string SHAKE_SPEED = "SHAKE_SPEED";
        /// <summary>
        /// 摇晃次数
        /// </summary>
        public readonly static string SHAKE_TIME = "SHAKE_TIME";
        /// <summary>
        /// 镇纸放入放出结束dotween动画的次数
        /// </summary>
        public readonly static string SLICED_ANIM_COUNT = "SLICED_ANIM_COUNT";
        /// <summary>
        /// 镇纸底部动画路径
        /// </summary>
        public readonly static string SLICED_START_PATH = "SLICED_START_PATH";
        /// <summary>
        /// 镇纸面部动画路径
        /// </summary>
        public readonly static string SLICED_END_PATH = "SLICED_END_PATH";
        /// <summary>
        /// 镇纸动画开关
        /// </summary>
        public readonly static string SLICED_ENABLE = "SLICED_ENABLE";
        /// <summary>
        /// 吹风的最大计分距离
        /// </summary>
        public readonly static string MAX_BLOW_DIS = "MAX_BLOW_DIS";
        /// <summary>
        /// 吹风可以进行游戏计分的最小值
        /// </summary>
        public readonly static string MIN_BLOW_VOLUME = "MIN_BLOW_VOLUME";
        /// <summary>
        /// Attribute key for the spoon collider path. Unlike most keys here the value equals the
        /// constant's name, so renaming the string breaks any data that stores it under this key.
        /// These strings are looked up at runtime by value, and several differ from their constant
        /// names (the dropper keys "LiqudOut", "LiqudTime" and "LiqudSpill", and RUB_TYPE as
        /// "RUBTYPE"). Change the string and every stored attribute under the old spelling is
        /// silently no longer found.
        /// </summary>
        public readonly static string SPOON_COL_PATH="SPOON_COL_PATH";

        /// <summary>
        /// 搅拌速度
        /// </summary>
        public readonly static string STIR_SPEED = "STIR_SPEED";
        /// <summary>
        /// 搅拌次数
        /// </summary>
        public readonly static string STIR_TIME = "STIR_TIME";
    }
}
