// Stand-in for the engine's Gradient and AnimationCurve (keys interpolated linearly).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = colorKeys?.Length ?? 0;
            if (n > 0)
            {
                int i = 0;
                while (i < n && colorKeys[i].time < time) i++;
                if (i == 0) c = colorKeys[0].color;
                else if (i == n) c = colorKeys[n - 1].color;
                else
                {
                    GradientColorKey k0 = colorKeys[i - 1], k1 = colorKeys[i];
                    c = Color.Lerp(k0.color, k1.color, k1.time > k0.time ? (time - k0.time) / (k1.time - k0.time) : 0f);
                }
            }
            int m = alphaKeys?.Length ?? 0;
            if (m > 0)
            {
                int i = 0;
                while (i < m && alphaKeys[i].time < time) i++;
                if (i == 0) c.a = alphaKeys[0].alpha;
                else if (i == m) c.a = alphaKeys[m - 1].alpha;
                else
                {
                    GradientAlphaKey k0 = alphaKeys[i - 1], k1 = alphaKeys[i];
                    c.a = Mathf.Lerp(k0.alpha, k1.alpha, k1.time > k0.time ? (time - k0.time) / (k1.time - k0.time) : 0f);
                }
            }
            return c;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() { keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        /// <summary>The value at time; before the first key and after the last the end values hold.</summary>
        public float Evaluate(float time)
        {
            int n = keys?.Length ?? 0;
            if (n == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[n - 1].time) return keys[n - 1].value;
            int i = 1;
            while (keys[i].time < time) i++;
            Keyframe k0 = keys[i - 1], k1 = keys[i];
            // Keys blend linearly here, while Unity's curve uses Hermite interpolation with each
            // key's tangents. Between keys with zero tangents it therefore eases instead of moving
            // in a straight line. For example, keys (0,0) and (1,10) give 5 at time 0.5 in both,
            // but at 0.25 they give 2.5 here and about 1.56 in Unity.
            return k1.time > k0.time ? k0.value + (k1.value - k0.value) * (time - k0.time) / (k1.time - k0.time) : k1.value;
        }
    }
}
