/*
 * Shared bases for the child-side and parent-side attach strategies. BaseParent implements
 * IAdsorbType and tracks which child names may attach, how many of each are allowed
 * (childSettings), how many are attached now (childCounts) and which child instances are attached
 * (childs), plus a name list to ignore. Adosrb and DisAdsorb keep childs and childCounts in step,
 * and CheckCanAdsorb reads both to refuse a child whose name has reached its limit. This class
 * never assigns childSettings, childCounts or childs, so a subclass must create them before those
 * methods run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility.Adsorb
{
    public class BaseChild
    {
        //父物体优先级判定设置
        public List<string> parentSettings;
        // 脱离或吸附时的父物体
        public List<AdsorbObj> preAdsorbParents;

        protected List<AdsorbObj> adsorbList;

        protected string detectTag;

        protected int maxLayer;

        protected AdsorbObj thisChild;
        //是否检查物体上方有无其他物体
        protected bool needCheckUpperSpace = true;
        //默认特效类型
        protected AdsorbEffectManager.AdsorbEffectType effect = AdsorbEffectManager.AdsorbEffectType.NONE;
        //吸附方式
        protected AdsorbObj.AdsorbType type = AdsorbObj.AdsorbType.NONE;

        protected bool CheckUpperObject(AdsorbObj srcObject, AdsorbObj dstObject)
        {
            return true;
        }

        public void ChangeChildSettings(Dictionary<string, int> _ignoreSettings)
        {

        }
    }

    public class BaseParent : IAdsorbType
    {
        /// <summary>
        /// 允许吸附的子物体
        /// </summary>
        protected Dictionary<string, int> childSettings;

        /// <summary>
        /// 已经吸附的子物体
        /// </summary>
        protected Dictionary<string, int> childCounts;

        /// <summary>
        /// 已经吸附的具体子物体
        /// </summary>
        protected List<ChildAdsorb> childs;

        /// <summary>
        /// Starts empty so that CheckCanAdsorb can look up keys without a null check. Only the keys
        /// are read.
        /// </summary>
        protected Dictionary<string, int> ignoreSettings = new Dictionary<string, int>();

        protected AdsorbObj own;

        protected AdsorbObj.AdsorbType adsorbType = AdsorbObj.AdsorbType.VIEW;

        public List<string> GetParentSetting
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// 修改忽略子物体序列
        /// </summary>
        /// <param name="_ignoreSettings"></param>
        public void ChangeChildSettings(Dictionary<string, int> _ignoreSettings)
        {
            // A null argument becomes an empty table. A non-null dictionary is stored by
            // reference, so later edits by the caller change what gets ignored.
            if (_ignoreSettings == null)
            {
                ignoreSettings = new Dictionary<string, int>();
            }
            else
            {
                ignoreSettings = _ignoreSettings;
            }
        }

        public virtual AdsorbObj Adosrb(AdsorbObj _ao)
        {
            // A null object or a non-child is refused with null, and nothing is recorded. Limits
            // are not checked here; CheckCanAdsorb is the gate callers use first.
            if (_ao == null || !(_ao is ChildAdsorb))
                return null;

            ChildAdsorb _child = (ChildAdsorb)_ao;

            int _count = 0;
            // The count is incremented by removing the entry and adding it back. For example, a
            // stored 2 becomes 3, and a name seen for the first time gets 1.
            if (childCounts.ContainsKey(_child.AdsorbName))
            {
                _count = childCounts[_child.AdsorbName];
                childCounts.Remove(_child.AdsorbName);
            }
            childCounts.Add(_child.AdsorbName, _count + 1);
            childs.Add(_child);
            return _child;
        }

        void IAdsorbType.AdsorbEnd(bool _isload)
        {

        }

        void IAdsorbType.DisAdsorb(AdsorbObj _ao)
        {
            // A child that was never recorded is ignored, which leaves the counts untouched.
            if (!(_ao is ChildAdsorb) || !childs.Contains((ChildAdsorb)_ao))
                return;
            ChildAdsorb _child = (ChildAdsorb)_ao;
            childs.Remove(_child);
            if (childCounts.ContainsKey(_child.AdsorbName))
            {
                int _count = childCounts[_child.AdsorbName];
                childCounts.Remove(_child.AdsorbName);
                // When the count reaches zero the key is dropped rather than stored as 0. For
                // example, a count of 1 removes the entry, and CheckCanAdsorb then treats the name
                // as having no attached children.
                if (_count - 1 > 0)
                    childCounts.Add(_child.AdsorbName, _count - 1);
            }
        }

        void IAdsorbType.DisAdsorbEnd()
        {

        }

        void IAdsorbType.DisPreAdsorb(Action<AdsorbObj.AdsorbType, AdsorbObj> _action)
        {

        }

        void IAdsorbType.DisPreAdsorbEnd(AdsorbObj _pa)
        {

        }

        void IAdsorbType.MoveBegin(AdsorbObj[] _pas)
        {

        }

        void IAdsorbType.PreAdosrb(Action<bool, AdsorbObj.AdsorbType, AdsorbObj> _Action)
        {

        }

        void IAdsorbType.PreAdsorbEnd(AdsorbObj _pa)
        {

        }

        void IAdsorbType.SetType(AdsorbObj.AdsorbType _type)
        {
            adsorbType = _type;
        }

        AdsorbObj.AdsorbType IAdsorbType.GetType()
        {
            return adsorbType;
        }

        bool IAdsorbType.CheckCanAdsorb(AdsorbObj _child)
        {
            // A child may attach only if its name is not ignored, its name is listed in
            // childSettings, and its current count is below the limit. With a limit of 2, a count
            // of 1 passes, a count of 2 fails, and no entry at all passes.
            return !ignoreSettings.ContainsKey(_child.AdsorbName)
                && childSettings.ContainsKey(_child.AdsorbName) &&
                (!childCounts.ContainsKey(_child.AdsorbName)
                ||
                (childCounts.ContainsKey(_child.AdsorbName) && childCounts[_child.AdsorbName] < childSettings[_child.AdsorbName]));
        }

        bool IAdsorbType.CheckAdsorbed(ChildAdsorb _child)
        {
            return childs.Contains(_child);
        }

        void IAdsorbType.WillDestroy()
        {
            // Walks backward so that if a child's Disadsorb removes it from childs, the indexes
            // not yet visited stay valid.
            for (int i = childs.Count - 1; i >= 0; i--)
            {
                childs[i].Disadsorb();
            }
        }

        AdsorbEffectManager.AdsorbEffectType IAdsorbType.GetEffectType()
        {
            return AdsorbEffectManager.AdsorbEffectType.NONE;
        }

        public void SetEffectType(AdsorbEffectManager.AdsorbEffectType type)
        {
        }
    }
}
