/*
 * MonoBehaviour that owns at most one active clamp state and relays engine callbacks to it. Awake
 * finds the move component and routes its interactive callbacks to the current state. Update calls
 * OnUpdate each frame, and OnDrawGizmos forwards gizmo drawing. Every ChangeState and ClearState
 * removes the old state before anything else.
 */
using System;
using UnityEngine;
using SRInputPerformanceLib;
using SRInputInteractiveLib;
using RalvoRo;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 搓动夹持
    /// </summary>
    [ActorComponent]
    public class SlideClampComponent : MonoBehaviour
    {
        /// <summary>
        /// 当前状态
        /// </summary>
        private ISlideClampState currentClampSlideState;
        /// <summary>
        /// 仲裁器，用于控制移动、抓取等
        /// </summary>
        private ISRMoveComponent sRMoveComponent;
        private void Awake()
        {
            // The move component is looked up on this GameObject first, then on the nearest parent
            // ActorComponent's GameObject. If both fail, only an error is logged, and the typed
            // ChangeState overloads later hand states a null move component.
            sRMoveComponent = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(gameObject);
            if (sRMoveComponent == null)
            {
                ActorComponent actorComponent = this.GetComponentInParent<ActorComponent>();
                if (actorComponent != null)
                {
                    sRMoveComponent = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(actorComponent.gameObject);
                }
            }
            if (sRMoveComponent == null)
            {
                U3DUtil.LogAppError("[ClampSlideComponent ISRMoveComponent Not Found.]");
            }
            else
            {
                sRMoveComponent.SetCallBack("mastercontrol0", new Action<SRInteractiveData>((data) =>
                {
                    // The lambda reads the field at call time, so callbacks reach whichever state
                    // is current. With no state set, they are dropped.
                    currentClampSlideState?.OnInteractiving(data);
                }));
            }
        }
        private void Update()
        {
            currentClampSlideState?.OnUpdate();
        }
        /// <summary>
        /// 改变当前状态
        /// </summary>
        /// <param name="absClampState"></param>
        internal void ChangeState(AbsSlideClampState absClampState)
        {
            // This overload does not assign SRMoveComponent. Arguments whose static type is
            // PlaneSlideClampState or LineSlideClampState bind to the overloads below, which do
            // inject it.
            currentClampSlideState?.OnRemove();
            currentClampSlideState = absClampState;
            currentClampSlideState?.OnEnter();
        }

        internal void ChangeState(PlaneSlideClampState planeClampSlideState)
        {
            currentClampSlideState?.OnRemove();
            // Injected before OnEnter because OnEnter uses it to install the motor calculator and
            // the move plane.
            if (planeClampSlideState != null) { planeClampSlideState.SRMoveComponent = sRMoveComponent; }
            currentClampSlideState = planeClampSlideState;
            currentClampSlideState?.OnEnter();
        }

        internal void ChangeState(LineSlideClampState lineClampSlideState)
        {
            currentClampSlideState?.OnRemove();
            if (lineClampSlideState != null) { lineClampSlideState.SRMoveComponent = sRMoveComponent; }
            currentClampSlideState = lineClampSlideState;
            currentClampSlideState?.OnEnter();
        }
        /// <summary>
        /// 清除当前状态
        /// </summary>
        internal void ClearState()
        {
            currentClampSlideState?.OnRemove();
            currentClampSlideState = null;
        }
        void OnDrawGizmos()
        {
            currentClampSlideState?.OnDrawGizmos();
        }
    }
}
