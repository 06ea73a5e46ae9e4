/*
 * Starts a scoop when a spoon not yet in ScoopUpState touches an open container holding some drug.
 * It finds the container with the same box test used for scooping down and sets the spoon's
 * SpoonCtrl spinner range from the available amount. It then swaps ScoopDownState for ScoopUpState
 * and raises STARTSCOOPUP with the target's uuid. Finally it passes the spoon's uuid to the
 * container's scoop component.
 */
using UnityEngine;
using VLabGeneralAbility;
using ASEVLabChemistryContainer;

namespace VLabInteractiveAbility.ActorSystem
{
    class TryScoopUpTask : Task
    {
        Bounds bound;
        /// <summary>
        /// Fetched from the spoon each time a scoop starts.
        /// </summary>
        private SpoonCtrl _spoon;

        public override void DoTask(IActor actor, Context context)
        {
            // A loaded spoon scoops again only after the scoop-down task has removed ScoopUpState.
            if (actor.HasState("ScoopUpState"))
            {
                return;
            }
            // Same bounds choice as scooping down: the named child collider if the path is set and
            // found, otherwise the whole spoon.
            object col_path = actor.GetAttr(ActorAttr.SPOON_COL_PATH);
            if (col_path != null)
            {
                string col = col_path.ToString();

                Transform colTransform = actor.transform.Find(col);
                if (null != colTransform)
                {
                    Collider collider = colTransform.GetComponent<Collider>();
                    bound = collider.bounds;
                    bound.extents += new Vector3(0, 0.04f, 0.02f);
                }
                else
                {
                    bound = Util.CaculateBounds(actor.gameObject.transform);
                    bound.extents += new Vector3(0.02f, 0.08f, 0.02f);
                }
            }
            else
            {
                bound = Util.CaculateBounds(actor.gameObject.transform);
                bound.extents += new Vector3(0.02f, 0.08f, 0.02f);
            }
            // A zero-distance cast, so the hits are the colliders inside the padded box.
            var hits = Physics.BoxCastAll(bound.center, bound.extents, new Vector3(1, 0, 0), default(Quaternion), 0);
            IActor hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                if (hitActor.HasState("ScoopedState"))
                {
                    return;
                }

                context.select = hitActor;

                if (hitActor.HasTag(ActorTag.CONTAINER))
                {
                    var owner_id = actor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    var target_id = hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);

                    Container container = hitActor.GetComponent<Container>();
                    if (null == container) return;
                    double amount = container.TryGetDrugAmount();
                    // Only an exact zero stops here; any positive amount, however small, goes on.
                    if (amount == 0)
                    {
                        return;
                    }

                    if (container.GetOpenStatus())
                    {
                        _spoon = actor.GetComponent<SpoonCtrl>();
                        // At 10 and above the spinner range is capped at 10 and starts at 5.
                        if (amount >= 10f)
                        {
                            _spoon._spinF.Max = 10f;
                            _spoon._spinF.Value = 5f;
                        }
                        else
                        {
                            // Below 10 the range is the amount rounded to one decimal: 3.26 gives
                            // "3.3", so Max and Value are 3.3, while 7.04 gives Max 7.0 and leaves
                            // Value as it was. Both the format and the parse use the current
                            // culture, so the round trip keeps its decimal separator.
                            var strData = amount.ToString("#0.0");
                            float roundedAmount = System.Convert.ToSingle(strData);
                            _spoon._spinF.Max = roundedAmount;
                            if (amount < 5f)
                            {
                                _spoon._spinF.Value = roundedAmount;
                            }
                        }
                        // ScoopDownState goes before ScoopUpState is added, with the event and
                        // YaoChiAnimState in between.
                        actor.RemoveState("ScoopDownState");
                        actor.EmitEvent(ActorEvent.STARTSCOOPUP, target_id);
                        actor.AddState("YaoChiAnimState", context);
                        actor.AddState("ScoopUpState", context);

                        ContainerScoopComponent scoopComp = hitActor.GetComponent<ContainerScoopComponent>();
                        // Skipped when the container has no scoop component.
                        if (scoopComp)
                        {
                            scoopComp.ContainerScoop(owner_id);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first hit other than the spoon that carries the CONTAINER tag.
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
                    if (actor.HasTag(ActorTag.CONTAINER))
                    {
                        return actor;
                    }
                }
            }
            return null;
        }
    }
}
