/*
 * Emits a grind hit from the pestle actor whenever its head is close to the bottom of an open
 * mortar it touches. It uses the same box probe and mortar pick as the non-VR grind task, but adds
 * no states and has no guard against repeat calls. Every qualifying call therefore emits the event
 * again. A missing mouth, bottom or Head child logs an error and stops.
 */
using UnityEngine;
using VLabGeneralAbility;
namespace VLabInteractiveAbility.ActorSystem
{
    public class TryGrindTaskVR : Task
    {
        public override void DoTask(IActor actor, Context context)
        {
            // 获取研磨棒底端面RectTransform
            Bounds bounds = VLabGeneralAbility.Util.CaculateBounds(actor.gameObject.transform);
            // Half-size growth of 0.01 widens the probe by 0.02 on each axis.
            bounds.extents += new Vector3(0.01f, 0.01f, 0.01f);
            RaycastHit[] hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), new Quaternion(), 0);
            IActor hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                context.select = hitActor;
                if (hitActor.HasTag(ActorTag.MORTAR))
                {
                    object target1UUId = actor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    object target2UUId = hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    Container container = hitActor.GetComponent<Container>();
                    if (container)
                    {
                        if (container.GetOpenStatus())
                        {
                            Vector3? mouth = container.GetMouthPos();
                            if (mouth == null)
                            {
                                UnityEngine.Debug.LogError("#####TryGrindTaskVR ERROR : can`t find hitActor mouth Transform###");
                                return;
                            }
                            Vector3? bottom = container.GetBottomPos();
                            if (bottom == null)
                            {
                                UnityEngine.Debug.LogError("#####TryGrindTaskVR ERROR : can`t find hitActor bottom Transform###");
                                return;
                            }
                            // Transform.Find with a plain name only looks among the pestle's
                            // direct children.
                            Transform pestleHead = actor.transform.Find("Head");
                            if (null == pestleHead)
                            {
                                UnityEngine.Debug.LogError("#####TryGrindTaskVR ERROR : can`t find Head Transform###");
                                return;
                            }
                            float bottomToPestleHead = Vector3.Distance(pestleHead.position, bottom.Value);
                            // dirTop is the container axis from bottom to mouth, and dirHead runs
                            // from bottom to the pestle head. The angle between them is under 90
                            // degrees only when the head lies on the mouth side of the plane
                            // through the bottom.
                            Vector3 dirTop = mouth.Value - bottom.Value;
                            Vector3 dirHead = pestleHead.position - bottom.Value;
                            float angle = Mathf.Acos(Vector3.Dot(dirTop.normalized, dirHead.normalized)) * Mathf.Rad2Deg;

                            // Example: dirTop (0,1,0), head at bottom + (0.02, 0.01, 0). The
                            // distance is about 0.022 < 0.04, the cosine is 0.01/0.022 ≈ 0.45 and
                            // the angle about 63 degrees, so the hit is emitted with the mortar's
                            // UUID. A head at bottom + (0, -0.01, 0) is near enough but at 180
                            // degrees, so nothing is emitted.
                            if (bottomToPestleHead < 0.04 && angle < 90f)
                            {
                                actor.EmitEvent(ActorEvent.GRIND_HIT, target2UUId);
                            }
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
                // Excludes the pestle itself and takes the first mortar-tagged actor that is not
                // in ForbidDetectedState.
                if (hitActor != null && !hitActor.GetId().Equals(ignore))
                {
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
