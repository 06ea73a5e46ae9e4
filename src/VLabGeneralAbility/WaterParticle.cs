using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// A pooled spill droplet; PourWaterEffect recycles it once ExpiredTime has passed.
    /// </summary>
    public class WaterParticle : MonoBehaviour
    {
        public float startTime;
        public float duration;

        public float ExpiredTime
        {
            get { return startTime + duration; }
        }
    }
}
