// Stand-in for UnityEngine.Rendering's renderer setting enums (engine not available here).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}
