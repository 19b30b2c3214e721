// Stand-in for the engine's Random: one seedable generator, deterministic after InitState(seed).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static readonly object gate = new object();

        public static void InitState(int seed) { lock (gate) rng = new System.Random(seed); }

        static double Next01() { lock (gate) return rng.NextDouble(); }

        /// <summary>0 to 1, both inclusive.</summary>
        public static float value => (float)System.Math.Min(1.0, Next01() * (1.0 + 1e-7));

        /// <summary>min inclusive, max inclusive.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>min inclusive, max exclusive; min when they are equal; (max, min] when max is below min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (gate) return min < max ? rng.Next(min, max) : max + 1 + rng.Next(min - max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = Next01() * 2.0 * System.Math.PI, r = System.Math.Sqrt(Next01());
                return new Vector2((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)));
            }
        }
    }
}
