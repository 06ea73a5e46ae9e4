/*
 * Makes an object a movable child that searches for ParentAdsorb containers and attaches to one.
 * Each Init overload adds one detection strategy (VIEW, DISTANCE or SURFACE) to adsorbTypes, built
 * by the factory. While a move is in progress, a coroutine polls every strategy at detectFrequency
 * intervals and reports preview (preadsorb) hits and misses to the parent. When the move ends, the
 * child commits to the first parent a strategy returns. The size parameters of the VIEW and
 * DISTANCE strategies are stored unscaled and multiplied by the SuoFangBiLi setting value, both
 * when first applied and whenever that setting changes.
 */
using Autofac;
using RalvoRo.LabFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VLabInteractiveAbility;
using VLabInteractiveAbility.ActorSystem;
using static VLabGeneralAbility.Adsorb.AdsorbObj;
using static VLabGeneralAbility.Adsorb.ParentAdsorb;

namespace VLabGeneralAbility.Adsorb
{
    public class ChildAdsorb : AdsorbObj
    {
        /// <summary>
        /// Set only by Adsorb and cleared by DisadsorbEnd; together with curType it records the
        /// current attachment.
        /// </summary>
        public ParentAdsorb parent = null;
        private bool detecting = false;
        private AdsorbObj.AdsorbType curType = AdsorbObj.AdsorbType.NONE;
        private int ghostMatIndex = 0;

        /// <summary>
        /// Kept unscaled so OnGlobalUISettingChange can rescale from the original values; the box
        /// and sphere setters both write viewBoxCenter.
        /// </summary>
        private Vector3 viewBoxCenter = Vector3.zero;

        private Vector3 viewBoxSize = Vector3.zero;
        private float viewSphereRadius = 0;

        private Vector3 distanceCenter = Vector3.zero;
        private float distanceRadius = 0;

        private Transform hostObj;

        public int GHostMatIndex { get => ghostMatIndex; }
        public Transform HostObj { get => hostObj; }
        public Dictionary<string, int> GetPriorityDic { get => priorityDic; }

        /// <summary>
        /// Stays null until SetPriority succeeds.
        /// </summary>
        protected Dictionary<string, int> priorityDic;

        /// <summary>
        /// Registers VIEW detection once; calling again only updates the frequency and keeps one
        /// scale listener.
        /// </summary>
        public virtual void Init(string[] _parents, Camera _detectCam, string _detetcTag
            = "", DetectMode _detectMode = DetectMode.MOUSE_DETECT, AdsorbEffectManager.AdsorbEffectType _effect = AdsorbEffectManager.AdsorbEffectType.NONE, float _df = 0.5f, bool _ncus = true)
        {
            // A VIEW strategy already present is left as is, so later calls do not re-run TypeInit
            // with new arguments.
            if (!adsorbTypes.ContainsKey(AdsorbType.VIEW))
            {
                var _type = factory.CreateChildType(AdsorbType.VIEW);
                (_type as ChildView).TypeInit(this, _detectCam, _parents, _detetcTag, _detectMode, _effect, _ncus);

                adsorbTypes.Add(AdsorbType.VIEW, _type);

            }
            // Read by DetectingMethod as the wait in seconds between polls; 0.5 means about two
            // checks per second.
            detectFrequency = _df;

            // Removed first, so repeated Init calls keep OnGlobalUISettingChange listed once.
            var _gset = DependencyInjection.Container.Resolve<IGlobalSetting>();
            _gset.RemoveListener("SuoFangBiLi", OnGlobalUISettingChange);
            _gset.AddListener("SuoFangBiLi", OnGlobalUISettingChange);
        }

        

        /// <summary>
        /// Sets up the DISTANCE strategy once. The centre offset and radius are kept raw and passed
        /// multiplied by the current ratio. For example, radius 0.2 at ratio 1.5 is sent as 0.3.
        /// </summary>
        public virtual void Init(string[] _parents, Vector3 _centerOffset, float _adsorb3DDistance, string _detetcTag
            = "", AdsorbEffectManager.AdsorbEffectType _effect = AdsorbEffectManager.AdsorbEffectType.NONE, bool _ncus = true)
        {
            var _gset = DependencyInjection.Container.Resolve<IGlobalSetting>();

            if (!adsorbTypes.ContainsKey(AdsorbType.DISTANCE))
            {
                var _type = factory.CreateChildType(AdsorbType.DISTANCE);

                distanceCenter = _centerOffset;
                distanceRadius = _adsorb3DDistance;
                // The setting value is unboxed to float, so it must be stored as a boxed float or
                // the cast throws.
                float _ratio = (float)_gset.GetValue("SuoFangBiLi");
                (_type as ChildDistance).TypeInit(this, _parents, distanceCenter * _ratio, distanceRadius * _ratio, _detetcTag, _effect, _ncus);

                adsorbTypes.Add(AdsorbType.DISTANCE, _type);

            }

            _gset.RemoveListener("SuoFangBiLi", OnGlobalUISettingChange);
            _gset.AddListener("SuoFangBiLi", OnGlobalUISettingChange);

        }

