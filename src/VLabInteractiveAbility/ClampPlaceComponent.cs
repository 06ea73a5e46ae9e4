/*
 * Gives its actor an untyped point on child ClampPlace and the CLAMPED_PLACE tag;
 * ActorComponent.Init must already have run.
 */
using UnityEngine;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility {
    [ActorComponent]
    class ClampPlaceComponent : MonoBehaviour {
        ActorComponent _actorCom;
        void Awake() {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            _actorCom.AddChild("ClampPlace");
            _actorCom.actor.AddTag(ActorTag.CLAMPED_PLACE);
        }

    }
}
