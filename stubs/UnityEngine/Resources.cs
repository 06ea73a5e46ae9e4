// Stand-in for UnityEngine's Resources: blank placeholders described by Resources/<path>.json (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    // <path>.json: {"components":["ParticleSystem",...], "children":{"Name":{...}}}, listing only the
    // component types the code looks up on the asset.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            string key = path + "|" + systemTypeInstance.FullName;
            if (s_Loaded.TryGetValue(key, out var asset) && asset)
            {
                return asset;
            }
            string name = Path.GetFileName(path);
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject go = Build(name, JsonMapper.ToObject(File.ReadAllText(file)), null);
                asset = typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : go;
            }
            else
            {
                // Any other type gets a blank new instance with nothing loaded, while Unity
                // returns the asset stored at that path, or null when that asset is not of the
                // requested type.
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = name;
            }
            return s_Loaded[key] = asset;
        }

        private static GameObject Build(string name, JsonData data, Transform parent)
        {
            var go = new GameObject(name);
            if (parent == null)
            {
                go.SetActive(false);
                go._asset = true;
            }
            else
            {
                go.transform.SetParent(parent, false);
            }
            if (data.ContainsKey("components"))
            {
                JsonData components = data["components"];
                for (int i = 0; i < components.Count; i++)
                {
                    go.AddComponent(FindType((string)components[i]));
                }
            }
            if (data.ContainsKey("children"))
            {
                foreach (string child in data["children"].Keys)
                {
                    Build(child, data["children"][child], go.transform);
                }
            }
            return go;
        }

        // A type of namespace UnityEngine here, else any loaded component type of that short name.
        private static Type FindType(string name)
        {
            Type type = typeof(GameObject).Assembly.GetType("UnityEngine." + name);
            if (type != null)
            {
                return type;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var t in assembly.GetTypes())
                {
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t))
                    {
                        return t;
                    }
                }
            }
            throw new InvalidOperationException("Unknown component type " + name);
        }
    }
}
