// Stand-in for DOTween's tweens and sequences (DG.Tweening): they run in the frame loop on game
// time (unscaled time with SetUpdate(true)), move their target from its value at their start to
// the end value, and call OnComplete when they end. A tween whose target was destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal bool unscaled, active = true;
        internal TweenCallback onComplete;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        // Moves to the given time from the tween's start (after its delay); true once it has ended.
        internal bool GoTo(float time)
        {
            bool ended = time >= duration;
            Apply(duration <= 0f || ended ? 1f : time / duration, Mathf.Min(time, duration));
            return ended;
        }

        // t is the position in the tween (0..1), time the time since the start.
        internal abstract void Apply(float t, float time);

        // As DOTween's safe mode does, an exception in the callback is logged, not thrown.
        internal void Complete()
        {
            active = false;
            try
            {
                onComplete?.Invoke();
            }
            catch (Exception e)
            {
                Engine.errors++;
                Debug.LogException(e);
            }
        }

        internal void Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return;
            if (TargetGone) this.Kill();
            else if (GoTo(elapsed - delay) && active)
            {
                DOTween.running.Remove(this);
                Complete();
            }
        }
    }

    // A tween of one value of type T, read and written through the target's getter and setter.
    public class TweenerCore<T> : Tween
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T endValue;
        T startValue;
        bool started;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.endValue = endValue;
            this.duration = duration;
        }

        // The tween starts from the given value instead of the target's value at its start.
        public TweenerCore<T> From(T fromValue, bool setImmediately = true)
        {
            startValue = fromValue;
            started = true;
            if (setImmediately && !TargetGone) setter(fromValue);
            return this;
        }

        internal override void Apply(float t, float time)
        {
            if (!started)
            {
                startValue = getter();
                started = true;
            }
            // DOTween's default ease, OutQuad.
            setter(lerp(startValue, endValue, 1f - (1f - t) * (1f - t)));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        readonly HashSet<Tween> done = new HashSet<Tween>();
        float lastInsert;

        public Sequence Append(Tween t) => Add(duration, t);
        public Sequence Join(Tween t) => Add(lastInsert, t);
        public Sequence Insert(float atPosition, Tween t) => Add(atPosition, t);

        // A tween in a sequence runs on the sequence's clock, its delay added to its place.
        Sequence Add(float atPosition, Tween t)
        {
            DOTween.running.Remove(t);
            float at = atPosition + t.delay;
            t.delay = 0f;
            lastInsert = at;
            items.Add((at, t));
            duration = Mathf.Max(duration, at + t.duration);
            return this;
        }

        // A sequence whose tween lost its target stops with it.
        internal override void Apply(float t, float time)
        {
            foreach (var (at, tween) in items.ToArray())
            {
                if (time < at || done.Contains(tween) || !tween.active) continue;
                if (tween.TargetGone)
                {
                    this.Kill();
                    return;
                }
                if (tween.GoTo(time - at) && active)
                {
                    done.Add(tween);
                    tween.Complete();
                }
            }
        }

        internal void KillChildren()
        {
            foreach (var (_, tween) in items) tween.active = false;
        }
    }
}
