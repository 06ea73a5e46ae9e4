// Stand-in for DOTween's ShortcutExtensions on Transform (library not available here).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.position,
                t => target.position = from + (endValue - from) * t);
        }

        /// <summary>
        /// The mode argument is ignored here, so every rotation takes the shortest way; DOTween
        /// honours RotateMode, so FastBeyond360 and the axis-add modes there can turn further.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, Quaternion.Euler(endValue), duration, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, Quaternion.Euler(endValue), duration, true);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Rotate(target, endValue, duration, false);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Rotate(target, endValue, duration, true);
        }

        // Turns the shortest way from the start rotation to the end one.
        private static Tweener Rotate(Transform target, Quaternion endValue, float duration, bool local)
        {
            Quaternion from = default;
            return new Tweener(target, duration, () => from = local ? target.localRotation : target.rotation, t =>
            {
                Quaternion q = Slerp(from, endValue, t);
                if (local)
                    target.localRotation = q;
                else
                    target.rotation = q;
            });
        }

        private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a);
            b = Normalize(b);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            float wa = 1 - t, wb = t;
            if (dot < 0.9995f)
            {
                float angle = (float)System.Math.Acos(dot), sin = (float)System.Math.Sin(angle);
                wa = (float)System.Math.Sin(wa * angle) / sin;
                wb = (float)System.Math.Sin(wb * angle) / sin;
            }
            return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
        }

        // A zero quaternion counts as identity.
        private static Quaternion Normalize(Quaternion q)
        {
            float len = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return len < 1e-6f ? new Quaternion(0, 0, 0, 1) : new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len);
        }
    }
}
