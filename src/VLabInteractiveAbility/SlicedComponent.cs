/*
 * Tags its actor as SLICED_OBJECT on Awake and has no other behaviour.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 样品组件
    /// </summary>
    [ActorComponent]
    public class SlicedComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;

        private void Awake()
        {
            // Awake reads the ActorComponent at once, so it must be on the same GameObject.
            _actorCom = gameObject.GetComponent<ActorComponent>();
            _actorCom.actor.AddTag(ActorTag.SLICED_OBJECT);
        }
    }
}
