/*
 * Base motive tuning in which the value is fixed at BaseIntensity. Min, Max and the starting value
 * all equal it, GetNextValue leaves the value unchanged, and every percentage maps to
 * BaseIntensity. Subclasses override these virtuals to define real ranges, decay and intensity
 * curves. GetMotiveIntensityTracker builds the tracker that drives them.
 */
using UnityEngine;


namespace Assets.Scripts.Components.Motives
{
    [DisallowMultipleComponent]
    public class MotiveTuning : TuningDefinitionComponent
    {
        public Motive DesireType { get { return m_DesireType; } }
        public int BaseIntensity { get { return m_BaseIntensity; } }

        public virtual int Min { get { return m_BaseIntensity; } }

        public virtual int Max { get { return m_BaseIntensity; } }

        public virtual float GetStartingValue()
        {
            return BaseIntensity;
        }

        public virtual float GetNextValue(float currentValue, float hourDelta)
        {
            return currentValue;
        }

        public virtual float GetIntensity(float percentage)
        {
            return BaseIntensity;
        }

        public virtual MotiveIntensityPair GetMotiveIntensityTracker(GameObject owner)
        {
            return new MotiveIntensityPair(owner, this);
        }
        
        [SerializeField]
        private Motive m_DesireType;

        [SerializeField]
        private int m_BaseIntensity = 1;
    }
}
