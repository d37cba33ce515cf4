// Stand-in for the Unity engine's UnityEngine.Random: static random numbers (System.Random underneath).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random source = new System.Random();

        /// <summary>A float in [0, 1].</summary>
        public static float value => (float)source.NextDouble();

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) { return min + (float)source.NextDouble() * (max - min); }

        /// <summary>An int in [min, max) (max excluded), min if max &lt;= min.</summary>
        public static int Range(int min, int max) { return max <= min ? min : source.Next(min, max); }
    }
}