        /// <summary>
        /// Adds a SURFACE entry from the factory once if absent, without a TypeInit call.
        /// </summary>
        public virtual void Init(string[] _ps,
            Camera _detectCam,
            int _effect,
            float _df,
            float _max_dist,
            float _min_dist,
            float _max_Angle,
            float _min_angle,
            string _adsorbTag)
        {
            if (!adsorbTypes.ContainsKey(AdsorbType.SURFACE))
            {
                var _type = factory.CreateChildType(AdsorbType.SURFACE);

                adsorbTypes.Add(AdsorbType.SURFACE, _type);

            }

        }

        /// <summary>
        /// Has no effect until a VIEW Init has run. The box centre and extents are stored raw and
        /// sent scaled. For example, extents (1,2,1) at ratio 0.5 become (0.5,1,0.5).
        /// </summary>
        public void SetBoxColliderDetectParams(Vector3 _centerOffest, Vector3 _extents, float _maxDistance, int _maxLayer, Vector3 _euler = new Vector3()) {
            if (!adsorbTypes.ContainsKey(AdsorbType.VIEW)) return;
            if (!(adsorbTypes[AdsorbType.VIEW] is ChildView)) return;
            Quaternion _q = Quaternion.Euler(_euler);
            viewBoxCenter = _centerOffest;
            viewBoxSize = _extents;
            var _gset = DependencyInjection.Container.Resolve<IGlobalSetting>();
            float _ratio = (float)_gset.GetValue("SuoFangBiLi");

            (adsorbTypes[AdsorbType.VIEW] as ChildView).SetBoxColliderDetectParams(viewBoxCenter * _ratio, viewBoxSize * _ratio, _maxDistance, _maxLayer,_q);
        }
        
        /// <summary>
        /// Shares viewBoxCenter with the box setter, so whichever setter ran last decides the
        /// centre that later rescaling uses.
        /// </summary>
        public void SetSphereColliderDetectParams(float _radius, Vector3 _centerOffset, float _maxDistance, int _maxLayer) {
            if (!adsorbTypes.ContainsKey(AdsorbType.VIEW)) return;
            if (!(adsorbTypes[AdsorbType.VIEW] is ChildView)) return;
            viewBoxCenter = _centerOffset;

            viewSphereRadius = _radius;
            var _gset = DependencyInjection.Container.Resolve<IGlobalSetting>();
            float _ratio = (float)_gset.GetValue("SuoFangBiLi");

            (adsorbTypes[AdsorbType.VIEW] as ChildView).SetSphereColliderDetectParams(viewSphereRadius * _ratio, viewBoxCenter * _ratio, _maxDistance, _maxLayer);
        }

        /// <summary>
        /// 持物体状态发生修改
        /// </summary>
        /// <param name="_b"></param>
        public void ChildDetecting(bool _b)
        {
            // true starts the move-and-detect cycle, and false ends it and attempts to attach.
            if (_b) { MoveBegin();  }
            else { MoveEnd(); }
        }

        public override void SetDetectFrequency(float _df) {
            base.SetDetectFrequency(_df);
        }
        /// <summary>
        /// 设置鬼影的材质Index
        /// </summary>
        /// <param name="index">Index由AdsorbEffectManager规定</param>
        public void SetGHostMat(int index) {
            ghostMatIndex = index;
        }
        /// <summary>
        /// 设置鬼影的根节点
        /// </summary>
        /// <param name="host">child转移到外部需要的Transform</param>
        public void SetGHostPath(Transform host) {
            hostObj = host;
        }

        public override void WillDestroy()
        {
            RemoveAdsorption();
            DependencyInjection.Container.Resolve<IGlobalSetting>().RemoveListener("SuoFangBiLi", OnGlobalUISettingChange);
        }

