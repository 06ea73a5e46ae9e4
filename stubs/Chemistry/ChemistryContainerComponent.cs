// Stand-in for the chemistry engine's container component (engine not available here).
using System;
using System.Collections.Generic;
using LiquidVolumeFX;
using NDVLab.ChemistryEngine.Data;
using NDVLab.ChemistryEngine.Events;
using Nd.Vlab.ChemistryContainer;
using RalvoRo.ChemistryEngine.Data;
using RalvoRo.ChemistryEngine.Interface;
using UnityEngine;

namespace ASEVLabChemistryContainer
{
    /// <summary>
    /// Holds reagents, moves amounts and notifies filters. It decides no reactions: the host
    /// raises phenomena and sets temperature, potential, flammability and gas leaks.
    /// AddDrug/TransDrugByType kind: 1 = solid by mass, 2 = liquid by volume, 3 = gas by volume.
    /// Ports are not modelled: a vessel's contents are one pool.
    /// </summary>
    public class ChemistryContainerComponent : MonoBehaviour, IVLabChemistryContainerComponent
    {
        /// <summary>Liquid volume of a full vessel; when above 0 the child LiquidVolume's level follows the contents.</summary>
        public float capacity = 0f;

        private static int _lastId;
        private static int _lastPhenId;
        private string _id;
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly List<ArtifactComponent> _arts = new List<ArtifactComponent>();
        private readonly List<DataEventsFilter> _artFilters = new List<DataEventsFilter>();
        private readonly List<PhenomenonEventFilter> _phenFilters = new List<PhenomenonEventFilter>();
        private readonly Dictionary<string, DrugPhenomenon> _phenomena = new Dictionary<string, DrugPhenomenon>();
        private readonly Dictionary<int, double> _gasLeaks = new Dictionary<int, double>();

        void Awake()
        {
            _id = "ChemContainer" + (++_lastId);
            ContainerMgr.Instance.Add(this);
        }

        void Update()
        {
            foreach (var leak in new List<KeyValuePair<int, double>>(_gasLeaks))
            {
                foreach (var art in FindAll(leak.Key, PhysicalType.Gas))
                {
                    double taken = Math.Min(art.Volume, leak.Value * Time.deltaTime);
                    art.Volume -= taken;
                    Notify(art, ArtifactProperty.TakeOut, -taken, null);
                    RemoveIfEmpty(art);
                }
            }
        }

        void OnDestroy()
        {
            ContainerMgr.Instance.Remove(_id);
        }

        public string GetContainerID()
        {
            return _id;
        }

