/*
 * One serialized crop stage: display name, phase type, plot model and the hours this stage waits
 * for when it is the next phase.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Components.Farm
{
    [Serializable]
    public class CropGrowthPhase
    {
        public string PhaseName;
        public GrowthPhaseType PhaseType;
        public GameObject Model;
        public float HoursTillNextPhase = 2;
    }
}
