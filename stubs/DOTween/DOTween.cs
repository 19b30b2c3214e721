// Stand-in for DOTween's entry points and extension methods (DG.Tweening): DOTween, the shortcut
// tweens on transforms and UI, and the settings and controls of a tween.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        static bool ticking;

        public static Sequence Sequence() => Run(new Sequence());

        /// <summary>
        /// Only tweens whose target equals the object are killed here, unlike DOTween, whose Kill
        /// also takes an id and kills the tweens that carry it.
        /// </summary>
        public static int Kill(object target, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in running.ToArray())
            {
                if (!Equals(t.target, target)) continue;
                t.Kill(complete);
                killed++;
            }
            return killed;
        }

        internal static T Run<T>(T tween) where T : Tween
        {
            if (!ticking)
            {
                Engine.FrameStarted += Update;
                ticking = true;
            }
            running.Add(tween);
            return tween;
        }

        static void Update()
        {
            foreach (Tween t in running.ToArray())
            {
                if (t.active) t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        internal static TweenerCore<float> Make(object target, System.Func<float> getter, System.Action<float> setter, float end, float duration)
            => Run(new TweenerCore<float>(target, getter, setter, (a, b, t) => a + (b - a) * t, end, duration));

        internal static TweenerCore<Vector2> Make(object target, System.Func<Vector2> getter, System.Action<Vector2> setter, Vector2 end, float duration)
            => Run(new TweenerCore<Vector2>(target, getter, setter, (a, b, t) => a + (b - a) * t, end, duration));

        internal static TweenerCore<Vector3> Make(object target, System.Func<Vector3> getter, System.Action<Vector3> setter, Vector3 end, float duration)
            => Run(new TweenerCore<Vector3>(target, getter, setter, (a, b, t) => a + (b - a) * t, end, duration));

        internal static TweenerCore<Color> Make(object target, System.Func<Color> getter, System.Action<Color> setter, Color end, float duration)
            => Run(new TweenerCore<Color>(target, getter, setter,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), end, duration));
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(Vector3.one * endValue, duration);

        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.position, v => target.position = v, endValue, duration);

        // Fast rotation: each angle takes the shorter way round.
        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration)
            => DOTween.Run(new TweenerCore<Vector3>(target, () => target.eulerAngles, v => target.eulerAngles = v,
                (a, b, t) => new Vector3(a.x + Turn(a.x, b.x) * t, a.y + Turn(a.y, b.y) * t, a.z + Turn(a.z, b.z) * t),
                endValue, duration));

        static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
            => DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
            => DOTween.Make(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Make(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public delegate void TweenCallback();

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            DOTween.running.Remove(t);
            if (complete && !t.TargetGone && t.GoTo(float.MaxValue) && t.active) t.Complete();
            t.active = false;
            (t as Sequence)?.KillChildren();
        }
    }
}
