/*
 * Empty marker attribute; the interaction components in this namespace are tagged with it.
 */
using System;
using UnityEngine;

namespace VLabInteractiveAbility {
    class ActorComponentAttribute : Attribute {
    }
}
