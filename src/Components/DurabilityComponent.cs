/*
 * Stores an object's durability points as a persisted field, which holds kUninitialized (-1) until
 * something assigns a value.
 */
using Assets.Scripts.HelperClasses;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class DurabilityComponent : MonoBehaviour, IPersistable
    {
        public const int kUninitialized = -1;

        [PersistedField]
        public int DurabilityPoints = kUninitialized;
    }
}
