// Stand-in for UnityEngine's Mesh and CombineInstance (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    // Keeps vertices and triangles; the bounds follow the vertices.
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = default;
                return;
            }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        // Appends the meshes' vertices (through their matrices when useMatrices) and triangles.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // mergeSubMeshes is ignored here and all triangles go into one list, while Unity keeps
            // one submesh per instance when it is false.
            var verts = new List<Vector3>();
            var tris = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                int offset = verts.Count;
                foreach (var v in ci.mesh._vertices)
                {
                    verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                }
                foreach (var t in ci.mesh._triangles)
                {
                    tris.Add(t + offset);
                }
            }
            vertices = verts.ToArray();
            _triangles = tris.ToArray();
        }

        internal Mesh Copy()
        {
            return new Mesh { _vertices = _vertices, _triangles = _triangles, bounds = bounds, name = name };
        }

        // Unit cube around the origin.
        internal static Mesh UnitCube()
        {
            var mesh = new Mesh();
            var v = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
            }
            mesh.vertices = v;
            mesh._triangles = new[]
            {
                0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4,
                2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5
            };
            return mesh;
        }
    }
}
