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

        void Awake()
        {
            // The droplet is thrown by force, so it needs a body.
            if (!GetComponent<Rigidbody>())
            {
                gameObject.AddComponent<Rigidbody>();
            }
        }
    }
}
