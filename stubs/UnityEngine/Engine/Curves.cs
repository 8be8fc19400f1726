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
            // Linear between the two keys around time; the end values hold outside them.
            for (int i = 0; i + 1 < keys.Length; i++)
            {
                if (time < keys[i].time)
                {
                    return keys[i].value;
                }
                if (time < keys[i + 1].time)
                {
                    return Mathf.Lerp(keys[i].value, keys[i + 1].value, (time - keys[i].time) / (keys[i + 1].time - keys[i].time));
                }
            }
            return keys[keys.Length - 1].value;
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
