// Stand-in for UnityEngine's Camera (engine not available here).
using System;

namespace UnityEngine
{
    // A perspective camera looking along its transform's forward on a 1920x1080 screen.
    public class Camera : Behaviour
    {
        private float _aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int pixelWidth => 1920;
        public int pixelHeight => 1080;

        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (float)pixelWidth / pixelHeight; }
            set { _aspect = value; }
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Half the view height at distance 1.
        private float TanHalfFov => MathF.Tan(fieldOfView * MathF.PI / 360f);

        // Viewport: (0,0) bottom left, (1,1) top right; z is the distance along the view direction.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            float h = local.z * TanHalfFov;
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = position.z * TanHalfFov;
            var local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.TransformDirection(local);
        }

        // The ray starts on the near plane.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, origin - transform.position);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ToViewport(position));

        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ToViewport(pos));

        private Vector3 ToViewport(Vector3 screen) => new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z);
    }
}