        public void RemoveAdsorption()
        {
            Disadsorb();
        }

        /// <summary>
        /// 设置子组合吸附的优先级
        /// 字典中的每个键都必须出现在某个吸附类型的父设置中，否则无效
        /// </summary>
        /// <param name="priorities">容器名与权重</param>
        public bool SetPriority(Dictionary<string, int> priorities) {
            // Every key must match the parent setting of at least one registered strategy. The
            // first key with no match returns false and leaves priorityDic unchanged. An empty
            // dictionary passes and is stored.
            foreach (var item in priorities) {
                bool listed = false;
                
                foreach (var adType in adsorbTypes) {
                    listed = adType.Value.GetParentSetting.Contains(item.Key);
                    if (listed) {
                        break;
                    }
                }
                
                if (!listed) return false;
            }

            priorityDic = priorities;
            

            return true;
        }

        protected override void MoveBegin()
        {
            base.MoveBegin();

            // The parents are collected again at the start of every move, so containers created
            // since the last move are included.
            var _pas = FindObjectsOfType<ParentAdsorb>();
            

            foreach (var _type in adsorbTypes)
            {
                _type.Value.MoveBegin(_pas);
            }

            // Detaches from the current parent before detection starts, so the child never
            // searches while still attached.
            Disadsorb();
            detecting = true;
            // Stops a previous poll loop so that only one DetectingMethod runs at a time.
            if (movingCoroutine != null) StopCoroutine(movingCoroutine);
            movingCoroutine = StartCoroutine(DetectingMethod());
        }

        protected override void Moving()
        {
            base.Moving();
            if (!detecting) return;
            Preadsorb();

        }
        protected override void MoveEnd()
        {
            base.MoveEnd();
            detecting = false;
            Adsorb();

        }

        Coroutine movingCoroutine;

        /// <summary>
        /// Calls Moving every detectFrequency seconds until MoveEnd clears detecting.
        /// </summary>
        IEnumerator DetectingMethod()
        {
            while (detecting)
            {
                Moving();
                yield return new WaitForSeconds(detectFrequency);
            }
            yield return null;
        }

        protected virtual void Preadsorb()
        {

            foreach (var _t in adsorbTypes)
            {
                // Each strategy reports a hit flag and a candidate. A hit on a ParentAdsorb starts
                // the preview. A miss removes the preview only from a parent that currently has
                // this child previewed, so parents that were never previewed get no calls.
                _t.Value.PreAdosrb((bool _b, AdsorbType _type, AdsorbObj _pa) =>
                {
                    if (_b && _pa is ParentAdsorb)
                    {
                        (_pa as ParentAdsorb).Preadsorb(_type, this);
                        PreadsorbEnd(_type, _pa);
                    }
                    else
                    {
                        if (_pa is ParentAdsorb)
                            if ((_pa as ParentAdsorb).CheckHadPreadsorb(this))
                                Dispreadsorb(_type, _pa);
                    }
                });
            }
        }

        protected virtual void PreadsorbEnd(AdsorbType _type, AdsorbObj _pa)
        {
            if (_pa is ParentAdsorb)
            {
                foreach (var _t in adsorbTypes)
                {
                    _t.Value.PreAdsorbEnd(_pa);
                }

                // Listeners are notified after the strategies have been told and before the
                // parent's own PreadsorbEnd.
                PreadsorbCallback?.Invoke(NewActionList(this, _pa, _type.ToString()));
                (_pa as ParentAdsorb).PreadsorbEnd(_type, this);
            }
        }

        protected virtual void Dispreadsorb()
        {
            foreach (var _type in adsorbTypes)
            {
                // Each strategy calls back into the two-argument overload for every parent it
                // still holds a preview on.
                _type.Value.DisPreAdsorb(Dispreadsorb);
            }
        }

        protected virtual void Dispreadsorb(AdsorbType _type, AdsorbObj _pa)
        {
            if (_pa is ParentAdsorb)
            {
                // Order: action event, parent Dispreadsorb, the child-side end step, then the
                // parent's end step.
                DispreadsorbAction?.Invoke(NewActionList(this, _pa, _type.ToString()));
                (_pa as ParentAdsorb).Dispreadsorb(_type, this);
                DispreadsorbEnd(_type, _pa as ParentAdsorb);
                (_pa as ParentAdsorb).DispreadsorbEnd(_type, this);
            }
        }

