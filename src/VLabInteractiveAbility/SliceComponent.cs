/*
 * Turns controller grip moves on a slicing tool into a highlight phase followed by a slice
 * attempt. BeginMove adds the slice highlight state unless HighLightCheckerState already exists.
 * EndMove clears that state and runs TrySliceTask, and Moving events are ignored.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 切片组件
    /// </summary>
    [ActorComponent]
    public class SliceComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;

        private void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();

            SRInputInteractiveLib.ISRMoveComponent _rightMoveController = SRInputPerformanceLib.SRPerformanceFacade.GetPerformance<SRInputInteractiveLib.ISRMoveComponent>(gameObject);

            _rightMoveController.SetCallBack("mastercontrol0", (info) => {
                // 按下
                if ("BeginMove" == info.m_strType)
                {
                    OnBeginDrag(null);
                }
                else if ("EndMove" == info.m_strType)
                {
                    OnEndDrag(null);
                }
                else if ("Moving" == info.m_strType)
                {
                }
            });
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            // The guard stops a second highlight from being added while the checker state is
            // active.
            if (!_actorCom.actor.HasState("HighLightCheckerState"))
            {
                _actorCom.actor.AddState(StateId.SLICE_HIGHTLIGHT_STATE);
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            _actorCom.actor.RemoveState("HighLightCheckerState");
            // The slice task runs at the end of every move, whether or not anything was
            // highlighted.
            _actorCom.actor.DoTask(new ActorSystem.TrySliceTask());
        }
    }
}
