/*
 * Creates, tunes and removes fire phenomena on one GameObject through its ChemicalPhenomenonAgent.
 * Each fire created here gets a ChemicalEngineProcessor_HuoYan, so it goes out when flammable gas
 * stops flowing. The other methods pass string parameters to the agent, keyed by phenomenon id.
 * The agent is looked up once in Awake and must exist before any other method is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ChemicalHuoYanAgent : MonoBehaviour
    {
        private ChemicalPhenomenonAgent _agent;
        /// <summary>
        /// Only FireEffect phenomena are handled as fire.
        /// </summary>
        private readonly HashSet<int> _fireType = new HashSet<int> { (int)AttachPhenomenonType.FireEffect };

        private void Awake()
        {
            _agent = ChemicalPhenomenonAgent.GetAgent(gameObject);
            if (null == _agent)
            {
                Debug.LogWarning("ChemicalFireAgent, no found the ChemicalPhenomenonAgent");
            }
        }

        /// <summary>
        /// Returns 0 for an unsupported type; otherwise it returns the agent's new id, created with
        /// the "Default" prefab parameter and then given a gas processor.
        /// </summary>
        public int CreateFire(string path, int type)
        {
            if (!_fireType.Contains(type))
            {
                Debug.LogWarning("ChemicalFireAgent, no support the type " + type);
                return 0;
            }
            var data = new Dictionary<string, string>();
            data["HuoYanChangeParams"] = "Default";
            int id = _agent.CreatePhenomenon(path, type, data);
            // If the processor cannot be set up, the fire still exists and its id is still
            // returned; it just has no gas watch.
            SetGasPhenomenonProcessor(id);
            return id;
        }

        public void DestroyFire(int id)
        {
            _agent.DestoryPhenomenon(id);
        }

        /// <summary>
        /// Does nothing when the id has no phenomenon; a failed Init only logs, so no processor is
        /// installed.
        /// </summary>
        public void SetGasPhenomenonProcessor(int id)
        {
            ChemicalPhenomenon phenomenon = _agent.GetChemicalPhenomenon(id);
            if (phenomenon == null) return;
            ChemicalEngineProcessor_HuoYan processor = new ChemicalEngineProcessor_HuoYan();
            if (processor.Init(_agent, phenomenon))
            {
                _agent.SetPhenomenonProcessor(id, processor);
                return;
            }
            Debug.LogWarning("CreatePhenomenon fail, processor.Init fail。");
        }

        public void DeletcPhenomenonProcessor(int id)
        {
            _agent.DeletePhenomenonProcessor(id);
        }

        public void ModifyFireScale(int id, float value)
        {
            var data = new Dictionary<string, string>();
            // The float is turned into text with the current culture's number formatting.
            data["HuoYanScaleParams"] = "" + value;
            _agent.UpdatePhenomenon(id, data);
        }

        public void ModifyFirePrefab(int id, string value)
        {
            var data = new Dictionary<string, string>();
            data["HuoYanChangeParams"] = value;
            _agent.UpdatePhenomenon(id, data);
        }

        /// <summary>
        /// Returns true as soon as the agent counts at least one phenomenon of any fire type, which
        /// here means FireEffect only.
        /// </summary>
        public bool HasFire()
        {
            foreach (var type in _fireType)
            {
                if (_agent.CountPhenomenon(type) > 0){
                    return true;
                }
            }
            return false;
        }
    }
}
