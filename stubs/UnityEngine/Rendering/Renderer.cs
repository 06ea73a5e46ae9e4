// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter (engine not available here).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        // Instance id of the renderer that owns the copies (an id, so an instantiated copy is no owner).
        private int _owner;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;

        // World AABB of the mesh (a unit cube when there is none).
        public Bounds bounds
        {
            get
            {
                Mesh mesh = RenderedMesh;
                Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return WorldBox.Of(transform, local.center, local.size);
            }
        }

        internal virtual Mesh RenderedMesh
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set
            {
                _materials = (Material[])value.Clone();
                _owner = 0;
            }
        }

        // The renderer's own copies, made on first access (a default material when it has none).
        public Material[] materials
        {
            get
            {
                if (_materials.Length == 0)
                {
                    _materials = new[] { new Material(Shader.Find("Standard")) };
                }
                else if (_owner != GetInstanceID())
                {
                    _materials = System.Array.ConvertAll(_materials, m => m != null ? new Material(m) : null);
                }
                _owner = GetInstanceID();
                return (Material[])_materials.Clone();
            }
            set
            {
                _materials = (Material[])value.Clone();
                _owner = GetInstanceID();
            }
        }

        public Material material
        {
            get { return materials[0]; }
            set
            {
                // A new array, so copies made by Instantiate keep theirs.
                var list = _materials.Length == 0 ? new Material[1] : (Material[])_materials.Clone();
                list[0] = value;
                _materials = list;
                _owner = GetInstanceID();
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    // Starts with a unit cube mesh, standing in for the asset's mesh.
    public class MeshFilter : Component
    {
        private Mesh _sharedMesh = Mesh.UnitCube();
        private int _owner;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set
            {
                _sharedMesh = value;
                _owner = 0;
            }
        }

        // The filter's own copy of the mesh, made on first access.
        public Mesh mesh
        {
            get
            {
                if (_owner != GetInstanceID())
                {
                    _sharedMesh = _sharedMesh != null ? _sharedMesh.Copy() : new Mesh();
                    _owner = GetInstanceID();
                }
                return _sharedMesh;
            }
            set
            {
                _sharedMesh = value;
                _owner = GetInstanceID();
            }
        }
    }
}
