// Stand-in for the lab framework's entity link manager (the host program is not available here).
using System.Collections.Generic;
using UnityEngine;

namespace VLabEntityLinkModule
{
    public class VLabEntityLinkMgr
    {
        public static readonly VLabEntityLinkMgr instance = new VLabEntityLinkMgr();

        private readonly List<KeyValuePair<GameObject, GameObject>> _links = new List<KeyValuePair<GameObject, GameObject>>();

        public void AddEntityLink(GameObject parent, GameObject child)
        {
            _links.Add(new KeyValuePair<GameObject, GameObject>(parent, child));
        }

        public void RemoveEntityLink(GameObject parent, GameObject child)
        {
            int index = _links.FindIndex(l => l.Key == parent && l.Value == child);
            if (index >= 0)
            {
                _links.RemoveAt(index);
            }
        }
    }
}
