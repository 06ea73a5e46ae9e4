/*
 * Tags its actor as WASHED_OBJECT on Awake and has no other behaviour.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 被冲洗的物品
    /// </summary>
    [ActorComponent]
    public class WashedComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;

        private void Awake()
        {
            // The ActorComponent must be on the same GameObject, because Awake reads its actor at
            // once.
            _actorCom = gameObject.GetComponent<ActorComponent>();
            _actorCom.actor.AddTag(ActorTag.WASHED_OBJECT);
        }
    }
}
