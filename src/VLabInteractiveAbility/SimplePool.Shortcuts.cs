/*
 * Convenience members of SimplePool. One constructor names the pool after T and passes the given
 * capacity, resolver and actions, with null for the two other arguments. Destroy forwards to
 * Clear.
 */
using System;
using UnityEngine;

namespace VLabInteractiveAbility
{
    public partial class SimplePool<T> where T : UnityEngine.Object
    {
        public SimplePool(int capacity, AbsPoolResolver resolver, Action<T> onGetAction, Action<T> onRecycleAction, Action<T> onDestroyAction)
            : this(typeof(T).Name, resolver, null, capacity, onGetAction, onRecycleAction, onDestroyAction, null)
        {
        }

        /// <summary>
        /// Destroys every idle member.
        /// </summary>
        public void Destroy()
        {
            Clear();
        }
    }
}
