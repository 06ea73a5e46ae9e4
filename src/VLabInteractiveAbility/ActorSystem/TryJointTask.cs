/*
 * Drives a be-jointed point component to find its closest partner and joint to it. The task is
 * built either with the component itself, optionally preparing first with
 * BeforeDoFindClosest(true), or with a combined collider path name resolved through the actor's
 * JointComponent. A path lookup that succeeds is kept in the field. The first DoTask then only
 * calls FindClosest, and later calls take the component branch.
 */
using System;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    public class TryJointTask : Task, IDisposable
    {
        public string combinedColliderPathName;
        public BeJointedPointComponent beJointedPointComponent;
        public bool findUsefuls = false;
        public TryJointTask(BeJointedPointComponent beJointedPointComponent,bool findUsefuls = false)
        {
            this.beJointedPointComponent = beJointedPointComponent;
            this.findUsefuls = findUsefuls;
        }

        public TryJointTask(string combinedColliderPathName)
        {
            this.combinedColliderPathName = combinedColliderPathName;
        }

        public override void DoTask(IActor actor, Context context)
        {
            // With neither a component nor a path, the task does nothing.
            if (beJointedPointComponent==null)
            {
                if (!string.IsNullOrEmpty(combinedColliderPathName))
                {
                    var root = actor.gameObject;
                    var jointComponent = root.GetComponent<JointComponent>();
                    beJointedPointComponent = jointComponent?.FindBeJointedPointComponent(combinedColliderPathName);
                    if (beJointedPointComponent == null)
                    {
                        // The lookup fails when the root has no JointComponent or when it finds no
                        // match. The error is logged and nothing is cached.
                        RalvoRo.U3DUtil.LogAppError($" PreJointState Add PreJointState Error case by could not found BeJointedPointComponent.");
                        return;
                    }
                    beJointedPointComponent.FindClosest();
                }
            }
            else
            {
               if (findUsefuls)
                {
                    beJointedPointComponent.BeforeDoFindClosest(true);
                    beJointedPointComponent.DoFindClosestAndJoint();
                }
               else
                {
                    beJointedPointComponent.DoFindClosestAndJoint();
                }
   
            }
        }

        public void Dispose()
        {
            // After this, the next DoTask resolves the path again, or does nothing if the task was
            // built from a component.
            this.beJointedPointComponent = null;
        }
    }
}
