/*
 * Keeps the actor in SHAKE_STATE for as long as a mastercontrol0 grip move lasts. BeginMove adds
 * the state, EndMove removes it, and Moving events are ignored.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 摇晃的组件
    /// </summary>
    [ActorComponent]
    public class ShakeComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;
        private void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            SRInputInteractiveLib.ISRMoveComponent _rightMoveController = SRInputPerformanceLib.SRPerformanceFacade.GetPerformance<SRInputInteractiveLib.ISRMoveComponent>(gameObject);
            // Only the VIVE controller is set as a supported device for this move component.
            _rightMoveController.SetSupport(SRInputInteractiveLib.SupportDevice.VIVE_CONTROLLER);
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
            // Unlike the highlight components, nothing guards this add, so a repeated BeginMove
            // calls AddState again.
            _actorCom.actor.AddState(StateId.SHAKE_STATE);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _actorCom.actor.RemoveState(StateId.SHAKE_STATE);
        }
    }
}
