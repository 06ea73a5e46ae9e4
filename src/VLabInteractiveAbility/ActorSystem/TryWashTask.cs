/*
 * Starts washing when an actor not already in WashState touches something to wash. The target is
 * the first hit other than itself that isn't detection-forbidden, isn't in WashedState or
 * WipedState, and is tagged WASHED_CONTAINER or WASHED_OBJECT. The actor then gets WASH_STATE with
 * that hit as context.select.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    public class TryWashTask : Task
    {
        public override void DoTask(IActor actor, Context context)
        {
            if (actor.HasState("WashState"))
            {
                return;
            }
            var bounds = Util.CaculateBounds(actor.gameObject.transform);
            bounds.extents += new Vector3(0.02f, 0.02f, 0.02f);
            // Zero-distance cast over the bounds padded by 0.02, so only colliders inside the box
            // count.
            var hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), default(Quaternion), 0);
            IActor hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                context.select = hitActor;
                actor.AddState(StateId.WASH_STATE, context);
            }
        }

        private IActor Pick(RaycastHit[] hits, int ignore)
        {
            foreach (RaycastHit r in hits)
            {
                IActor actor = InteractAbilitySystem.GetActorByCollider(r.collider);
                if (null != actor)
                {
                    if (actor.GetId() == ignore)
                    {
                        continue;
                    }
                    if (actor.HasState<ForbidDetectedState>())
                    {
                        continue;
                    }
                    // An object in either state is passed over, so it is not picked again until
                    // that state ends.
                    if (actor.HasState("WashedState") || actor.HasState("WipedState"))
                    {
                        continue;
                    }
                    if (actor.HasTag(ActorTag.WASHED_CONTAINER) || actor.HasTag(ActorTag.WASHED_OBJECT))
                    {
                        return actor;
                    }
                }
            }
            return null;
        }
    }
}
