// Stand-in for the chemistry engine's container interfaces, filters and registries (engine not available here).
using System;
using System.Collections.Generic;
using NDVLab.ChemistryEngine.Data;
using Nd.Vlab.ChemistryContainer;
using Nd.Vlab.ChemistryContainer.Events;
using RalvoRo.ChemistryEngine.Data;
using RalvoRo.ChemistryEngine.Interface;

namespace ASEVLabChemistryContainer
{
    public interface IVLabChemistryContainerComponent
    {
        string GetContainerID();
        string GetContainerProperty(string key);
        bool AddDrug(string port, int drugId, float amount, int kind);
        bool TransDrugByType(string fromPort, string toContainerId, string toPort, double amount, int kind);
        IArtFutureData TakeLiquidDrug(float amount);
        double GetArtifactMass(int type);
        double GetArtifactVolume();
        bool AddArtIdDrug(string artId);
        bool TransBlockDrug(string fromPort, string toContainerId, string toPort, string artId);
        void RegisterArtifactNotifyFilter(DataEventsFilter filter);
        void UnRegisterArtifactNotifyFilter(DataEventsFilter filter);
        void RegisterPhenomenonNotifyFilter(PhenomenonEventFilter filter);
        void UnRegisterPhenomenonNotifyFilter(PhenomenonEventFilter filter);
    }

    public static class ArtifactProperty
    {
        public const string ArtifactID = "ArtifactID";
        public const string ContainerID = "ContainerID";
        public const string LinkContainerID = "LinkContainerID";
        public const string PhyType = "PhyType";
        public const string Liquid = "Liquid";
        public const string Gas = "Gas";
        public const string Mass = "Mass";
        public const string Volume = "Volume";
        public const string ChangeVolume = "ChangeVolume";
        public const string Temperature = "Temperature";
        public const string ElectricPotential = "ElectricPotential";
        public const string IsFlammable = "IsFlammable";
        public const string OperateTypes = "OperateTypes";
        public const string Add = "Add";
        public const string Change = "Change";
        public const string TakeOut = "TakeOut";
        public const string TransOut = "TransOut";
        public const string TransIn = "TransIn";
        public const string phenType = "phenType";
    }

    public enum ArtifactType
    {
        Drug,
        Liquid,
    }

    /// <summary>One condition of a filter: the value at Key must be one of Values.</summary>
    public class ParaData
    {
        public string Key { get; }
        public List<string> Values { get; }

        public ParaData(string key, string value) : this(key, new List<string> { value }) { }

        public ParaData(string key, List<string> values)
        {
            Key = key;
            Values = values;
        }
    }

    public class DataEventArgs : EventArgs
    {
        public Dictionary<string, object> Datas { get; set; }
    }

    /// <summary>Passes an artifact change on when every condition holds, with only the watched keys.</summary>
    public class DataEventsFilter
    {
        private readonly EventHandler<DataEventArgs> _handler;
        private readonly List<string> _watched;
        private readonly ParaData[] _conditions;

        public DataEventsFilter(EventHandler<DataEventArgs> handler, List<string> watched, params ParaData[] conditions)
        {
            _handler = handler;
            _watched = watched;
            _conditions = conditions;
        }

        public DataEventsFilter(EventHandler<DataEventArgs> handler, string phyType, string operateType, List<string> watched)
            : this(handler, watched, new ParaData(ArtifactProperty.PhyType, phyType), new ParaData(ArtifactProperty.OperateTypes, operateType))
        {
        }

        internal void Notify(object sender, Dictionary<string, object> data)
        {
            foreach (var condition in _conditions)
            {
                object value;
                if (!data.TryGetValue(condition.Key, out value))
                {
                    return;
                }
                var list = value as List<string>;
                bool hit = list != null ? condition.Values.Exists(list.Contains) : condition.Values.Contains(value.ToString());
                if (!hit)
                {
                    return;
                }
            }
            var datas = new Dictionary<string, object>();
            foreach (var key in _watched)
            {
                object value;
                if (data.TryGetValue(key, out value))
                {
                    datas[key] = value;
                }
            }
            if (datas.Count > 0)
            {
                _handler(sender, new DataEventArgs { Datas = datas });
            }
        }
    }

    /// <summary>Passes a phenomenon on when its related artifacts and type meet the conditions.</summary>
    public class PhenomenonEventFilter
    {
        private readonly EventHandler<DrugPhenomenonEventArgs> _handler;
        private readonly ParaData[] _conditions;

        public PhenomenonEventFilter(EventHandler<DrugPhenomenonEventArgs> handler, params ParaData[] conditions)
        {
            _handler = handler;
            _conditions = conditions;
        }

        public PhenomenonEventFilter(EventHandler<DrugPhenomenonEventArgs> handler, string artId)
            : this(handler, new ParaData(ArtifactProperty.ArtifactID, artId))
        {
        }

        internal void Notify(object sender, DrugPhenomenon phen)
        {
            foreach (var condition in _conditions)
            {
                bool hit = condition.Key == ArtifactProperty.phenType
                    ? condition.Values.Contains(phen.phenType.ToString())
                    : condition.Values.Exists(phen.relatedArtIds.Contains);
                if (!hit)
                {
                    return;
                }
            }
            _handler(sender, new DrugPhenomenonEventArgs { DrugPhen = phen });
        }
    }

    public interface IArtFutureData
    {
        bool IsUpdate { get; }
        string ArtID { get; }
    }

    /// <summary>Liquid taken out of a container; ready at once, since the take is done synchronously.</summary>
    internal class ArtFutureData : IArtFutureData
    {
        public bool IsUpdate { get; set; }
        public string ArtID { get; set; }
    }

    /// <summary>Registry of chemistry containers by id.</summary>
    public class ContainerMgr
    {
        public static ContainerMgr Instance { get; } = new ContainerMgr();

        private readonly Dictionary<string, ChemistryContainerComponent> _containers = new Dictionary<string, ChemistryContainerComponent>();

        internal void Add(ChemistryContainerComponent container) { _containers[container.GetContainerID()] = container; }

        internal void Remove(string id) { _containers.Remove(id); }

        internal ChemistryContainerComponent Get(string id)
        {
            ChemistryContainerComponent container;
            return id != null && _containers.TryGetValue(id, out container) ? container : null;
        }

        public void DestroyArt(string artId)
        {
            var art = ChemistryEngineMgr.Instance.GetComponentById(artId) as ArtifactComponent;
            if (art == null)
            {
                return;
            }
            Get(art.ContainerID)?.RemoveArt(art);
            ChemistryEngineMgr.Instance.Remove(artId);
        }
    }
}
