/*
 * Selects components whose on-screen rectangle overlaps the query box's screen rectangle, then
 * ranks them by world-space distance between box centers. The main camera is fetched once from
 * LabCameraMgr in the constructor and kept for every projection. The query bounds go through
 * Util.BoundsToScreenRect, while each candidate supplies its own BoundsScreenRect. Screen overlap
 * decides which components qualify, and 3D distance decides which one is nearest.
 */
using UnityEngine;
using System.Collections.Generic;
using VLabGeneralAbility;
using System;
using RalvoRo.LabFramework;

namespace VLabInteractiveAbility
{
    public class VisualCheckAndRealDistanceFinder : DefaultInstanceTemplate<VisualCheckAndRealDistanceFinder>, IClosestComponentFinder
    {
        private Camera mainCamera;
        public VisualCheckAndRealDistanceFinder()
        {
            // Construction throws when the main camera lookup yields null, so no instance exists
            // without a camera.
            mainCamera = Singleton<LabCameraMgr>.Instance.GetCamera(LabCameraType.MAIN_CAMERA).CameraObject;

            if (mainCamera == null)
                throw new ArgumentNullException("Main Camera Not Found.");
        }

        public T FindClosestEasyFindComponent<T>(Bounds bounds, IEnumerable<T> beCheckComponents, Predicate<T> filter) where T : EasyToFindComponent
        {
            if (null == beCheckComponents)
            {
                return null;
            }

            // The query box is projected once per call, not once per candidate.
            Rect screenRect = Util.BoundsToScreenRect(bounds, mainCamera);

            T closestComponent = null;
            float componentClosestDist = 0f;

            Bounds beCheckBounds;
            Rect beCheckScreenRect;
            foreach (var component in beCheckComponents)
            {
                if (null == component || (filter != null && !filter(component)))
                {
                    continue;
                }

                beCheckBounds = component.Bounds;
                beCheckScreenRect = component.BoundsScreenRect;
                // With allowInverse set to true, rectangles with negative width or height are
                // still compared as if normalized.
                if (screenRect.Overlaps(beCheckScreenRect, true))
                {
                    if (closestComponent == null)
                    {
                        closestComponent = component;
                        // Depth plays no part in the overlap test but counts here. Example: two
                        // candidates overlap on screen, with centers 5 and 1 world units from
                        // bounds.center. The 1-unit one is kept, and a later candidate at exactly
                        // 1 unit does not replace it.
                        componentClosestDist = Vector3.Distance(bounds.center, beCheckBounds.center);
                    }
                    else
                    {
                        float intersectsComponentDist = Vector3.Distance(bounds.center, beCheckBounds.center);
                        if (intersectsComponentDist < componentClosestDist)
                        {
                            closestComponent = component;
                            componentClosestDist = intersectsComponentDist;
                        }

                    }
                }
            }


            return closestComponent;
        }

        public void FindEasyFindComponets<T>(Bounds bounds, IEnumerable<T> beCheckComponents, Predicate<T> filter, ref HashSet<T> result) where T : EasyToFindComponent
        {
            if (null == beCheckComponents)
            {
                return;
            }
            // A null collection returns before Clear, so result keeps whatever it held.
            result.Clear();

            Rect screenRect = Util.BoundsToScreenRect(bounds, mainCamera);

            Bounds beCheckBounds;
            Rect beCheckScreenRect;
            foreach (var component in beCheckComponents)
            {
                if (null == component || (filter != null && !filter(component)))
                {
                    continue;
                }

                beCheckBounds = component.Bounds;
                beCheckScreenRect = component.BoundsScreenRect;
                if (screenRect.Overlaps(beCheckScreenRect, true))
                {
                    result.Add(component);
                }
            }
        }
    }
}
