// Stand-in for Unity: AnimationCurve and Gradient, evaluated by linear interpolation between their keys.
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

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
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
        internal static int Segment(int count, Func<int, float> timeAt, float time, out float fraction)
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
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        // Without keys a gradient is opaque white, as Unity's default one.
        public Color Evaluate(float time)
        {
            Color color = Color.white;
            if (colorKeys.Length > 0)
            {
                int index = AnimationCurve.Segment(colorKeys.Length, i => colorKeys[i].time, time, out float fraction);
                Color from = colorKeys[index].color;
                Color to = fraction > 0f ? colorKeys[index + 1].color : from;
                color = new Color(Mathf.Lerp(from.r, to.r, fraction), Mathf.Lerp(from.g, to.g, fraction), Mathf.Lerp(from.b, to.b, fraction));
            }
            if (alphaKeys.Length > 0)
            {
                int index = AnimationCurve.Segment(alphaKeys.Length, i => alphaKeys[i].time, time, out float fraction);
                color.a = fraction > 0f ? Mathf.Lerp(alphaKeys[index].alpha, alphaKeys[index + 1].alpha, fraction) : alphaKeys[index].alpha;
            }
            return color;
        }
    }
}
