/*
 * Lets a spoon actor that has scooped release its load into a container. Each DoTask probes a box
 * around the spoon, picks the first PLACECONTAINER actor, and checks how deep and how central the
 * spoon head is. On success it swaps ScoopUpState for ScoopDownState, emits FINISHSCOOPDOWN, moves
 * solid through TransSolid and notifies the container's place component. The SCOOPDOWN_STATUS tag
 * marks a spoon still inside after a release; it is cleared once the head rises beyond the
 * container height or no container is found. TransSolid reads the actor and hit actor that DoTask
 * stores in fields, so it depends on DoTask having set them.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{

    class TryScoopDownTaskVR : Task
    {
        /// <summary>
        /// Both containers are looked up again on every TransSolid call.
        /// </summary>
        Container targetContainer;
        Container ownerContainer;
        IActor hitActor;
        IActor actor;
        public override void DoTask(IActor _actor, Context context)
        {
            actor = _actor;
            // 获取药匙边缘RectTransform
            Bounds bounds = VLabGeneralAbility.Util.CaculateBounds(actor.gameObject.transform);
            bounds.extents += new Vector3(0.01f, 0.01f, 0.01f);
            RaycastHit[] hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), new Quaternion(), 0);
            hitActor = Pick(hits, actor.GetId());
            // angle is the tilt of the spoon's local up from world up: 0 when upright, 180 when
            // upside down.
            Vector3 TestDirection = actor.transform.TransformDirection(Vector3.up);
            float angle = Vector3.Angle(Vector3.up, TestDirection);
            if (hitActor != null)
            {
                context.select = hitActor;               
                if (hitActor.HasTag(ActorTag.PLACECONTAINER)) //判断是否碰撞物体带有PlaceConcontainerAbility能力
                {
                    Container container = hitActor.GetComponent<Container>();
                    if (null == container)
                        return;
                    Transform spoonHead = actor.transform.Find("Head");
                    if (null == spoonHead)
                    {
                        UnityEngine.Debug.LogError("#####TryScoopUpTaskVR ERROR : can`t find Head Transform###");
                        return;
                    }
                    Vector3? mouth = container.GetMouthPos();
                    Vector3? bottom = container.GetBottomPos();
                    Vector3 dirTop = mouth.Value - bottom.Value;
                    float height = Vector3.Distance(mouth.Value, bottom.Value);
                    float bottomToSpoonHead = Vector3.Distance(bottom.Value, spoonHead.position);
                    // The head counts as out once it is farther from the bottom than the mouth is,
                    // so the status tag is dropped before the release checks.
                    if(actor.HasTag(ActorTag.SCOOPDOWN_STATUS)&& bottomToSpoonHead>height) //是否正常移出容器口
                    {
                        actor.RemoveTag(ActorTag.SCOOPDOWN_STATUS);
                        UnityEngine.Debug.LogError(string.Format("#######药匙移出释放容器########"));               
                    }
                    // Only a spoon in ScoopUpState that is not marked with SCOOPUP_STATUS can
                    // release.
                    if (!actor.HasState("ScoopUpState")) //药匙不带ScoopUpState状态直接返回
                        return;
                    if (actor.HasTag(ActorTag.SCOOPUP_STATUS))
                        return;
                    object target1UUId = actor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    object target2UUId = hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                    // The radius attribute must be a boxed double, or the cast throws.
                    double containerRadius = (double)hitActor.GetAttr(ActorAttr.LUA_CONTAINER_RADIUS);
                    if (container.GetOpenStatus()) //容器盖已开，释放容器可用
                    {
                        Vector3 dirFront = actor.transform.TransformDirection(Vector3.right);
                        // The angle between the container axis and the spoon's local x axis.
                        float dirAngle = Vector3.Angle(dirTop, dirFront);
                        float distance = VLabGeneralAbility.CalculateUtility.DistancePoint2Line(spoonHead.position, mouth.Value, bottom.Value);
                        // Example: with height 0.1 and radius 0.03, release happens when the head
                        // is within 0.09 of the bottom and the DistancePoint2Line value for the
                        // head against mouth and bottom is at most 0.03. ScoopDownState is added
                        // before TransSolid, which only moves solid when that state is present.
                        if (bottomToSpoonHead <= height * 0.9 && distance <= containerRadius && dirAngle >= 30)
                        {
                            actor.RemoveState("ScoopUpState");
                            actor.AddState("ScoopDownState", context);
                            actor.EmitEvent(ActorEvent.FINISHSCOOPDOWN, target2UUId);
                            TransSolid();
                            actor.AddTag(ActorTag.SCOOPDOWN_STATUS);
                            UnityEngine.Debug.LogError(string.Format("#######成功释放########"));
                            ContainerPlaceComponent comp = hitActor.GetComponent<ContainerPlaceComponent>();
                            if (comp)
                            {
                                comp.ContainerFinishPlace(target1UUId);
                            }
                        }
                        else if (bottomToSpoonHead <= height*0.9 && distance <= containerRadius && dirAngle < 30)
                        {
                            actor.RemoveState("ScoopUpState");
                            actor.AddState("ScoopDownState", context);
                            actor.EmitEvent(ActorEvent.FINISHSCOOPDOWN, target2UUId);
                            TransSolid();
                            actor.AddTag(ActorTag.SCOOPDOWN_STATUS);
                            UnityEngine.Debug.LogError(string.Format("#######成功释放########"));
                            ContainerPlaceComponent comp = hitActor.GetComponent<ContainerPlaceComponent>();
                            if (comp)
                            {
                                comp.ContainerFinishPlace(target1UUId);
                            }
                        }
                        else if(angle > 150)
                        {
                            if (bottomToSpoonHead <= height * 0.9 && distance <= containerRadius)
                            {
                                actor.RemoveState("ScoopUpState");
                                actor.AddState("ScoopDownState", context);
                                actor.EmitEvent(ActorEvent.FINISHSCOOPDOWN, target2UUId);
                                TransSolid();
                                actor.AddTag(ActorTag.SCOOPDOWN_STATUS);
                                UnityEngine.Debug.LogError(string.Format("#######成功释放########"));
                                ContainerPlaceComponent comp = hitActor.GetComponent<ContainerPlaceComponent>();
                                if (comp)
                                {
                                    comp.ContainerFinishPlace(target1UUId);
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                // With no container in reach, a released spoon counts as out and loses the status
                // tag.
                if (actor.HasTag(ActorTag.SCOOPDOWN_STATUS))
                {
                    actor.RemoveTag(ActorTag.SCOOPDOWN_STATUS);
                    UnityEngine.Debug.LogError(string.Format("#######药匙移出释放容器########"));
                    }
            }
        }
        IActor Pick(RaycastHit[] hits, int ignore)
        {
            foreach (RaycastHit hit in hits)
            {
                IActor hitActor = InteractAbilitySystem.GetActorByCollider(hit.collider);
                // Any actor other than the spoon that is tagged PLACECONTAINER qualifies;
                // ForbidDetectedState is not consulted here.
                if (hitActor != null && !hitActor.GetId().Equals(ignore))
                {
                    if (hitActor.HasTag(ActorTag.PLACECONTAINER))
                    {
                        return hitActor;
                    }
                }
            }
            return null;
        }

        public void TransSolid()
        {
            // Both the target's and the spoon's Container are required; a missing one logs a
            // warning and nothing moves.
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
            if (actor.HasState("ScoopDownState"))
            {
                // Solid goes from the spoon's container into the target's.
                ownerContainer.TryTransSolid(targetContainer, 10, 0);               
            }
        }
    }
}
