// Stand-in for DOTween's Tween, Tweener and Sequence (library not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal bool sequenced;

        // Reads start values; false when the target is gone.
        internal abstract bool Startup();

        // Applies the state at elapsed; false when the target is gone.
        internal abstract bool Apply();

        // Moves to the given time (clamped to the duration); false once the tween is killed.
        internal bool Goto(float time)
        {
            if (killed)
                return false;
            if (!started)
            {
                started = true;
                if (!Startup())
                {
                    DoKill();
                    return false;
                }
            }
            elapsed = time < duration ? time : duration;
            if (!Apply())
            {
                DoKill();
                return false;
            }
            if (killed)
                return false;
            onUpdate?.Invoke();
            if (elapsed >= duration && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
            return !killed;
        }

        internal virtual void DoKill()
        {
            killed = true;
        }
    }

    public class Tweener : Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly Action _start;
        private readonly Action<float> _set;

        internal Tweener(UnityEngine.Object target, float duration, Action start, Action<float> set)
        {
            _target = target;
            this.duration = duration;
            _start = start;
            _set = set;
            DOTween.Add(this);
        }

        internal override bool Startup()
        {
            if (_target == null)
                return false;
            _start();
            return true;
        }

        internal override bool Apply()
        {
            if (_target == null)
                return false;
            float t = duration > 0 ? elapsed / duration : 1f;
            _set(t * (2f - t)); // default ease: OutQuad
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private List<Item> _items = new List<Item>();
        internal float lastInsertTime;

        internal Sequence()
        {
        }

        internal void Insert(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.sequenced = true;
                if (at + tween.duration > duration)
                    duration = at + tween.duration;
            }
            _items.Add(new Item { at = at, tween = tween, callback = callback });
            lastInsertTime = at;
        }

        internal void AddInterval(float interval)
        {
            lastInsertTime = duration;
            duration += interval;
        }

        internal override bool Startup()
        {
            _items = _items.OrderBy(i => i.at).ToList();
            return true;
        }

        // Runs every item whose place is reached; a nested tween losing its target kills the sequence.
        internal override bool Apply()
        {
            foreach (Item item in _items)
            {
                if (item.done || item.at > elapsed)
                    continue;
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                }
                else
                {
                    float end = item.at + item.tween.duration;
                    if (!item.tween.Goto(elapsed >= end ? item.tween.duration : elapsed - item.at))
                        return false;
                    item.done = item.tween.completed;
                }
                if (killed)
                    return true;
            }
            return true;
        }

        internal override void DoKill()
        {
            base.DoKill();
            foreach (Item item in _items)
                item.tween?.DoKill();
        }
    }
}
