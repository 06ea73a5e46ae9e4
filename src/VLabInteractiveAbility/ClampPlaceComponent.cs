using UnityEngine;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility {
    [ActorComponent]
    class ClampPlaceComponent : MonoBehaviour {
        ActorComponent _actorCom;
        void Awake() {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            // AddChild never registers anything, so only the tag takes effect.
            _actorCom.AddChild("ClampPlace");
            _actorCom.actor.AddTag(ActorTag.CLAMPED_PLACE);
        }

    }
}
