using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// Queue-based pool of Unity objects. Idle members are deactivated and parented under the
    /// resolver's recycle transform.
    /// </summary>
    internal class SimplePool<T> : ISimplePool<T> where T : UnityEngine.Object
    {
        private Queue<T> poolQueue = new Queue<T>();

        private Action<T> onGetAction;
        private Action<T> onRecycleAction;
        private Action<T> onDestroyAction;

        private int capacity;
        private AbsPoolResolver resolver;

        /// <summary>
        /// After Destroy the queue is null, so Count reports 0.
        /// </summary>
        public int Count => poolQueue == null ? 0 : poolQueue.Count;

        public int Capacity => capacity;

        public SimplePool(int capacity, AbsPoolResolver resolver, Action<T> onGetAction, Action<T> onRecycleAction, Action<T> onDestroyAction)
        {
            // The resolver is required because all object creation, parenting and destruction go
            // through it.
            if (resolver == null) { throw new System.Exception("AbsResolver 为null"); }
            this.capacity = capacity;
            this.resolver = resolver;

            this.onGetAction = onGetAction;
            this.onRecycleAction = onRecycleAction;
            this.onDestroyAction = onDestroyAction;
        }

        public T Get()
        {
            T item;

            int current = Count;
            // An empty pool returns a newly created object at once; activation and the get
            // callbacks below run only for reused members.
            if (current == 0)
            {
                return (T)resolver.CreateObject();
            }
            else
            {
                item = poolQueue.Dequeue();
            }

            // Invoked through reflection, so T must expose a public SetActive(bool), as GameObject
            // does; otherwise GetMethod returns null and the Invoke throws.
            item.GetType().GetMethod("SetActive").Invoke(item, new object[1] { true });
            onGetAction?.Invoke(item);

            resolver.OnGetPoolMemberCallback(item);

            return item;
        }

        public T Get(Transform attachToParent)
        {
            T item = Get();
            resolver.SetParent(item, attachToParent);
            return item;
        }

        public void Recycle(T item)
        {
            // Keeps at most capacity idle members. For example, with capacity 2 and two already
            // queued, a third recycled item is destroyed.
            if (Count < capacity)
            {
                item.GetType().GetMethod("SetActive").Invoke(item, new object[1] { false });
                resolver.SetParent(item, resolver.RecycleParentTransform);

                onRecycleAction?.Invoke(item);

                resolver.OnRecyclePoolMemberCallback(item);

                poolQueue.Enqueue(item);
            }
            else
            {
                Destroy(item);
            }
            
        }

        /// <summary>
        /// The pool can no longer be used once this runs.
        /// </summary>
        public void Destroy()
        {
            while(Count > 0)
            {
                T t = poolQueue.Dequeue();
                Destroy(t);
            }

            poolQueue = null;
        }

        private void Destroy(T item)
        {
            // The destroy callback runs before the resolver destroys the object, while it is still
            // valid.
            if (onDestroyAction != null) { onDestroyAction(item); }

            resolver.DestroyObject(item);
        }
    }
}
