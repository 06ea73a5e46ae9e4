// Stand-in for the lab framework's layer helper (the host program is not available here).
using UnityEngine;

namespace RalvoRo.LabFramework
{
    public static class LayerUtility
    {
        // The layer index of a named layer (assigned to GameObject.layer by its callers).
        public static int GetLayerMask(string layerName)
        {
            return LayerMask.NameToLayer(layerName);
        }
    }
}
