/*
 * Drives pouring from the actor's side. On PSVR the actor just gets the automatic pour state.
 * Elsewhere, master-controller move begin and end run the drag handlers, and a reset event clears
 * the absorbed state.
 */
using VLabGeneralAbility;
using UnityEngine;
using SRInputPerformanceLib;
using SRInputInteractiveLib;
using UnityEngine.EventSystems;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility {
    [ActorComponent]
    class PourComponent : MonoBehaviour {
        ActorComponent _actorCom;
        void Awake() {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            if (PlatformUtl.IsPSVR())
            {
                _actorCom.actor.AddState(StateId.POUR_AUTO_STATE);
            }
            else
            {
                ISRMoveComponent moveCom = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(this.gameObject);
                moveCom.SetCallBack("mastercontrol0",
                    (info) =>
                    {
                        // BeginMove and EndMove map to the drag handlers with null event data,
                        // which they never read; Moving is ignored.
                        if (info.m_strType == "BeginMove")
                        {
                            OnBeginDrag(null);
                        }
                        else if (info.m_strType == "EndMove")
                        {
                            OnEndDrag(null);
                        }
                        else if (info.m_strType == "Moving")
                        {
                        }
                    });

                _actorCom.actor.RegisterEvent(ActorEvent.RESET_POUR_STATUS, msg =>
                {
                    _actorCom.actor.RemoveState("PourAbsorbedState");
                });
            }
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            // A new drag discards the previous absorb result and adds the highlight state unless
            // HighLightCheckerState is present.
            _actorCom.actor.RemoveState("PourAbsorbedState");
            if (!_actorCom.actor.HasState("HighLightCheckerState"))
            {
                _actorCom.actor.AddState(StateId.POUR_HIGHTLIGHT_STATE);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Ending the drag stops highlighting, then TryPourAbsorbTask runs with no context.
            _actorCom.actor.RemoveState("HighLightCheckerState");
            _actorCom.actor.DoTask(new TryPourAbsorbTask(),null);
        }
    }
}
