/*
 * Drives a pour from the owner's container into the context's creator actor. On add it places the
 * owner beside and above the target, shows a pour view, and listens to the view's value, the
 * mouth-open events of both containers and the owner's pouring events. Each view value goes to
 * AdjustTransform, which tilts the owner up to 135 degrees, and each pouring event moves that
 * amount of liquid into the target container. A closed mouth or the start of a drag ends the
 * state; removal unhooks listeners, hides the view, removes the link and restores rotation.
 */
using Autofac;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.Events;
using VLabGeneralAbility;
using Container = VLabGeneralAbility.Container;

namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// 状态转移，吸收倾倒容器的液体，控制倾倒容器的转移
    /// </summary>
    public class PourAbsorbedState : State
    {

        private struct Config
        {
            public Vector3 pourPointOffset;
            /// <summary>
            /// Per-object offsets keyed by the target's lua id, added on top of pourPointOffset.
            /// </summary>
            public OffesetData[] pourPointOffsetList;
        }

        private struct OffesetData
        {
            public string luaID;
            public Vector3 offset;
        }

        private IActor target;
        private IState link;

        /// <summary>
        /// Offset from the target's position to its bounds corner at max x, max y and center z,
        /// taken once on add.
        /// </summary>
        private Vector3 pouredPointDir;
        /// <summary>
        /// Offset from the owner's position to its bounds corner at min x, max y and center z.
        /// </summary>
        private Vector3 pourPointDir;
        /// <summary>
        /// Owner pose after it was moved beside the target; AdjustTransform starts each call from
        /// it.
        /// </summary>
        private Vector3 orginPosition;
        private Quaternion originRotation;

        private IPourView pourView;

        private Container waterContainer;
        private Container targetWaterContainer;

        private Transform ownerPourNode;
        private Transform targetPouredNode;

        private Config _config;

        public override bool InitConfig(JsonData config)
        {
            _config.pourPointOffset = Vector3.zero;
            object val = owner.GetAttr(ActorAttr.POUR_POINT_OFFSET);
            if (val != null && val is Vector3)
            {
                _config.pourPointOffset = (Vector3) val;
            }

            //每个物品不一样的偏移
            try
            {
                val = owner.GetAttr(ActorAttr.POUR_POINT_OFFSET_LIST);
                if(val != null && val is JsonData)
                {
                    JsonData datas = val as JsonData;
                    // One entry per member of the JSON object. On any read error the whole list is
                    // dropped, and lookups fall back to zero.
                    _config.pourPointOffsetList = new OffesetData[datas.Inst_object.Count];
                    int i = 0;
                    foreach(JsonData data in datas.Inst_object.Values)
                    {
                        _config.pourPointOffsetList[i].luaID = data["luaId"].AsString;
                        _config.pourPointOffsetList[i].offset.x = data["posX"].AsFloat;
                        _config.pourPointOffsetList[i].offset.y = data["posY"].AsFloat;
                        _config.pourPointOffsetList[i].offset.z = data["posZ"].AsFloat;
                        i = i + 1;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PourAbsorbedState InitConfig fail, err = " + e.Message);
                _config.pourPointOffsetList = null;
            }


            return true;
        }

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            // The target is the context's creator rather than its select.
            this.target = context.creator;
            this.link = context.link;
            Bounds targetBounds = Util.CaculateBounds(this.target.gameObject.transform);
            Bounds ownBounds = Util.CaculateBounds(this.owner.gameObject.transform);

            float x = targetBounds.center.x + targetBounds.extents.x;
            float y = targetBounds.center.y + targetBounds.extents.y;
            Vector3 pouredPoint = new Vector3(x, y, targetBounds.center.z);

            x = ownBounds.center.x - ownBounds.extents.x;
            y = ownBounds.center.y + ownBounds.extents.y;
            Vector3 pourPoint = new Vector3(x, y, ownBounds.center.z);
            //注意这个向量在调整时不变
            this.pouredPointDir = pouredPoint - this.target.gameObject.transform.position;
            this.pourPointDir = pourPoint - this.owner.gameObject.transform.position;



            // Puts the owner to the right of the target, offset by both x extents, and lifts it by
            // 0.05. For example, a target at x 0 with extent 0.1 and an owner extent of 0.05 gives
            // x 0.15.
            Vector3 dstPos = this.target.transform.position + new Vector3(targetBounds.extents.x, 0, 0) + new Vector3(0,0.05f,0) + new Vector3(ownBounds.extents.x, 0, 0);
            this.owner.transform.position = dstPos;

            this.orginPosition = this.owner.gameObject.transform.position;
            this.originRotation = this.owner.gameObject.transform.rotation;
            

            // A missing view or a missing container ends the state at once, and the remaining
            // setup is skipped.
            this.pourView = DependencyInjection.Container.ResolveKeyed<IPourView>("PourView");
            if (pourView != null)
            {
                this.pourView.ShowView(owner.gameObject, target.gameObject);
                this.pourView.onChange.AddListener(this.OnViewChange);
            }
            else
            {
                Debug.LogWarning("no found the pour view");
                this.RemoveSelf();
                return;
            }

            this.waterContainer = owner.GetComponent<Container>();
            if(null == waterContainer)
            {
                Debug.LogWarning("no found the water");
                this.RemoveSelf();
                return;
            }

            this.targetWaterContainer = target.GetComponent<Container>();
            if (null == targetWaterContainer)
            {
                Debug.LogWarning("no found the target water");
                this.RemoveSelf();
                return;
            }

            this.waterContainer.onMouthOpen.AddListener(OnMouthOpen);
            this.targetWaterContainer.onMouthOpen.AddListener(OnMouthOpen);
            this.waterContainer.onPouring.AddListener(OnPouring);

            //设置倾倒目标点
            if(this.targetWaterContainer.GetMouth() != null && this.targetWaterContainer.GetBottom() != null)
            {
                this.waterContainer.SetDirpTargetPos(this.targetWaterContainer.GetMouth().transform.position, this.targetWaterContainer.GetBottom().transform.position);
            }
            

            ownerPourNode = this.waterContainer.GetPourTransform();
            targetPouredNode = this.targetWaterContainer.GetPouredTransform();
            // Missing nodes are not fatal: AdjustTransform then pivots on the bounds-based pour
            // point instead.
            if (null == ownerPourNode || null == targetPouredNode)
            {
                Debug.LogWarning("no found poured node or pour node");
            }

            // Applies the starting pose for a view value of 0.
            AdjustTransform(0);
        }

        private void OnPouring(Vector3 pos,float amount) {
            //转移水的逻辑处理
            if(null != waterContainer && null != targetWaterContainer) {
                this.waterContainer.TryTransLiquid(this.targetWaterContainer, amount);
            }
        }

        public override void OnTick()
        {
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
            if (this.link != null)
            {
                this.link.RemoveSelf();
            }

            if (this.pourView != null)
            {
                // RemoveAllListeners clears every listener on the view's onChange, not only this
                // state's.
                this.pourView.onChange.RemoveAllListeners();
                this.pourView.HideView();
            }

            if(null != waterContainer)
            {
                this.waterContainer.onPouring.RemoveListener(OnPouring);
                this.waterContainer.onMouthOpen.RemoveListener(OnMouthOpen);
            }
            
            if (null != targetWaterContainer)
            {
                this.targetWaterContainer.onMouthOpen.RemoveListener(OnMouthOpen);
            }

            // Only rotation is restored; the owner stays at its last position.
            this.owner.gameObject.transform.rotation = this.originRotation;
        }

        public override void OnEvent(string eventName, object eventData)
        {
            if (eventName.Equals("OnBeginDrag"))
            {
                this.RemoveSelf();
            }
        }

        private void OnViewChange(float val)
        {
            this.AdjustTransform(val);
        }

        private void OnMouthOpen(bool flag) {
            if(!flag) {
                RemoveSelf();
            }
        }

        /// <summary>
        /// Sets the owner's pose for view value val, with the tilt angle Mathf.Lerp(0, 135, val),
        /// so 0.5 gives 67.5 degrees. Position blends use val * 10, and Lerp clamps that factor, so
        /// they finish by val 0.1 while the tilt keeps growing. The fallback branch fades the 0.05
        /// lift out and the configured offsets in, then pivots on the bounds-based pour point.
        /// </summary>
        private void AdjustTransform(float val)
        {
            if (null == ownerPourNode || null == targetPouredNode)
            {
                this.owner.gameObject.transform.rotation = this.originRotation;

                //每个模型物品皆不同的偏移
                String luaID = target.GetLuaId();
                Vector3 offsetAdjust = _config.pourPointOffset + GetOffsetByLuaId(luaID);
                
                //目标偏移位置搞定
                offsetAdjust += GetTargetOffset();

                Vector3 pourPoint = this.target.gameObject.transform.position + this.pouredPointDir;
                pourPoint += Vector3.Lerp(new Vector3(0, 0.05f, 0), Vector3.zero, val * 10);
                pourPoint += Vector3.Lerp(Vector3.zero, offsetAdjust, val * 10);
                // Subtracting pourPointDir puts the owner's pour corner on pourPoint before
                // rotating about the z axis through that point.
                this.owner.gameObject.transform.position = pourPoint - this.pourPointDir;
                this.owner.gameObject.transform.RotateAround(pourPoint, new Vector3(0, 0, 1), Mathf.Lerp(0, 135, val));
                return;
            }

            // Resetting to the stored pose makes the result depend only on val, not on earlier
            // calls.
            this.owner.gameObject.transform.rotation = this.originRotation;
            this.owner.gameObject.transform.position = this.orginPosition;
            Vector3 pos = Vector3.Lerp(this.ownerPourNode.position, this.targetPouredNode.position, val*10);
            this.owner.gameObject.transform.RotateAround(pos, new Vector3(0,0,1), Mathf.Lerp(0,135,val));
            // The owner is shifted so its pour node lands on pos; for example, val 0.05 puts pos
            // halfway between the two nodes.
            Vector3 delta = this.owner.gameObject.transform.position - this.ownerPourNode.position;
            this.owner.gameObject.transform.position = pos + delta;
        }

        //根据lua的Id得到不同物体的对应偏移
        private Vector3 GetOffsetByLuaId(string luaId)
        {
            if(null == _config.pourPointOffsetList || _config.pourPointOffsetList.Length==0)
            {
                return Vector3.zero;
            }

            foreach(OffesetData data in _config.pourPointOffsetList)
            {
                if(data.luaID.Equals(luaId))
                {
                    return data.offset;
                }
            }

            return Vector3.zero;
        }

        //目标物体
        private Vector3 GetTargetOffset()
        {
            // Extra offset read from the target's POURED_POINT_OFFSET attribute, or zero when it
            // has none.
            Vector3? target_offset = this.target.GetAttrAsVector3(ActorAttr.POURED_POINT_OFFSET);
            if (target_offset.HasValue)
            {
                return target_offset.Value;
            }
               
            else
                return Vector3.zero;
        }
    }
}
