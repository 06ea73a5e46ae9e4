/*
 * Drives a rubbing tool from controller grip moves. BeginMove adds the rub highlight state unless
 * HighLightCheckerState is present, each Moving event runs Detect, and EndMove clears the checker
 * state and runs TryRubTask. Detect casts a box around the tool's bounds and takes, through Pick,
 * the first RUBBED_OBJECT actor other than the tool itself. If that actor's container type differs
 * from the tool's RUB_TYPE, HighLightCheckerState is removed.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 研杵的组件
    /// </summary>
    [ActorComponent]
    public class RubComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;

        private void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();

            SRInputInteractiveLib.ISRMoveComponent _rightMoveController = SRInputPerformanceLib.SRPerformanceFacade.GetPerformance<SRInputInteractiveLib.ISRMoveComponent>(gameObject);

            _rightMoveController.SetCallBack("mastercontrol0", (info) => {
                // 按下
                if ("BeginMove" == info.m_strType)
                {
                    OnBeginDrag(null);
                }
                else if ("EndMove" == info.m_strType)
                {
                    OnEndDrag(null);
                }
                else if ("Moving" == info.m_strType)
                {
                    OnDrag(null);
                }
            });
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_actorCom.actor.HasState("HighLightCheckerState"))
            {
                _actorCom.actor.AddState(StateId.RUB_HIGHTLIGHT_STATE);
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            _actorCom.actor.RemoveState("HighLightCheckerState");
            _actorCom.actor.DoTask(new ActorSystem.TryRubTask());
        }

        /// <summary>
        /// 检查研磨物是否能高亮(研捧和研杵)
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            Detect();
        }

        /// <summary>
        /// 检查研磨物
        /// </summary>
        void Detect()
        {
            Bounds bounds = Util.CaculateBounds(this.gameObject.transform);
            // Each half-extent grows by 0.03, which is 0.06 per axis, so objects just touching the
            // tool are caught too.
            bounds.extents += new Vector3(0.03f, 0.03f, 0.03f);
            // With a cast distance of 0 the box does not sweep. The hits are the colliders it
            // already overlaps.
            RaycastHit[] hits = Physics.BoxCastAll(bounds.center, bounds.extents, Vector3.right, new Quaternion(), 0);

            // The tool's own id is passed in so its own colliders are skipped.
            ActorSystem.IActor actor = Pick(hits, _actorCom.actor.GetId());
            if (actor != null)
            {
                //获取被研物的类型，类型不同则取消高亮
                RubHelpCtrl rubctrl = actor.GetComponent<RubHelpCtrl>();
                // A missing RubHelpCtrl or a missing RUB_TYPE only logs a warning and leaves the
                // highlight as it is.
                if (null == rubctrl)
                {
                    Debug.LogWarning(string.Format("无法获得目标物体的RubHelpCtrl组件"));
                    return;
                }
                int type = rubctrl.GetContainerType();
                object rubTypeAttr = _actorCom.actor.GetAttr(ActorAttr.RUB_TYPE);
                if (rubTypeAttr == null)
                {
                    Debug.LogWarning(string.Format("请配置RUB_TYPE"));
                    return;
                }
                // RUB_TYPE is unboxed as double and truncated to int, e.g. 2.0 becomes 2, and then
                // compared with GetContainerType().
                int mytype = (int)(double)rubTypeAttr;
                // A mismatch only removes the checker state. A match leaves it unchanged.
                if (type != mytype)
                {
                    if (_actorCom.actor.HasState("HighLightCheckerState"))
                    {
                        _actorCom.actor.RemoveState("HighLightCheckerState");
                    }
                }
            }
        }
        /// <summary>
        /// 挑选出能研钵类的物体（可能能被研，也有可能不能被研的那一类。区分在于RUB_TYPE不同）
        /// </summary>
        /// <param name="hits"></param>
        /// <param name="ignore"></param>
        /// <returns></returns>
        ActorSystem.IActor Pick(RaycastHit[] hits, int ignore)
        {
            // Returns the first hit, in BoxCastAll order, whose actor carries RUBBED_OBJECT and is
            // not the ignored id. Colliders without an actor are skipped, and null comes back if
            // nothing matches.
            foreach (RaycastHit hit in hits)
            {
                ActorSystem.IActor actor = ActorSystem.InteractAbilitySystem.GetActorByCollider(hit.collider);
                if (actor == null)
                { continue; }
                if (actor.GetId() == ignore)
                {
                    continue;
                }

                if (actor.HasTag(ActorTag.RUBBED_OBJECT))
                {
                    return actor;
                }
            }
            return null;
        }
    }
}
