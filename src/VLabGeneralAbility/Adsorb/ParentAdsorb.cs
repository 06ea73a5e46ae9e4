/*
 * Parent side of adsorption, where child objects snap onto this object. Init builds one type
 * object per AdsorbType through the factory and stores it in the inherited adsorbTypes map. Each
 * public step (pre-adsorb, its end, cancel, adsorb, release and the checks) looks up that map,
 * forwards to the type object where needed, then fires the matching action or callback with a
 * NewActionList payload. Preview effects made during pre-adsorb are tracked per child, hidden on
 * cancel, and all disposed when an adsorb ends. Create must run before the preview steps because
 * it builds the effect manager.
 */
using DG.Tweening;
using ReactionSystem;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using VLabGeneralAbility.Adsorb;

public enum PreAbsorbShowType
{
    //常态
    NONE = 0,
    //高亮
    HighLighting = 1,
    //幽灵
    GHost = 2
}
public enum PreAbsorbCheckType
{
    NONE = 0,
    //射线检测
    CheckPoint,
    /// <summary>
    /// CheckPoint, CheckLine and ViewCheckBox take the implicit values 1, 2 and 3 after NONE = 0.
    /// </summary>
    CheckLine,
    ViewCheckBox
}

namespace VLabGeneralAbility.Adsorb
{
    /// <summary>
    /// 吸附点父物体
    /// </summary>
    public class ParentAdsorb : AdsorbObj
    {
        /// <summary>
        /// PreadsorbEnd sets this and Dispreadsorb recomputes it. CheckHadPreadsorb needs both this
        /// flag and the child's presence in preAdsorbList.
        /// </summary>
        private bool HadPreadsorb = false;//是否有预吸附物体
        private bool canAdsorb = true;//是否可以吸附
        /// <summary>
        /// A value can be null: Preadsorb records the entry even when the child's effect type
        /// produced no effect.
        /// </summary>
        protected Dictionary<AdsorbObj, AdsorbEffect> preAdsorbEffectList = new Dictionary<AdsorbObj, AdsorbEffect>();//预吸附对象，特效
        protected List<AdsorbObj> preAdsorbList = new List<AdsorbObj>();//预吸附对象
        /// <summary>
        /// The path given to Create, joined with "/" and the effect object's name to form the
        /// effect path sent to pre-adsorb handlers.
        /// </summary>
        private string ownPath = "";
        private AdsorbEffectManager adsorbEffectManager = null;
        /// <summary>
        /// Reset on every Preadsorb, so it holds only the latest child's effect.
        /// preAdsorbEffectList keeps one effect per child.
        /// </summary>
        private AdsorbEffect preAdsorbEffect = null; // 当前预吸附特效

