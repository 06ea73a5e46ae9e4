/*
 * Tags its actor as RUBBED_OBJECT, the tag RubComponent.Pick looks for. Its start and finish calls
 * are re-emitted as OBJ_START_RUBACTION and OBJ_FINISH_RUBACTION actor events.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 研钵中被研那一类物体，如固体碘
    /// </summary>
    [ActorComponent]
    public class RubbedComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;

        private void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            _actorCom.actor.AddTag(ActorTag.RUBBED_OBJECT);
        }

        /// <summary>
        /// The argument becomes the event payload unchanged.
        /// </summary>
        public void StartRubEvent(object obj)
        {
            _actorCom.actor.EmitEvent(ActorEvent.OBJ_START_RUBACTION, obj);
        }
        public void FinishRubEvent(object obj)
        {
            _actorCom.actor.EmitEvent(ActorEvent.OBJ_FINISH_RUBACTION, obj);
        }
    }
}
