/*
 * Starts a clamp action when the context's creator carries the CLAMP_OBJECT tag and has a selected
 * actor. A selected container tagged CLAMPED_CONTAINER leads to a clamp animation state, with a VR
 * variant, but only while the container is open. A selected CLAMPED_OBJECT loses its ClampedState,
 * and the creator enters ClampState with the same context.
 */
using UnityEngine;
using VLabGeneralAbility;
using Vector3 = UnityEngine.Vector3;

namespace VLabInteractiveAbility.ActorSystem
{
    public class TryClampTask : Task
    {
        private struct ConfigData
        {
            public string[] pickIds;
        }
        private ConfigData _config;
        public override bool Init(IActor actor)
        {
            _config.pickIds = actor.GetAttrForStringList(ActorAttr.CLAMP_PICK_IDS);
            return true;
        }
        public override void DoTask(IActor actor, Context context)
        {
            // The creator in the context is checked and changed here, not the actor argument.
            if (context.creator.HasState<ForbidDetectState>()) return;
            if (context.select == null) return;
            IActor select = context.select;
            if (context.select != null && context.creator.HasTag(ActorTag.CLAMP_OBJECT))
            {
                // Reassigns the same selection, so the context handed to the new state still
                // points at the clamped target.
                context.select = select;
                if (select.HasTag(ActorTag.CLAMPED_CONTAINER))
                {
                    Container container = select.GetComponent<Container>();
                    if (container.GetOpenStatus())
                    {
                        if(PlatformUtl.IsPSVR())
                            context.creator.AddState("ClampAnimVRState", context);
                        else
                            context.creator.AddState("ClampAnimState", context);
                    }
                }
                else if (select.HasTag(ActorTag.CLAMPED_OBJECT))
                {
                    select.RemoveState<ClampedState>();
                    context.creator.AddState("ClampState", context);
                }
            }
        }
    }
}
