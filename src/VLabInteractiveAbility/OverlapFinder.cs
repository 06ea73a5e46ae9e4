/*
 * Finds components by an overlap search that OverlapExtentions carries out. Each call passes two
 * callbacks over the candidate collection: one gives every non-null candidate the shared overlap
 * tag and layer, and the other restores each candidate's own. The same tag and layer are also
 * passed as search arguments.
 */
using UnityEngine;
using System.Collections.Generic;
using VLabGeneralAbility;
using System;

namespace VLabInteractiveAbility
{
    public class OverlapFinder : DefaultInstanceTemplate<OverlapFinder>, IClosestComponentFinder
    {
        public T FindClosestEasyFindComponent<T>(Bounds bounds, IEnumerable<T> beCheckComponents, Predicate<T> filter) where T : EasyToFindComponent
        {
            if (beCheckComponents == null)
            {
                return null;
            }

            // The filter goes straight to OverlapFindClosest. Null candidates are not skipped
            // before the call; they are only guarded with ?. inside the callbacks. If both
            // callbacks run, beCheckComponents is enumerated twice, so it needs to be a sequence
            // that can be enumerated again.
            return OverlapExtentions.OverlapFindClosest(bounds, 0,filter, () => {
                foreach (var ele in beCheckComponents)
                {
                    ele?.ModifyTagAndLayer(OverlapExtentions.OVERLAP_DEFAULT_TAG, OverlapExtentions.OVERLAP_DEFAULT_LAYER);
                }
            }, () => {
                foreach (var ele in beCheckComponents)
                {
                    ele?.RecoverTagAndLayer();
                }
            }, OverlapExtentions.OVERLAP_DEFAULT_TAG, OverlapExtentions.OVERLAP_DEFAULT_LAYER);
        }

        /// <summary>
        /// Unlike the other finders, this clears result before the null check, so a null
        /// beCheckComponents gives an empty result.
        /// </summary>
        public void FindEasyFindComponets<T>(Bounds bounds, IEnumerable<T> beCheckComponents, Predicate<T> filter, ref HashSet<T> result) where T : EasyToFindComponent
        {
            result.Clear();
            if (beCheckComponents == null)
            {
                return;
            }
            // result is passed by ref for OverlapFind to fill. The tag and layer callbacks are the
            // same pair the closest search uses.
            OverlapExtentions.OverlapFind(bounds, 0, filter, ref result, () =>
            {
                foreach (var ele in beCheckComponents)
                {
                    ele?.ModifyTagAndLayer(OverlapExtentions.OVERLAP_DEFAULT_TAG, OverlapExtentions.OVERLAP_DEFAULT_LAYER);
                }
            }, () =>
            {
                foreach (var ele in beCheckComponents)
                {
                    ele?.RecoverTagAndLayer();
                }
            }, OverlapExtentions.OVERLAP_DEFAULT_TAG, OverlapExtentions.OVERLAP_DEFAULT_LAYER);
        }
    }
}
