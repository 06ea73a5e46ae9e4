using LitJson;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 指定控制器配置的的规则
    /// 一般放在一个控制器中
    /// </summary>
    public struct InteractRuleConfigData
    {
        /// <summary>
        /// 触发者的信息集合
        /// </summary>
        public InteractRuleTagData[] owner;

        /// <summary>
        /// 被触发者的信息集合
        /// </summary>
        public InteractRuleTagData[] target;

        /// <summary>
        /// Collection of tag data kept alongside owner and target; nothing in this struct reads it.
        /// </summary>
        public InteractRuleTagData[] mutual;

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

        /// <summary>
        /// Reads "action" from onDetect, so onDetect must be set and hold that key before this is
        /// called.
        /// </summary>
        public string GetAction()
        {
            return onDetect["action"].AsString;
        }
    }
}
