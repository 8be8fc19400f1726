using Assets.Scripts.Components.Buff;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// A buff with a threshold: a percent chance in interaction buff additions, a band's lower
    /// bound in a motive's buff addition times.
    /// </summary>
    [System.Serializable]
    public class BuffFloatPair
    {
        public BuffDefinition Buff;
        public float Threshold;
    }
}
