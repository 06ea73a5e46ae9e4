/*
 * Picks components purely in screen space. The query bounds are projected through the main camera,
 * and a candidate qualifies when its BoundsScreenRect overlaps that rectangle. The closest search
 * ranks matches by 2D distance between rectangle positions, so world depth never affects the
 * choice. The camera comes from LabCameraMgr once, at construction, and is reused for every call.
 */
using UnityEngine;
using System.Collections.Generic;
using VLabGeneralAbility;
using System;
using RalvoRo.LabFramework;

namespace VLabInteractiveAbility
{
    public class VisualFinder : DefaultInstanceTemplate<VisualFinder>, IClosestComponentFinder
    {
        private Camera mainCamera;
        public VisualFinder()
        {
            // The constructor throws if the main camera lookup yields null, so no instance is
            // created without one.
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

            Rect screenRect = Util.BoundsToScreenRect(bounds, mainCamera);


            T closestComponent = null;
            float componentClosestDist = 0f;

            Rect beCheckScreenRect;
            foreach (var component in beCheckComponents)
            {
                if (null == component || (filter != null && !filter(component)))
                {
                    continue;
                }

                beCheckScreenRect = component.BoundsScreenRect;
                if (screenRect.Overlaps(beCheckScreenRect, true))
                {
                    if (closestComponent == null)
                    {
                        closestComponent = component;
                        // Rect.position is the rectangle's x/y minimum corner, not its center, so
                        // this compares corners. Example: a query rect at (100,100) and a
                        // candidate at (103,104) are 5 screen units apart.
                        componentClosestDist = Vector2.Distance(screenRect.position, beCheckScreenRect.position);
                    }
                    else
                    {
                        float intersectsComponentDist = Vector2.Distance(screenRect.position, beCheckScreenRect.position);
                        // The comparison is strict, so among equally distant candidates the one
                        // enumerated first is kept.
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
            // The set is cleared only after the null check, so a null collection leaves result as
            // it was. Otherwise the same set is emptied and refilled rather than reallocated.
            result.Clear();

            Rect screenRect = Util.BoundsToScreenRect(bounds, mainCamera);

            Rect beCheckScreenRect;
            foreach (var component in beCheckComponents)
            {
                if (null == component || (filter != null && !filter(component)))
                {
                    continue;
                }

                beCheckScreenRect = component.BoundsScreenRect;
                if (screenRect.Overlaps(beCheckScreenRect, true))
                {
                    result.Add(component);
                }
            }
        }
    }
}
