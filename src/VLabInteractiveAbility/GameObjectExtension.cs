/*
 * Returns the component of type T already on the object, or adds one when none is found.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    public static class GameObjectExtension
    {
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component == null)
            {
                component = go.AddComponent<T>();
            }
            return component;
        }
    }
}
