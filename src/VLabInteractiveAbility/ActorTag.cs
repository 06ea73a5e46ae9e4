/*
 * Names the tags that components put on an actor through AddTag, for example CLAMPED_PLACE from
 * ClampPlaceComponent, and POURED_OBJECT or POURED_AUTO_OBJECT from PouredComponent depending on
 * platform.
 */
using VLabInteractiveAbility.ActorSystem;
using UnityEngine;

namespace VLabInteractiveAbility {
    public static class ActorTag {
        /// <summary>
        /// Each value equals its field name; being static readonly rather than const, the strings
        /// are read at run time instead of being copied into calling assemblies.
        /// </summary>
        public static readonly string NORMAL = "NORMAL";
        public static readonly string CLAMP_OBJECT = "CLAMP_OBJECT";
        public static readonly string CLAMPED_OBJECT = "CLAMPED_OBJECT";
        public static readonly string CLAMPED_CONTAINER = "CLAMPED_CONTAINER";
        public static readonly string CLAMPED_PLACE = "CLAMPED_PLACE";
        public static readonly string CLAMPED_HANGUP_PLACE = "CLAMPED_HANGUP_PLACE";
        public static readonly string CONTAINER = "CONTAINER";
        public static readonly string PLACECONTAINER = "PLACECONTAINER";
        public static readonly string SCOOPDOWN_STATUS = "SCOOPDOWN_STATUS";
        public static readonly string SCOOPUP_STATUS = "SCOOPUP_STATUS";
        public static readonly string POURED_OBJECT = "POURED_OBJECT";
        public static readonly string POURED_AUTO_OBJECT = "POURED_AUTO_OBJECT";
        public static readonly string DROPPER = "DROPPER";
        public static readonly string SLICED_OBJECT = "SLICED_OBJECT";
        public static readonly string MORTAR = "MORTAR";
        public static readonly string RUBBED_OBJECT = "RUBBED_OBJECT";
        public static readonly string WASH_OBJECT = "WASH_OBJECT";
        public static readonly string WASHED_OBJECT = "WASHED_OBJECT";
        public static readonly string WASHED_CONTAINER = "WASHED_CONTAINER";    
    }
}
