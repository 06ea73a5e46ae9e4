/*
 * RegisterEvent appends handlers, duplicates included, so a function registered twice runs twice.
 * An event name is deleted once its last handler is removed, so HasEvent reports only names that
 * have handlers. Emitting an unknown name does nothing.
 */
using System;
using System.Collections.Generic;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Named events, each with any number of handlers called in registration order.
    /// </summary>
    public class EventEmitter
    {
        private Dictionary<string, List<Action<object>>> _handlers = new Dictionary<string, List<Action<object>>>();

        public void RegisterEvent(string eventName, Action<object> fn)
        {
            if (!_handlers.TryGetValue(eventName, out var list))
            {
                list = new List<Action<object>>();
                _handlers[eventName] = list;
            }
            list.Add(fn);
        }

        public void RemoveEvent(string eventName, Action<object> fn)
        {
            // List.Remove takes out only the first equal delegate; a delegate that was never
            // registered changes nothing.
            if (_handlers.TryGetValue(eventName, out var list) && list.Remove(fn) && list.Count == 0)
            {
                _handlers.Remove(eventName);
            }
        }

        public void RemoveEvent(string eventName)
        {
            _handlers.Remove(eventName);
        }

        public void EmitEvent(string eventName, object param)
        {
            if (_handlers.TryGetValue(eventName, out var list))
            {
                // A copy, so handlers may add or remove handlers while being called.
                foreach (var fn in list.ToArray())
                {
                    fn(param);
                }
            }
        }

        public bool HasEvent(string eventName)
        {
            return _handlers.ContainsKey(eventName);
        }
    }
}
