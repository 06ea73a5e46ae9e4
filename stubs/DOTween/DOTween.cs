// Stand-in for DOTween's DOTween class and its tween engine (library not available here).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode
    {
        Fast
    }

    public static class DOTween
    {
        private static readonly List<Tween> _active = new List<Tween>();
        private static bool _hooked;

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        internal static void Add(Tween t)
        {
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.OnTweenStep += Step;
            }
            _active.Add(t);
        }

        // Advances every playing tween that is not nested in a sequence; finished ones are killed.
        private static void Step(float dt)
        {
            foreach (Tween t in _active.ToArray())
            {
                if (t.killed || t.sequenced)
                    continue;
                if (!t.Goto(t.elapsed + dt) || t.completed)
                    t.killed = true;
            }
            _active.RemoveAll(t => t.killed || t.sequenced);
        }
    }
}
