// Stand-in for SRInputPerformanceLib's move component (the stylus/controller input library is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using SRInputEventSystemLib;
using SRInputInteractiveLib;
using UnityEngine;

namespace SRInputPerformanceLib
{
    // Moves its object when the host drags it: plane restriction, then the motor speed
    // calculators (which apply the prison limit), then the callbacks of the dragging key.
    public class SRMovePerformance : MonoBehaviour, ISRMoveComponent
    {
        private readonly Dictionary<string, List<Action<SRInteractiveData>>> _callBacks = new Dictionary<string, List<Action<SRInteractiveData>>>();
        private readonly Dictionary<Type, IMotorSpeedCalculator> _calculators = new Dictionary<Type, IMotorSpeedCalculator>();
        private readonly HashSet<ISREventObject> _climbIgnoreObjects = new HashSet<ISREventObject>();
        private bool _enableCtrl = true;
        private bool _hasMovePlane;
        private Vector3 _planeNormal;
        private Vector3 _planePoint;
        private string _moveKey;

        public void SetSupport(SupportDevice device)
        {
        }

        public void SetCallBack(string key, Action<SRInteractiveData> callBack)
        {
            if (!_callBacks.TryGetValue(key, out var list))
            {
                list = new List<Action<SRInteractiveData>>();
                _callBacks[key] = list;
            }
            list.Add(callBack);
        }

        public void SetEnableCtrl(bool enable)
        {
            _enableCtrl = enable;
        }

        public void AddClimbIgnoreObject(ISREventObject eventObject)
        {
            _climbIgnoreObjects.Add(eventObject);
        }

        public void RemoveClimbIgnoreObject(ISREventObject eventObject)
        {
            _climbIgnoreObjects.Remove(eventObject);
        }

        public void AddMotorSpeedCalculator<T>() where T : IMotorSpeedCalculator
        {
            if (_calculators.ContainsKey(typeof(T)))
            {
                return;
            }
            var container = DependencyInjection.Container;
            T calculator = container != null && container.IsRegistered<T>() ? container.Resolve<T>() : CreateCalculator<T>();
            calculator.Init(new PrisonInitData { gameObject = gameObject });
            _calculators[typeof(T)] = calculator;
        }

        public void SetClimbEnable(bool enable)
        {
        }

        public void SetMovePlane(PlaneType planeType, Vector3 point)
        {
            switch (planeType)
            {
                case PlaneType.XY:
                    SetMovePlane(Vector3.forward, point);
                    break;
                case PlaneType.XZ:
                    SetMovePlane(Vector3.up, point);
                    break;
                default:
                    SetMovePlane(Vector3.right, point);
                    break;
            }
        }

        public void SetMovePlane(Vector3 normal, Vector3 point)
        {
            _hasMovePlane = true;
            _planeNormal = normal.normalized;
            _planePoint = point;
        }

        public void SetPrisonLimit(Bounds bounds, Vector3 anchor, Vector3 angle)
        {
            foreach (var calculator in _calculators.Values)
            {
                calculator.SetPrisonLimit(bounds, anchor, angle);
            }
        }

        public void ClearPrisonLimit()
        {
            foreach (var calculator in _calculators.Values)
            {
                calculator.ClearPrisonLimit();
            }
        }

        // Stand-in only: the user grabs the object with the given key.
        public void BeginMove(string key = "mastercontrol0")
        {
            if (!_enableCtrl)
            {
                return;
            }
            _moveKey = key;
            Fire(key, "BeginMove");
        }

        // Stand-in only: the user carries the grabbed object towards worldPos.
        public void MoveTo(Vector3 worldPos)
        {
            if (!_enableCtrl || _moveKey == null)
            {
                return;
            }
            if (_hasMovePlane)
            {
                worldPos -= _planeNormal * Vector3.Dot(worldPos - _planePoint, _planeNormal);
            }
            Vector3 current = transform.position;
            Vector3 offset = worldPos - current;
            foreach (var calculator in _calculators.Values.ToArray())
            {
                offset = calculator.Calculate(offset);
            }
            transform.position = current + offset;
            Fire(_moveKey, "Moving");
        }

        // Stand-in only: the user releases the object.
        public void EndMove()
        {
            if (_moveKey == null)
            {
                return;
            }
            string key = _moveKey;
            _moveKey = null;
            Fire(key, "EndMove");
        }

        private void Fire(string key, string type)
        {
            if (!_callBacks.TryGetValue(key, out var list))
            {
                return;
            }
            var data = new SRInteractiveData { m_strType = type };
            foreach (var callBack in list.ToArray())
            {
                callBack(data);
            }
        }

        // A calculator nobody registered: the first concrete type implementing T.
        private static T CreateCalculator<T>()
        {
            Type type = typeof(T);
            if (type.IsAbstract)
            {
                string stubs = type.Assembly.GetName().Name;
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && (a == typeof(T).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == stubs)))
                    .SelectMany(a => a.GetTypes())
                    .First(t => !t.IsAbstract && typeof(T).IsAssignableFrom(t));
            }
            return (T)Activator.CreateInstance(type);
        }
    }
}
