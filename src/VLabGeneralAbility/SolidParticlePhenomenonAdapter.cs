/*
 * Links a SolidParticle's phenomena to agent effects through the chemistry container of the
 * particle's linked Container. It also relays that container's water level changes as "waterLevel"
 * events. The constructor registers a filter keyed on the given artifact component ID. Create
 * events for Bubble, MetalReplace and SurfaceFire build effects and record phenID to agent ID,
 * while Destroy events and Dispose remove them through that map. Bubble effects reuse one shared
 * LiquidParticleEffect when it already exists.
 */
using System;
using System.Collections.Generic;
using ASEVLabChemistryContainer;
using Nd.Vlab.ChemistryContainer;
using Nd.Vlab.ChemistryContainer.Events;
using NDVLab.ChemistryEngine.Data;
using NDVLab.ChemistryEngine.Events;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class SolidParticlePhenomenonAdapter : IDisposable
    {
        private readonly ChemicalPhenomenonAgent _agent;
        private readonly SolidParticle _solidObj;
        private Container _container;
        private readonly PhenomenonEventFilter _phenomenonEventFilter;

        //map for  phenID to  chemical engine phenomeon obj ID
        private readonly Dictionary<string, int> _chemicalEngineCreateMap = new Dictionary<string, int>();

        public SolidParticlePhenomenonAdapter(SolidParticle solidObj, string artComponentID)
        {
            _solidObj = solidObj;
            _agent = ChemicalPhenomenonAgent.GetAgent(_solidObj.gameObject);
            // This filter is keyed on the artifact component ID passed in, not on one read from
            // the particle.
            _phenomenonEventFilter = new PhenomenonEventFilter(OnPhenomenonChange, artComponentID);

            // The linked container is dereferenced directly, so a particle with no link container
            // throws here.
            var container = solidObj.GetLinkContainer();
            _container = container;
            // When the chemistry container is missing, registration is skipped but the water level
            // listener is still added.
            container.GetChemistryContainer()?.RegisterPhenomenonNotifyFilter(_phenomenonEventFilter);
            container.onWaterLevelChange.AddListener(OnWaterLevelChange);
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
                // Clearing _container makes a repeated Dispose skip unregistering, and the cleared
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

        private void OnPhenomenonChange(object sender, DrugPhenomenonEventArgs e)
        {
            // No null guard here, so an event without a payload throws.
            if (PhenomenonState.Create == e.DrugPhen.phenState)
            {
                OnPhenomenonCreate(e.DrugPhen);
            }
            else if (PhenomenonState.Destroy == e.DrugPhen.phenState)
            {
                OnPhenomenonDestroy(e.DrugPhen);
            }
        }

        private void OnPhenomenonCreate(DrugPhenomenon data)
        {
            int createID = 0;

            if (PhenomenonType.Bubble == data.phenType)
            {
                var bubbleData = (BubbleData)data.phenDesc;
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("QiPao3D_EmitParams", "1");
                param.Add("Surface", bubbleData.amount.ToString());
                //SameTypeCheck
                createID = _agent.CanCreatSameTypePhenomenon((int)AttachPhenomenonType.LiquidParticleEffect);
                if (0 != createID)
                {
                    _agent.UpdatePhenomenon(createID, param);
                    return;
                }
                // The path is read through GetContainer with null-conditionals, while the liquid
                // source comes from the stored link container.
                string path = _solidObj.GetContainer()?.GetChemistryContainer()?.GetContainerProperty("BubbleCreatePath");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.LiquidParticleEffect, param);
                var source = _container.GetLiquidComponent();
                if (null != source) _agent.EmitEvent("LiquidVolume", source);
                //SameTypeCheck end 
            }

            else if (PhenomenonType.MetalReplace == data.phenType)
            {
                createID = _agent.CreatePhenomenon("", (int)AttachPhenomenonType.MetalReplace, null);
                // If the link container has no liquid component, the event payload is null.
                _agent.EmitEvent("LiquidVolume", _container.GetLiquidComponent());
            }
            else if (PhenomenonType.SurfaceFire == data.phenType) //SurfaceFire
            {
                // Unlike the bubble path, this chain has no null-conditional, so a missing
                // chemistry container throws.
                string path = _container.GetChemistryContainer().GetContainerProperty("HuoYanPath");
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("HuoYanChangeParams", data.relatedFormulas);
                param.Add("HuoYanScaleParams", "0.1");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.FireEffect, param);
            }

            string phenID = data.phenID;
            if (0 != createID)
            {
                // On a repeated phenID the warning is logged and the new effect is kept but not
                // recorded; SolidParticlePhenomenon destroys it instead.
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

            if (PhenomenonType.Bubble == data.phenType)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                // Only liquid-positioned bubbles add the "Disappear" parameters; other positions
                // update the shared effect with an empty set.
                if (PhenomenonPosition.Liquid == data.position)
                {
                    param.Add("QiPao3D_EmitParams", "1");
                    param.Add("Surface", "Disappear");
                }

                //SameTypeCheck
                engineID = _agent.CanCreatSameTypePhenomenon((int)AttachPhenomenonType.LiquidParticleEffect);
                if (0 != engineID)
                {
                    _agent.UpdatePhenomenon(engineID, param);
                    return;
                }
            }
            string phenID = data.phenID;

            // An unrecorded phenID ends the call, so unmatched or repeated Destroy events do
            // nothing.
            if (!_chemicalEngineCreateMap.TryGetValue(phenID, out engineID))
            {
                return;
            }
            _agent.DestoryPhenomenon(engineID);
            _chemicalEngineCreateMap.Remove(phenID);
        }
    }
}
