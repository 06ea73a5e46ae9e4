// Stand-in for the lab framework's camera manager; the host sets the cameras.
using System.Collections.Generic;
using UnityEngine;

namespace RalvoRo.LabFramework
{
    public enum LabCameraType
    {
        MAIN_CAMERA,
        Ability
    }

    public class LabCamera
    {
        public Camera CameraObject { get; }

        public LabCamera(Camera camera)
        {
            CameraObject = camera;
        }
    }

    public class LabCameraMgr
    {
        private readonly Dictionary<LabCameraType, LabCamera> _cameras = new Dictionary<LabCameraType, LabCamera>();

        // Stand-in only: the host sets the camera of a type.
        public void SetCamera(LabCameraType type, Camera camera)
        {
            _cameras[type] = new LabCamera(camera);
        }

        // A type with no camera of its own shares the main camera.
        public LabCamera GetCamera(LabCameraType type)
        {
            if (_cameras.TryGetValue(type, out var camera))
            {
                return camera;
            }
            return _cameras.TryGetValue(LabCameraType.MAIN_CAMERA, out camera) ? camera : null;
        }
    }
}
