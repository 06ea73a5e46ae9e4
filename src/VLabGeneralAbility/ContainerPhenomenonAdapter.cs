/*
 * Forwards chemistry-engine phenomenon notifications from a Container to a ChemicalPhenomenonAgent
 * as visual effects. The constructor finds the Container on the agent's GameObject, registers a
 * filter whose callback sends Create and Destroy events to two handlers, and relays water level
 * changes as "waterLevel" events. The create handler picks an effect kind and a container path
 * property for each phenomenon type and records phenID to agent ID. The destroy handler and
 * Dispose use that map to tear effects down. Boiling and Bubble share one LiquidParticleEffect,
 * which is updated in place when it already exists.
 */
using ASEVLabChemistryContainer;
using Nd.Vlab.ChemistryContainer;
using Nd.Vlab.ChemistryContainer.Events;
using NDVLab.ChemistryEngine.Data;
using NDVLab.ChemistryEngine.Events;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class ContainerPhenomenonAdapter : IDisposable
    {
        private ChemicalPhenomenonAgent _agent;
        private Container _container;

        private PhenomenonEventFilter _phenomenonEventFilter;

        //map for  phenID to  chemical engine phenomeon obj ID
        private Dictionary<string, int> _chemicalEngineCreateMap = new Dictionary<string, int>();

        public ContainerPhenomenonAdapter(ChemicalPhenomenonAgent agent)
        {
            _agent = agent;
            _container = agent.gameObject.GetComponent<Container>();
            // Without a Container the constructor stops here, so the filter stays null and no
            // listener is added; Dispose copes with this because it checks _container first.
            if (null == _container)
            {
                Debug.LogWarning("ChemicalPhenomenonAdapter_Container, no found Container");
                return;
            }
            _phenomenonEventFilter = new PhenomenonEventFilter(OnPhenomenonChange);

            // If the chemistry container is missing, no filter is registered, but the water level
            // listener below is still added.
            if (null == _container.GetChemistryContainer())
            {
                Debug.LogWarning("no found the ChemistryContainer ");
            }
            else
            {
                _container.GetChemistryContainer()?.RegisterPhenomenonNotifyFilter(_phenomenonEventFilter);
            }

            _container.onWaterLevelChange.AddListener(OnWaterLevelChange);
        }

        private void OnPhenomenonChange(object sender, DrugPhenomenonEventArgs e)
        {
            // Events with no payload are dropped, and states other than Create and Destroy fall
            // through both branches.
            if (null == e || null == e.DrugPhen) { return; }

            if (PhenomenonState.Create == e.DrugPhen.phenState)
            {
                OnPhenomenonCreate(e.DrugPhen);
            }
            else if (PhenomenonState.Destroy == e.DrugPhen.phenState)
            {
                OnPhenomenonDestroy(e.DrugPhen);
            }
        }

        public void Dispose()
        {
            if (null != _container)
            {
                if (null != _phenomenonEventFilter)
                {
                    _container.GetChemistryContainer()?.UnRegisterPhenomenonNotifyFilter(_phenomenonEventFilter);
                }
                _container.onWaterLevelChange.RemoveListener(OnWaterLevelChange);
                // Clearing _container makes a second Dispose skip unregistering, and the cleared
                // map makes it destroy nothing.
                _container = null;
            }
            foreach (var engineID in _chemicalEngineCreateMap.Values)
            {
                _agent.DestoryPhenomenon(engineID);
            }
            _chemicalEngineCreateMap.Clear();
        }

        public void OnWaterLevelChange(float level)
        {
            _agent.EmitEvent("waterLevel", level);
        }

        private void OnPhenomenonCreate(DrugPhenomenon data)
        {
            // Zero means no effect was made: an unmatched phenomenon type, or an early return,
            // leaves it at 0 and nothing is recorded in the map.
            int createID = 0;
            Debug.Log("Container, OnPhenomenonCreate, data.phenType = " + data.phenType);
            if (PhenomenonType.SurfaceFire == data.phenType ) //SurfaceFire
            {
                string path = _container.GetChemistryContainer().GetContainerProperty("HuoYanPath");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.FireEffect, null);
            }

            else if(PhenomenonType.Smoke == data.phenType)
            {
                // If neither solid is among the related matters, the smoke effect is created with
                // an empty parameter set.
                Dictionary<string, string> param = new Dictionary<string, string>();
                // If both solids are present, the later one's value stands.
                foreach(string item in data.relatedMatterPhyTypes)
                {
                    if (item.Equals("FeCl3Solid"))
                    {
                        param["SmokeAmountParams"] = "铁丝";
                    }
                    if (item.Equals("CuCl2Solid"))
                    {
                        param["SmokeAmountParams"] = "铜丝";
                    }
                }        
                string path = _container.GetChemistryContainer().GetContainerProperty("YanWuPath");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.SmokeEffect, param);
            }

            else if (PhenomenonType.AlcoholBurnPhenomenon == data.phenType)
            {

                string path = _container.GetChemistryContainer().GetContainerProperty("LiquidMeshPath");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.MeshEffect, null);
            }

            else if (PhenomenonType.MgCl2DehydratingPhenomenon == data.phenType)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("FogParams", "Defaut");
                string path = _container.GetChemistryContainer().GetContainerProperty("FogPath");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.FogEffect, param);
            }

            else if (PhenomenonType.Boiling == data.phenType)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                // The cast assumes Boiling phenomena carry BoilingData in phenDesc; any other
                // payload throws InvalidCastException.
                BoilingData boilingData = (BoilingData)data.phenDesc;
                param.Add("QiPao3D_EmitParams", "1");
                param.Add("FeiTeng", boilingData.strength.ToString());
                 
                //SameTypeCheck
                createID = _agent.CanCreatSameTypePhenomenon((int)AttachPhenomenonType.LiquidParticleEffect);
                // A nonzero ID means a LiquidParticleEffect already exists, so its boiling
                // strength is updated and the method returns before the map step. This phenID is
                // then never recorded, and its Destroy goes through the shared-effect path.
                if (0 != createID)
                {
                    _agent.UpdatePhenomenon(createID, param);
                    return;
                }
                string path = _container.GetChemistryContainer().GetContainerProperty("LiquidMeshPath");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.LiquidParticleEffect, param);
                LiquidVolumeFX.LiquidVolume source = _container.GetLiquidComponent();
                // The agent is sent the container's LiquidVolume as a "LiquidVolume" event only
                // when there is one.
                if (null != source) _agent.EmitEvent("LiquidVolume", source);
                //SameTypeCheck end 
            }

            else if (PhenomenonType.Bubble == data.phenType)
            {
                BubbleData bubbleData = (BubbleData)data.phenDesc;
                RelatedMatter[] relatedMatters = bubbleData.relatedMatters;
                bool isGasExist = false;
                foreach(var item in relatedMatters)
                {
                      if (item.phyType == PhysicalType.Gas) isGasExist = true;
                }
                // Bubbles are shown only if at least one related matter is a gas; for example,
                // all-liquid related matters return without an effect.
                if (!isGasExist) return;
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("QiPao3D_EmitParams", "1");
                param.Add("Bubble", bubbleData.amount.ToString());

                //SameTypeCheck
                createID = _agent.CanCreatSameTypePhenomenon((int)AttachPhenomenonType.LiquidParticleEffect);
                if (0 != createID)
                {
                    _agent.UpdatePhenomenon(createID, param);
                    return;
                }
                string path = _container.GetChemistryContainer().GetContainerProperty("LiquidMeshPath");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.LiquidParticleEffect, param);
                LiquidVolumeFX.LiquidVolume source = _container.GetLiquidComponent();
                if (null != source) _agent.EmitEvent("LiquidVolume", source);
                //SameTypeCheck end
            }
           
            string phenID = data.phenID;
            if (0 != createID)
            {
                // On a repeated phenID the warning is logged and the new agent ID is not recorded,
                // so the map keeps the first mapping.
                if (_chemicalEngineCreateMap.ContainsKey(phenID))
                {
                    Debug.LogWarning(string.Format("OnPhenomenonCreate fail, phenID {0} repeated ", phenID));
                }
                else
                    _chemicalEngineCreateMap[phenID] = createID;
            }
        }

        private void OnPhenomenonDestroy(DrugPhenomenon data)
        {
            int engineID = 0;
            Debug.Log("Container, data.phenType = " + data.phenType);

            // For Boiling or Bubble, "Disappear" is sent to the shared liquid effect under the key
            // matching the type ("Bubble" or "FeiTeng"). The method returns whenever that effect
            // exists; the map lookup below runs only when none exists.
            if (PhenomenonType.Boiling == data.phenType || PhenomenonType.Bubble == data.phenType)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("QiPao3D_EmitParams", "1");
                param.Add(PhenomenonType.Bubble == data.phenType ? "Bubble" : "FeiTeng", "Disappear");

                //SameTypeCheck
                engineID = _agent.CanCreatSameTypePhenomenon((int)AttachPhenomenonType.LiquidParticleEffect);
                if (0 != engineID)
                {
                    _agent.UpdatePhenomenon(engineID, param);
                    return;
                }
                //SameTypeCheck end 
            }
            string phenID = data.phenID;

            // A phenID that was never recorded, or was already removed, does nothing here, so a
            // repeated Destroy has no effect.
            if (!_chemicalEngineCreateMap.TryGetValue(phenID, out engineID))
            {
                return;
            }
            _agent.DestoryPhenomenon(engineID);
            _chemicalEngineCreateMap.Remove(phenID);
        }
    }
}
