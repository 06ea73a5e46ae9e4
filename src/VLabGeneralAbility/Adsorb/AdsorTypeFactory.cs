/*
 * Maps an adsorb mode to a new strategy object, with one method for the child side of an
 * attachment and one for the parent side. Each call builds a fresh instance, so no two objects
 * share strategy state.
 */
using UnityEngine;

namespace VLabGeneralAbility.Adsorb
{
    /// <summary>
    /// 判定类型（工厂）
    /// </summary>
    public class AdsorTypeFactory
    {
        /// <summary>
        /// 对子物体赋予判定类型（隔空/近处/面吸）
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        public IAdsorbType CreateChildType(AdsorbObj.AdsorbType _type)
        {
            // NONE, and any other value not listed, falls through to default and yields null, so
            // callers must check the result before storing or using it.
            switch (_type)
            {
                case AdsorbObj.AdsorbType.VIEW:
                    return new ChildView();
                case AdsorbObj.AdsorbType.DISTANCE:
                    return new ChildDistance();
                case AdsorbObj.AdsorbType.SURFACE:
                    return new ChildSurface();
                default:
                    return null;
            }
        }

        /// <summary>
        /// 对父物体赋予判定类型（隔空/近处/面吸）
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        public IAdsorbType CreateParentType(AdsorbObj.AdsorbType _type)
        {
            switch (_type)
            {
                case AdsorbObj.AdsorbType.VIEW:
                    return new ParentView();
                case AdsorbObj.AdsorbType.DISTANCE:
                    return new ParentDistacne();
                case AdsorbObj.AdsorbType.SURFACE:
                    return new ParentSurface();
                default:
                    return null;

            }
        }
    }
}
