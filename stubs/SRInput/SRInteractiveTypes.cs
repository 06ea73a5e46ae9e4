// Stand-in for SRInputInteractiveLib's input types (the stylus/controller input library is not available here).
using System;
using SRInputEventSystemLib;
using UnityEngine;

namespace SRInputInteractiveLib
{
    public enum SupportDevice
    {
        MasterControl,
        MasterControlOnly,
        VIVE_CONTROLLER
    }

    public enum PlaneType
    {
        XY,
        XZ,
        YZ,
        ZY
    }

    public class SRInteractiveData
    {
        // "BeginMove", "Moving", "EndMove", "KeysDown", "KeysUp" or "KeysContinue".
        public string m_strType;
    }

    public class PrisonInitData
    {
        public GameObject gameObject;
    }

    // What the move component calls on every motor speed calculator.
    public interface IMotorSpeedCalculator
    {
        void Init(object pData);
        Vector3 Calculate(Vector3 pOffset);
        void SetPrisonLimit(Bounds bounds, Vector3 anchor, Vector3 angle);
        void ClearPrisonLimit();
    }

    public interface ILineSlideClampMotorSpeedCalculator : IMotorSpeedCalculator
    {
    }

    public interface IRectangleSlideClampMotorSpeedCalculator : IMotorSpeedCalculator
    {
    }

    public interface ISRMoveComponent
    {
        void SetSupport(SupportDevice device);
        void SetCallBack(string key, Action<SRInteractiveData> callBack);
        void SetEnableCtrl(bool enable);
        void AddClimbIgnoreObject(ISREventObject eventObject);
        void RemoveClimbIgnoreObject(ISREventObject eventObject);
        void AddMotorSpeedCalculator<T>() where T : IMotorSpeedCalculator;
        void SetClimbEnable(bool enable);
        void SetMovePlane(PlaneType planeType, Vector3 point);
        void SetMovePlane(Vector3 normal, Vector3 point);
        void SetPrisonLimit(Bounds bounds, Vector3 anchor, Vector3 angle);
        void ClearPrisonLimit();
    }
}
