namespace VLabGeneralAbility
{
    /// <summary>
    /// Kinds of phenomenon effect a ChemicalPhenomenonAgent can attach.
    /// </summary>
    public enum AttachPhenomenonType
    {
        SmokeEffect = 1,
        MeshEffect = 2,
        FireEffect = 3,
        FogEffect = 4,
        LiquidParticleEffect = 5,
        MetalReplace = 6
    }
}
