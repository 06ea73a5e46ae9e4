// Stand-in for the chemistry engine's bullet physics hooks for solid particles (engine not available here).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ASEVLabChemistryContainer
{
    /// <summary>A vessel's physics space: particles whose collider bounds overlap its collider are inside.</summary>
    public class PhysicsSystem : MonoBehaviour
    {
        internal static readonly List<PhysicsSystem> Systems = new List<PhysicsSystem>();

        private Collider _collider;
        private bool _active = true;

        /// <summary>type and friction tune the rigid-body simulation, which is not modelled here.</summary>
        public void InitPhysicsSystem(string path, int type, float friction)
        {
            _collider = FindCollider(transform, path);
            if (!Systems.Contains(this))
            {
                Systems.Add(this);
            }
        }

        public void SetSystemStatus(bool active)
        {
            _active = active;
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        internal bool Overlaps(Bounds bounds)
        {
            return _active && _collider != null && _collider.bounds.Intersects(bounds);
        }

        internal static Collider FindCollider(Transform root, string path)
        {
            var target = string.IsNullOrEmpty(path) ? root : root.Find(path);
            return target != null ? target.GetComponent<Collider>() : null;
        }

        void OnDestroy()
        {
            Systems.Remove(this);
        }
    }

    /// <summary>A solid particle that enters and leaves vessels' physics systems as it moves.</summary>
    public class BulletSolidParticle : MonoBehaviour
    {
        public UnityEvent EnterBulletSys = new UnityEvent();
        public UnityEvent ExitBulletSys = new UnityEvent();
        public PhysicsSystem _physicsSystem;

        private Collider _collider;
        private bool _active = true;
        private bool _inside;
        // Picked out of this system: not entered again until it has left its bounds.
        private PhysicsSystem _pickedFrom;

        public void InitColliderPath(string path)
        {
            _collider = PhysicsSystem.FindCollider(transform, path);
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public void SetSystemStatus(bool active)
        {
            _active = active;
        }

        public void PickUpSoild()
        {
            if (_inside)
            {
                _pickedFrom = _physicsSystem;
                Exit();
            }
        }

        void FixedUpdate()
        {
            if (!_active || _collider == null)
            {
                return;
            }
            var bounds = _collider.bounds;
            if (_inside && (_physicsSystem == null || !_physicsSystem.Overlaps(bounds)))
            {
                Exit();
            }
            if (_pickedFrom != null && !_pickedFrom.Overlaps(bounds))
            {
                _pickedFrom = null;
            }
            if (_inside)
            {
                return;
            }
            foreach (var system in PhysicsSystem.Systems)
            {
                if (system != _pickedFrom && system.gameObject != gameObject && system.Overlaps(bounds))
                {
                    _physicsSystem = system;
                    _inside = true;
                    EnterBulletSys.Invoke();
                    return;
                }
            }
        }

        private void Exit()
        {
            _inside = false;
            _physicsSystem = null;
            ExitBulletSys.Invoke();
        }
    }
}
