// Stand-in for Unity: AnimationCurve, evaluated by linear interpolation between its keys, and Gradient.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Keys are taken in the order given (sorted by time); outside them the end values hold.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            int index = Segment(keys.Length, i => keys[i].time, time, out float fraction);
            return fraction > 0f ? Mathf.Lerp(keys[index].value, keys[index + 1].value, fraction) : keys[index].value;
        }

        // The key at or before time, and how far time lies toward the next key (0 at either end).
        private static int Segment(int count, Func<int, float> timeAt, float time, out float fraction)
        {
            fraction = 0f;
            for (int i = 0; i + 1 < count; i++)
            {
                if (time < timeAt(i))
                {
                    return i;
                }
                if (time < timeAt(i + 1))
                {
                    fraction = (time - timeAt(i)) / (timeAt(i + 1) - timeAt(i));
                    return i;
                }
            }
            return count - 1;
        }
    }

    [Serializable]
    public class Gradient
    {
        // Opaque white, as Unity's default gradient.
        public Color Evaluate(float time)
        {
            return Color.white;
        }
    }
}
