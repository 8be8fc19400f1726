/*
 * Tracks how many stacks a gatherable pile holds, persisted and starting at one, and reports when
 * it has reached the carry limit.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class StackedGatherableComponent : MonoBehaviour, IPersistable
    {
        [PersistedField]
        public int NumStacks = 1;

        public int MaxCarryableStacks = 5;

        public bool IsAtMaxStacks
        {
            // Uses >=, so a count above the limit also reads as full.
            get { return NumStacks >= MaxCarryableStacks; }
        }
    }
}
