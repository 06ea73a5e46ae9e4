/*
 * Keeps the actor in STIR_STATE for as long as a mastercontrol0 grip move lasts. BeginMove adds
 * the state, EndMove removes it, and Moving events do nothing.
 */
using SRInputInteractiveLib;
using UnityEngine;
using UnityEngine.EventSystems;
namespace VLabInteractiveAbility
{
    /// <summary>
    /// 搅拌器
    /// </summary>
    [ActorComponent]
    public class StirComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;
        private void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            // The move component is looked up on this GameObject, set to support the VIVE
            // controller only, and bound to mastercontrol0.
            ISRMoveComponent _rightMoveController = SRInputPerformanceLib.SRPerformanceFacade.GetPerformance<ISRMoveComponent>(gameObject);
            _rightMoveController.SetSupport(SupportDevice.VIVE_CONTROLLER);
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
            _actorCom.actor.AddState(StateId.STIR_STATE);//最搅拌状态
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _actorCom.actor.RemoveState(StateId.STIR_STATE); //结束搅拌状态
        }
    }
}
