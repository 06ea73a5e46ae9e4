/*
 * Per-object interaction config: interactive points with type, path and joint limit, rule tags,
 * and the object's rules and stir flags, gathered under a lab id.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    public struct InteractPointData
    {
        public string type;
        public string path;
        public int maxJointCount;
    }

    public struct InteractRuleTagData
    {
        public string labId;
        public string type;
    }

    public struct LabObjectInteractConfigData
    {
        public string labId;
        public InteractPointData[] points;
        public InteractRuleConfigData[] rules;
        public InteractStirData[] stir;
    }


}
