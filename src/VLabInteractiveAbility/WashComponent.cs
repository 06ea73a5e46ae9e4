/*
 * Gets drag begin and end through Unity's EventSystem drag interfaces, not controller callbacks.
 * Begin adds the wash highlight state unless HighLightCheckerState is present. End clears that
 * state and runs TryWashTask.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 冲洗的组件
    /// </summary>
    [ActorComponent]
    public class WashComponent : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        private ActorComponent _actorCom;
        private void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_actorCom.actor.HasState("HighLightCheckerState"))
            {
                _actorCom.actor.AddState(StateId.WASH_HIGHTLIGHT_STATE);
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            _actorCom.actor.RemoveState("HighLightCheckerState");
            // The wash task runs at the end of every drag, after the checker state is cleared.
            _actorCom.actor.DoTask(new ActorSystem.TryWashTask());
        }
    }
}
