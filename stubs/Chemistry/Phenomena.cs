// Stand-in for the chemistry engine's phenomenon data and event types (engine not available here).
using System;
using System.Collections.Generic;
using NDVLab.ChemistryEngine.Data;

namespace NDVLab.ChemistryEngine.Data
{
    public enum PhysicalType
    {
        Solid,
        Liquid,
        Gas,
    }

    public enum PhenomenonState
    {
        Create,
        Destroy,
    }

    public enum PhenomenonType
    {
        SurfaceFire,
        Smoke,
        AlcoholBurnPhenomenon,
        MgCl2DehydratingPhenomenon,
        Boiling,
        Bubble,
        MetalReplace,
    }

    public enum PhenomenonPosition
    {
        Liquid,
    }

    public class RelatedMatter
    {
        public PhysicalType phyType;
    }
}

namespace NDVLab.ChemistryEngine.Events
{
    public class BoilingData
    {
        public float strength;
    }

    public class BubbleData
    {
        public float amount;
        public RelatedMatter[] relatedMatters;
    }
}

namespace Nd.Vlab.ChemistryContainer
{
    public class DrugPhenomenon
    {
        public string phenID;
        public PhenomenonState phenState;
        public PhenomenonType phenType;
        /// <summary>BoilingData for Boiling, BubbleData for Bubble, else null.</summary>
        public object phenDesc;
        public List<string> relatedMatterPhyTypes = new List<string>();
        public string relatedFormulas;
        public PhenomenonPosition position;
        /// <summary>Artifacts taking part; phenomenon filters match on these.</summary>
        public List<string> relatedArtIds = new List<string>();
    }
}

namespace Nd.Vlab.ChemistryContainer.Events
{
    public class DrugPhenomenonEventArgs : EventArgs
    {
        public Nd.Vlab.ChemistryContainer.DrugPhenomenon DrugPhen { get; set; }
    }
}

namespace Nd.Vlab.ChemistryContainer.Interface
{
    /// <summary>A vessel made of several chemistry containers.</summary>
    public interface ICombineContainerComponent
    {
        string GetContainerID();
        ASEVLabChemistryContainer.IVLabChemistryContainerComponent GetChildContainer(string childName);
    }
}
