/*
 * Base MonoBehaviour that stores which search strategy an object uses and lazily maps that
 * strategy to a finder object. The strategy is serialized, so the Inspector can set it, and it
 * defaults to Visual.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    public class EasyFindComponent : MonoBehaviour
    {
        [SerializeField]
        protected FinderStrategyType finderStrategyType = FinderStrategyType.Visual;
        public FinderStrategyType FinderStrategyType
        {
            get
            {
                return finderStrategyType;
            }
            set
            {
                finderStrategyType = value;
            }
        }

        protected IClosestComponentFinder finder = null;
        protected IClosestComponentFinder Finder
        {
            get
            {
                // The finder is resolved on first access and then cached. The setter does not
                // clear finder, so changing FinderStrategyType afterwards leaves the cached finder
                // unchanged. An unlisted enum value falls back to the bounds-intersection finder.
                if (finder == null)
                {
                    switch (finderStrategyType)
                    {
                        case FinderStrategyType.BoundsIntersects:
                            finder = BoundsIntersectsFinder.DEFAULT;
                            break;
                        case FinderStrategyType.Overlap:
                            finder = OverlapFinder.DEFAULT;
                            break;
                        case FinderStrategyType.VisualCheckAndRealDistance:
                            finder = VisualCheckAndRealDistanceFinder.DEFAULT;
                            break;
                        case FinderStrategyType.Visual:
                            finder = VisualFinder.DEFAULT;
                            break;
                        default:
                            finder = BoundsIntersectsFinder.DEFAULT;
                            break;
                    }
                }
                return finder;
            }
        }

        /// <summary>
        /// This getter-only auto-property is never assigned here, so unless a subclass overrides
        /// it, it returns a default Bounds.
        /// </summary>
        public virtual Bounds Bounds { get; }
    }
}
