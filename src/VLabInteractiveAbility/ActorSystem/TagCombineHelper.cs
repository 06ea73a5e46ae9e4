/*
 * Builds a collider key by joining the object id and the path with a hyphen, or returns the path
 * alone when the id is null.
 */
using UnityEngine;

namespace VLabInteractiveAbility.ActorSystem
{
    public class TagCombineHelper
    {
        public static string CombineColliderPath(object luaObjID, string colliderPath)
        {

            if( luaObjID == null)
            {
                return colliderPath;
            }

            return string.Format("{0}-{1}", luaObjID.ToString(), colliderPath);
        }

    }
}
