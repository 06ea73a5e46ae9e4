/*
 * Shared string keys for the master control and for the begin, end and in-progress move events.
 */
namespace VLabInteractiveAbility
{
    public static class InteractiveLibConst
    {
        public const string MASTER_CONTROL_0 = "mastercontrol0";
        public const string BEGIN_MOVE = "BeginMove";
        public const string END_MOVE = "EndMove";
        public const string MOVING = "Moving";
    }
}
