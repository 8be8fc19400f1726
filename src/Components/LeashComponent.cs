using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Keeps a character near where it came into the world: the leash centre is its position
    /// when it first wakes, and a save keeps it.
    /// </summary>
    public class LeashComponent : MonoBehaviour, IPersistable
    {
        public float LeashRadius = 20f;

        [PersistedField]
        private SerializedVector mLeashCenter;

        private void Awake()
        {
            if (mLeashCenter == null)
            {
                mLeashCenter = new SerializedVector(transform.position);
            }
        }

        public Vector3 GetLeashCenter()
        {
            return mLeashCenter.GetUnityVector();
        }

        public bool IsWithinLeash()
        {
            return IsWithinLeash(transform.position);
        }

        public bool IsWithinLeash(Vector3 position)
        {
            return Vector3.Distance(GetLeashCenter(), position) <= LeashRadius;
        }
    }
}
