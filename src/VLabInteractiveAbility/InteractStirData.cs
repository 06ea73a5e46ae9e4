/*
 * Config flag saying whether an object can be stirred, listed in LabObjectInteractConfigData.stir.
 */
namespace VLabInteractiveAbility
{
    public struct InteractStirData
    {
        public bool stir;
    }
}
