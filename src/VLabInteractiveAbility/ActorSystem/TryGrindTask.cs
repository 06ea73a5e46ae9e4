/*
 * Starts grinding when the actor, not already grinding, is near an open mortar. It probes a box
 * around the actor and picks the first mortar-tagged actor that is neither itself nor forbidden
 * from detection. It then adds the grind and grind-animation states. A mortar already in
 * GrindedState, one without a Container, or a closed one leaves everything as it is.
 */
using UnityEngine;
using VLabGeneralAbility;
namespace VLabInteractiveAbility.ActorSystem
{
    public class TryGrindTask : Task
    {
        public override void DoTask(IActor actor, Context context)
        {
            if (actor.HasState("GrindState"))
                return;
            // 获取研磨棒底端面RectTransform
            Bounds bounds = VLabGeneralAbility.Util.CaculateBounds(actor.gameObject.transform);
            // Extents are half sizes: the box grows by 0.04 in x and z and by 0.16 in y, reaching
            // further above and below than sideways.
            bounds.extents += new Vector3(0.02f, 0.08f, 0.02f);
            RaycastHit[] hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), new Quaternion(), 0);
            IActor hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                if (hitActor.HasState("GrindedState"))
                    return;
                // Set before the tag check so the animation state receives the mortar through
                // context.select; only GrindAnimState is given the context.
                context.select = hitActor;
                if (hitActor.HasTag(ActorTag.MORTAR)) //判断是否碰撞物体带有GrindAbility能力
                {
                    object target1UUId = actor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    object target2UUId = hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    Container container = hitActor.GetComponent<Container>();
                    if (container)
                    {
                        if (container.GetOpenStatus())
                        {
                            actor.AddState("GrindState");                           
                            actor.AddState("GrindAnimState", context);
                        }
                    }
                }
            }
        }
        IActor Pick(RaycastHit[] hits, int ignore)
        {
            foreach (RaycastHit hit in hits)
            {
                IActor hitActor = InteractAbilitySystem.GetActorByCollider(hit.collider);
                if (hitActor != null && !hitActor.GetId().Equals(ignore))
                {
                    // Actors in ForbidDetectedState are passed over even when they are mortars.
                    if (hitActor.HasState<ForbidDetectedState>())
                        continue;
                    if (hitActor.HasTag(ActorTag.MORTAR))
                    {
                        return hitActor;
                    }
                }
            }
            return null;
        }

    }
}
