// Stand-in for UnityEngine's Material and Shader (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    // A plain shader known by name; Find gives the same shader for the same name.
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            // A name not seen before makes a new shader in this stub, unlike Unity, whose
            // Shader.Find returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            if (!s_PropertyIds.TryGetValue(name, out int id))
            {
                id = s_PropertyIds.Count + 1;
                s_PropertyIds[name] = id;
            }
            return id;
        }
    }

    // Keeps its property values by property id.
    public class Material : Object
    {
        private readonly Dictionary<int, object> _values;

        public Material(Shader shader)
        {
            this.shader = shader;
            _values = new Dictionary<int, object> { [Shader.PropertyToID("_Color")] = Color.white };
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _values = new Dictionary<int, object>(source._values);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => _values[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => _values.TryGetValue(nameID, out var v) && v is Color c ? c : default;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _values[nameID] = value;
    }
}
