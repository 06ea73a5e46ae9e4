/*
 * Only caches the sibling ActorComponent in Awake; it adds no point, tag, state or listener.
 */
using UnityEngine;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility {
    [ActorComponent]
    class ClampHangupComponent : MonoBehaviour {
        ActorComponent _actorCom;
        void Awake() {
            _actorCom = gameObject.GetComponent<ActorComponent>();
        }

    }
}
