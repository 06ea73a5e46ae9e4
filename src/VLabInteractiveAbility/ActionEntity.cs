/*
 * Holds the parameters that joint, ghost and guide actions read from serialized data, with one
 * struct per kind of action, and turns their raw arrays and strings into Unity values. Offsets are
 * kept as float arrays and rebuilt on each call: adjustPosition becomes a Vector3, and
 * adjustRotation, as Euler angles in degrees, becomes a Quaternion. Constraint plane and axis
 * names are parsed case-insensitively into JointPlane and JointAxis. Six-number constraint limits
 * are split into a minimum and a maximum corner. No getter caches its result.
 */
using System;
using UnityEngine;

namespace VLabInteractiveAbility
{
    [Serializable]
    public struct JointActionData
    {
        public string action;
        public bool childFollow;
        public float[] adjustPosition;
        public float[] adjustRotation;
        public bool onlyRemoveByDetectorMove;
        public bool inverse;

        /// <summary>
        /// Reads the first three elements as x, y, z. A null array or one shorter than three
        /// throws, so the serialized data must carry three numbers; the same holds for every
        /// GetAdjustPosition and GetAdjustRotation below.
        /// </summary>
        public Vector3 GetAdjustPosition()
        {
            return new Vector3(this.adjustPosition[0], this.adjustPosition[1], this.adjustPosition[2]);
        }
        /// <summary>
        /// Quaternion.Euler takes degrees and applies z, then x, then y; for example {0, 90, 0}
        /// gives a quarter turn about the up axis.
        /// </summary>
        public Quaternion GetAdjustRotation()
        {
            return Quaternion.Euler(this.adjustRotation[0], this.adjustRotation[1], this.adjustRotation [2]);
        }
    }

    [Serializable]
    public struct LineJointActionData
    {
        public string action;
        public bool childFollow;
        public float[] adjustPosition;
        public float[] adjustRotation;
        public bool onlyRemoveByDetectorMove;
        public string constraintAxis;
        public string constraintPlane;
        public float[] constraintLimit;
        public bool immediateConstraint;
        public int[] SlideClampEdgeBlockState;
        public bool inverse;

        public Vector3 GetAdjustPosition()
        {
            return new Vector3(this.adjustPosition[0], this.adjustPosition[1], this.adjustPosition[2]);
        }
        public Quaternion GetAdjustRotation()
        {
            return Quaternion.Euler(this.adjustRotation[0], this.adjustRotation[1], this.adjustRotation[2]);
        }
        public JointPlane GetPlaneAxis()
        {
            // With ignoreCase set to true, any letter case of a JointPlane name is accepted. A
            // null, empty or unknown constraintPlane throws instead of falling back to a default.
            return (JointPlane)Enum.Parse(typeof(JointPlane), this.constraintPlane, true);
        }
        public JointAxis GetJointAxis()
        {
            // Parsed the same way as the plane: a case-insensitive match on a JointAxis name,
            // which throws when constraintAxis is null or unknown.
            return (JointAxis)Enum.Parse(typeof(JointAxis), this.constraintAxis, true);
        }
    }

    [Serializable]
    public struct PlaneJointActionData
    {
        public string action;
        public bool childFollow;
        public float[] adjustPosition;
        public float[] adjustRotation;
        public bool onlyRemoveByDetectorMove;
        public string constraintPlane;
        public float[] constraintLimit;
        public int[] SlideClampEdgeBlockState;
        public bool inverse;

