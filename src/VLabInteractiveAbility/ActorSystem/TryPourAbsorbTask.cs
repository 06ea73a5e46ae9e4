/*
 * Checks whether an open container touches another open container that can receive a pour. If one
 * is found, the receiver is put into POURED_STATE with the pourer as context.select.
 */
using UnityEngine;
using VLabGeneralAbility;
using Vector3 = UnityEngine.Vector3;

namespace VLabInteractiveAbility.ActorSystem
{
    class TryPourAbsorbTask : Task
    {
        public override void DoTask(IActor actor, Context context)
        {
            if (actor.HasState<ForbidDetectState>()) return;
            if (actor.HasState("PourAbsorbedState"))
            {
                return;
            }
            if (!actor.IsContainerOpen())
            {
                return;
            }
            var bounds = Util.CaculateBounds(actor.gameObject.transform);
            // Padding each half-extent by 0.02 lets near contact count; extents of (0.1, 0.05,
            // 0.1) become (0.12, 0.07, 0.12).
            bounds.extents += new Vector3(0.02f, 0.02f, 0.02f);
            // With a distance of 0 the box is not swept, so the hits are what the padded box
            // covers where it stands.
            var hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), default(Quaternion), 0);
            IActor hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                context.select = actor;
                hitActor.AddState(StateId.POURED_STATE, context);
            }
        }
        /// <summary>
        /// Returns the first hit that is not the pourer, isn't detection-forbidden, isn't already
        /// in either pour-absorb state, and is an open POURED_OBJECT.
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
                    if (actor.HasState<ForbidDetectedState>())
                    {
                        continue;
                    }
                    if (actor.HasState("PourAbsorbState") || actor.HasState("PourAbsorbedState"))
                    {
                        continue;
                    }
                    if (actor.HasTag(ActorTag.POURED_OBJECT) && actor.IsContainerOpen())
                    {
                        return actor;
                    }
                }
            }
            return null;
        }
    }
}
