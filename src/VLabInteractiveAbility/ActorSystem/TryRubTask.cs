/*
 * Starts rubbing when the actor, not already rubbing, touches a rubbable object whose container
 * type matches the actor's rub type. It probes a box around the actor, picks the first
 * RUBBED_OBJECT-tagged actor, and adds the rub state with that object in context.select. A target
 * already rubbed, a missing RubHelpCtrl or a missing RUB_TYPE stops the task.
 */
using UnityEngine;
using VLabGeneralAbility;
namespace VLabInteractiveAbility.ActorSystem
{
    public class TryRubTask : Task
    {
        public override void DoTask(IActor actor, Context context)
        {
            if (actor.HasState("RubState"))
                return;
            Bounds bounds = VLabGeneralAbility.Util.CaculateBounds(actor.gameObject.transform);
            // Half-size growth of 0.02 widens the probe by 0.04 on each axis.
            bounds.extents += new Vector3(0.02f, 0.02f, 0.02f);
            RaycastHit[] hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), new Quaternion(), 0);
            IActor hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                if (hitActor.HasState("RubedState"))
                    return;
                RubHelpCtrl hitRubHelpCtrl = hitActor.GetComponent<RubHelpCtrl>();
                if (null == hitRubHelpCtrl)
                {
                    Debug.LogWarning(string.Format("无法获得目标物体的RubHelpCtrl组件"));
                    return;
                }
                int hitContainerType = hitRubHelpCtrl.GetContainerType();
                object rubType = actor.GetAttr(ActorAttr.RUB_TYPE);
                if(rubType==null)
                {
                    Debug.LogWarning(string.Format("请配置RUB_TYPE"));
                    return;
                }
                // The attribute must be a boxed double. It is unboxed and truncated, so 2.0 and
                // 2.9 both give 2, which must equal the target's container type.
                int srcRubType = (int)(double)rubType;
                if (hitContainerType != srcRubType)
                    return;
                context.select = hitActor;
                actor.AddState(StateId.RUB_STATE,context);
            }
        }
        IActor Pick(RaycastHit[] hits, int ignore)
        {
            foreach (RaycastHit hit in hits)
            {
                IActor hitActor = InteractAbilitySystem.GetActorByCollider(hit.collider);
                if (hitActor != null && !hitActor.GetId().Equals(ignore))
                {
                    if (hitActor.HasState<ForbidDetectedState>())
                        continue;
                    if (hitActor.HasTag(ActorTag.RUBBED_OBJECT))
                    {
                        return hitActor;
                    }
                }
            }
            return null;
        }
    }
}
