// Stand-in for SRInputEventSystemLib's event objects (the stylus/controller input library is not available here).
using System.Collections.Generic;
using UnityEngine;

namespace SRInputEventSystemLib
{
    public interface ISREventObject
    {
    }

    public class SREventObject : ISREventObject
    {
        public SREventObject(GameObject go)
        {
        }
    }

    public class SREventObjManager
    {
        private readonly Dictionary<GameObject, ISREventObject> _eventObjects = new Dictionary<GameObject, ISREventObject>();

        // One event object per GameObject, made on first request.
        public ISREventObject GetEventObjectByGameObject(GameObject go)
        {
            if (go == null)
            {
                return null;
            }
            if (!_eventObjects.TryGetValue(go, out var eventObject))
            {
                eventObject = new SREventObject(go);
                _eventObjects[go] = eventObject;
            }
            return eventObject;
        }
    }

    public static class SREventFacade
    {
        public static readonly SREventObjManager eventObjManager = new SREventObjManager();
    }
}
