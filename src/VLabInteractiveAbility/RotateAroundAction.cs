/*
 * Turns a target about a point and axis by an angle that grows linearly from zero to
 * rotateMaxAngle over maxTime seconds. SetOption(Transform) records the starting pose, and the
 * other setters give the motion.
 */
using RF = VLabGeneralAbility;
using UnityEngine;

namespace VLabInteractiveAbility
{
    class RotateAroundAction : RF.ActionEffect
    {

        private float maxTime = 0f;
        private float costTime = 0f;

        private Vector3 originPos;
        private Quaternion originRotate;

        private Vector3 rotatePos;
        private Vector3 rotateAxis;
        private float rotateMaxAngle;

        private Transform rotateTarget;

        /// <summary>
        /// Must be called before running; the pose captured here is restored every frame.
        /// </summary>
        public RotateAroundAction SetOption(Transform target)
        {
            rotateTarget = target;
            originPos = target.position;
            originRotate = target.rotation;
            return this;
        }

        public RotateAroundAction SetOption(Vector3 pos, Vector3 axis, float maxAngle)
        {
            rotatePos = pos;
            rotateAxis = axis;
            rotateMaxAngle = maxAngle;
            return this;
        }

        public RotateAroundAction SetMaxTime(float time)
        {
            maxTime = time;
            return this;
        }


        protected override void OnPlay()
        {
            // Each play starts from no elapsed time.
            costTime = 0f;
        }

        protected override void OnReset()
        {
        }

        protected override void OnRunning()
        {
            // A non-positive duration ends the action at once, with no rotation and no division by
            // zero.
            if(maxTime <= 0f)
            {
                Reset();
                return;
            }
            costTime += Time.deltaTime;
            // Restoring the start pose each frame makes RotateAround apply the total angle rather
            // than add a step to the last frame's result.
            rotateTarget.position = originPos;
            rotateTarget.rotation = originRotate;
            // Example: max angle 90 and max time 2 give 45 degrees at 1 second elapsed.
            var currentAngle = rotateMaxAngle * costTime / maxTime;
            rotateTarget.RotateAround(rotatePos, rotateAxis, currentAngle);

            Debug.Log("!!!!!!!!!!!!!!! angle = " + currentAngle);

            // The last frame can pass maxTime slightly, e.g. 2.02 of 2 seconds gives 90.9 degrees,
            // before Reset ends the action.
            if (costTime > maxTime)
            {
                Reset();
            }
        }

    }
}
