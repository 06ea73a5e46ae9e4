using System;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Creates the phenomenon component for each AttachPhenomenonType.
    /// </summary>
    public class ChemicalPhenomenonManager : Singleton<ChemicalPhenomenonManager>
    {
        public bool IsSupportType(int type)
        {
            return Enum.IsDefined(typeof(AttachPhenomenonType), type);
        }

        /// <summary>
        /// Null for an unsupported type.
        /// </summary>
        public ChemicalPhenomenon CreateComponent(GameObject go, int type)
        {
            if (!IsSupportType(type))
            {
                return null;
            }
            ChemicalPhenomenon phenomenon = go.AddComponent<ChemicalPhenomenon>();
            phenomenon.Init(type);
            return phenomenon;
        }
    }
}
