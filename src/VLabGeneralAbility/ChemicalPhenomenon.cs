using System.Collections.Generic;
using LiquidVolumeFX;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// One phenomenon effect on an object. It keeps the merged params and the last water level
    /// and liquid it was told about.
    /// </summary>
    public class ChemicalPhenomenon : MonoBehaviour
    {
        private static int _nextId = 1;

        private int _id;
        private int _phenomenonType;
        private Dictionary<string, string> _params = new Dictionary<string, string>();
        private float _waterLevel;
        private LiquidVolume _liquidVolume;

        internal void Init(int phenomenonType)
        {
            _id = _nextId++;
            _phenomenonType = phenomenonType;
        }

        public int GetId()
        {
            return _id;
        }

        public int GetPhenomenonType()
        {
            return _phenomenonType;
        }

        /// <summary>
        /// New values replace those of the same key; other keys stay.
        /// </summary>
        public void UpdateParams(Dictionary<string, string> phenomenonParams)
        {
            foreach (var pair in phenomenonParams)
            {
                _params[pair.Key] = pair.Value;
            }
        }

        public void EmitEvent(string eventName, object data)
        {
            if (eventName == "waterLevel" && data is float level)
            {
                _waterLevel = level;
            }
            else if (eventName == "LiquidVolume")
            {
                _liquidVolume = data as LiquidVolume;
            }
        }
    }
}
