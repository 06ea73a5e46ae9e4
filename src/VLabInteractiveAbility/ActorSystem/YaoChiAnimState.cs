/*
 * Runs one scoop or pour with a spoon as a state on the spoon actor. OnAdd reads the selected
 * container's mouth and bottom positions and builds DOTween sequences; the container's scoop
 * motion type chooses which. Partway through, OnStepComplete moves solid between the spoon's
 * container and the target, with the direction set by the creator's ScoopUpState or ScoopDownState
 * and by InputType. At the end OnComplete sends finish events, clears the target's ScoopedState
 * and removes this state. UICloseEvent, bound to the spoon's UI close, later corrects the moved
 * amount to the weight the user chose.
 */
using VLabGeneralAbility;
using UnityEngine;
using DG.Tweening;
using static VLabGeneralAbility.Util;

namespace VLabInteractiveAbility.ActorSystem
{
    class YaoChiAnimState : State
    {
        //药品重量
        private float _drugWeight = 0.0f;
        //旋转动作
        private RotateAroundAction _action;

        //第一个序列
        private Sequence seq1;
        //第二个序列
        private Sequence seq2;
        //选中的Actor容器
        private IActor hitActor;
        //创建的Actor容器
        private IActor _actor;
        //要输出的对象
        private SpoonCtrl _spoon;
        //目标容器
        private Container targetContainer;
        //自身容器
        private Container ownerContainer;

