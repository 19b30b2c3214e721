// Stand-in for DOTween's tweens and sequences (DG.Tweening): they run in the frame loop on game
// time (unscaled time with SetUpdate(true)), move their target from its value at their start to
// the end value, and call OnComplete when they end. A tween whose target was destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutBack }
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, playing = true, active = true;
        internal TweenCallback onComplete;

        public bool IsActive() => active;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        // Moves to the given time from the tween's start (after its delay); true once it has ended.
        internal bool GoTo(float time)
        {
            float loopLength = duration;
            bool ended = loops >= 0 && time >= loopLength * loops;
            float t;
            if (loopLength <= 0f) t = 1f;
            else if (ended) t = loops % 2 == 0 && loopType == LoopType.Yoyo ? 0f : 1f;
            else
            {
                int loop = (int)(time / loopLength);
                t = (time - loop * loopLength) / loopLength;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            }
            Apply(t, loops >= 0 ? Mathf.Min(time, loopLength * loops) : time);
            return ended;
        }

        // t is the position in the current loop (0..1), time the time since the start.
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

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.OutBack: return 1f + 2.70158f * (t - 1f) * (t - 1f) * (t - 1f) + 1.70158f * (t - 1f) * (t - 1f);
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public abstract class Tweener : Tween { }

    // A tween of one value of type T, read and written through the target's getter and setter.
    public class TweenerCore<T> : Tweener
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
            setter(lerp(startValue, endValue, Evaluate(ease, t)));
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
            duration = Mathf.Max(duration, at + t.duration * Mathf.Max(t.loops, 1));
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
