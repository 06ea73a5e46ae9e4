/*
 * Pooled state linking a clamp transform, the transform slid within it, and a move component, with
 * enter, update, remove, interaction and gizmo hooks.
 */
using UnityEngine;
using SRInputInteractiveLib;

namespace VLabInteractiveAbility
{
    internal interface ISlideClampState : IPoolableObject
    {
        ISRMoveComponent SRMoveComponent { get; set; }
        Transform SlideClampTransform { get; set; }
        Transform BeSlideClampedTransform { get; set; }

        void OnEnter();
        void OnUpdate();
        void OnRemove();

        void OnInteractiving(SRInteractiveData data);

        void OnDrawGizmos();
    }
}
