using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility.Adsorb
{
    public partial class ChildSurface : BaseChild, IAdsorbType
    {
        /// <summary>
        /// Always null, so a surface child matches no parent names.
        /// </summary>
        public List<string> GetParentSetting
        {
            get { return null; }
        }

        public void DisPreAdsorbEnd(AdsorbObj _pa)
        {
        }

        public void SetEffectType(AdsorbEffectManager.AdsorbEffectType type)
        {
        }
    }
}
