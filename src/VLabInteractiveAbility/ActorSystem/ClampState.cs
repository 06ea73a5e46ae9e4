/*
 * Links the owner to a selected target while a clamp is held. Adding it puts a ClampedState on the
 * target and registers the target with the owner as a climb-ignore object and as a linked actor.
 * It also records an entity link between the two game objects. Removal undoes each registration,
 * removes the linked target state, and destroys the helper block if one exists. Add and remove
 * both report the target's point-pair data, or else its object UUID, and an OnTouchUp event ends
 * the state.
 */
using LitJson;
using System;
using UnityEngine;
using VLabEntityLinkModule;

namespace VLabInteractiveAbility.ActorSystem
{
    public class ClampState : State
    {
        private IState link;
        private IActor target;
        private GameObject block;
        private ActorPoint.Pair? pair;

        public override void OnAdd(Context context,out object data)
        {
            base.OnAdd(context);
            target = context.select;
            pair = context.data as ActorPoint.Pair?;
            // The context is rewritten before being forwarded, so the target's ClampedState sees
            // this owner as creator and this state as its link.
            context.creator = owner;
            context.link = this;
            link = target.AddState<ClampedState>(context);
            owner.AddClimbIgnoreObject(target);
            owner.AddLinkActor(target);
            VLabEntityLinkMgr.instance.AddEntityLink(owner.gameObject, target.gameObject);
            if (pair.HasValue)
            {
                data = pair.Value.GetData(false);
            }
            else
            {
                data = target.GetAttr(ActorAttr.LUA_OBJECT_UUID);
            }
        }

        public override void OnAddLate(Context context)
        {
            base.OnAddLate(context);
        }

        public override void OnRemove(Context context, out object data)
        {
            base.OnRemove(context);
            if (link != null)
            {
                link.RemoveSelf();
            }
            if (null != block)
            {
                GameObject.Destroy(block);
            }
            owner.RemoveClimbIgnoreObject(target);
            owner.RemoveLinkActor(target);
            VLabEntityLinkMgr.instance.RemoveEntityLink(owner.gameObject, target.gameObject);
            if (pair.HasValue)
            {
                data = pair.Value.GetData(false);
            }
            else
            {
                data = target.GetAttr(ActorAttr.LUA_OBJECT_UUID);
            }
        }


        public override void OnEvent(string eventName, object eventData)
        {
            if (eventName.Equals("OnTouchUp"))
            {
                RemoveSelf();
            }
        }

        public IActor GetTarget()
        {
            return target;
        }

        

        /// <summary>
        /// Builds a child of the owner with a box collider fitted to the target's world bounds. The
        /// center is converted into the child's local space. The size comes from Util.Math.Divide
        /// of the bounds size by the child's lossy scale, then has its x and z halved while y is
        /// kept.
        /// </summary>
        private GameObject CreateBlock(String name)
        {
            Bounds targetBounds = VLabGeneralAbility.Util.CaculateBounds(target.transform);
            GameObject block = new GameObject(name);
            block.transform.parent = owner.transform;
            block.transform.localPosition = UnityEngine.Vector3.zero;
            BoxCollider collider = block.AddComponent<BoxCollider>();
            collider.center = block.transform.InverseTransformPoint(targetBounds.center);
            UnityEngine.Vector3 size = VLabGeneralAbility.Util.Math.Divide(targetBounds.size, block.transform.lossyScale);
            collider.size = new UnityEngine.Vector3(size.x*0.5f, size.y, size.z*0.5f);
            return block;
        }
    }

}
