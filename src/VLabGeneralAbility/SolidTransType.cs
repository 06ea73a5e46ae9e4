namespace VLabGeneralAbility
{
    /// <summary>
    /// Port of the target container a solid enters by.
    /// </summary>
    public enum SolidTransType
    {
        Mouth,
        Bottom
    }
}
