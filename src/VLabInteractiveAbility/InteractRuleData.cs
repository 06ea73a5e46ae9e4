/*
 * Describes one interaction rule between an owner and a target, plus the JSON sections that set
 * how it moves, pre-detects and detects. The action getters index onDetect or onPreDetect
 * directly, while IsInverse checks for its key first. GetRuleKey builds the rule's lookup key from
 * the labId and type of both sides.
 */
using LitJson;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 单条交互规则
    /// 一般放在一个控制器中
    /// </summary>
    public struct InteractRuleData
    {
        /// <summary>
        /// 触发者信息
        /// </summary>
        public InteractRuleTagData owner;

        /// <summary>
        /// 被触发者信息
        /// </summary>
        public InteractRuleTagData target;

        /// <summary>
        /// 在被触发时需要的限制
        /// </summary>
        public JsonData onMove;

        /// <summary>
        /// 在预检测时的配置
        /// </summary>
        public JsonData onPreDetect;

        /// <summary>
        /// 在检测时的配置
        /// </summary>
        public JsonData onDetect;

        /// <summary>
        /// 是否递归检查
        /// </summary>
        public bool recursionDetect;

        /// <summary>
        /// 是否开启自检
        /// </summary>
        public bool enableDetectSelf;

        public string GetAction()
        {
            // Nothing here guards against a null onDetect or a missing "action" entry, so the rule
            // must always carry both before this is called.
            return onDetect["action"].AsString;
        }

        public string GetPreDetectAction()
        {
            return onPreDetect["action"].AsString;
        }

        public bool IsInverse()
        {
            // A missing "inverse" entry means false, so rules written without the key keep the
            // normal direction.
            if (!onDetect.ContainsKey("inverse"))
            {
                return false;
            }
            return onDetect["inverse"].AsBool;
        }

        public string GetRuleKey()
        {
            string objOneLabId = owner.labId;
            string objOneType = owner.type;
            string objTwoLabId = target.labId;
            string objTwoType = target.type;
            // The arguments go owner first, then target, each as labId followed by type, matching
            // the parameter order of RuleManager.GenerateKey.
            return RuleManager.GenerateKey(objOneLabId, objOneType, objTwoLabId, objTwoType);
        }
    }
}
