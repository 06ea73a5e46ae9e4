/*
 * Ties a fire phenomenon's lifetime to a supply of flammable gas leaving the container it sits on.
 * The abstract base keeps the agent and phenomenon handed to Init. The fire subclass registers a
 * filter on the container, so OnGasChange hears about volume changes of outgoing flammable gas and
 * refreshes a timestamp. Update, called repeatedly by the owner, asks the agent to remove the
 * phenomenon once that timestamp is 1.5 seconds old. Init must succeed before Update runs, and
 * Dispose removes the filter.
 */
using System;
using System.Collections.Generic;
using ASEVLabChemistryContainer;
using UnityEngine;

namespace VLabGeneralAbility
{


    public abstract class ChemicalEngineProcessor : IDisposable
    {
        protected ChemicalPhenomenonAgent _agent;
        protected ChemicalPhenomenon _phenomenon;

        /// <summary>
        /// Stores both references and always reports success; subclasses call it first so the
        /// fields are set before they use _agent.
        /// </summary>
        public virtual bool Init(ChemicalPhenomenonAgent agent, ChemicalPhenomenon phenomenon)
        {
            _agent = agent;
            _phenomenon = phenomenon;
            return true;
        }

        public abstract void Dispose();

        public abstract void Update();
    }

    public class ChemicalEngineProcessor_HuoYan : ChemicalEngineProcessor
    {
        private IVLabChemistryContainerComponent _container;
        private DataEventsFilter _gasFilter;
        private float _lastGasTime;

        /// <summary>
        /// Returns false, with no filter registered, when the agent's GameObject has no container
        /// component.
        /// </summary>
        public override bool Init(ChemicalPhenomenonAgent agent, ChemicalPhenomenon phenomenon)
        {
            base.Init(agent, phenomenon);
            _container = _agent.gameObject.GetComponent<IVLabChemistryContainerComponent>();
            if (_container == null)
            {
                Debug.LogWarning("no found the IVLabChemistryContainerComponent");
                return false;
            }
            // Starting the clock at Init gives the fire a 1.5 second grace period before any gas
            // has to be seen.
            _lastGasTime = Time.realtimeSinceStartup;
            // Only Volume changes of items whose PhyType is Gas, whose operation is TakeOut or
            // TransOut and whose IsFlammable flag is "True" reach OnGasChange.
            _gasFilter = new DataEventsFilter(OnGasChange, new List<string>{ 
                ArtifactProperty.Volume
            }, new ParaData(ArtifactProperty.PhyType, ArtifactProperty.Gas),
                new ParaData(ArtifactProperty.OperateTypes, new List<string>{ArtifactProperty.TakeOut, ArtifactProperty.TransOut}),
                new ParaData(ArtifactProperty.IsFlammable, "True"));
            _container.RegisterArtifactNotifyFilter(_gasFilter);
            return true;
        }

        public override void Dispose()
        {
            // A second call does nothing because the filter is nulled after removal, and a
            // processor whose Init failed has nothing to remove.
            if(_container != null && _gasFilter != null)
            {
                _container.UnRegisterArtifactNotifyFilter(_gasFilter);
                _gasFilter = null;
            }
        }

        public override void Update()
        {
            // Example: gas last seen at 10.0 s and now 11.6 s gives delta 1.6, so removal is
            // requested; at 11.4 s the fire stays.
            float delta = Time.realtimeSinceStartup - _lastGasTime;
            if (delta >= 1.5f)
            {
                Debug.Log("no flammable gas, fire will be destroy, delta = " + delta);
                _agent.DestoryPhenomenonLate(_phenomenon.GetId());
            }
        }

        private void OnGasChange(object sender, DataEventArgs data)
        {
            object val;
            if (data.Datas.TryGetValue(ArtifactProperty.Volume, out val))
            {
                // The boxed Volume must be a double; unboxing any other type throws.
                double volume = (double)val;
                // Volumes of 0.1 or less don't count as supply, so a trickle does not keep the
                // fire alive.
                if(volume > 0.1)
                {
                    _lastGasTime = Time.realtimeSinceStartup;
                }
            }
        }
    }

}
