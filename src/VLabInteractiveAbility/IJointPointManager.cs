/*
 * Registry of joint and be-jointed points keyed by combined tag strings. FindUsefulJointPoints
 * adds to the caller's set the parent points that pass the filter against the given
 * CanJointThisPoint entries. GetGhostPool returns a ghost pool for a tag and an asset path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    internal interface IJointPointManager
    {
        void AddJointPointComponent(string combinedTag, JointPointComponent jpc);
        void RemoveJointPointComponent(string combinedTag, JointPointComponent jpc);
        void FindUsefulJointPoints(ref HashSet<JointPointComponent> jpcs, Func<JointPointComponent, CanJointThisPoint, bool> filter, CanJointThisPoint[] cjps);

        void AddBeJointedPointComponent(string combinedTag, BeJointedPointComponent bjpc);
        void RemoveBeJointedPointComponent(string combinedTag, BeJointedPointComponent bjpc);

        BeJointedPointComponent FindBeJointedPointComponent(string combinedTag);

        SimplePool<GhostComponent> GetGhostPool(string combinedTag, string ghostPath);
    }
}