        public Vector3 GetAdjustPosition()
        {
            return new Vector3(this.adjustPosition[0], this.adjustPosition[1], this.adjustPosition[2]);
        }
        public Quaternion GetAdjustRotation()
        {
            return Quaternion.Euler(this.adjustRotation[0], this.adjustRotation[1], this.adjustRotation[2]);
        }
        public JointPlane GetPlaneAxis()
        {
            return (JointPlane)Enum.Parse(typeof(JointPlane), this.constraintPlane, true);
        }
        public Vector3 GetMinLimit()
        {
            // constraintLimit is read as interleaved pairs [minX, maxX, minY, maxY, minZ, maxZ]. A
            // null or shorter array returns Vector3.zero here and in GetMaxLimit, so missing
            // limits collapse both bounds to the origin.
            if (this.constraintLimit == null || this.constraintLimit.Length < 6)
            {
                return Vector3.zero;
            }
            // Even indices hold the minimums: for {-1, 1, 0, 2, -3, 3} this returns (-1, 0, -3).
            return new Vector3(this.constraintLimit[0], this.constraintLimit[2], this.constraintLimit[4]);
        }
        public Vector3 GetMaxLimit()
        {
            if (this.constraintLimit == null || this.constraintLimit.Length < 6)
            {
                return Vector3.zero;
            }
            // Odd indices hold the maximums: the same {-1, 1, 0, 2, -3, 3} gives (1, 2, 3). Any
            // elements past the sixth are ignored.
            return new Vector3(this.constraintLimit[1], this.constraintLimit[3], this.constraintLimit[5]);
        }
    }

    [Serializable]
    public struct GhostActionData
    {
        public string action;
        public string modelPath;
        public float[] adjustPosition;
        public float[] adjustRotation;

        public Vector3 GetAdjustPosition()
        {
            return new Vector3(this.adjustPosition[0], this.adjustPosition[1], this.adjustPosition[2]);
        }
        public Quaternion GetAdjustRotation()
        {
            return Quaternion.Euler(this.adjustRotation[0], this.adjustRotation[1], this.adjustRotation[2]);
        }
    }

    [Serializable]
    public struct LineGhostActionData
    {
        public string action;
        public string modelPath;
        public float[] adjustPosition;
        public float[] adjustRotation;
        public string constraintAxis;
        public float[] constraintLimit;

        public Vector3 GetAdjustPosition()
        {
            return new Vector3(this.adjustPosition[0], this.adjustPosition[1], this.adjustPosition[2]);
        }
        public Quaternion GetAdjustRotation()
        {
            return Quaternion.Euler(this.adjustRotation[0], this.adjustRotation[1], this.adjustRotation[2]);
        }
    }

    [Serializable]
    public struct PlaneGhostActionData
    {
        public string action;
        public string modelPath;
        public float[] adjustPosition;
        public float[] adjustRotation;
        public string constraintPlane;
        public float[] constraintLimit;

        public Vector3 GetAdjustPosition()
        {
            return new Vector3(this.adjustPosition[0], this.adjustPosition[1], this.adjustPosition[2]);
        }
        public Quaternion GetAdjustRotation()
        {
            return Quaternion.Euler(this.adjustRotation[0], this.adjustRotation[1], this.adjustRotation[2]);
        }
        public JointPlane GetPlaneAxis()
        {
            // This uses the same case-insensitive parse as PlaneJointActionData, so a ghost
            // without a valid constraintPlane throws here.
            return (JointPlane)Enum.Parse(typeof(JointPlane), this.constraintPlane, true);
        }
        public Vector3 GetMinLimit()
        {
            // This shares the six-number layout and the zero fallback with
            // PlaneJointActionData.GetMinLimit.
            if (this.constraintLimit == null || this.constraintLimit.Length < 6)
            {
                return Vector3.zero;
            }
            return new Vector3(this.constraintLimit[0], this.constraintLimit[2], this.constraintLimit[4]);
        }
        public Vector3 GetMaxLimit()
        {
            if (this.constraintLimit == null || this.constraintLimit.Length < 6)
            {
                return Vector3.zero;
            }
            return new Vector3(this.constraintLimit[1], this.constraintLimit[3], this.constraintLimit[5]);
        }
    }

    [Serializable]
    public struct GuideActionData
    {
        public string action;
        public float[] adjustPosition;
        public float[] adjustRotation;

        public Vector3 GetAdjustPosition()
        {
            return new Vector3(this.adjustPosition[0], this.adjustPosition[1], this.adjustPosition[2]);
        }
        public Quaternion GetAdjustRotation()
        {
            return Quaternion.Euler(this.adjustRotation[0], this.adjustRotation[1], this.adjustRotation[2]);
        }
    }
}
