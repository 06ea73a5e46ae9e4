// Stand-in for LiquidVolumeFX's LiquidVolume (the liquid renderer is not available here).
using System;
using UnityEngine;

namespace LiquidVolumeFX
{
    // The liquid fills a cylinder of height 1 and radius 0.5 round the local origin (axis local y,
    // mouth at local y = 0.5). The surface stays level: it sits at the level's fraction of the
    // cylinder's world height.
    public class LiquidVolume : MonoBehaviour
    {
        private float _level = 0.5f;

        public Color liquidColor1 = new Color(0.2f, 0.6f, 1f, 0.6f);
        public Color liquidColor2 = new Color(0.2f, 0.6f, 1f, 0.6f);

        // Fill fraction, 0 to 1.
        public float level
        {
            get { return _level; }
            set { _level = Math.Clamp(value, 0f, 1f); }
        }

        public float liquidSurfaceYPosition
        {
            get
            {
                GetExtent(out float minY, out float maxY, out _);
                return minY + _level * (maxY - minY);
            }
        }

        // The lowest point of the mouth rim when the liquid surface is above it; force is the
        // surface's height over that point as a fraction of the cylinder's world height.
        public bool GetSpillPoint(out Vector3 spillPosition, out float force)
        {
            GetExtent(out float minY, out float maxY, out spillPosition);
            float surfaceY = minY + _level * (maxY - minY);
            force = maxY > minY ? (surfaceY - spillPosition.y) / (maxY - minY) : 0f;
            if (_level <= 0f || force <= 1e-4f)
            {
                force = 0f;
                return false;
            }
            return true;
        }

        // As GetSpillPoint, with the container taken as full: true whenever it is tilted.
        public bool GetSpillPointIgnoreLevel(out Vector3 spillPosition)
        {
            GetExtent(out _, out float maxY, out spillPosition);
            return maxY - spillPosition.y > 1e-4f;
        }

        // World height range of the cylinder and the lowest point of its mouth rim.
        private void GetExtent(out float minY, out float maxY, out Vector3 lowestRimPoint)
        {
            Vector3 origin = transform.TransformPoint(Vector3.zero);
            // World height gained per local unit along each local axis.
            float gx = transform.TransformPoint(new Vector3(1f, 0f, 0f)).y - origin.y;
            float gy = transform.TransformPoint(new Vector3(0f, 1f, 0f)).y - origin.y;
            float gz = transform.TransformPoint(new Vector3(0f, 0f, 1f)).y - origin.y;
            float slope = (float)Math.Sqrt(gx * gx + gz * gz);
            float rimDrop = 0.5f * slope;
            float mouthY = origin.y + 0.5f * gy;
            float bottomY = origin.y - 0.5f * gy;
            minY = Math.Min(mouthY, bottomY) - rimDrop;
            maxY = Math.Max(mouthY, bottomY) + rimDrop;
            Vector3 local = slope > 1e-6f
                ? new Vector3(-0.5f * gx / slope, 0.5f, -0.5f * gz / slope)
                : new Vector3(0f, 0.5f, 0f);
            lowestRimPoint = transform.TransformPoint(local);
        }
    }
}
