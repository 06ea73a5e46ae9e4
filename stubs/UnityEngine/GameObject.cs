// Stand-in for UnityEngine's GameObject (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live object, in creation order.
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;
        // A loaded resource: kept inactive, its copies start active.
        internal bool _asset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform._gameObject = this;
            _components.Add(transform);
            s_All.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is stored and later compared as is, while Unity throws when the tag is set to
        /// a name not defined in the project's tags.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _active = value;
            ActiveChanged(was);
        }

        // Runs OnEnable/OnDisable through the subtree when its activeInHierarchy changed.
        internal void ActiveChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (was != now)
            {
                Propagate(now);
            }
        }

        private void Propagate(bool now)
        {
            foreach (var c in _components.ToArray())
            {
                if (now)
                {
                    c.Activate();
                }
                else
                {
                    c.Deactivate();
                }
            }
            foreach (var child in transform._children.ToArray())
            {
                if (child.gameObject._active)
                {
                    child.gameObject.Propagate(now);
                }
            }
        }

        internal void DestroyTree()
        {
            foreach (var c in _components.ToArray())
            {
                c.Destroying();
            }
            foreach (var child in transform._children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (var c in _components)
            {
                c._destroyed = true;
            }
            _destroyed = true;
            s_All.Remove(this);
        }

        /// <summary>
        /// Matches the whole name only; Unity also reads a name containing '/' as a path through
        /// the hierarchy, which this stub does not.
        /// </summary>
        public static GameObject Find(string name)
        {
            return s_All.Find(go => go.name == name && go.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Awake and OnEnable run at once when the object is active.
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour m)
            {
                EngineLoop.s_Behaviours.Add(m);
            }
            if (activeInHierarchy)
            {
                c.Activate();
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            return _components.Find(type.IsInstanceOfType);
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            Collect(found, false, true);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive, bool selfOnly)
        {
            if (!selfOnly && !includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (var c in _components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            if (!selfOnly)
            {
                foreach (var child in transform._children)
                {
                    child.gameObject.Collect(found, includeInactive, false);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        // Calls methodName on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in _components.ToArray())
            {
                if (c is MonoBehaviour m)
                {
                    m.Send(methodName, value);
                }
            }
        }
    }
}
