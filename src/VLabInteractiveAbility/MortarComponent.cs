/*
 * Tags its actor as MORTAR on Awake. Its two methods re-emit their argument as the OBJ_START_GRIND
 * or OBJ_FINISH_GRIND actor event.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 研钵的组件
    /// </summary>
    [ActorComponent]
    public class MortarComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;

        private void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            _actorCom.actor.AddTag(ActorTag.MORTAR);
        }

        /// <summary>
        /// 开始研磨事件
        /// </summary>
        public void StartGrindEvent(object obj)
        {
            // The argument is passed through unchanged as the event payload.
            _actorCom.actor.EmitEvent(ActorEvent.OBJ_START_GRIND, obj);
        }
        /// <summary>
        /// 停止研磨事件
        /// </summary>
        public void FinishGrindEvent(object obj)
        {
            _actorCom.actor.EmitEvent(ActorEvent.OBJ_FINISH_GRIND, obj);
        }
    }
}
