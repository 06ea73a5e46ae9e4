/*
 * Plays a tweened slicing motion of the owner over the selected target and pairs it with the state
 * chosen by slicedStateId on the target, linked back to this one. The owner moves to the front top
 * edge while turning to 90 degrees about y. It then sweeps between front and back a set number of
 * times, moves beside the target and returns to its starting rotation. Finishing the sequence
 * removes this state, and removal kills the sequence and removes the linked state; add and remove
 * both report the target's UUID.
 */
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// 削刀子操作，先假设所有的目标物都是直线往上扩展的那种
    /// </summary>
    
    public class SliceState : State
    {
        private struct ConfigData
        {
            public int slicedStateId;
            public int sliceAnimCount;
        }

        private IState link;
        private IActor target;

        private ConfigData _config;

        private Sequence seq;

        public override bool InitConfig(JsonData config)
        {
            _config.slicedStateId = config["slicedStateId"].AsInt;
            // The JSON key sliceCount fills sliceAnimCount; a target SLICED_ANIM_COUNT attribute
            // overrides it.
            _config.sliceAnimCount = config["sliceCount"].AsInt;
            return true;
        }




        public override void OnAdd(Context context,out object data)
        {
            base.OnAdd(context);
            this.target = context.select;
            context.creator = owner;
            context.link = this;
            link = target.AddState(_config.slicedStateId, context);


            Bounds ownerBounds = Util.CaculateBounds(owner.transform);
            Bounds targetBounds = Util.CaculateBounds(target.transform);
            

            seq = DOTween.Sequence();
            
            Quaternion quaternion = owner.transform.rotation;
            // endPos sits on the target's +x side, clear of both bounds by 0.05.
            var endPos = targetBounds.center + new Vector3((ownerBounds.extents.x + targetBounds.extents.x + 0.05f), 0, 0);
            // Front and back are the midpoints of the target's top edges on -z and +z, unless the
            // target names child transforms for them.
            var frontPos = targetBounds.center + new Vector3(0, targetBounds.extents.y, -targetBounds.extents.z);
            var backPos = targetBounds.center + new Vector3(0, targetBounds.extents.y, targetBounds.extents.z);
            this.TryGetTargetPath(ref frontPos, ref backPos);

            seq.Append(owner.transform.DOMove(frontPos, 0.4f));
            seq.Join(owner.transform.DORotate(new Vector3(0, 90, 0), 0.4f));
            var cnt = _config.sliceAnimCount;
            if (target.HasAttr(ActorAttr.SLICED_ANIM_COUNT))
            {
                cnt = target.GetAttrAsInt(ActorAttr.SLICED_ANIM_COUNT);
            }
            
            // Even steps go to back and odd steps to front, since the sweep starts at front. For
            // example, a count of 3 visits back, front, back, at 0.4 s each.
            for(var i = 0; i < cnt; i ++)
            {
                if(i % 2 == 0)
                {
                    seq.Append(owner.transform.DOMove(backPos, 0.4f));
                }
                else
                {
                    seq.Append(owner.transform.DOMove(frontPos, 0.4f));
                }
            }

            seq.Append(owner.transform.DOMove(endPos, 0.4f));
            // Join runs the 0.2 s rotation back alongside the final 0.4 s move.
            seq.Join(owner.transform.DORotateQuaternion(quaternion, 0.2f));
            seq.OnComplete(()=>{
                this.RemoveSelf();
            });

            data = target.GetAttr(ActorAttr.LUA_OBJECT_UUID);
        }


        /// <summary>
        /// Leaves both positions unchanged unless the target has both path attributes and both
        /// child transforms are found. Any exception is logged and swallowed.
        /// </summary>
        private void TryGetTargetPath(ref Vector3 startPos, ref Vector3 endPos) {
            if(!target.HasAttr(ActorAttr.SLICED_START_PATH) || !target.HasAttr(ActorAttr.SLICED_END_PATH)) {
                return;
            }
            try
            {
                var startPath = Convert.ToString(target.GetAttr(ActorAttr.SLICED_START_PATH));
                var endPath = Convert.ToString(target.GetAttr(ActorAttr.SLICED_END_PATH));
                
                var startTrans = target.transform.Find(startPath);
                var endTrans = target.transform.Find(endPath);
                if(null == startTrans || null == endTrans)
                {
                    Debug.LogWarning("SliceState, no found the target trans, startPath = " + startPath + ", endPath = " + endPath); 
                    return;
                }

                startPos = startTrans.position;
                endPos = endTrans.position;
            }
            catch(Exception err)
            {
                Debug.LogWarning("SliceState, catch error,  err = " + err.Message);
            }
        }

        public override void OnRemove(Context context, out object data)
        {
            base.OnRemove(context);
            if (link != null)
            {
                link.RemoveSelf();
            }
            // DOTween's Kill does not complete the sequence by default, so its OnComplete does not
            // fire after removal.
            if (seq != null)
            {
                seq.Kill();
            }
            data = target.GetAttr(ActorAttr.LUA_OBJECT_UUID);
        }



    }

}
