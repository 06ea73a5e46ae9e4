// Stand-in for the lab framework's scene manager: objects looked up by guid (the host program is not available here).
using System.Collections.Generic;
using UnityEngine;

namespace RalvoRo.LabFramework
{
    public interface IVLabSceneMgr
    {
        GameObject GetObjectByGuid(string guid);
    }

    public class VLabSceneMgr : IVLabSceneMgr
    {
        private readonly Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();

        // Stand-in only: the host registers each scene object under its guid.
        public void Register(string guid, GameObject go)
        {
            _objects[guid] = go;
        }

        public GameObject GetObjectByGuid(string guid)
        {
            return guid != null && _objects.TryGetValue(guid, out var go) ? go : null;
        }
    }
}
