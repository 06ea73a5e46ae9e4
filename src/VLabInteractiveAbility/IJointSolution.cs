/*
 * Pooled link between a parent and a child joint point. OnSet binds them with a rule and a
 * constraint, OnRemove releases them, and JointStateType says whether the child follows or slides.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    internal interface IJointSolution : IPoolableObject
    {
        JointStateType JointStateType { get; }
        bool LinkReversal { get; }
        JointPointComponent JointPointComponent { get; }

        BeJointedPointComponent BeJointedPointComponent { get; }

        void OnSet(JointPointComponent jointPointComponent, BeJointedPointComponent beJointedPointComponent, CanJointThisPoint canJointThisPoint, JointPointConstraint constraint);
        void OnRemove();
    }
}
