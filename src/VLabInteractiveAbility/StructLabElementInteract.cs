/*
 * Joint geometry enums: the shape of a joint (point, line or plane), a single axis, ordered axis
 * pairs naming a plane, and the internal follow or slide mode.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    public enum JointType
    {
        Point,
        Line,
        RectanglePlane,
        CirclePlane
    }


    public enum JointAxis
    {
        X,
        Y,
        Z
    }

    public enum JointPlane
    {
        XY,
        XZ,
        ZY,
        YX,
        ZX,
        YZ
    }

    internal enum JointStateType
    {
        Following,
        LineSlide,
        PlaneSlide
    }
}
