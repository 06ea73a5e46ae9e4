/*
 * Shared types for finding EasyToFindComponent instances near a Bounds volume: finder strategy
 * names, a result record with angle, distance and standard scores, and the finder contract. The
 * contract either returns the single closest match that passes the filter or adds all matches to a
 * set the caller supplies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VLabInteractiveAbility
{
    public enum FinderStrategyType
    {
        Visual = 0,
        BoundsIntersects = 1,
        Overlap = 2,
        VisualCheckAndRealDistance = 3
    }

    public class ClosestResult
    {
        public float angle;
        public float distance;
        public float standard;
        public bool HasValue
        {
            get;
            set;
        }
    }

    public interface IClosestComponentFinder
    {
        T FindClosestEasyFindComponent<T>(Bounds bounds, IEnumerable<T> beCheckComponents, Predicate<T> filter) where T : EasyToFindComponent;
        void FindEasyFindComponets<T>(Bounds bounds, IEnumerable<T> beCheckComponents, Predicate<T> filter, ref HashSet<T> result) where T : EasyToFindComponent;
    }
}
