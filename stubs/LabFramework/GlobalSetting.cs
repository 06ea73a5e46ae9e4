// Stand-in for the lab framework's global settings (the host program is not available here).
using System;
using System.Collections.Generic;

namespace RalvoRo.LabFramework
{
    public interface IGlobalSetting
    {
        object GetValue(string key);
        void AddListener(string key, Action<object> listener);
        void RemoveListener(string key, Action<object> listener);
    }

    public class GlobalSetting : IGlobalSetting
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Dictionary<string, List<Action<object>>> _listeners = new Dictionary<string, List<Action<object>>>();

        public object GetValue(string key)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }

        public void AddListener(string key, Action<object> listener)
        {
            if (!_listeners.TryGetValue(key, out var list))
            {
                list = new List<Action<object>>();
                _listeners[key] = list;
            }
            list.Add(listener);
        }

        public void RemoveListener(string key, Action<object> listener)
        {
            if (_listeners.TryGetValue(key, out var list))
            {
                list.Remove(listener);
            }
        }

        // Stand-in only: the host changes a setting; its listeners get the new value.
        public void SetValue(string key, object value)
        {
            _values[key] = value;
            if (_listeners.TryGetValue(key, out var list))
            {
                foreach (var listener in list.ToArray())
                {
                    listener(value);
                }
            }
        }
    }
}
