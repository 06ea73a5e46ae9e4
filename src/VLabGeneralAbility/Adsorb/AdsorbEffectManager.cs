/*
 * Creates, tracks and tears down adsorption preview effects, keeping each GhostShadowEffect in one
 * dictionary under an integer key. CreateEffect keys an effect by its source object's instance ID,
 * and CreateGhostShadow keys it by the new effect component's own instance ID. Later calls that
 * show, hide, reparent, rescale or dispose an effect look it up by that key. The two ghost shaders
 * are static and load lazily, so every manager and every GhostShadowEffect shares one loaded copy
 * of each.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace VLabGeneralAbility.Adsorb
{
    public class AdsorbEffectManager
    {
        /// <summary>
        /// The dictionary holds both kinds of key, so a caller must pass back the same key the
        /// effect was stored under.
        /// </summary>
        private Dictionary<int, AdsorbEffect> effects;

        private static Shader ghostShader = null;
        private static Shader dghostShader = null;
        /// <summary>
        /// Loaded on first access and cached in the static field; GhostShadowEffect uses this
        /// shader for material index 0 and for any unrecognised index.
        /// </summary>
        public static Shader GetGhostShader { get => ghostShader ?? (ghostShader = ResourceHelper.LoadShader("Effect/Xray")); }
        public static Shader GetDGhostShader { get => dghostShader ?? (dghostShader = ResourceHelper.LoadShader("Effect/DoubleTransparent")); }

        public enum AdsorbEffectType
        {
            NONE,
            GHOST_SHADOW,
            FLASH_SURFACE
        }
        public AdsorbEffectManager()
        {
            effects = new Dictionary<int, AdsorbEffect>();
        }

        /// <summary>
        /// GHOST_SHADOW returns the stored effect, re-shown, when this source already has one, so
        /// each source gets one ghost. Otherwise it builds a new effect with a 0.5 second disappear
        /// time. FLASH_SURFACE and NONE return null without creating anything.
        /// </summary>
        public AdsorbEffect CreateEffect(AdsorbEffectType _type, string _name, GameObject _source, int matIndex = 0)
        {
            switch (_type)
            {
                case AdsorbEffectType.GHOST_SHADOW:
                    if (effects.ContainsKey(_source.GetInstanceID()))
                    {
                        return ShowEffect(effects[_source.GetInstanceID()]);
                    }

                    var _go = new GameObject();
                    // The suffix is the new object's instance ID, which gives each effect object a
                    // distinct name in the hierarchy.
                    _go.name = new StringBuilder("AdsorbEffect").Append("(").Append(_go.GetInstanceID()).Append(")").ToString();

                    var _eff = _go.AddComponent<GhostShadowEffect>();
                    _eff.Create(_source,0.5f, new Color(0.0901f, 0.0862f, 0.0862f, 1), matIndex:matIndex);
               
                    effects.Add(_source.GetInstanceID(), _eff);
                    return _eff;
                case AdsorbEffectType.FLASH_SURFACE:
                    return null;
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Needs a child named GameObjScale under _source; without one it logs an error and returns
        /// 0. The mesh is copied from _meshObj, not _source, and every call adds a new entry. The
        /// returned ID is the key for SetParentObj, ShowEffect, HideEffect and DisposeEffect.
        /// </summary>
        public int CreateGhostShadow(string _name, GameObject _source, GameObject _meshObj, bool _usePos = false,Vector3 _wpos = new Vector3(), Color _rimColor = new Color(),string _layer = "LabObject",int matIndex = 0) {

            // 为了处理有些有GameObjScale的物体外形不一致的问题

            Transform _gsc = _source.transform.Find("GameObjScale");
            if (_gsc == null) {
                Debug.LogError("GameObjScale is null");
                return 0;
            }
            // The scale is forced to one while Create reads the meshes and is restored afterwards.
            // For example, a GameObjScale of (2,2,2) yields a ghost built at scale (1,1,1), and
            // the source goes back to (2,2,2).
            Vector3 v = _gsc.localScale;
            _gsc.localScale = Vector3.one;


            GameObject _go = new GameObject();
            _go.name = new StringBuilder("GHOST_SHADOW").Append("(").Append(_name).Append(")").ToString();
            GhostShadowEffect _gse = _go.AddComponent<GhostShadowEffect>();
            _gse.Create(_meshObj, 0.5f, _rimColor, _layer, matIndex: matIndex);
            _gsc.localScale = v;
            // Applied after Create, which first places the ghost at the mesh object's position.
            if(_usePos) _gse.transform.position = _wpos;
            effects.Add(_gse.GetInstanceID(), _gse);
            return _gse.GetInstanceID();
        }

        /// <summary>
        /// An unknown ID or a path that Find cannot resolve leaves the effect where it is. The null
        /// check uses Unity's comparison, so an effect destroyed elsewhere is also skipped.
        /// </summary>
        public void SetParentObj(int _instanceID, GameObject obj, string path) {
            if (!effects.ContainsKey(_instanceID)) return;
            Transform trans = obj.transform.Find(path);
            if (trans == null) return;
            AdsorbEffect _ae = effects[_instanceID];
            if (_ae != null) _ae.transform.parent = trans;
        }

        public void HideEffect(int _instanceID)
        {
            if (!effects.ContainsKey(_instanceID)) return;
            AdsorbEffect _ae = effects[_instanceID];
            // Hide runs only on an active object, so calling this twice is harmless.
            if (_ae != null && _ae.gameObject.activeSelf) _ae.Hide();
        }
        public void ShowEffect(int _instanceID)
        {
            if (!effects.ContainsKey(_instanceID)) return;
            AdsorbEffect _ae = effects[_instanceID];
            if (_ae == null) return;
            // Activated before Show because GhostShadowEffect.Hide deactivates the whole object.
            _ae.gameObject.SetActive(true);
            _ae.Show();
        }

        /// <summary>
        /// Sets the same local scale on every stored effect, whichever way it was created.
        /// </summary>
        public void SetAllScale(Vector3 size) {
            foreach (var item in effects.Values)
            {
                item.transform.localScale = size;
            }
        }

        /// <summary>
        /// Finds the entry by reference and disposes it, which removes it from the dictionary.
        /// Returning right away keeps the foreach from running on after the dictionary has changed.
        /// </summary>
        public void HideEffect(AdsorbEffect _eff)
        {
            if (_eff == null) return;
            foreach (var e in effects)
            {
                if (e.Value == _eff)
                {
 

                    DisposeEffect(e.Key);
                    return;
                }
            }

        }
        /// <summary>
        /// Null-tolerant and returns its argument, which lets CreateEffect return a reused effect
        /// in one step.
        /// </summary>
        public AdsorbEffect ShowEffect(AdsorbEffect _eff)
        {
            _eff?.gameObject.SetActive(true);
            _eff?.Show();
            
            return _eff;
        }
        public void DisposeEffect(int _sourceID)
        {
            if (effects.ContainsKey(_sourceID))
            {
                // Reactivated before Dispose so the component can run StopCoroutine and Destroy; an
                // effect already destroyed with its parent is only forgotten.
                if (effects[_sourceID] != null)
                {
                    effects[_sourceID].gameObject.SetActive(true);
                    effects[_sourceID].Dispose();
                }
                effects.Remove(_sourceID);
            }
        }
        public void DisposeAllEffect()
        {
            // Keys are copied first because DisposeEffect removes entries, and removing from the
            // dictionary while enumerating it would throw.
            List<int> _list = new List<int>();
            foreach (var e in effects)
            {
                _list.Add(e.Key);
            }
            for (int i = 0;i!= _list.Count; i++)
            {
                DisposeEffect(_list[i]);
            }
            _list.Clear();
            effects.Clear();
        }
        /// <summary>
        /// Returns null for an ID that has no entry.
        /// </summary>
        private AdsorbEffect GetEffect(int _instanceID)
        {
            if (effects.ContainsKey(_instanceID)) return effects[_instanceID];
            return null; ;
        }

    }
}
