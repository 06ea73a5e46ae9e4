/*
 * Gives its actor an untyped point on child ClampHangupPlace and the CLAMPED_HANGUP_PLACE tag;
 * ActorComponent.Init must already have run.
 */
using UnityEngine;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility {
    [ActorComponent]
    class ClampHangupPlaceComponent : MonoBehaviour {
        ActorComponent _actorCom;
        void Awake() {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            _actorCom.AddChild("ClampHangupPlace");
            _actorCom.actor.AddTag(ActorTag.CLAMPED_HANGUP_PLACE);
        }

    }
}
