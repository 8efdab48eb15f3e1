// Stand-in for Unity's Random (UnityEngine), written for this game's build; not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's global random number source, backed here by one System.Random. Setting seed
    /// restarts the sequence, so a seeded run is repeatable.
    /// </summary>
    public sealed class Random
    {
        private static System.Random s_Rng = new System.Random(Environment.TickCount);

        /// <summary>Setting it restarts the sequence from that seed.</summary>
        public static int seed
        {
            set
            {
                s_Rng = new System.Random(value);
            }
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return s_Rng.Next(0, 0x800000) / 8388607f; }
        }

        /// <summary>A uniformly spread point inside (or on) the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Rng.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        /// <summary>A float between min and max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>
        /// An int from min up to but not including max. When min equals max, min is returned; when
        /// min is above max, the result is in (max, min], as in Unity.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
            }
            if (min > max)
            {
                return (int)(min - (long)(s_Rng.NextDouble() * ((long)min - max)));
            }
            return min;
        }
    }
}