        //检查输入对象
        private int InputType = 0;
        //初始化
        public override void OnAdd(Context context)
        {
            // The base setup runs before the context and the owning actor are read below.
            base.OnAdd(context);
            // hitActor is the selected container actor; _actor is the creator, whose ScoopUpState
            // or ScoopDownState later decides the direction of transfer and which finish event is
            // sent.
            this.hitActor = context.select;
            this._actor = context.creator;
            //用法：先获取选中的容器与自身容器，teransform获取量勺子手柄的位置和长短，获取两个容器的坐标和长宽信息，再进行勺子的移动与倾斜等动画，容器中添加state，操作容器
            if (hitActor == null)
            {
                UnityEngine.Debug.LogWarning("YaoChiAnimState, no found hitActor");
                // Every early exit here comes before ScoopedState is added or any tween is built,
                // so removing the state is all that is needed.
                this.RemoveSelf();
                return;
            }

            var container = hitActor.GetComponent<Container>();
            if (null == container)
            {
                Debug.LogWarning("YaoChiAnimState, no found container ablity");
                this.RemoveSelf();
                return;
            }

            Bounds hitBounds = Util.CaculateBounds(hitActor.transform);
            // ownerBounds.extents.x, half the spoon's width along x, is used below as a sideways
            // offset from the mouth and as a height offset above the bottom.
            Bounds ownerBounds = Util.CaculateBounds(owner.transform);
            // Both points are nullable, and the state gives up unless the container reports both
            // of them.
            Vector3? mouthPos = container.GetMouthPos();
            Vector3? bottomPos = container.GetBottomPos();

            if (!mouthPos.HasValue || !bottomPos.HasValue)
            {
                Debug.LogWarning("YaoChiAnimState, no found mouth or bottom");
                this.RemoveSelf();
                return;
            }

            // Listeners are cleared before UICloseEvent is added, so only this state reacts when
            // the spoon's UI closes.
            _spoon = owner.GetComponent<SpoonCtrl>();

            //取消委托绑定
            _spoon.OnUIClose.RemoveAllListeners();
            //委托绑定事件
            _spoon.OnUIClose.AddListener(UICloseEvent);


            //获取取料动作类型
            int motionType = container.TryGetScoopMotionType();

            //给选中的Container添加防干扰状态
            hitActor.AddState("ScoopedState", null);
            //创建序列
            seq1 = DOTween.Sequence();
            // The rotate action is created for every motion type because OnTick calls its Update
            // each tick, though only motion type 0 plays it.
            _action = new RotateAroundAction();

            //试管/量筒
            if (motionType == 0)
            {
                // Type 0 has three stages: seq1 moves the spoon beside the mouth, its completion
                // plays a 90 degree turn about z, and the turn's completion builds seq2 to lower,
                // mix and lift.
                InputType = 0;
                // Example: mouth (1, 2, 0) and extents.x 0.05 give a target of (1.05, 2.04, 0),
                // reached in 0.2 s.
                seq1.Append(owner.gameObject.transform.DOMove(new Vector3(mouthPos.Value.x + ownerBounds.extents.x, mouthPos.Value.y + 0.04f, mouthPos.Value.z), 0.2f));
                seq1.OnComplete(() =>
                {
                    // Bounds are measured again because the spoon has just moved; topPos is the
                    // bounds' left edge at center height, used as the turning pivot.
                    Bounds bound = Util.CaculateBounds(owner.transform);
                    Vector3 topPos = bound.center - new Vector3(bound.extents.x, 0);

                    // The turn is set to 1 s on the spoon transform, about axis (0,0,1) through
                    // topPos, by 90.
                    _action.SetMaxTime(1f).SetOption(owner.transform).SetOption(topPos, new Vector3(0, 0, 1), 90);
                    _action.Play();
                });
                _action.onComplete.AddListener(() =>
                {
                    //创建序列
                    seq2 = DOTween.Sequence();
                    // In DOTween, Join starts a tween at the start time of the last added item, so
                    // each interval followed by a Join runs alongside it. Here the 0.5 s wait and
                    // the 0.5 s move both span 0 to 0.5 s, and each later interval and joined
                    // tween begins after the one before ends.
                    seq2.AppendInterval(0.5f);
                    // The height is the mouth-bottom midpoint plus the half-width: mouth.y 2,
                    // bottom.y 1.6 and extents 0.05 give 1.85.
                    seq2.Join(owner.gameObject.transform.DOMove(new Vector3(bottomPos.Value.x, (mouthPos.Value.y + bottomPos.Value.y) / 2 + ownerBounds.extents.x, mouthPos.Value.z), 0.5f));//旋转中点
                    seq2.AppendInterval(0.1f);
                    // Mixing runs only when this component is present, CheckContainerBlend is true
                    // and the creator is not in ScoopDownState.
                    var yaoPinBlendData = owner.gameObject.GetComponent<IYaoPinBlend>();
                    if (yaoPinBlendData != null && yaoPinBlendData.CheckContainerBlend() && !_actor.HasState("ScoopDownState"))
                    {
                        float RotateValue = yaoPinBlendData.GetContainerBlendRadius();
                        // A radius of exactly 0 picks the flipping stir; any other value shakes
                        // the spoon sideways by that radius.
                        if (RotateValue == 0.0f)
                        {
                            seq2.Join(owner.transform.DOMove(new Vector3(bottomPos.Value.x, bottomPos.Value.y + ownerBounds.extents.x, mouthPos.Value.z), 0.25f));
                            seq2.AppendInterval(0.1f);
                            // localRotation is read while the sequence is being built, not during
                            // playback, so the 180, 360 and return turns are all relative to the
                            // spoon's rotation when the rotate action finished.
                            seq2.Join(owner.transform.DOLocalRotateQuaternion(owner.transform.localRotation * Quaternion.Euler(180.0f, 0.0f, 0.0f), 0.25f));
                            seq2.AppendInterval(0.1f);
                            seq2.Join(owner.transform.DOLocalRotateQuaternion(owner.transform.localRotation * Quaternion.Euler(360.0f, 0.0f, 0.0f), 0.25f));
                            seq2.AppendInterval(0.1f);

                            seq2.Join(owner.transform.DOLocalRotateQuaternion(owner.transform.localRotation, 0.25f));
                            seq2.AppendInterval(0.1f);
                            seq2.AppendCallback(() =>
                            {
                                // ContainerBlend runs as a callback after the stirring motion
                                // ends.
                                yaoPinBlendData.ContainerBlend();
                            });
                            seq2.AppendInterval(0.1f);
                            seq2.Join(owner.gameObject.transform.DOMove(new Vector3(bottomPos.Value.x, (mouthPos.Value.y + bottomPos.Value.y) / 2 + ownerBounds.extents.x, mouthPos.Value.z), 0.25f));//旋转中点
                            seq2.AppendInterval(0.1f);
                        }
                        else
                        {
                            // Example: radius 0.02 moves the spoon to bottom.x + 0.02, then
                            // bottom.x - 0.02, twice over, each move taking 0.25 s.
                            seq2.Join(owner.transform.DOMove(new Vector3(bottomPos.Value.x, bottomPos.Value.y + ownerBounds.extents.x, mouthPos.Value.z) + new Vector3(RotateValue, 0, 0), 0.25f));
                            seq2.AppendInterval(0.1f);
                            seq2.Join(owner.transform.DOMove(new Vector3(bottomPos.Value.x, bottomPos.Value.y + ownerBounds.extents.x, mouthPos.Value.z) + new Vector3(-RotateValue, 0, 0), 0.25f));
                            seq2.AppendInterval(0.1f);
                            seq2.Join(owner.transform.DOMove(new Vector3(bottomPos.Value.x, bottomPos.Value.y + ownerBounds.extents.x, mouthPos.Value.z) + new Vector3(RotateValue, 0, 0), 0.25f));
                            seq2.AppendInterval(0.1f);
                            seq2.Join(owner.transform.DOMove(new Vector3(bottomPos.Value.x, bottomPos.Value.y + ownerBounds.extents.x, mouthPos.Value.z) + new Vector3(-RotateValue, 0, 0), 0.25f));
                            seq2.AppendInterval(0.1f);
                            seq2.AppendCallback(() =>
                            {
                                yaoPinBlendData.ContainerBlend();
                            });
                            seq2.AppendInterval(0.1f);
                            // This rise takes 0.5 s, where the flipping branch takes 0.25 s.
                            seq2.Join(owner.gameObject.transform.DOMove(new Vector3(bottomPos.Value.x, (mouthPos.Value.y + bottomPos.Value.y) / 2 + ownerBounds.extents.x, mouthPos.Value.z), 0.5f));//旋转中点
                            seq2.AppendInterval(0.1f);
                        }




                    }
                    // The transfer happens here, after any mixing and before the spoon rises to
                    // the mouth.
                    seq2.AppendCallback(OnStepComplete);
                    seq2.AppendInterval(0.1f);
                    seq2.Join(this.owner.gameObject.transform.DOMove(new Vector3(bottomPos.Value.x, mouthPos.Value.y, mouthPos.Value.z), 0.5f));
                    seq2.AppendInterval(0.1f);
                    // This and the next tween join the same 0.1 s interval, so the rotation resets
                    // while the spoon returns beside the mouth over 1 s.
                    seq2.Join(this.owner.gameObject.transform.DOLocalRotate(new Vector3(0, 0, 0), 1.0f, RotateMode.Fast));
                    seq2.Join(owner.gameObject.transform.DOMove(new Vector3(mouthPos.Value.x + ownerBounds.extents.x, mouthPos.Value.y + 0.04f, mouthPos.Value.z), 1f));
                    // OnComplete ends the whole state once seq2 finishes.
                    seq2.OnComplete(OnComplete);

                });

            }
            //3d10
            else if (motionType == 1)
            {
                // Type 1 tilts the spoon along the container's mouth-to-bottom axis and starts at
                // the mouth.
                InputType = 0;
                Vector3 fromPos = Vector3.zero;
                Vector3 toPos = Vector3.zero;

                fromPos = mouthPos.Value;
                toPos = bottomPos.Value;

                // toV3 is the container's axis; fromV3 is its flat projection, used for the yaw.
                Vector3 toV3 = toPos - fromPos;
                Vector3 fromV3 = new Vector3(toV3.x, 0, toV3.z);

                // The yaw is the Acos angle between the flat axis and the spoon's left, from 0 to
                // 180. A vertical axis gives a zero projection, and the angle then comes out as
                // 90.
                Vector3 nextTo = -owner.gameObject.transform.right;
                float angle = Mathf.Acos(Vector3.Dot(fromV3.normalized, nextTo.normalized)) * Mathf.Rad2Deg;
                // angle2 becomes the axis's tilt from the horizontal: an axis pointing straight
                // down gives Acos(-1) = 180, then 90; one 45 degrees below horizontal gives 135,
                // then 45.
                float angle2 = Mathf.Acos(Vector3.Dot(toV3.normalized, Vector3.up)) * Mathf.Rad2Deg;
                //如果角度大于90度就反方向计算
                if (angle2 > 90)
                {
                    angle2 = angle2 - 90;
                }
                else
                {
                    angle2 = 90 - angle2;
                }

                // The y sign of the cross product tells which side the axis lies on, and it flips
                // the yaw for the rotation below.
                if (Vector3.Cross(fromV3, nextTo).y > 0)
                {
                    angle = -angle;
                }
                Vector3 lookV = Vector3.Cross(toV3, Vector3.up);

                // The bottom lies above the mouth, so the tilt is flipped.
                if (toV3.y > 0)
                {
                    angle2 = -angle2;
                }
                //旋转
                seq1.Append(owner.gameObject.transform.DOMove(fromPos, 0.2f));
                seq1.AppendInterval(0.1f);
                // Turns the spoon to the computed yaw and tilt over 0.5 s.
                seq1.Join(owner.gameObject.transform.DOLocalRotate(new Vector3(0, angle, angle2), 0.5f,
                    RotateMode.Fast));
                //位移
                seq1.AppendInterval(0.1f);
                // Moves the spoon to the midpoint between mouth and bottom.
                seq1.Join(owner.gameObject.transform.DOMove((fromPos + toPos) / 2, 1.0f));
                //容器朝向
                seq1.AppendInterval(0.1f);
                // Turns the spoon upside down about x on top of the tilt.
                seq1.Join(owner.gameObject.transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, angle, angle2)) * Quaternion.Euler(180, 0, 0), 1f));
                seq1.AppendInterval(0.1f);
                // The transfer happens here, while the spoon is inside and turned over.
                seq1.AppendCallback(OnStepComplete);
                seq1.AppendInterval(0.1f);
                //翻转容器
                seq1.Join(owner.gameObject.transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, angle, angle2)) * Quaternion.Euler(360, 0, 0), 1f));
                seq1.AppendInterval(0.1f);
                //复位
                seq1.Join(owner.gameObject.transform.DOMove(fromPos, 1f));
                seq1.AppendInterval(0.1f);
                // Runs after the joined 1 s move back to fromPos, putting the rotation back to
                // zero.
                seq1.Join(owner.gameObject.transform.DOLocalRotate(new Vector3(0, 0, 0), 1f, RotateMode.Fast));
                // OnComplete ends the state once seq1 finishes.
                seq1.OnComplete(OnComplete);


            }
            //试剂瓶
            else if (motionType == 2)
            {

                // Type 2 starts at whichever end of the container is nearer to the spoon's current
                // position.
                Vector3 fromPos = Vector3.zero;
                Vector3 toPos = Vector3.zero;
                Vector3 nowPos = owner.gameObject.transform.position;

                var mouth = Vector3.Distance(nowPos, mouthPos.Value);
                var bottom = Vector3.Distance(nowPos, bottomPos.Value);

                Vector3 nextTo = -owner.gameObject.transform.right;
                // Example: 0.3 to the mouth and 0.1 to the bottom means the spoon starts at the
                // bottom and InputType is 1.
                if (mouth > bottom)
                {
                    fromPos = bottomPos.Value;
                    toPos = mouthPos.Value;
                    // InputType 1 makes a ScoopDown transfer use CurveType_2 instead of
                    // CurveType_1.
                    InputType = 1;
                }
                else
                {
                    fromPos = mouthPos.Value;
                    toPos = bottomPos.Value;
                    InputType = 0;
                }

                Vector3 toV3 = toPos - fromPos;
                Vector3 fromV3 = new Vector3(toV3.x, 0, toV3.z);

                // Same yaw and tilt calculation as type 1, using the direction chosen above.
                float angle = Mathf.Acos(Vector3.Dot(fromV3.normalized, nextTo.normalized)) * Mathf.Rad2Deg;
                float angle2 = Mathf.Acos(Vector3.Dot(toV3.normalized, Vector3.up)) * Mathf.Rad2Deg;
                //如果角度大于90度就反方向计算
                if (angle2 > 90)
                {
                    angle2 = angle2 - 90;
                }
                else
                {
                    angle2 = 90 - angle2;
                }

                if (Vector3.Cross(fromV3, nextTo).y > 0)
                {
                    angle = -angle;
                }
                Vector3 lookV = Vector3.Cross(toV3, Vector3.up);

                if (toV3.y > 0)
                {
                    angle2 = -angle2;
                }
                //位移
                seq1.Append(owner.gameObject.transform.DOMove(fromPos, 0.2f));
                //旋转
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOLocalRotate(new Vector3(0, angle, angle2), 0.5f,
                    RotateMode.Fast));
                //位移
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOMove((fromPos + toPos) / 2, 1.0f));
                //容器朝向
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, angle, angle2)) * Quaternion.Euler(180, 0, 0), 1f));
                //帧回调
                seq1.AppendInterval(0.1f);
                // The transfer callback comes at the same point in the motion as in type 1.
                seq1.AppendCallback(OnStepComplete);
                //翻转容器
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, angle, angle2)) * Quaternion.Euler(360, 0, 0), 1f));
                seq1.AppendInterval(0.1f);
                //复位
                seq1.Join(owner.gameObject.transform.DOMove(fromPos, 1f));
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOLocalRotate(new Vector3(0, 0, 0), 1f, RotateMode.Fast));
                // OnComplete ends the state once seq1 finishes.
                seq1.OnComplete(OnComplete);
            }
            else if (motionType == 3)
            {
                //材料取出模式
                InputType = 1;
                // Type 3 always goes from bottom to mouth and sets InputType to 1 for the transfer
                // curve.
                Vector3 fromPos = Vector3.zero;
                Vector3 toPos = Vector3.zero;

                fromPos = bottomPos.Value;
                toPos = mouthPos.Value;

                Vector3 toV3 = toPos - fromPos;
                Vector3 fromV3 = new Vector3(toV3.x, 0, toV3.z);

                Vector3 nextTo = -owner.gameObject.transform.right;
                float angle = Mathf.Acos(Vector3.Dot(fromV3.normalized, nextTo.normalized)) * Mathf.Rad2Deg;
                float angle2 = Mathf.Acos(Vector3.Dot(toV3.normalized, Vector3.up)) * Mathf.Rad2Deg;
                //如果角度大于90度就反方向计算
                if (angle2 > 90)
                {
                    angle2 = angle2 - 90;
                }
                else
                {
                    angle2 = 90 - angle2;
                }

                if (Vector3.Cross(fromV3, nextTo).y > 0)
                {
                    angle = -angle;
                }
                Vector3 lookV = Vector3.Cross(toV3, Vector3.up);

                if (toV3.y > 0)
                {
                    angle2 = -angle2;
                }
                //旋转
                seq1.Append(owner.gameObject.transform.DOMove(fromPos, 0.2f));
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOLocalRotate(new Vector3(0, angle, angle2), 0.5f,
                    RotateMode.Fast));
                //位移
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOMove((fromPos + toPos) / 2, 1.0f));
                //容器朝向
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, angle, angle2)) * Quaternion.Euler(180, 0, 0), 1f));
                seq1.AppendInterval(0.1f);
                seq1.AppendCallback(OnStepComplete);
                //翻转容器
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, angle, angle2)) * Quaternion.Euler(360, 0, 0), 1f));
                seq1.AppendInterval(0.1f);
                //复位
                seq1.Join(owner.gameObject.transform.DOMove(fromPos, 1f));
                seq1.AppendInterval(0.1f);
                seq1.Join(owner.gameObject.transform.DOLocalRotate(new Vector3(0, 0, 0), 1f, RotateMode.Fast));
                // OnComplete ends the state once seq1 finishes.
                seq1.OnComplete(OnComplete);

            }

        }

        //销毁
        public override void OnRemove(Context context)
        {
            // Adds no cleanup of its own beyond the base call.
            base.OnRemove(context);
        }

        //动作执行到容器回调
        public void OnStepComplete()
        {
            // REACHBOTTOM carries the target's lua object id.
            var luaObjID = hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
            _actor.EmitEvent(ActorEvent.REACHBOTTOM, luaObjID);

            var yaochiUIData = owner.GetComponent<SpoonCtrl>();
            // The weight is read from the spoon's UI at this moment and kept for UICloseEvent to
            // compare against.
            _drugWeight = yaochiUIData.GetPowderValue();


            // Both containers are looked up again here and stored in fields that UICloseEvent also
            // overwrites.
            targetContainer = hitActor.GetComponent<Container>();
            if (null == targetContainer)
            {
                Debug.LogWarning("no found the targetContainer");
                return;
            }
            ownerContainer = owner.GetComponent<Container>();
            if (null == ownerContainer)
            {
                Debug.LogWarning("no found the ownerContainer");
                return;
            }

            // ScoopUp calls TryTransSolid on the target with the spoon's container as argument;
            // ScoopDown does the reverse. If the creator is in neither state, nothing moves.
            if (_actor.HasState("ScoopUpState"))
            {
                targetContainer.TryTransSolid(ownerContainer, this._drugWeight, CurveType.CurveType_1);
            }
            else if (_actor.HasState("ScoopDownState"))
            {
                if (InputType == 0)
                {
                    ownerContainer.TryTransSolid(targetContainer, this._drugWeight, CurveType.CurveType_1);
                }
                else if (InputType == 1)
                {
                    ownerContainer.TryTransSolid(targetContainer, this._drugWeight, CurveType.CurveType_2);
                }
                // After a ScoopDown, the spinner is reset to max 10, value 5, step 0.1.
                yaochiUIData._spinF.Max = 10.0f;
                yaochiUIData._spinF.Value = 5.0f;
                yaochiUIData._spinF.Step = 0.1f;
                this.owner.EmitEvent("DrugValue", this._drugWeight);
            }

        }

        //动作完成回调
        public void OnComplete()
        {
            // The ids are of the creator actor and the selected container.
            var selfLuaObjID = _actor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
            var luaObjID = hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
            //取料
            if (_actor.HasState("ScoopUpState"))
            {
                _spoon.PickUp = true;
                _actor.EmitEvent(ActorEvent.FINISHSCOOPUP, luaObjID);
                var scoopComp = hitActor.GetComponent<ContainerScoopComponent>();
                // Unity's bool check on the component is false when it is missing or destroyed.
                if (scoopComp)
                {
                    scoopComp.ContainerFinishScoop(selfLuaObjID);
                }

            }
            else
            {
                _spoon.PickUp = false;
                _actor.EmitEvent(ActorEvent.FINISHSCOOPDOWN, luaObjID);
                var placeComp = hitActor.GetComponent<ContainerPlaceComponent>();
                if (placeComp)
                {
                    placeComp.ContainerFinishPlace(selfLuaObjID);
                }
            }
            //移除防干扰的状态
            hitActor.RemoveState("ScoopedState", null);
            // The state removes itself last, once both finish events and ScoopedState have been
            // handled.
            this.RemoveSelf();

        }
        //每帧更新
        public override void OnTick()
        {
            // Advances the rotate action on every tick, whatever the motion type.
            _action.Update();
        }

        //获取角度
        private float GetAngle(Vector3 from, Vector3 to)
        {
            // Returns 0 to 360 by the sign of the cross product's z: from (1,0,0) to (0,1,0) gives
            // 90, and to (0,-1,0) gives 270.
            if (Vector3.Cross(from, to).z > 0)
            {
                return Vector3.Angle(from, to);
            }
            else
            {
                return 360 - Vector3.Angle(from, to);
            }


        }

      

        /// <summary>
        /// Takes the weight chosen in the UI and moves only the difference from the last recorded
        /// weight.
        /// </summary>
        public void UICloseEvent(float value)
        {
            targetContainer = hitActor.GetComponent<Container>();
            if (null == targetContainer)
            {
                Debug.LogWarning("no found the targetContainer");
                return;
            }
            ownerContainer = owner.GetComponent<Container>();
            if (null == ownerContainer)
            {
                Debug.LogWarning("no found the ownerContainer");
                return;
            }
            // The values are compared exactly, so equal weights move nothing.
            if (value < this._drugWeight)
            {
                // Example: recorded 2 and chosen 1.5 calls TryTransSolid on the spoon's container
                // with the target and 0.5.
                ownerContainer.TryTransSolid(targetContainer, this._drugWeight - value, CurveType.CurveType_1);
            }
            else if (value > this._drugWeight)
            {
                targetContainer.TryTransSolid(ownerContainer, value - this._drugWeight, CurveType.CurveType_1);
            }
            // The new weight becomes the base for the next UI close.
            this._drugWeight = value;
            // A weight of exactly 0 clears ScoopUpState, checked here on the owner, and resets the
            // spinner to max 10, value 5.
            if (value == 0)
            {
                if (owner.HasState("ScoopUpState"))
                {
                    owner.RemoveState("ScoopUpState", null);
                    _spoon._spinF.Max = 10.0f;
                    _spoon._spinF.Value = 5.0f;
                }


            }
            // DrugValue is sent with the chosen weight even when nothing was moved.
            this.owner.EmitEvent("DrugValue", value);
        }

    }
}
