using UnityEngine;

namespace VLabGeneralAbility
{
    public static class PlatformUtl
    {
        /// <summary>
        /// The PSVR build runs on the PS4 platform.
        /// </summary>
        public static bool IsPSVR()
        {
            return Application.platform == RuntimePlatform.PS4;
        }
    }
}
