/*
 * Tags its actor as a pour target, POURED_AUTO_OBJECT on PSVR and POURED_OBJECT elsewhere, and
 * removes PourAbsorbState when a Unity EventSystem drag begins on it.
 */
using VLabGeneralAbility;
using UnityEngine;
using UnityEngine.EventSystems;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility {
    [ActorComponent]
    class PouredComponent : MonoBehaviour, IBeginDragHandler {
        ActorComponent _actorCom;
        void Awake() {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            if (PlatformUtl.IsPSVR())
            {
                _actorCom.actor.AddTag(ActorTag.POURED_AUTO_OBJECT);
            }
            else
            {
                _actorCom.actor.AddTag(ActorTag.POURED_OBJECT);
            }             
        }

        /// <summary>
        /// Called by the EventSystem through IBeginDragHandler on every platform.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            _actorCom.actor.RemoveState("PourAbsorbState");
        }

    }
}
