/*
 * Pooling contracts. Pooled objects are told when they are taken and recycled. A pool reports its
 * count and capacity and hands out items, optionally parented to a transform. A manager creates,
 * looks up and destroys named pools whose items are produced by an AbsPoolResolver subtype E.
 */
using System;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    public interface IPoolableObject
    {
        void OnGet();
        void OnRecycle();
    }

    internal interface ISimplePool<T>
    {
        int Count { get; }
        int Capacity { get; }

        T Get();

        T Get(Transform attachToParent);

        void Recycle(T item);
    }

    internal interface ISimplePoolManager
    {
        SimplePool<T> CreatePool<T, E>(string poolName, int capacity, Action<T> onGetAction, Action<T> onRecycleAction, Action<T> onDestroyAction, object resolverUserData) where T : UnityEngine.Object where E : AbsPoolResolver;
        SimplePool<T> GetPool<T>(string poolName) where T : UnityEngine.Object;

        void DestroyPool<T>(string poolName) where T : UnityEngine.Object;
    }
}
