// Stand-in for UnityEngine's LayerMask (engine not available here).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layer names, plus the project's "LabObject" layer.
        private static readonly string[] s_Names = CreateNames();

        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(s_Names, layerName);

        private static string[] CreateNames()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "LabObject";
            return names;
        }
    }
}
