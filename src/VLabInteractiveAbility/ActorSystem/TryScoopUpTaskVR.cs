/*
 * Handles VR scooping, driven by where the spoon's Head child sits inside a container rather than
 * by simple contact. Each call box-tests around the spoon for a CONTAINER actor. The
 * SCOOPUP_STATUS tag is dropped when the head is farther from the container bottom than the
 * container's length, or when no container is touched. A scoop succeeds only if the container is
 * open and holds drug, the spoon is neither scooping nor tagged SCOOPDOWN_STATUS, and the head is
 * deep, close to the axis and aligned with it. Success adds ScoopUpState and SCOOPUP_STATUS,
 * raises FINISHSCOOPUP, moves solid through TransSolid and notifies the container's scoop
 * component.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    class TryScoopUpTaskVR : Task
    {
        private Container targetContainer;
        private Container ownerContainer;
        /// <summary>
        /// These fields are set by DoTask and read by TransSolid, so TransSolid relies on a DoTask
        /// call having set actor and hitActor.
        /// </summary>
        private IActor hitActor;
        private IActor actor;

        public override void DoTask(IActor _actor, Context context)
        {
            actor = _actor;
            var bounds = Util.CaculateBounds(actor.gameObject.transform);
            // Padding is 0.01, half the 0.02 used by the other box tests.
            bounds.extents += new Vector3(0.01f, 0.01f, 0.01f);
            var hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), default(Quaternion), 0);
            hitActor = Pick(hits, actor.GetId());
            if (hitActor != null)
            {
                context.select = hitActor;
                if (hitActor.HasTag(ActorTag.CONTAINER))
                {
                    Container container = hitActor.GetComponent<Container>();
                    if (null == container) return;
                    var MouthPos = container.GetMouthPos();
                    var BottomPos = container.GetBottomPos();
                    // ConDir points from bottom to mouth; ConMaxDis is the container's
                    // bottom-to-mouth length.
                    var ConDir = MouthPos.Value - BottomPos.Value;
                    var ConMaxDis = Vector3.Distance(MouthPos.Value, BottomPos.Value);

                    //判断下铲头是不是碰到容器底部了
                    Transform YaoChiFrontPos = actor.transform.Find("Head");
                    if (null == YaoChiFrontPos)
                    {
                        Debug.LogError("#####TryScoopUpTaskVR ERROR : can`t find Head Transform###");
                        return;
                    }
                    // Distance from the container bottom to the spoon head, compared against
                    // ConMaxDis below.
                    float AbsorbDis = Vector3.Distance(BottomPos.Value, YaoChiFrontPos.position);

                    if (actor.HasTag(ActorTag.SCOOPUP_STATUS))
                    {
                        // A head more than one container length from the bottom counts as having
                        // left the container.
                        if (AbsorbDis > ConMaxDis)
                        {
                            actor.RemoveTag(ActorTag.SCOOPUP_STATUS);
                            Debug.LogError(string.Format("#######药匙移出舀取容器########"));
                        }
                    }
                    //已经在舀取药品状态了，不计较点是否在容器里了
                    if (actor.HasState("ScoopUpState"))
                    {
                        return;
                    }
                    //如果药匙tag已经为舀下药品，不能舀取药品
                    if (actor.HasTag(ActorTag.SCOOPDOWN_STATUS))
                    {
                        return;
                    }
                    var owner_id = actor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    var target_id = hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    // The radius attribute must hold a boxed double; the unboxing cast throws
                    // otherwise.
                    double r = (double)hitActor.GetAttr(ActorAttr.LUA_CONTAINER_RADIUS);

                    double amount = container.TryGetDrugAmount();
                    if (amount == 0)
                    {
                        return;
                    }

                    if (container.GetOpenStatus())
                    {
                        //药匙平面的法线方向
                        Vector3 YaoChiForwardNormal = actor.transform.TransformDirection(Vector3.right);
                        // Vector3.Angle gives 0 to 180 degrees; 30 or less means the spoon's local
                        // right axis points roughly from bottom to mouth.
                        float angle = Vector3.Angle(ConDir, YaoChiForwardNormal);
                        //药匙点到容器中心线的距离
                        float ScoopPointRadius = CalculateUtility.DistancePoint2Line(YaoChiFrontPos.position, MouthPos.Value, BottomPos.Value);
                        // Example: for a container 0.20 long, the head must be within 0.18 of the
                        // bottom, within r of the axis, and at most 30 degrees off it.
                        if (AbsorbDis <= ConMaxDis * 0.9 &&
                        ScoopPointRadius <= r &&
                        angle <= 30.0f)
                        {
                            //只需要执行一次就可以了
                            actor.RemoveState("ScoopDownState");
                            actor.EmitEvent(ActorEvent.FINISHSCOOPUP, target_id);
                            // ScoopUpState must be added before TransSolid, which transfers only
                            // while that state is present; the ScoopUpState return above then
                            // blocks a repeat.
                            actor.AddState("ScoopUpState", context);

                            //药匙要获取容器试剂
                            TransSolid();
                            // Within this task, the tag is cleared only by the two leave checks.
                            actor.AddTag(ActorTag.SCOOPUP_STATUS);
                            Debug.LogError(string.Format("#######成功舀取########"));

                            ContainerScoopComponent scoopComp = hitActor.GetComponent<ContainerScoopComponent>();
                            if (scoopComp)
                            {
                                scoopComp.ContainerFinishScoop(owner_id);
                            }
                        }
                    }
                }
            }
            else
            {
                // Touching no container at all also counts as leaving.
                if (actor.HasTag(ActorTag.SCOOPUP_STATUS))
                {
                    actor.RemoveTag(ActorTag.SCOOPUP_STATUS);
                    Debug.LogError(string.Format("#######药匙移出舀取容器########"));
                }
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
                    if (actor.HasTag(ActorTag.CONTAINER))
                    {
                        return actor;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses actor and hitActor from the last DoTask call; nothing moves unless both have a
        /// Container and the spoon is in ScoopUpState.
        /// </summary>
        public void TransSolid()
        {
            targetContainer = hitActor.GetComponent<Container>();
            if (null == targetContainer)
            {
                Debug.LogWarning("no found the targetContainer");
                return;
            }
            ownerContainer = actor.GetComponent<Container>();
            if (null == ownerContainer)
            {
                Debug.LogWarning("no found the ownerContainer");
                return;
            }
            if (actor.HasState("ScoopUpState"))
            {
                // Called on the scooped container, with the spoon's container as the argument.
                targetContainer.TryTransSolid(ownerContainer);
            }

        }
    }
}
