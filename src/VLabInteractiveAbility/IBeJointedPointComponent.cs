/*
 * Child side of a joint. It finds the closest JointPointComponent, starts and ends a pre-joint
 * preview, joins or leaves a parent with an optional notify flag, and caps joint counts per tag
 * and object type. Its OnBeforePreJoint, OnPreJoint and OnEndPreJoint hooks mirror those of
 * IJointPointComponent.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    internal interface IBeJointedPointComponent
    {
        void OnBeJointed(JointPointComponent parent, CanJointThisPoint canJointThisPoint, bool notify);

        void OnBeDisjointed(JointPointComponent parent, bool notify);

        JointPointComponent DoFindClosestAndJoint();

        JointPointComponent FindClosest();

        void DoPreJoint();

        void EndPreJoint();

        void ModifyJointMaxCount(string jointPointTag, int labObjType, int maxCount);
        void Joint(JointPointComponent parent, bool notify);

        void Disjoint(JointPointComponent parent, bool notify);

        bool CanBeJointed(string parentCombinedTag, int myTagCurrentCount);

        void BeforeDoFindClosest(bool showGuidePoint);
        SlideClampComponent GetSlideClampComponent();

        void OnBeforePreJoint(JointPointComponent parent);

        void OnPreJoint(JointPointComponent parent);
        void OnEndPreJoint(JointPointComponent parent);
    }
}