        public string GetContainerProperty(string key)
        {
            string value;
            return _properties.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Stand-in only: sets a property such as "MouthPath" (a child path).</summary>
        public void SetContainerProperty(string key, string value)
        {
            _properties[key] = value;
        }

        /// <summary>Stand-in only: the reagents held now.</summary>
        public List<ArtifactComponent> GetArtifacts()
        {
            return new List<ArtifactComponent>(_arts);
        }

        public bool AddDrug(string port, int drugId, float amount, int kind)
        {
            if (amount <= 0f)
            {
                return false;
            }
            var art = Receive(drugId, PhaseOf(kind));
            Grow(art, amount);
            Notify(art, ArtifactProperty.Add, art.PhyType == PhysicalType.Solid ? 0 : amount, null);
            UpdateLevel();
            return true;
        }

        public bool TransDrugByType(string fromPort, string toContainerId, string toPort, double amount, int kind)
        {
            var target = ContainerMgr.Instance.Get(toContainerId);
            var phase = PhaseOf(kind);
            var sources = _arts.FindAll(a => a.PhyType == phase && !a.IsBlock);
            double total = 0;
            foreach (var art in sources)
            {
                total += Amount(art);
            }
            if (target == null || target == this || amount <= 0 || total <= 0)
            {
                return false;
            }
            double moved = Math.Min(amount, total);
            // Liquids and gases leave as a mixture (a share of each); solids in order.
            double left = moved;
            foreach (var art in sources)
            {
                double part = phase == PhysicalType.Solid ? Math.Min(left, art.Mass) : Amount(art) * moved / total;
                left -= part;
                if (part <= 0)
                {
                    continue;
                }
                Shrink(art, part);
                var received = target.Receive(art.DrugId, phase);
                received.Temperature = art.Temperature;
                received.IsFlammable = art.IsFlammable;
                Grow(received, part);
                double volume = phase == PhysicalType.Solid ? 0 : part;
                Notify(art, ArtifactProperty.TransOut, -volume, target._id);
                target.Notify(received, ArtifactProperty.TransIn, volume, _id);
                RemoveIfEmpty(art);
            }
            UpdateLevel();
            target.UpdateLevel();
            return true;
        }

        /// <summary>Takes liquid out of the vessel (spilled); the taken part is a loose artifact until destroyed.</summary>
        public IArtFutureData TakeLiquidDrug(float amount)
        {
            var result = new ArtFutureData { IsUpdate = true };
            var sources = _arts.FindAll(a => a.PhyType == PhysicalType.Liquid);
            double total = 0;
            foreach (var art in sources)
            {
                total += art.Volume;
            }
            if (amount <= 0f || total <= 0)
            {
                return result;
            }
            double moved = Math.Min(amount, total);
            ArtifactComponent taken = null;
            foreach (var art in sources)
            {
                double part = art.Volume * moved / total;
                Shrink(art, part);
                if (taken == null)
                {
                    taken = ChemistryEngineMgr.Instance.CreateArtifact(art.DrugId, PhysicalType.Liquid);
                }
                Grow(taken, part);
                Notify(art, ArtifactProperty.TakeOut, -part, null);
                RemoveIfEmpty(art);
            }
            result.ArtID = taken.ComponentID;
            UpdateLevel();
            return result;
        }

        public double GetArtifactMass(int type)
        {
            var phase = (ArtifactType)type == ArtifactType.Liquid ? PhysicalType.Liquid : PhysicalType.Solid;
            double mass = 0;
            foreach (var art in _arts)
            {
                if (art.PhyType == phase)
                {
                    mass += art.Mass;
                }
            }
            return mass;
        }

        public double GetArtifactVolume()
        {
            double volume = 0;
            foreach (var art in _arts)
            {
                if (art.PhyType == PhysicalType.Liquid)
                {
                    volume += art.Volume;
                }
            }
            return volume;
        }

        public bool AddArtIdDrug(string artId)
        {
            var art = ChemistryEngineMgr.Instance.GetComponentById(artId) as ArtifactComponent;
            if (art == null || _arts.Contains(art))
            {
                return false;
            }
            ContainerMgr.Instance.Get(art.ContainerID)?.RemoveArt(art);
            art.ContainerID = _id;
            _arts.Add(art);
            Notify(art, ArtifactProperty.Add, art.Volume, null);
            UpdateLevel();
            return true;
        }

        public bool TransBlockDrug(string fromPort, string toContainerId, string toPort, string artId)
        {
            var target = ContainerMgr.Instance.Get(toContainerId);
            var art = _arts.Find(a => a.ComponentID == artId);
            if (target == null || target == this || art == null)
            {
                return false;
            }
            _arts.Remove(art);
            art.ContainerID = target._id;
            target._arts.Add(art);
            Notify(art, ArtifactProperty.TransOut, -art.Volume, target._id);
            target.Notify(art, ArtifactProperty.TransIn, art.Volume, _id);
            UpdateLevel();
            target.UpdateLevel();
            return true;
        }

        public void RegisterArtifactNotifyFilter(DataEventsFilter filter)
        {
            _artFilters.Add(filter);
        }

        public void UnRegisterArtifactNotifyFilter(DataEventsFilter filter)
        {
            _artFilters.Remove(filter);
        }

        public void RegisterPhenomenonNotifyFilter(PhenomenonEventFilter filter)
        {
            _phenFilters.Add(filter);
        }

        public void UnRegisterPhenomenonNotifyFilter(PhenomenonEventFilter filter)
        {
            _phenFilters.Remove(filter);
        }

        /// <summary>Stand-in only: every reagent here takes this temperature.</summary>
        public void SetTemperature(double temperature)
        {
            foreach (var art in GetArtifacts())
            {
                art.Temperature = temperature;
                Notify(art, ArtifactProperty.Change, 0, null);
            }
        }

        /// <summary>Stand-in only: the reagents of this drug take this electric potential.</summary>
        public void SetElectricPotential(int drugId, double potential)
        {
            foreach (var art in _arts.FindAll(a => a.DrugId == drugId))
            {
                art.ElectricPotential = potential;
                Notify(art, ArtifactProperty.Change, 0, null);
            }
        }

        /// <summary>Stand-in only: marks the reagents of this drug as flammable or not.</summary>
        public void SetFlammable(int drugId, bool flammable)
        {
            foreach (var art in _arts.FindAll(a => a.DrugId == drugId))
            {
                art.IsFlammable = flammable;
            }
        }

        /// <summary>Stand-in only: gas of this drug leaves at this volume per second (0 stops it), each frame a TakeOut.</summary>
        public void SetGasLeak(int drugId, double volumePerSecond)
        {
            if (volumePerSecond > 0)
            {
                _gasLeaks[drugId] = volumePerSecond;
            }
            else
            {
                _gasLeaks.Remove(drugId);
            }
        }

        /// <summary>Stand-in only: a reaction uses up this amount of the drug (mass for solids, volume otherwise).</summary>
        public void ConsumeDrug(int drugId, double amount)
        {
            foreach (var art in _arts.FindAll(a => a.DrugId == drugId))
            {
                double part = Math.Min(amount, Amount(art));
                amount -= part;
                Shrink(art, part);
                Notify(art, ArtifactProperty.Change, art.PhyType == PhysicalType.Solid ? 0 : -part, null);
                RemoveIfEmpty(art);
            }
            UpdateLevel();
        }

        /// <summary>
        /// Stand-in only: starts a phenomenon of the named PhenomenonType involving everything here.
        /// value is the boiling strength or bubble amount; related lists matter names, comma separated.
        /// Sends Create and returns the new phenID.
        /// </summary>
        public string RaisePhenomenon(string phenType, double value, string related = null)
        {
            var phen = new DrugPhenomenon();
            phen.phenType = (PhenomenonType)Enum.Parse(typeof(PhenomenonType), phenType);
            phen.relatedFormulas = related;
            if (!string.IsNullOrEmpty(related))
            {
                phen.relatedMatterPhyTypes.AddRange(related.Split(','));
            }
            phen.position = PhenomenonPosition.Liquid;
            var matters = new List<RelatedMatter>();
            foreach (var art in _arts)
            {
                phen.relatedArtIds.Add(art.ComponentID);
                matters.Add(new RelatedMatter { phyType = art.PhyType });
            }
            if (phen.phenType == PhenomenonType.Boiling)
            {
                phen.phenDesc = new BoilingData { strength = (float)value };
            }
            else if (phen.phenType == PhenomenonType.Bubble)
            {
                phen.phenDesc = new BubbleData { amount = (float)value, relatedMatters = matters.ToArray() };
            }
            phen.phenID = "Phen" + (++_lastPhenId);
            phen.phenState = PhenomenonState.Create;
            _phenomena[phen.phenID] = phen;
            SendPhenomenon(phen);
            return phen.phenID;
        }

        /// <summary>Stand-in only: sends Destroy for a phenomenon raised here.</summary>
        public bool EndPhenomenon(string phenID)
        {
            DrugPhenomenon phen;
            if (!_phenomena.TryGetValue(phenID, out phen))
            {
                return false;
            }
            _phenomena.Remove(phenID);
            phen.phenState = PhenomenonState.Destroy;
            SendPhenomenon(phen);
            return true;
        }

        internal void RemoveArt(ArtifactComponent art)
        {
            _arts.Remove(art);
            UpdateLevel();
        }

        private void SendPhenomenon(DrugPhenomenon phen)
        {
            foreach (var filter in _phenFilters.ToArray())
            {
                filter.Notify(this, phen);
            }
        }

        private static PhysicalType PhaseOf(int kind)
        {
            return kind == 1 ? PhysicalType.Solid : kind == 3 ? PhysicalType.Gas : PhysicalType.Liquid;
        }

        private static double Amount(ArtifactComponent art)
        {
            return art.PhyType == PhysicalType.Solid ? art.Mass : art.Volume;
        }

        private static void Grow(ArtifactComponent art, double amount)
        {
            if (art.PhyType != PhysicalType.Solid)
            {
                art.Volume += amount;
            }
            if (art.PhyType != PhysicalType.Gas)
            {
                art.Mass += amount;
            }
        }

        private static void Shrink(ArtifactComponent art, double amount)
        {
            if (art.PhyType == PhysicalType.Solid)
            {
                art.Mass = Math.Max(0, art.Mass - amount);
                return;
            }
            // Mass of a liquid falls in step with its volume.
            if (art.Volume > 0)
            {
                art.Mass *= Math.Max(0, art.Volume - amount) / art.Volume;
            }
            art.Volume = Math.Max(0, art.Volume - amount);
        }

        /// <summary>The loose artifact of this drug and phase here, made if missing.</summary>
        private ArtifactComponent Receive(int drugId, PhysicalType phase)
        {
            var art = _arts.Find(a => a.DrugId == drugId && a.PhyType == phase && !a.IsBlock);
            if (art == null)
            {
                art = ChemistryEngineMgr.Instance.CreateArtifact(drugId, phase);
                art.ContainerID = _id;
                _arts.Add(art);
            }
            return art;
        }

        private List<ArtifactComponent> FindAll(int drugId, PhysicalType phase)
        {
            return _arts.FindAll(a => a.DrugId == drugId && a.PhyType == phase);
        }

        private void RemoveIfEmpty(ArtifactComponent art)
        {
            if (!art.IsBlock && Amount(art) <= 0)
            {
                _arts.Remove(art);
                ChemistryEngineMgr.Instance.Remove(art.ComponentID);
            }
        }

        private void Notify(ArtifactComponent art, string operateType, double changeVolume, string linkContainerId)
        {
            var data = new Dictionary<string, object>
            {
                { ArtifactProperty.ArtifactID, art.ComponentID },
                { ArtifactProperty.ContainerID, art.ContainerID },
                { ArtifactProperty.PhyType, art.PhyType.ToString() },
                { ArtifactProperty.IsFlammable, art.IsFlammable.ToString() },
                { ArtifactProperty.Mass, art.Mass },
                { ArtifactProperty.Volume, art.Volume },
                { ArtifactProperty.ChangeVolume, changeVolume },
                { ArtifactProperty.Temperature, art.Temperature },
                { ArtifactProperty.ElectricPotential, art.ElectricPotential },
                { ArtifactProperty.OperateTypes, new List<string> { operateType } },
            };
            if (linkContainerId != null)
            {
                data[ArtifactProperty.LinkContainerID] = linkContainerId;
            }
            foreach (var filter in _artFilters.ToArray())
            {
                filter.Notify(this, data);
            }
        }

        private void UpdateLevel()
        {
            if (capacity <= 0f)
            {
                return;
            }
            var liquid = GetComponentInChildren<LiquidVolume>(true);
            if (liquid != null)
            {
                liquid.level = Mathf.Clamp01((float)(GetArtifactVolume() / capacity));
            }
        }
    }
}
