// Stand-in for UnityEngine's Object: ids, names, null-on-destroy, Destroy, Instantiate, Find (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        private int _id;
        private string _name;
        internal bool _destroyed;

        public Object()
        {
            _id = ++s_NextId;
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _id;
        }

        private static bool Alive(Object o)
        {
            return (object)o != null && !o._destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return Alive(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = Alive(x), yAlive = Alive(y);
            if (!xAlive || !yAlive)
            {
                return !xAlive && !yAlive;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Destroyed at the end of the frame (after t seconds).
        public static void Destroy(Object obj, float t = 0f)
        {
            if (Alive(obj))
            {
                EngineLoop.s_PendingDestroy.Add((obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyTree();
                go.transform.Detach();
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                c.Destroying();
                c.gameObject._components.Remove(c);
                c._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent);
        }

        private static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A copy of an object that is neither a GameObject nor a Component keeps the
                // original's name here, while Unity's Instantiate adds "(Clone)" to it.
                var copy = (Object)original.MemberwiseClone();
                copy._id = ++s_NextId;
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Value is Component c && !(c is Transform))
                {
                    Remap(c, map);
                }
            }
            if (parent == null)
            {
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
            }
            else
            {
                root.transform.SetParent(parent, false);
            }
            // Built inactive so that Awake/OnEnable run once the whole copy is wired.
            root.SetActive(source._active || source._asset);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            copy._active = false;
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (var c in source._components)
            {
                if (c is Transform)
                {
                    continue;
                }
                // MemberwiseClone copies every field, private and non-serialized ones too, whereas
                // Unity's Instantiate copies only serialized fields and leaves the rest at the
                // values a new component gets.
                var k = (Component)c.MemberwiseClone();
                k._id = ++s_NextId;
                k._gameObject = copy;
                copy._components.Add(k);
                map[c] = k;
                if (k is MonoBehaviour m)
                {
                    m._awoken = m._started = false;
                    EngineLoop.s_Behaviours.Add(m);
                }
            }
            foreach (var child in from._children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(to, false);
                childCopy._active = child.gameObject._active;
            }
            return copy;
        }

        // Shallow copy: references to objects inside the copied hierarchy point to their copies.
        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out var to))
                    {
                        f.SetValue(c, to);
                    }
                }
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (var c in go._components)
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            return c;
                        }
                    }
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (var c in go._components)
                    {
                        if (c is T t)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }
}
