using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Keeps a character near where it came into the world: the leash centre is its position
    /// when it wakes.
    /// </summary>
    public class LeashComponent : MonoBehaviour
    {
        public float LeashRadius = 20f;

        private Vector3 mLeashCenter;

        private void Awake()
        {
            mLeashCenter = transform.position;
        }

        public Vector3 GetLeashCenter()
        {
            return mLeashCenter;
        }

        public bool IsWithinLeash()
        {
            return IsWithinLeash(transform.position);
        }

        public bool IsWithinLeash(Vector3 position)
        {
            return Vector3.Distance(mLeashCenter, position) <= LeashRadius;
        }
    }
}
