/*
 * Marks an actor as held by the dropper and reports the selected target's object UUID on add and
 * remove. Removing it also removes DROPPER_STATE from that target, so ending either side ends the
 * other.
 */
using UnityEngine;
using LitJson;
namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// 被吸管吸上状态
    /// </summary>
    public class DropperedState:State
    {
        IActor target;

        public override void OnAdd(Context context, out object msg)
        {
            base.OnAdd(context, out msg);
            this.target = context.select;
            msg = target.GetAttr(ActorAttr.LUA_OBJECT_UUID);
        }

        public override void OnRemove(Context context, out object msg)
        {
            base.OnRemove(context, out msg);

            if (this.target != null)
            {
                msg = target.GetAttr(ActorAttr.LUA_OBJECT_UUID);
                target.RemoveState(StateId.DROPPER_STATE);
            }
        }
    }
}
