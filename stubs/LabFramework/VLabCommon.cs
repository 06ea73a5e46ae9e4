// Stand-in for the lab framework's common settings: the lab's root and where resources come from.
using UnityEngine;

namespace RalvoRo.LabFramework
{
    public interface IVLabCommon
    {
        Transform RootTransform { get; }
        bool UseLocalResource { get; }
    }

    // Set by the host; registered as both IVLabCommon interfaces.
    public class VLabCommon : NDVLab.LabFramework.IVLabCommon
    {
        public Transform RootTransform { get; set; }
        public bool UseLocalResource { get; set; }
    }
}

namespace NDVLab.LabFramework
{
    public interface IVLabCommon : RalvoRo.LabFramework.IVLabCommon
    {
    }
}
