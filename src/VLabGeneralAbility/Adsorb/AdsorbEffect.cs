/*
 * Base component whose empty virtual Create, Hide, Show and Dispose hooks are called by
 * AdsorbEffectManager and overridden by GhostShadowEffect.
 */
using UnityEngine;

namespace VLabGeneralAbility.Adsorb
{
    public class AdsorbEffect : MonoBehaviour
    {
        private GameObject go;
        public virtual void Create(GameObject _source, float _time, Color _rimColor = new Color(), string _layer = "LabObject", int matIndex = 0) { }
        public virtual void Hide() { }
        public virtual void Show() { }
        public virtual void Dispose() { }
    }
}
