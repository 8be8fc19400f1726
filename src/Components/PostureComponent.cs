using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.Interactions;
using Assets.Scripts.Components.Postures;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The Posture is used to differentiate from the basic "get things done" animations to things like:
    /// on the floor
    /// carrying an object
    /// sitting on an object like a toilet, stool, bench
    /// sleeping in a bed
    /// on hands and knees in a corner
    /// 
    /// For the most part, my decision to use postures and enter / exit animations liberally as they were the only way to a bullet proof system.
    /// 
    /// The ObjectLinkedPosture is the one specific to objects.  We need to use it to prevent identifying transforms and invoking them to move accordingly.
    /// 
    /// The carry posture could be extended to include the actual carried object, and it could be used in the streamlined animation method.
    /// </summary>
    public class PostureComponent : MonoBehaviour, IPersistable
    {
        /// <summary>
        /// Cached from m_SupportedPostures in Awake, and STANDING is always included.
        /// </summary>
        private HashSet<Postures.PostureType> mSupportedPosturesSet;
        [PersistedField]
        private Postures.Posture mCurrentPosture;
        private Postures.Posture mStandingPosture;

        public string CurrentPostureName;

        [SerializeField]
        private Postures.PostureType[] m_SupportedPostures;

        public Postures.Posture CurrentPosture
        {
            get
            {
                return mCurrentPosture;
            }
        }

        /// <summary>
        /// Awake builds the standing posture, so it exists before Start or any SetPosture call.
        /// </summary>
        private void Awake()
        {
            mSupportedPosturesSet = new HashSet<Postures.PostureType>();
            foreach (Postures.PostureType p in m_SupportedPostures)
            {
                mSupportedPosturesSet.Add(p);
            }
            mSupportedPosturesSet.Add(Postures.PostureType.STANDING); // this is implicit

            mStandingPosture = new StandingPosture(gameObject);
        }

        public bool HasTuningForPosture(Postures.PostureType postureType)
        {
            return mSupportedPosturesSet.Contains(postureType);
        }

        /// <summary>
        /// A loaded posture is entered again through SetPosture. It is cleared first so OnExit
        /// isn't called on a posture that was never entered.
        /// </summary>
        private void Start()
        {
            if (mCurrentPosture == null)
            {
                SetPosture(mStandingPosture);
            }
            else
            {
                Postures.Posture cachedPosture = mCurrentPosture;
                mCurrentPosture = null;
                SetPosture(cachedPosture);
            }
        }

        /// <summary>
        /// Every transition exits the old posture before entering the new one. newPosture must not
        /// be null.
        /// </summary>
        public void SetPosture(Postures.Posture newPosture)
        {
            if (mCurrentPosture != null)
            {
                mCurrentPosture.OnExit();
            }

            mCurrentPosture = newPosture;
            mCurrentPosture.OnEnter();
            // A public copy of the name, kept up to date on every transition.
            CurrentPostureName = mCurrentPosture.GetName();
        }

        /// <summary>
        /// Used to signal the ObjectLinkedPosture that the linked object has been destroyed
        /// </summary>
        public void PopPosture()
        {
            // Always returns to the one shared standing posture instance.
            SetPosture(mStandingPosture);
        }

        public static Postures.Posture GetCurrentPosture(GameObject actor)
        {
            PostureComponent poc = actor.GetComponent<PostureComponent>();
            if(poc != null)
            {
                return poc.CurrentPosture;
            }
            return null;
        }
    }
}
