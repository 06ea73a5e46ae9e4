using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// The leading side of a link. While locked, each linked child keeps the pose relative to
    /// this object that it had when linked or locked, re-applied every LateUpdate.
    /// </summary>
    public class LinkRelationParent : MonoBehaviour
    {
        private List<LinkRelationChild> _childs = new List<LinkRelationChild>();
        private bool _lock;

        public void BiuldLinkRelation(LinkRelationChild child)
        {
            if (!_childs.Contains(child))
            {
                _childs.Add(child);
            }
            child.Record(transform);
        }

        /// <summary>
        /// Locking takes the children's current poses as the ones to keep.
        /// </summary>
        public void SetLock(bool flag)
        {
            if (flag && !_lock)
            {
                foreach (var child in _childs)
                {
                    if (child)
                    {
                        child.Record(transform);
                    }
                }
            }
            _lock = flag;
        }

        public void ForceUpdatePosittion()
        {
            foreach (var child in _childs)
            {
                if (child)
                {
                    child.Follow(transform);
                }
            }
        }

        void LateUpdate()
        {
            if (_lock)
            {
                ForceUpdatePosittion();
            }
        }
    }
}
