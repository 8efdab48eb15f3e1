// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine), written for this game's build; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One key of an AnimationCurve: a value at a time, with the slopes on each side.</summary>
    [Serializable]
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time
        {
            get { return m_Time; }
        }

        public float value
        {
            get { return m_Value; }
        }

        /// <summary>Slope (value per unit of time) arriving at this key.</summary>
        public float inTangent
        {
            get { return m_InTangent; }
        }

        /// <summary>Slope (value per unit of time) leaving this key.</summary>
        public float outTangent
        {
            get { return m_OutTangent; }
        }
    }

    /// <summary>
    /// A curve through keys sorted by time. Between two keys it is a cubic Hermite spline using the
    /// left key's outTangent and the right key's inTangent; before the first key and after the last
    /// it holds their values. A curve with no keys evaluates to 0.
    /// </summary>
    [Serializable]
    public sealed class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        /// <summary>The keys are kept sorted by time.</summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null)
            {
                m_Keys.AddRange(keys);
            }
            SortKeys();
        }

        /// <summary>The curve's value at time.</summary>
        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            Keyframe first = m_Keys[0];
            if (count == 1 || time <= first.time)
            {
                return first.value;
            }
            Keyframe last = m_Keys[count - 1];
            if (time >= last.time)
            {
                return last.value;
            }

            int i = 1;
            while (i < count - 1 && m_Keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_Keys[i - 1];
            Keyframe k1 = m_Keys[i];
            return Hermite(k0, k1, time);
        }

        private static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                // An infinite tangent makes a step: the left key's value holds until the right key.
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
        }

        private void SortKeys()
        {
            // A stable sort, so keys with equal times keep their given order.
            Keyframe[] sorted = m_Keys.ToArray();
            int[] order = new int[sorted.Length];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }
            Array.Sort(order, (p, q) =>
            {
                int c = sorted[p].time.CompareTo(sorted[q].time);
                return c != 0 ? c : p.CompareTo(q);
            });
            m_Keys.Clear();
            for (int i = 0; i < order.Length; i++)
            {
                m_Keys.Add(sorted[order[i]]);
            }
        }
    }
}
