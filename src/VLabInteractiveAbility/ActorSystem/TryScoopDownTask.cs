/*
 * Puts a spoon's load down into an open container. While the spoon is in ScoopUpState, a box
 * around its head collider, or around the whole spoon, is tested for a PLACECONTAINER actor. If
 * that actor isn't being scooped and is open, the spoon swaps ScoopUpState for ScoopDownState and
 * raises STARTSCOOPDOWN with the target's uuid. It also plays YaoChiAnimState, and the container's
 * place component receives the spoon's uuid.
 */
using UnityEngine;
using VLabGeneralAbility;
using ASEVLabChemistryContainer;

namespace VLabInteractiveAbility.ActorSystem
{
    class TryScoopDownTask : Task
    {
        private Bounds bound;

        public override void DoTask(IActor actor, Context context)
        {
            // Placing only happens after a scoop, which leaves the spoon in ScoopUpState.
            if (!actor.HasState("ScoopUpState"))
            {
                return;
            }
            // Optional path to a child collider used in place of the whole spoon.
            object col_path = actor.GetAttr(ActorAttr.SPOON_COL_PATH);

            if (col_path != null)
            {
                string col = col_path.ToString();

                Transform colTransform = actor.transform.Find(col);
                if (null != colTransform)
                {
                    Collider collider = colTransform.GetComponent<Collider>();
                    bound = collider.bounds;
                    // The child collider's box grows by 0.04 on each side along y and 0.02 along
                    // z, but not along x.
                    bound.extents += new Vector3(0, 0.04f, 0.02f);
                }
                else
                {
                    // When the child is not found, or no path is set, the whole spoon's bounds are
                    // used, padded more on y (0.08) than on x and z (0.02).
                    bound = Util.CaculateBounds(actor.gameObject.transform);
                    bound.extents += new Vector3(0.02f, 0.08f, 0.02f);
                }
            }
            else
            {
                bound = Util.CaculateBounds(actor.gameObject.transform);
                bound.extents += new Vector3(0.02f, 0.08f, 0.02f);
            }
            // A zero-distance cast, so only colliders inside the padded box where it stands are
            // hit.
            var hits = Physics.BoxCastAll(bound.center, bound.extents, new Vector3(1, 0, 0), default(Quaternion), 0);
            IActor hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                if (hitActor.HasState("ScoopedState"))
                {
                    return;
                }

                // Set before the open check, so the context keeps the container even when nothing
                // else happens.
                context.select = hitActor;
                if (hitActor.HasTag(ActorTag.PLACECONTAINER))
                {
                    var owner_id = actor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    var target_id = hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    //打开后才能放入药品
                    Container container = hitActor.GetComponent<Container>();
                    if (container.GetOpenStatus())
                    {
                        // Removing ScoopUpState first makes the next call return at the top, so
                        // the drop fires once.
                        actor.RemoveState("ScoopUpState");
                        actor.AddState("ScoopDownState", context);
                        actor.EmitEvent(ActorEvent.STARTSCOOPDOWN, target_id);
                        actor.AddState("YaoChiAnimState", context);

                        ContainerPlaceComponent placeComp = hitActor.GetComponent<ContainerPlaceComponent>();
                        // Unity's object test skips containers with no place component.
                        if (placeComp)
                        {
                            placeComp.ContainerPlace(owner_id);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The first hit other than the spoon that carries PLACECONTAINER wins; all other actors in
        /// the box are ignored.
        /// </summary>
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
                    if (actor.HasTag(ActorTag.PLACECONTAINER))
                    {
                        return actor;
                    }
                }
            }
            return null;
        }
    }
}
