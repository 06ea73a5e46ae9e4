// Stand-in for UnityEngine's Collider and its box, sphere, capsule and mesh kinds (engine not available here).
namespace UnityEngine
{
    // A plain collider acts as a unit box around the object's origin.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World axis-aligned box of the collider.
        public Bounds bounds => ComputeBounds();

        internal virtual Bounds ComputeBounds() => WorldBox.Of(transform, Vector3.zero, Vector3.one);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds ComputeBounds() => WorldBox.Of(transform, center, size);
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
