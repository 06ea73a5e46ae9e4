/*
 * Maps controller grip moves on a grinding tool onto actor states and grind tasks, with separate
 * paths for PSVR and other platforms. BeginMove adds the grind highlight state unless
 * HighLightCheckerState is present, and off PSVR it also zeroes the rotation. Off PSVR, EndMove
 * runs TryGrindTask when the actor is not already in GrindState. On PSVR, TryGrindTaskVR runs on
 * every Moving event instead.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 研磨的组件
    /// </summary>
    [ActorComponent]
    public class GrindComponent : MonoBehaviour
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
                    // Moving is forwarded only on PSVR, and OnMoving checks again, so a direct
                    // call off PSVR does nothing.
                    if (PlatformUtl.IsPSVR())
                    {
                        OnMoving(null);
                    }
                    
                }
            });
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_actorCom.actor.HasState("HighLightCheckerState"))
            {
                _actorCom.actor.AddState(StateId.Grind_HIGHTLIGHT_STATE);
            }
            if(!PlatformUtl.IsPSVR())
            {
                // Zeroing eulerAngles sets the world rotation upright when the tool is picked up.
                transform.eulerAngles = new Vector3(0, 0, 0);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The checker state is cleared on both platforms, but only the non-PSVR path tries to
            // grind here.
            _actorCom.actor.RemoveState("HighLightCheckerState");
            if (!PlatformUtl.IsPSVR())
            {
                if (!_actorCom.actor.HasState("GrindState"))
                    _actorCom.actor.DoTask(new ActorSystem.TryGrindTask());
            }
            
        }

        public void OnMoving(PointerEventData eventData)
        {
            if(PlatformUtl.IsPSVR())
            {
                _actorCom.actor.DoTask(new ActorSystem.TryGrindTaskVR());
            }
        }
    }
}
