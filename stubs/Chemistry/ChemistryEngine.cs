// Stand-in for the chemistry engine's artifact components and their manager (engine not available here).
using System.Collections.Generic;
using NDVLab.ChemistryEngine.Data;
using RalvoRo.ChemistryEngine.Data;

namespace RalvoRo.ChemistryEngine.Data
{
    public enum ArtifactUnitType
    {
        Mass,
    }

    public class ChemistryComponentBase
    {
        public string ComponentID { get; internal set; }
    }

    /// <summary>An amount of one drug; liquids weigh as much as their volume (density 1).</summary>
    public class ArtifactComponent : ChemistryComponentBase
    {
        public int DrugId;
        public PhysicalType PhyType;
        public double Mass;
        public double Volume;
        public double Temperature = 25;
        public double ElectricPotential;
        public bool IsFlammable;
        public string ContainerID;
        /// <summary>A whole piece (solid particle): moved only as a block, never split.</summary>
        public bool IsBlock;
    }
}

namespace RalvoRo.ChemistryEngine.Interface
{
    public class ChemistryEngineMgr
    {
        public static ChemistryEngineMgr Instance { get; } = new ChemistryEngineMgr();

        private readonly Dictionary<string, ChemistryComponentBase> _components = new Dictionary<string, ChemistryComponentBase>();
        private int _lastId;

        /// <summary>A solid piece of the given mass, in no container yet.</summary>
        public ArtifactComponent CreateArtifactComponent(int drugId, float amount, ArtifactUnitType unitType)
        {
            var art = CreateArtifact(drugId, PhysicalType.Solid);
            art.Mass = amount;
            art.IsBlock = true;
            return art;
        }

        public ChemistryComponentBase GetComponentById(string id)
        {
            ChemistryComponentBase component;
            return id != null && _components.TryGetValue(id, out component) ? component : null;
        }

        internal ArtifactComponent CreateArtifact(int drugId, PhysicalType phyType)
        {
            var art = new ArtifactComponent { ComponentID = "Art" + (++_lastId), DrugId = drugId, PhyType = phyType };
            _components[art.ComponentID] = art;
            return art;
        }

        internal void Remove(string id)
        {
            _components.Remove(id);
        }
    }
}
