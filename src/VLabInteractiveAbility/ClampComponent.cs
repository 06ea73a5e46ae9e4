/*
 * Drives a tweezers actor from controller input and tags it CLAMP_OBJECT. Grip moves and touchpad
 * clicks are mapped onto actor states and a place task. While the tweezers are held, the clamp
 * highlight state is added unless ClampState or HighLightCheckerState is already present. On
 * release, a held ClampState triggers TryClampPlaceTask. Touchpad clicks count only between
 * BeginMove and EndMove, and on PSVR the end of a move also drops ClampState. DirectClamp skips
 * input entirely and adds ClampState for a target looked up by uid.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 镊子的组件
    /// </summary>
    [ActorComponent]
    public class ClampComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;
        /// <summary>
        /// Set by BeginMove and cleared by EndMove. The touchpad listener does nothing while it is
        /// false.
        /// </summary>
        private bool isMove = false;
        private void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            _actorCom.actor.AddTag(ActorTag.CLAMP_OBJECT);

            // Clears ClampState without running TryClampPlaceTask.
            _actorCom.actor.RegisterEvent(ActorEvent.RESET_CLAMP_STATUS, (msg) =>
            {
                _actorCom.actor.RemoveState("ClampState");
            }
            );

            // The message is expected to be a JsonData holding a string targetUid.
            _actorCom.actor.RegisterEvent(ActorEvent.DIRECT_CLAMP_EVENT, (msg) =>
            {
                JsonData data = msg as JsonData;
                string targetUid = data["targetUid"].AsString;
                DirectClamp(targetUid);
            }
            );

            SRInputInteractiveLib.ISRMoveComponent _rightMoveController = SRInputPerformanceLib.SRPerformanceFacade.GetPerformance<SRInputInteractiveLib.ISRMoveComponent>(gameObject);
            _rightMoveController.SetSupport(SRInputInteractiveLib.SupportDevice.VIVE_CONTROLLER);
            // Only the mastercontrol0 channel is bound, and its Moving events do nothing here.
            _rightMoveController.SetCallBack("mastercontrol0", (info) => {
                // 按下
                if ("BeginMove" == info.m_strType)
                {
                    isMove = true;
                    OnBeginDrag(null);
                }
                else if ("EndMove" == info.m_strType)
                {
                    isMove = false;
                    // Both branches clear the checker state and run the place task when ClampState
                    // is held. Only the PSVR branch drops ClampState afterwards.
                    if (!PlatformUtl.IsPSVR())
                    {
                        OnEndDrag(null);
                    }else
                    {
                        OnEndDragVR(null);
                    }
                }
                else if ("Moving" == info.m_strType)
                {
                }
            });

            HashSet<string> hash = new HashSet<string>();
            hash.Add("touchpad");
            // The touchpad opens and closes the tweezers while they are held; the listener stays
            // after the tweezers are destroyed, and is ignored then.
            SRInputPerformanceLib.SRPerformanceFacade.AddAxisKeyClick(hash, (info) =>
            {
                if (!this || !isMove)
                    return;
                if ("KeysDown" == info.m_strType)
                {
                    OnTouchDown(info);
                }
                else if ("KeysUp" == info.m_strType)
                {
                    OnTouchUp(info);
                }
                else if ("KeysContinue" == info.m_strType)
                {
                }
            });
        }



        public void OnBeginDrag(PointerEventData eventData)
        {
            // ClampHangupAbsorbedState is cleared on every pickup. The highlight state is added
            // only when neither guard state is present, so a repeated begin adds nothing.
            _actorCom.actor.RemoveState("ClampHangupAbsorbedState");
            if (!_actorCom.actor.HasState("ClampState") && !_actorCom.actor.HasState("HighLightCheckerState"))
            {
                _actorCom.actor.AddState(StateId.CLAMP_HIGHTLIGHT_STATE);
            }
            

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            bool hasClampState = _actorCom.actor.HasState("ClampState");
            _actorCom.actor.RemoveState("HighLightCheckerState");
            // The place task runs only while the tweezers hold a target, that is, while they are
            // in ClampState.
            if (hasClampState)
            {
                _actorCom.actor.DoTask(new ActorSystem.TryClampPlaceTask());
            }
            
        }

        public void OnEndDragVR(PointerEventData eventData)
        {
            bool hasClampState = _actorCom.actor.HasState("ClampState");
            _actorCom.actor.RemoveState("HighLightCheckerState");
            if (hasClampState)
            {
                _actorCom.actor.DoTask(new ActorSystem.TryClampPlaceTask());
            }
            _actorCom.actor.RemoveState("ClampState");
        }

        public void OnTouchDown(SRInputInteractiveLib.SRInteractiveData info)
        {
            // The checker state is removed first, so the check below depends only on ClampState.
            // Example: with no ClampState, every touch re-adds the clamp highlight state.
            _actorCom.actor.RemoveState("HighLightCheckerState");

            if (!_actorCom.actor.HasState("ClampState") && !_actorCom.actor.HasState("HighLightCheckerState"))
            {
                _actorCom.actor.AddState(StateId.CLAMP_HIGHTLIGHT_STATE);
            }
        }

        public void OnTouchUp(SRInputInteractiveLib.SRInteractiveData info)
        {
            // With a target held, releasing the touchpad places it and drops ClampState. The
            // highlight state is then re-added unless HighLightCheckerState is present.
            if (_actorCom.actor.HasState("ClampState"))
            {
                _actorCom.actor.DoTask(new ActorSystem.TryClampPlaceTask());
                _actorCom.actor.RemoveState("ClampState");
                if (!_actorCom.actor.HasState("ClampState") && !_actorCom.actor.HasState("HighLightCheckerState"))
                {
                    _actorCom.actor.AddState(StateId.CLAMP_HIGHTLIGHT_STATE);
                }
            }
        }

        public void DirectClamp(string targetUid)
        {
            // Three guards each log a warning and return: an unknown uid, tweezers already in
            // ClampState, or a target already in ClampedState.
            ActorSystem.IActor actor = ActorSystem.InteractAbilitySystem.GetActorByGuId(targetUid);
            if (actor == null)
            {
                Debug.LogWarning("DirectClamp, GetActorByGuId fail, targetUid = " + targetUid);
                return;
            }

            if (_actorCom.actor.HasState("ClampState"))
            {
                Debug.LogWarning("DirectClamp, actor has clamp");
                return;
            }

            if (actor.HasState("ClampedState"))
            {
                Debug.LogWarning("DirectClamp, targetActor has be clamped");
                return;
            }

            // The context names the tweezers as creator and the target as select. ClampState is
            // added with this context.
            ActorSystem.Context ctx = new ActorSystem.Context();
            ctx.creator = _actorCom.actor;
            ctx.select = actor;
            _actorCom.actor.AddState<ActorSystem.ClampState>(ctx);
        }
    }
}