        protected virtual void DispreadsorbEnd(AdsorbType _type, ParentAdsorb _pa)
        {
            // The guard skips the callback for a type this child never registered.
            if (!adsorbTypes.ContainsKey(_type)) return;
            adsorbTypes[_type].DisPreAdsorbEnd(_pa);
            DispreadsorbCallback?.Invoke(NewActionList(this, _pa, _type.ToString()));
        }

        public IAdsorbType GetTypeObj(AdsorbType _type)
        {

            return adsorbTypes.ContainsKey(_type) ? adsorbTypes[_type] : null;
        }

        void Adsorb()
        {
            AdsorbObj _pa = null;
            AdsorbType _key = AdsorbType.NONE;
            // The loop stops at the first strategy that returns a parent. _pa and _key keep
            // whatever the last strategy checked returned, so a miss from every strategy leaves
            // _pa null.
            foreach (var _type in adsorbTypes)
            {
                _pa = _type.Value.Adosrb(this);
                _key = _type.Key;
                if (_pa != null && _key != AdsorbType.NONE)
                {
                    break;
                }
            }
            // Previews are cleared even when no parent was found or detection is forbidden.
            Dispreadsorb();
            // An actor in ForbidDetectState never attaches on release, although previews were
            // already cleared.
            if (MyActor != null && MyActor.HasState<ForbidDetectState>()) return;
            if (_pa == null) return;
            Adsorb(_key, (ParentAdsorb)_pa, false);
        }

        /// <summary>
        /// _isLoad is passed to every event and to the parent; the automatic path in the private
        /// Adsorb always passes false. The order is the action event, parent.Adsorb, the child-side
        /// end step with its callback, then parent.AdsorbEnd.
        /// </summary>
        public void Adsorb(AdsorbType _type, ParentAdsorb _parent, bool _isLoad)
        {
            // A null parent or a NONE type returns before any state changes.
            if (_parent == null || _type == AdsorbType.NONE) return;
            parent = _parent;
            curType = _type;
            AdsorbAction?.Invoke(NewActionList(this, _parent, _type.ToString(),_isLoad));
            _parent?.Adsorb(_type, this, _isLoad);

            AdsorbEnd(_type, _parent, _isLoad);
            _parent?.AdsorbEnd(_type, this, _isLoad);
        }

        void AdsorbEnd(AdsorbType _type, ParentAdsorb _parent, bool _isLoad)
        {
            if (_parent == null) return;

            foreach (var _t in adsorbTypes)
            {
                _t.Value.AdsorbEnd(_isLoad);
            }

            AdsorbCallback?.Invoke(NewActionList(this, _parent, _type.ToString(),_isLoad));
        }

        /// <summary>
        /// Detaches only when the parent confirms it holds this child under curType. Returns true
        /// when a detachment happened and false otherwise.
        /// </summary>
        public bool Disadsorb()
        {
            if (parent != null && curType != AdsorbType.NONE)
                if (parent.CheckAdsorbed(curType, this))
                {
                    parent.DisAdsorb(curType, this);
                    DisadsorbAction?.Invoke(NewActionList(this, parent, curType.ToString()));
                    parent.DisadsorbEnd(curType, this);
                    DisadsorbEnd();
                    return true;
                }
            return false;
        }

        void DisadsorbEnd()
        {
            // The callback runs before parent and curType are cleared, so listeners still receive
            // the old parent.
            DisadsorbCallback?.Invoke(NewActionList(this, parent, curType.ToString()));
            parent = null;
            curType = AdsorbType.NONE;
        }

        void OnGlobalUISettingChange(System.Object obj)
        {
            // Rescales from the stored raw values each time, so the factors do not compound. Raw
            // radius 0.4 gives 0.8 at ratio 2, and 0.2 after a later change to 0.5.
            float _ratio = (float)obj;
            if (adsorbTypes.ContainsKey(AdsorbType.VIEW))
            {
                (adsorbTypes[AdsorbType.VIEW] as ChildView).SetChangSize(viewBoxCenter * _ratio, viewBoxSize * _ratio, viewSphereRadius * _ratio);
            }

            if (adsorbTypes.ContainsKey(AdsorbType.DISTANCE))
            {
                (adsorbTypes[AdsorbType.DISTANCE] as ChildDistance).SetChangSize(distanceCenter * _ratio, distanceRadius * _ratio);
            }
        }
    }

}
