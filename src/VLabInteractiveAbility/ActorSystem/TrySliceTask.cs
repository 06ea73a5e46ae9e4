/*
 * Starts slicing when an actor not already in SliceState touches a sliceable actor. The padded box
 * test picks the first hit that isn't the actor itself, is tagged SLICED_OBJECT, isn't
 * detection-forbidden and isn't turned off. The actor then gets SLICE_STATE with that hit as
 * context.select.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    public class TrySliceTask : Task
    {
        public override void DoTask(IActor actor, Context context)
        {
            if (actor.HasState("SliceState"))
            {
                return;
            }
            var bounds = Util.CaculateBounds(actor.gameObject.transform);
            // Padding of 0.02 per axis lets near contact count, and the zero-distance cast only
            // finds colliders inside the box.
            bounds.extents += new Vector3(0.02f, 0.02f, 0.02f);
            var hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), default(Quaternion), 0);
            IActor hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                context.select = hitActor;
                actor.AddState(StateId.SLICE_STATE, context);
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
                    if (!actor.HasTag(ActorTag.SLICED_OBJECT))
                    {
                        continue;
                    }
                    if (actor.HasState<ForbidDetectedState>())
                    {
                        continue;
                    }
                    // An actor without the SLICED_ENABLE attribute counts as enabled; only an
                    // explicit false skips it.
                    if (actor.HasAttr(ActorAttr.SLICED_ENABLE))
                    {
                        var sliceEnabled= actor.GetAttrAsBool(ActorAttr.SLICED_ENABLE);
                        if (sliceEnabled == false)
                        {
                            continue;
                        }
                    }
                    return actor;
                }
            }
            return null;
        }
    }
}