        /// <summary>
        /// The effect manager is created here, so Preadsorb, Dispreadsorb and AdsorbEnd depend on
        /// Create having run.
        /// </summary>
        public override void Create(ulong _entityId, string _path, string _typeName)
        {
            base.Create(_entityId, _path, _typeName);
            ownPath = _path;
            adsorbEffectManager = new AdsorbEffectManager();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Init(AdsorbType _type, Dictionary<string, int> _childNameAndCounts, float _params = -1, string _detectTag = "")//初始化 
        {
            // Each type is built once: a repeated Init for a registered type keeps the existing
            // object and ignores the new settings. VIEW and DISTANCE receive this parent in
            // TypeInit, SURFACE only the settings. Any other AdsorbType value registers nothing.
            switch (_type)
            {
                case AdsorbType.VIEW:
                    if (!adsorbTypes.ContainsKey(AdsorbType.VIEW))
                    {
                        IAdsorbType adorV = factory.CreateParentType(AdsorbType.VIEW);
                        (adorV as ParentView).TypeInit(this, _childNameAndCounts);
                        adsorbTypes.Add(AdsorbType.VIEW, adorV);
                    }
                    break;
                case AdsorbType.DISTANCE:
                    if (!adsorbTypes.ContainsKey(AdsorbType.DISTANCE))
                    {
                        IAdsorbType adorD = factory.CreateParentType(AdsorbType.DISTANCE);
                        (adorD as ParentDistacne).TypeInit(this, _childNameAndCounts);
                        adsorbTypes.Add(AdsorbType.DISTANCE, adorD);
                    }
                    break;

                case AdsorbType.SURFACE:
                    if (!adsorbTypes.ContainsKey(AdsorbType.SURFACE))
                    {
                        IAdsorbType adorS = factory.CreateParentType(AdsorbType.SURFACE);
                        (adorS as ParentSurface).TypeInit(_childNameAndCounts);
                        adsorbTypes.Add(AdsorbType.SURFACE, adorS);
                    }
                    break;
            }
        }

        /// <summary>
        /// 改变对应Type下子物体设置
        /// </summary>
        public void ChangeChildSettings(AdsorbType _type, Dictionary<string, int> _ignoreSetting)
        {
            // Types never passed to Init are ignored with no error.
            if (adsorbTypes.ContainsKey(_type))
            {
                adsorbTypes[_type].ChangeChildSettings(_ignoreSetting);
            }
        }

        public void SetCanAdsorb(bool _can)
        {
            canAdsorb = _can;
        }

        /// <summary>
        /// Unknown type strings fall back to VIEW. A key whose value is empty is used as the child
        /// itself; otherwise the value is a path searched under the key. The found transform must
        /// carry ChildAdsorb, and the type must be registered, because neither lookup is guarded.
        /// The type object is asked directly, so SetCanAdsorb(false) does not stop loading.
        /// </summary>
        public void Load(Dictionary<Transform, string> _paths, string _adsorbType)//加载吸附点
        {
            AdsorbType type = AdsorbType.VIEW;
            switch (_adsorbType)
            {
                case "VIEW":
                    type = AdsorbType.VIEW;
                    break;
                case "DISTANCE":
                    type = AdsorbType.DISTANCE;
                    break;
                case "SURFACE":
                    type = AdsorbType.SURFACE;
                    break;
            }
            foreach (KeyValuePair<Transform, string> pair in _paths)
            {
                Transform child;
                if (string.IsNullOrEmpty(pair.Value))
                    child = pair.Key;
                else child = FindUtility.FindChild(pair.Key, pair.Value);
                ChildAdsorb c = child.GetComponent<ChildAdsorb>();
                if (adsorbTypes[type].CheckCanAdsorb(c))
                {
                    c.Adsorb(type, this, true);
                }
            }

        }

        /// <summary>
        /// Base cleanup runs first, then every registered type object gets its own WillDestroy.
        /// </summary>
        public override void WillDestroy()//销毁处理
        {
            base.WillDestroy();
            foreach (var item in adsorbTypes)//删除不同类型条件
            {
                item.Value.WillDestroy();
            }
        }

        /// <summary>
        /// Does nothing for an unregistered type or a null child. The preview is built on the
        /// child's HostObj when one is set, otherwise on the child itself. It is then parented to
        /// this object and placed at its position.
        /// </summary>
        public virtual void Preadsorb(AdsorbType _type, ChildAdsorb _child)//预吸附
        {
            if (!adsorbTypes.ContainsKey(_type) || _child == null)
                return;
            adsorbTypes[_type].PreAdosrb();
            preAdsorbEffect = null;
            GameObject go = _child.HostObj == null ? _child.gameObject : _child.HostObj.gameObject;
            // Only GHOST_SHADOW and FLASH_SURFACE create an effect; any other effect type leaves
            // preAdsorbEffect null, and the sent path is then empty.
            switch (_child.GetTypeObj(_type).GetEffectType())
            {
                case AdsorbEffectManager.AdsorbEffectType.GHOST_SHADOW:
                    preAdsorbEffect = adsorbEffectManager.CreateEffect(AdsorbEffectManager.AdsorbEffectType.GHOST_SHADOW, _child.AdsorbName, go, _child.GHostMatIndex);
                    break;
                case AdsorbEffectManager.AdsorbEffectType.FLASH_SURFACE:
                    preAdsorbEffect = adsorbEffectManager.CreateEffect(AdsorbEffectManager.AdsorbEffectType.FLASH_SURFACE, _child.AdsorbName, go, _child.GHostMatIndex);
                    break;
            }
            if (preAdsorbEffect != null)
            {
                preAdsorbEffect.transform.SetParent(transform);
                preAdsorbEffect.transform.position = transform.position;
            }
            // Both this parent's and the child's handlers are notified, with the object order
            // swapped. For example, ownPath "Root/Beaker" and an effect named "Ghost" give
            // "Root/Beaker/Ghost".
            PreadsorbAction?.Invoke(NewActionList(this, _child, _type.ToString(), false, preAdsorbEffect == null ? "" : new StringBuilder(ownPath).Append("/").Append(preAdsorbEffect.gameObject.name).ToString()));

            _child.PreadsorbAction?.Invoke(NewActionList(_child, this, _type.ToString(), false, preAdsorbEffect == null ? "" : new StringBuilder(ownPath).Append("/").Append(preAdsorbEffect.gameObject.name).ToString()));

            // The first entry for a child stays; a later Preadsorb for the same child does not
            // replace it.
            if (!preAdsorbEffectList.ContainsKey(_child))
            {
                preAdsorbEffectList.Add(_child, preAdsorbEffect);
            }
        }

        /// <summary>
        /// The child is appended with no duplicate check. After two calls it is listed twice, and
        /// one Dispreadsorb removes a single occurrence.
        /// </summary>
        public virtual void PreadsorbEnd(AdsorbType _type, ChildAdsorb _child)
        {
            HadPreadsorb = true;
            preAdsorbList.Add(_child);


            PreadsorbCallback?.Invoke(NewActionList(this, _child, _type.ToString(), false, ""));
        }

        public virtual void Dispreadsorb(AdsorbType _type, ChildAdsorb _child)//取消预吸附
        {

            // This is computed from the count before the removal, so with one listed child it
            // stays true afterwards. CheckHadPreadsorb still returns false for that child because
            // it also tests membership.
            HadPreadsorb = preAdsorbList.Count > 0;
            if (preAdsorbList.Contains(_child))
            {
                preAdsorbList.Remove(_child);
            }
            // The manager hides this child's tracked effect, then the entry is forgotten.
            if (preAdsorbEffectList.ContainsKey(_child))
            {
                adsorbEffectManager.HideEffect(preAdsorbEffectList[_child]);
                preAdsorbEffectList.Remove(_child);
            }
            DispreadsorbAction?.Invoke(NewActionList(this, _child, _type.ToString(), false, ""));
        }
        public virtual void DispreadsorbEnd(AdsorbType _type, ChildAdsorb _child)
        {
            DispreadsorbCallback?.Invoke(NewActionList(this, _child, _type.ToString(), false, ""));
        }
        /// <summary>
        /// Does nothing for an unregistered type. With no AdsorbAction handler the child snaps to
        /// this object's position; with a handler, placement is left to the handler. The type
        /// object is informed after either path.
        /// </summary>
        public void Adsorb(AdsorbType _type, ChildAdsorb _child, bool _isLoad)//吸附
        {
            if (!adsorbTypes.ContainsKey(_type)) return;
            if (AdsorbAction == null)
                _child.transform.position = transform.position;
            else AdsorbAction(NewActionList(this, _child, _type.ToString(), _isLoad, ""));

            adsorbTypes[_type].Adosrb(_child);
        }
        public void AdsorbEnd(AdsorbType _type, ChildAdsorb _child, bool _isLoad)
        {
            // Clears every preview effect this parent made, not only the adsorbed child's, and so
            // forgets which child each belonged to.
            adsorbEffectManager.DisposeAllEffect();
            preAdsorbEffectList.Clear();
            // The callback fires after every preview effect has been disposed.
            AdsorbCallback?.Invoke(NewActionList(this, _child, _type.ToString(), _isLoad, ""));
        }
        /// <summary>
        /// The type object releases the child before DisadsorbAction fires. An unregistered type
        /// releases nothing and fires nothing.
        /// </summary>
        public void DisAdsorb(AdsorbType _type, ChildAdsorb _child)//解除吸附
        {
            if (!adsorbTypes.ContainsKey(_type)) return;

            adsorbTypes[_type].DisAdsorb(_child);
            DisadsorbAction?.Invoke(NewActionList(this, _child, _type.ToString(), false, ""));
        }
        public void DisadsorbEnd(AdsorbType _type, ChildAdsorb _child)
        {
            DisadsorbCallback?.Invoke(NewActionList(this, _child, _type.ToString(), false, ""));
        }
        /// <summary>
        /// Returns false for an unregistered type or after SetCanAdsorb(false); otherwise the type
        /// object decides.
        /// </summary>
        public bool CheckCanAdsorb(AdsorbType _type, AdsorbObj _child)
        {
            return adsorbTypes.ContainsKey(_type) ? (canAdsorb && adsorbTypes[_type].CheckCanAdsorb(_child)) : false;
        }
        /// <summary>
        /// True only when a pre-adsorb has finished and this child is still listed.
        /// </summary>
        public bool CheckHadPreadsorb(AdsorbObj _child)
        {
            return HadPreadsorb && preAdsorbList.Contains(_child) ? true : false;
        }
        /// <summary>
        /// Returns false for an unregistered type; otherwise the type object decides.
        /// </summary>
        public bool CheckAdsorbed(AdsorbType _type, ChildAdsorb _child)
        {
            return adsorbTypes.ContainsKey(_type) ? adsorbTypes[_type].CheckAdsorbed(_child) : false;
        }
    }
}
