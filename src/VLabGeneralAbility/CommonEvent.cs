/*
 * Named subclasses of UnityEvent for zero, one, two and four arguments; they add nothing to
 * UnityEvent.
 */
using UnityEngine.Events;

namespace VLabGeneralAbility
{
    public class CommonEvent : UnityEvent
    {
    }

    public class CommonEvent<T> : UnityEvent<T>
    {
    }

    public class CommonEvent<T1, T2> : UnityEvent<T1, T2>
    {
    }

    public class CommonEvent<T1, T2, T3, T4> : UnityEvent<T1, T2, T3, T4>
    {
    }
}
