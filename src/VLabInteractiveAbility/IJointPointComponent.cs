/*
 * Parent side of a joint. It holds a settable maximum joint count and accepts or rejects a child
 * by combined tag and count. It receives pre-joint and joint notifications about a child, and
 * shows or hides a guide point for a candidate tag.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    internal interface IJointPointComponent
    {
        int JointMaxCount { get; set; }

        void OnJoint(BeJointedPointComponent child, CanJointThisPoint canJointThisPoint, bool notify);

        void OnDisjoint(BeJointedPointComponent child, bool notidy);

        bool CompareCombinedJointTag(string combinedTag);

        void OnBeforePreJoint(BeJointedPointComponent child);

        void OnPreJoint(BeJointedPointComponent child);

        void OnEndPreJoint(BeJointedPointComponent child);

        bool CanJoint(string beJointedCombinedTag, int thisTagMaxCount);

        void ShowGuidePoint(string beJointedCombineTag, int thisTagMaxCount);

        void HideGuidePoint();

        SlideClampComponent GetSlideClampComponent();
    }
}
