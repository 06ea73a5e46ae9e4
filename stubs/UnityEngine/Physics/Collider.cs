// Stand-in for UnityEngine's Collider and its box, sphere, capsule and mesh kinds (engine not available here).
namespace UnityEngine
{
    // A plain collider acts as a unit box around the object's origin.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // World axis-aligned box of the collider.
        public Bounds bounds => ComputeBounds();

        internal virtual Bounds ComputeBounds() => WorldBox.Of(transform, Vector3.zero, Vector3.one);

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds ComputeBounds() => WorldBox.Of(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds ComputeBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * System.MathF.Max(System.MathF.Abs(s.x), System.MathF.Max(System.MathF.Abs(s.y), System.MathF.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0 = x, 1 = y, 2 = z axis.
        public int direction { get; set; } = 1;

        internal override Bounds ComputeBounds()
        {
            float d = 2f * radius, h = System.MathF.Max(height, d);
            var size = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
            return WorldBox.Of(transform, center, size);
        }
    }

    // Bounds from the object's scale: a unit box, as for a plain collider.
    public class MeshCollider : Collider
    {
    }

    internal static class WorldBox
    {
        // World AABB of a local box: its eight corners through TransformPoint.
        internal static Bounds Of(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 h = size * 0.5f;
            var b = new Bounds(t.TransformPoint(center - h), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(t.TransformPoint(center + new Vector3(
                    (i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
            }
            return b;
        }
    }
}
