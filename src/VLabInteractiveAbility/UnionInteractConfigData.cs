/*
 * A rule list together with a flag that enables rule logging.
 */
namespace VLabInteractiveAbility
{
    public struct UnionInteractConfigData
    {
        public bool enableRuleLog;
        public InteractRuleConfigData[] rules;
    }
}
