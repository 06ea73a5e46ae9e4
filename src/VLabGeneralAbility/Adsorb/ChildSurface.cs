using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility.Adsorb
{
    /// <summary>
    /// Surface child. Nothing feeds it a detector, so it previews and snaps to nothing; every
    /// call is safe with its lists unset.
    /// </summary>
    public partial class ChildSurface : BaseChild, IAdsorbType
    {
        public ChildSurface()
        {
            type = AdsorbObj.AdsorbType.SURFACE;
        }

        /// <summary>
        /// Always empty, so a surface child matches no parent names.
        /// </summary>
        public List<string> GetParentSetting
        {
            get { return new List<string>(); }
        }

        public void DisPreAdsorbEnd(AdsorbObj _pa)
        {
        }

        public void SetEffectType(AdsorbEffectManager.AdsorbEffectType type)
        {
        }

        AdsorbObj.AdsorbType IAdsorbType.GetType()
        {
            return type;
        }

        void IAdsorbType.SetType(AdsorbObj.AdsorbType _type)
        {
            type = _type;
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

        void IAdsorbType.DisPreAdsorb(Action<AdsorbObj.AdsorbType, AdsorbObj> _action)
        {
        }

        /// <summary>
        /// Null: there is no parent surface to snap into.
        /// </summary>
        AdsorbObj IAdsorbType.Adosrb(AdsorbObj _ao)
        {
            return null;
        }

        void IAdsorbType.AdsorbEnd(bool _isLoad)
        {
        }

        void IAdsorbType.DisAdsorb(AdsorbObj _ao)
        {
        }

        void IAdsorbType.DisAdsorbEnd()
        {
        }

        bool IAdsorbType.CheckCanAdsorb(AdsorbObj _child)
        {
            return false;
        }

        bool IAdsorbType.CheckAdsorbed(ChildAdsorb _child)
        {
            return false;
        }

        void IAdsorbType.WillDestroy()
        {
        }

        AdsorbEffectManager.AdsorbEffectType IAdsorbType.GetEffectType()
        {
            return effect;
        }
    }
}
