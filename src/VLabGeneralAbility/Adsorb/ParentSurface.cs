using System.Collections.Generic;

namespace VLabGeneralAbility.Adsorb
{
    /// <summary>
    /// Surface parent placeholder; its init ignores the settings passed in and sets no owner.
    /// </summary>
    public class ParentSurface : BaseParent
    {
        private AdsorbObj.AdsorbType type = AdsorbObj.AdsorbType.VIEW;

        public List<string> GetParentSetting
        {
            // Always null, so callers must not expect a list from this type.
            get { return null; }
        }

        public void TypeInit(Dictionary<string, int> _childSettings)
        {
        }
    }
}
