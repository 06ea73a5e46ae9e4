/*
 * Turns phenomena reported by a SolidParticle on the same GameObject into agent effects, once
 * SetPhenomenonTypes has registered a filter. The filter is keyed on the particle's artifact ID
 * and a list of phenomenon types. Create events for Bubble, MetalReplace and SurfaceFire build
 * effects and record phenID to agent ID; Destroy events and Dispose remove them through that map.
 * Dispose is a plain method that the caller invokes.
 */
using ASEVLabChemistryContainer;
using Nd.Vlab.ChemistryContainer;
using Nd.Vlab.ChemistryContainer.Events;
using NDVLab.ChemistryEngine.Data;
using NDVLab.ChemistryEngine.Events;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class SolidParticlePhenomenon : MonoBehaviour
    {
        private SolidParticle _solidParticle;
        private ChemicalPhenomenonAgent _agent;

        private PhenomenonEventFilter _eventFilter;
        //map for  phenID to  chemical engine phenomeon obj ID
        private readonly Dictionary<string, int> _chemicalEngineCreateMap = new Dictionary<string, int>();

        /// <summary>
        /// Returns false and registers nothing when the GameObject has no SolidParticle; events
        /// only arrive after a true return.
        /// </summary>
        public bool SetPhenomenonTypes(List<string> types)
        {
            _solidParticle = gameObject.GetComponent<SolidParticle>();
            if (null == _solidParticle)
            {
                return false;
            }
            _agent = ChemicalPhenomenonAgent.GetAgent(gameObject);
            // The filter carries two conditions: the particle's artifact component ID and the
            // given phenomenon type list.
            _eventFilter = new PhenomenonEventFilter(OnPhenomenonChange,
                new ParaData(ArtifactProperty.ArtifactID, _solidParticle.GetArtComponentID()),
                new ParaData(ArtifactProperty.phenType, types));
            _solidParticle.RegisterPhenomenonNotifyFilter(_eventFilter);
            return true;
        }

        public void Dispose()
        {
            if (null != _solidParticle)
            {
                _solidParticle.UnRegisterPhenomenonNotifyFilter(_eventFilter);
            }
            foreach (var engineID in _chemicalEngineCreateMap.Values)
            {
                _agent.DestoryPhenomenon(engineID);
            }
            _chemicalEngineCreateMap.Clear();
        }

        private void OnPhenomenonChange(object sender, DrugPhenomenonEventArgs e)
        {
            // Unlike the container adapter, this handler has no null guard on the event or its
            // payload.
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
                BubbleData bubbleData = (BubbleData)data.phenDesc;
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
                // Each null-conditional step yields a null path when the container or its
                // chemistry container is missing. The path comes from GetContainer, while the
                // liquid source below comes from GetLinkContainer.
                string path = _solidParticle.GetContainer()?.GetChemistryContainer()?.GetContainerProperty("BubbleCreatePath");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.LiquidParticleEffect, param);
                LiquidVolumeFX.LiquidVolume source = _solidParticle.GetLinkContainer()?.GetLiquidComponent();
                if (null != source) _agent.EmitEvent("LiquidVolume", source);
                //SameTypeCheck end
            }

            else if (PhenomenonType.MetalReplace == data.phenType)
            {
                createID = _agent.CreatePhenomenon("", (int)AttachPhenomenonType.MetalReplace, null);
                // The event is sent even when there is no link container or liquid component, in
                // which case its payload is null.
                _agent.EmitEvent("LiquidVolume", _solidParticle.GetLinkContainer()?.GetLiquidComponent());
                
            }
            else if (PhenomenonType.SurfaceFire == data.phenType) //SurfaceFire
            {
                string path = _solidParticle.GetLinkContainer()?.GetChemistryContainer()?.GetContainerProperty("HuoYanPath");
                Dictionary<string, string> param = new Dictionary<string, string>();
                // The related formulas are passed through as the fire change parameter, with the
                // scale fixed at "0.1".
                param.Add("HuoYanChangeParams", data.relatedFormulas);
                param.Add("HuoYanScaleParams", "0.1");
                createID = _agent.CreatePhenomenon(path, (int)AttachPhenomenonType.FireEffect, param);
            }
            string phenID = data.phenID;
            if (0 != createID)
            {
                // On a repeated phenID the new effect is destroyed at once, so each phenID keeps
                // only its first effect.
                if (_chemicalEngineCreateMap.ContainsKey(phenID))
                {
                    Debug.LogWarning(string.Format("OnPhenomenonCreate fail, phenID {0} repeated ", phenID));
                    _agent.DestoryPhenomenon(createID);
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
                // The "Disappear" parameters are added only for liquid-positioned bubbles;
                // otherwise the shared effect is updated with an empty set.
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

            if (!_chemicalEngineCreateMap.TryGetValue(phenID, out engineID))
            {
                return;
            }
            _agent.DestoryPhenomenon(engineID);
            _chemicalEngineCreateMap.Remove(phenID);
        }
    }
}
