using LitJson;
using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// Action的描述
    /// action: 表示需要执行操作的名称
    /// data: 表示执行操作需要的数据
    /// </summary>
    public class ActionData
    {
        /// <summary>
        /// Name of the operation to run; data holds its arguments as raw JSON.
        /// </summary>
        public string action;
        public JsonData data;
    }
}
