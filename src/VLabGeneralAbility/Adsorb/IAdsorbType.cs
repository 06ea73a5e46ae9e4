/*
 * Contract for one adsorption behaviour. ParentAdsorb keeps one implementation per AdsorbType and
 * forwards its pre-adsorb, adsorb, release, check and destroy calls to the matching object. Each
 * implementation also carries the preview effect type that ParentAdsorb reads when it builds a
 * preview.
 */
using System;
using System.Collections.Generic;

namespace VLabGeneralAbility.Adsorb
{
    /// <summary>
    /// 吸附类型
    /// </summary>
    public interface IAdsorbType
    {
        List<string> GetParentSetting { get; }

        AdsorbObj.AdsorbType GetType();
        void SetType(AdsorbObj.AdsorbType _type);

        void ChangeChildSettings(Dictionary<string, int> _ignoreSetting);

        void MoveBegin(AdsorbObj[] _pas);

        /// <summary>
        /// The callback defaults to null, so ParentAdsorb.Preadsorb can call this with no argument.
        /// </summary>
        void PreAdosrb(Action<bool, AdsorbObj.AdsorbType, AdsorbObj> _Action = null);
        void PreAdsorbEnd(AdsorbObj _pa);

        void DisPreAdsorb(Action<AdsorbObj.AdsorbType, AdsorbObj> _action);
        void DisPreAdsorbEnd(AdsorbObj _pa);

        AdsorbObj Adosrb(AdsorbObj _ao);
        void AdsorbEnd(bool _isLoad);

        void DisAdsorb(AdsorbObj _ao);
        void DisAdsorbEnd();

        bool CheckCanAdsorb(AdsorbObj _child);
        bool CheckAdsorbed(ChildAdsorb _child);

        void WillDestroy();

        AdsorbEffectManager.AdsorbEffectType GetEffectType();
        void SetEffectType(AdsorbEffectManager.AdsorbEffectType type);
    }
}
