/*
 * Pours from the owner container onto the selected target. OnAdd first gives the target the
 * configured washed state, linked back to this state. If the owner has a Container, three stages
 * follow: a 0.2 s move that puts the owner's upper-left point on the target's top center, a tilt
 * by RotateAroundAction that OnTick advances, and a 2 s pour. The owner then uprights and moves
 * beside the target, and OnCompolete removes this state.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem {
    public class WashState : State
    {
        struct ConfigData
        {
            public int washdedStateId;
            public int wipedStateId;
        }

        private IState link;
        private IActor target;
        private ConfigData _config;
        private RotateAroundAction _action;
        private Sequence seq1;
        private Sequence seq2;
        private Sequence seq3;

        public override bool InitConfig(JsonData config)
        {
            _config.washdedStateId = config["washdedStateId"].AsInt;
            _config.wipedStateId = config["wipedStateId"].AsInt;
            return true;
        }

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            target = context.select;
            // WashedState reads creator and link, so it knows the washer and can remove this state
            // when it ends.
            context.creator = owner;
            context.link = this;
            link = target.AddState(_config.washdedStateId, context);

            Container container = owner.GetComponent<Container>();
            
            if (null == container)
            {
                Debug.LogWarning("WashState, no found container");
                RemoveSelf();
                return;
            }

            owner.transform.rotation = new Quaternion();
            // Rotation is reset first so both bounds are measured upright, the pose seq3 returns
            // to.
            Bounds targetBound = Util.CaculateBounds(target.transform);
            Bounds ownerBound = Util.CaculateBounds(owner.transform);

            Vector3 pouredPoint = targetBound.center + new Vector3(0, targetBound.extents.y);
            Vector3 srcPoint = ownerBound.center + new Vector3(-ownerBound.extents.x, ownerBound.extents.y);

            ///注意使用世界坐标，容器迁移后需更改位置
            Vector3 offset = srcPoint - owner.transform.position;
            // endMove places the pivot so srcPoint lands on pouredPoint. Example: offset
            // (-0.2,1,0) and pouredPoint (1,0.4,0) give endMove (1.2,-0.6,0).
            Vector3 endMove = pouredPoint - offset;
            // Rest spot, half the owner's width plus 0.05 left of the target's lower-left point.
            Vector3 endPos = targetBound.center + new Vector3(-targetBound.extents.x, -targetBound.extents.y) + new Vector3(-ownerBound.extents.x - 0.05f, 0);

            seq1 = DOTween.Sequence();  
            _action = new RotateAroundAction();
            seq1.Append(owner.transform.DOMove(endMove, 0.2f));
            ///开始移动
            seq1.OnComplete(()=> {   
                ///参数顺序：容器gameOjbect,从还是流出点,注水方向,倾斜角度
                _action
                .SetMaxTime(1)
              .SetOption(owner.transform)
              .SetOption(pouredPoint, new Vector3(0, 0, 1), 45)
                .Play();  
            });

            ///到达倾斜角度
            _action.onComplete.AddListener(() => {
                // Runs when the tilt finishes: an empty 2 s interval calls OnPouring on every
                // update, then seq3 uprights the owner in 0.2 s and moves it in 1 s.
                seq2 = DOTween.Sequence();
                seq2.AppendInterval(2);
                ///倾倒水
                seq2.OnUpdate(OnPouring);
                seq2.OnComplete(() => {
                    seq3 = DOTween.Sequence();
                    seq3.Append(owner.transform.DORotateQuaternion(new Quaternion(), 0.2f));
                    seq3.Append(owner.transform.DOMove(endPos, 1));
                    ///返回移动
                    seq3.OnComplete(OnCompolete);
                });
            }); 
        }

        public override void OnTick()
        {
            // The rotate action is not a tween, so it advances only when ticked here.
            _action.Update();
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
            
            if(link != null)
            {
                link.RemoveSelf();
            }
            
            // Stops any running stage so tweens no longer move the owner; later stages stay null
            // until earlier ones complete.
            if (null != seq1)
            seq1.Kill();
            
            if (null != seq2)
            seq2.Kill();

            if (null != seq3)
            seq3.Kill();
        }

        ///脏物容器倾倒水
        public void OnPouring()
        {
            Container container = owner.GetComponent<Container>();
            container.PourWater();

            ///如果目标清洁对象为容器，操作清洁容器
            if(target.HasTag(ActorTag.WASHED_CONTAINER))
            {
                Container clearContainer = target.GetComponent<Container>();
            }
        }

        ///动画完成后
        public void OnCompolete()
        {
            // The wiped state gets a null context and is added only to targets tagged
            // WASHED_OBJECT.
            RemoveSelf();
            if (target.HasTag(ActorTag.WASHED_OBJECT))
            {
                target.AddState(_config.wipedStateId, null);
            }
        }

    }

   
}
