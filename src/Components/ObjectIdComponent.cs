/*
 * Gives an object a persisted long id and registers it with the object manager. An id of 0 means
 * unassigned and is replaced by the next instanced id on Awake or on the first read of Id,
 * provided the manager exists.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using UnityEngine;
using Assets.Scripts.HelperClasses;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    public class ObjectIdComponent : MonoBehaviour, IPersistable
    {
        public long Id
        {
            get
            {
                EnsureObjectId();
                return m_Id;
            }
        }
        [SerializeField]
        [PersistedField]
        [ReadOnly]
        private long m_Id;
        /// <summary>
        /// Only a successful registration is undone in OnDestroy.
        /// </summary>
        private bool mSuccessfullyRegistered;

        /// <summary>
        /// Sets the id directly, without registering it again.
        /// </summary>
        public void ForceAssignNewStaticObjectId(long id)
        {
            m_Id = id;
        }

        public void AssignNewInstancedObjectId()
        {
            m_Id = Services.ObjectManager.GetNextInstancedObjectId();
        }

        private void Awake()
        {
            EnsureObjectId();
            mSuccessfullyRegistered = Services.ObjectManager.RegisterObject(this);
        }

        private void EnsureObjectId()
        {
            if(m_Id == 0 && Services.ObjectManager != null)
            {
                m_Id = Services.ObjectManager.GetNextInstancedObjectId();
            }
        }

        private void OnDestroy()
        {
            if (Services.ObjectManager != null && mSuccessfullyRegistered)
            {
                Services.ObjectManager.UnregisterObject(m_Id);
                mSuccessfullyRegistered = false; // Since this is a C# object is it potentially possible for this component to be duplicated.
            }
        }
    }
}
