/*
 * A data holder pairing a point with a containment flag and top and bottom positions, plus an
 * interface for blending into a container within a radius.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public struct DirpData
    {
        public Vector3 point;
        public bool isContain;
        public Vector3 topPosition;
        public Vector3 buttomPosition;
    }

    public interface IYaoPinBlend
    {
        bool CheckContainerBlend();
        void ContainerBlend();
        float GetContainerBlendRadius();
    }
}
