/*
 * Keeps the owner attached to a selected target by placing it at a local offset on the target each
 * tick. The offset position and rotation come from the target's SucceedLoaclPos and
 * SucceedLoaclRot attributes, or zero when absent. While attached, the owner's event object is
 * registered as a climb-ignore object on the target's move component. Removal resets the owner's
 * local rotation, removes the target's DROPPERED_STATE, unregisters the climb-ignore object and
 * clears the offsets, and add and remove both report the target's UUID.
 */
using SRInputEventSystemLib;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
namespace VLabInteractiveAbility.ActorSystem
{
    public class DropperState : State
    {
        IActor target;
        IState link;

        private Vector3 succeedLoaclPos = Vector3.zero;
        private Vector3 succeedLoaclRot = Vector3.zero;

        private PreData preData;

        public void InitState(PreData data)
        {
            this.preData = data;
        }
        public override void OnAdd(Context context, out object msg)
        {
            base.OnAdd(context, out msg);
            this.target = context.select;
            this.link = context.link;
            msg = target.GetAttr(ActorAttr.LUA_OBJECT_UUID);

            //吸管穿模问题
            var moveComp = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(target.gameObject);
            if (moveComp != null)
            {
                moveComp.AddClimbIgnoreObject(GetIObjectbyGameObject(owner.gameObject));
            }

            if (target.HasAttr("SucceedLoaclPos"))
            {
                succeedLoaclPos = (Vector3)target.GetAttr("SucceedLoaclPos");
            }
            else
            {
                succeedLoaclPos = Vector3.zero;
            }

            if (target.HasAttr("SucceedLoaclRot"))
            {
                succeedLoaclRot = (Vector3)target.GetAttr("SucceedLoaclRot");
            }
            else
            {
                succeedLoaclRot = Vector3.zero; 
            }
        }



        public override void OnRemove(Context context, out object msg)
        {
            base.OnRemove(context, out msg);
            //吸管穿模问题消除规则
            owner.gameObject.transform.localEulerAngles = Vector3.zero;
            if (this.target != null)
            {
                msg = target.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                // DropperedState.OnRemove in turn removes DROPPER_STATE from its own target, so
                // ending either side tears down the pair.
                target.RemoveState(StateId.DROPPERED_STATE);
            }

            if (this.target != null)
            {
                //吸管穿模问题消除规则
                var moveComp = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(target.gameObject);
                if (moveComp != null)
                {
                    moveComp.RemoveClimbIgnoreObject(GetIObjectbyGameObject(owner.gameObject));
                }
            }

            this.succeedLoaclPos = Vector3.zero;
            this.succeedLoaclRot = Vector3.zero;
        }

        public override void OnTick()
        {
            if (this.target != null)
            {
                //位置挂载
                Vector3 pos = target.gameObject.transform.TransformPoint(this.succeedLoaclPos);
                owner.gameObject.transform.position = pos;

                //角度
                Quaternion rotate = Quaternion.Euler(this.succeedLoaclRot);
                // The target's rotation is applied first, so the local Euler offset is expressed
                // in the target's frame.
                owner.gameObject.transform.rotation = target.gameObject.transform.rotation * rotate;
            }
        }

        public ISREventObject GetIObjectbyGameObject(GameObject obj)
        {
            return SREventFacade.eventObjManager.GetEventObjectByGameObject(obj);
        }
    }
}
