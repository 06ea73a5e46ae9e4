/*
 * Picks components whose world-space Bounds intersect a query box. It can return the single match
 * whose center lies nearest the box's center, or put every match into a set the caller supplies.
 * Both methods make the same pass: they skip null entries and any the optional filter rejects,
 * then test Bounds.Intersects against the component's own Bounds. A null filter accepts every
 * non-null component.
 */
using UnityEngine;
using System.Collections.Generic;
using VLabGeneralAbility;
using System;

namespace VLabInteractiveAbility
{
    public class BoundsIntersectsFinder : DefaultInstanceTemplate<BoundsIntersectsFinder>, IClosestComponentFinder
    {
        /// <summary>
        /// Returns null for a null collection, and also when nothing intersects. Distance runs
        /// center to center in world units.
        /// </summary>
        public T FindClosestEasyFindComponent<T>(Bounds bounds, IEnumerable<T> beCheckComponents, Predicate<T> filter) where T : EasyToFindComponent
        {
            if (null == beCheckComponents)
            {
                return null;
            }

            T closestComponent = null;
            float componentClosestDist = 0f;
            Bounds beCheckBounds;
            foreach (var component in beCheckComponents)
            {
                if (null == component || (filter != null && !filter(component)))
                {
                    continue;
                }
                

                beCheckBounds = component.Bounds;
                if (bounds.Intersects(beCheckBounds))
                {
                    // The first intersecting component sets componentClosestDist, so the 0f
                    // starting value is never used in a comparison.
                    if (closestComponent == null)
                    {
                        closestComponent = component;
                        componentClosestDist = Vector3.Distance(bounds.center, beCheckBounds.center);
                    }
                    else
                    {
                        float intersectsComponentDist = Vector3.Distance(bounds.center, beCheckBounds.center);
                        // The comparison is strict, so a tie keeps the component seen first.
                        // Example: components 5 and 2 units from bounds.center both intersect; the
                        // 2-unit one replaces the first and is returned.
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
            // Clear runs only after the null check, so a null beCheckComponents leaves result
            // holding its previous contents. The set is emptied and refilled, not reallocated, so
            // it must be non-null.
            result.Clear();
            Bounds beCheckBounds;
            foreach (var component in beCheckComponents)
            {
                if (null == component || (filter != null && !filter(component)))
                {
                    continue;
                }


                beCheckBounds = component.Bounds;
                if (bounds.Intersects(beCheckBounds))
                {
                    result.Add(component);
                }
            }

        }
    }
}
