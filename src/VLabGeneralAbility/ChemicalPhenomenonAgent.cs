/*
 * Keeps a registry of chemical phenomenon components for one GameObject, keyed by the id each
 * phenomenon reports, and can pair each one with a processor that is updated every frame.
 * CreatePhenomenon builds a component under a child path through the manager singleton and
 * registers it, and later calls find it by that id. Removal happens either at once or through a
 * queue that is emptied at the start of the next Update, before processors run. On destruction
 * every registered processor is disposed and every phenomenon component is destroyed.
 */
using System.Collections.Generic;
using Nd.Vlab.ChemistryContainer.Interface;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 化学现象的抽象化
    /// </summary>
    public class ChemicalPhenomenonAgent : MonoBehaviour
    {
        /// <summary>
        /// Pairs a phenomenon with its optional processor; because this is a struct, a copy read
        /// from the dictionary must be written back after a field changes, as
        /// SetPhenomenonProcessor and DeletePhenomenonProcessor do.
        /// </summary>
        struct ChemicalPhenomenonWrap
        {
            public ChemicalPhenomenon phenomenon;
            public ChemicalEngineProcessor processor;
        }

        /// <summary>
        /// Calling this again on the same object returns the agent found there instead of adding a
        /// second one.
        /// </summary>
        public static ChemicalPhenomenonAgent GetAgent(GameObject go)
        {
            var agent = go.GetComponent<ChemicalPhenomenonAgent>();
            if (!agent)
            {
                agent = go.AddComponent<ChemicalPhenomenonAgent>();
            }

            return agent;
        }

        void Awake()
        {
        }

        void OnDestroy()
        {
            // Each processor is disposed before its phenomenon component is destroyed, the same
            // order DestoryPhenomenon uses.
            foreach(var data in _data.Values)
            {
                if(data.processor != null)
                    data.processor.Dispose();
                Destroy(data.phenomenon);
            }
            _data.Clear();
        }

        void Update()
        {
            //销毁
            foreach (var id in _destroyData)
            {
                // Queued removals run here, outside the loop over _data below; removing an entry
                // directly while that loop enumerates the dictionary would throw, so code running
                // inside it should use DestoryPhenomenonLate.
                DestoryPhenomenon(id);
            }

            // An id queued twice is simply not found the second time, which logs a warning and
            // returns false.
            _destroyData.Clear();

            //processor
            foreach (var data in _data)
            {
                if (data.Value.processor != null)
                {
                    data.Value.processor.Update();
                }
            }
        }

        /// <summary>
        /// Returns the new id, or 0 when the path, the type or the component creation fails. A null
        /// or empty path means this object itself. If the reported id is already registered, that
        /// entry is replaced.
        /// </summary>
        public int CreatePhenomenon(string path, int phenomenonType, Dictionary<string, string> phenomenonParams)
        {
            Transform parent = transform;
            if (!string.IsNullOrEmpty(path))
            {
                parent = transform.Find(path);
            }

            if (null == parent)
            {
                Debug.LogWarning("CreatePhenomenon fail, no found obj, path = " + path);
                return 0;
            }

            if (!ChemicalPhenomenonManager.Instance.IsSupportType(phenomenonType))
            {
                Debug.LogWarning("CreatePhenomenon, Create fail, no support this type " + phenomenonType);
                return 0;
            }

            ChemicalPhenomenon phenomenon =
                ChemicalPhenomenonManager.Instance.CreateComponent(parent.gameObject, phenomenonType);
            if (!phenomenon)
            {
                Debug.LogWarning("CreatePhenomenon fail, type = " + phenomenonType);
                return 0;
            }

            ChemicalPhenomenonWrap wrap = new ChemicalPhenomenonWrap {phenomenon = phenomenon};
            if (phenomenonParams != null)
            {
                phenomenon.UpdateParams(phenomenonParams);
            }

            // The key is the id reported by the component itself, so later lookups must use the
            // value returned here.
            _data[phenomenon.GetId()] = wrap;
            Debug.Log("CreatePhenomenon, id = " + phenomenon.GetId() + ", phenomenonType = " + phenomenonType);
            return phenomenon.GetId();
        }

        public bool DestoryPhenomenon(int id)
        {
            Debug.Log("DestoryPhenomenon, id = " + id);

            if (!_data.TryGetValue(id, out ChemicalPhenomenonWrap wrap))
            {
                Debug.LogWarning("UpdatePhenomenon fail, no found id");
                return false;
            }

            if (wrap.processor != null)
            {
                wrap.processor.Dispose();
            }

            Destroy(wrap.phenomenon);
            _data.Remove(id);
            return true;
        }

        /// <summary>
        /// Only queues the id; it is checked when the next Update runs, so this returns true even
        /// for an id that is not registered.
        /// </summary>
        public bool DestoryPhenomenonLate(int id)
        {
            Debug.Log("DestoryPhenomenonLate, id = " + id);
            _destroyData.Add(id);
            return true;
        }

        /// <summary>
        /// Returns false for an unknown id; unlike CreatePhenomenon, the parameters are passed on
        /// without a null check.
        /// </summary>
        public bool UpdatePhenomenon(int id, Dictionary<string, string> phenomenonParams)
        {
            if (!_data.TryGetValue(id, out var wrap))
            {
                Debug.LogWarning("UpdatePhenomenon fail, no found id");
                return false;
            }

            wrap.phenomenon.UpdateParams(phenomenonParams);
            return true;
        }

        /// <summary>
        /// Linear scan over all registered phenomena.
        /// </summary>
        public int CountPhenomenon(int phenomenonType)
        {
            int count = 0;
            foreach (var item in _data.Values)
            {
                if (phenomenonType == item.phenomenon.GetPhenomenonType())
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the id of the first registered phenomenon of the given type, or 0 if there is
        /// none; when several match, dictionary enumeration order decides which one.
        /// </summary>
        public int CanCreatSameTypePhenomenon(int phenomenonType)
        {
            if (_data.Count > 0)
            {
                foreach (var item in _data.Values)
                {
                    if (phenomenonType == item.phenomenon.GetPhenomenonType())
                    {
                        return item.phenomenon.GetId();
                    }
                }
                return 0;
            }
            else
                return 0;
        }

        public bool HasPhenomenon(int id)
        {
            return _data.ContainsKey(id);
        }

        /// <summary>
        /// Does nothing for an unknown id or a null processor; setting the same processor again
        /// keeps it without disposing it.
        /// </summary>
        public void SetPhenomenonProcessor(int id, ChemicalEngineProcessor processpr)
        {
            if (HasPhenomenon(id) && processpr != null)
            {
                var wrap = _data[id];
                // A processor that is replaced is disposed, as on delete.
                if (wrap.processor != null && wrap.processor != processpr)
                {
                    wrap.processor.Dispose();
                }
                wrap.processor = processpr;
                _data[id] = wrap;
            }
        }

        /// <summary>
        /// Disposes and clears only the processor; the phenomenon stays registered.
        /// </summary>
        public void DeletePhenomenonProcessor(int id)
        {
            if (HasPhenomenon(id) && _data[id].processor != null)
            {
                var wrap = _data[id];
                wrap.processor.Dispose();
                wrap.processor = null;
                _data[id] = wrap;
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public ChemicalPhenomenon GetChemicalPhenomenon(int id)
        {
            if (!HasPhenomenon(id)) return null;
            return _data[id].phenomenon;
        }
        
        /// <summary>
        /// 发送事件，请调用这个函数，直接调用GetChemicalPhenomenon进行发送事件，无法实现事件过滤等功能
        /// </summary>
        public void EmitEvent(string eventName, object data)
        {
            // Broadcasts to every registered phenomenon in dictionary enumeration order.
            foreach (var item in _data)
            {
                item.Value.phenomenon.EmitEvent(eventName, data);
            }
        }

        private Dictionary<int, ChemicalPhenomenonWrap> _data = new Dictionary<int, ChemicalPhenomenonWrap>();
        /// <summary>
        /// Ids waiting for removal in the next Update; duplicates are allowed.
        /// </summary>
        private List<int> _destroyData = new List<int>();
    }
}
