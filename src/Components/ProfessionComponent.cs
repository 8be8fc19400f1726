using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Service.Persistence;
using static Assets.Scripts.Service.Services;
using Assets.Scripts.Components.Headlines;
using Assets.Scripts.Components;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Stores data pertaining to what profession a character currently has
    /// </summary>
    [DisallowMultipleComponent]
    public class ProfessionComponent : MonoBehaviour, IPersistable
    {
        /// <summary>
        /// The profession to join on start
        /// </summary>
        public ProfessionDefinition InitialProfession;
        /// <summary>
        /// The level of the initial profession
        /// </summary>
        public int InitialProfessionLevel;
        /// <summary>
        /// The live profession, restored by persistence; when non-null at Initialize it is rejoined
        /// instead of InitialProfession.
        /// </summary>
        [PersistedField]
        private ProfessionInstanceData mCurrentProfession = null;

        /// <summary>
        /// How much experience the character currently has towards their next level
        /// </summary>
        [PersistedField, SerializeField]
        private float m_CurrentExperience;

        /// <summary>
        /// How many stat points the character has remaining to distribute
        /// </summary>
        [PersistedField, SerializeField]
        private int m_StatPointsAvailable = 0;

        /// <summary>
        /// Experience needed per level, indexed by the current level. A level equal to or past the
        /// array length counts as maxed, so the length is the level cap.
        /// </summary>
        public int[] ExperienceTillNextLevel;

        /// <summary>
        /// Earlier professions keyed by asset path, so switching back restores their level, recipes
        /// and apprentices. Created lazily on the first switch.
        /// </summary>
        [PersistedField]
        private Dictionary<string, ProfessionInstanceData> mPastProfessionData = null;

        /// <summary>
        /// The current profession the character has
        /// </summary>
        public ProfessionInstanceData CurrentProfession
        {
            get { return mCurrentProfession; }
        }

        /// <summary>
        /// How much experience the character currently has towards their next level
        /// </summary>
        public float CurrentExperience
        {
            get { return m_CurrentExperience; }
        }

        /// <summary>
        /// How many stat points are currently available
        /// </summary>
        public int StatPointsAvailable
        {
            get { return m_StatPointsAvailable; }
        }

        /// <summary>
        /// Returns the type of the current profession, if any
        /// </summary>
        public ProfessionType CurrentProfessionType
        {
            // Throws if no profession has been joined yet; only valid after Initialize.
            get { return mCurrentProfession.Tuning.ProfType; }
        }

        /// <summary>
        /// Initializes the character with appropriate profession
        /// </summary>
        public void Initialize()
        {
            ProfessionInstanceData joinProfession;
            if( mCurrentProfession != null )
            {
                joinProfession = mCurrentProfession;
                // Cleared first so SetProfession treats the restored data as a fresh join and does
                // not archive it as a past profession.
                mCurrentProfession = null;
            }
            else
            {
                joinProfession = new ProfessionInstanceData( InitialProfession );
            }
            SetProfession( joinProfession );

            // Unspent points from a saved game need the attention marker again, since
            // ChangeStatPointsAvailable is not called on load.
            if( m_StatPointsAvailable > 0 )
            {
                GetComponent<HeadlineManagerComponent>().Attention.RequestAttention();
            }
        }

        /// <summary>
        /// Leaving on destroy unlinks master and apprentices and removes the profession's motives.
        /// </summary>
        private void OnDestroy()
        {
            if( mCurrentProfession != null )
            {
                mCurrentProfession.OnLeaveProfession( this );
                mCurrentProfession = null;
            }
        }

        /// <summary>
        /// Rejoining the same instance skips the leave step. Experience always resets to 0, so
        /// progress toward the next level is lost on any switch.
        /// </summary>
        private void SetProfession( ProfessionInstanceData newProfession )
        {
            // Leave old profession
            if( mCurrentProfession != newProfession && mCurrentProfession != null )
            {
                mCurrentProfession.OnLeaveProfession( this );
                if( mPastProfessionData == null )
                {
                    mPastProfessionData = new Dictionary<string, ProfessionInstanceData>();
                }
                mPastProfessionData[mCurrentProfession.Tuning.GetAssetPath()] = mCurrentProfession;
            }

            m_CurrentExperience = 0;
            mCurrentProfession = newProfession;
            mCurrentProfession.OnJoinProfession( this );
        }

        public void RequestChangeToProfession( ProfessionDefinition newProfession )
        {
            string profPath = newProfession.GetAssetPath();
            if( mPastProfessionData != null && mPastProfessionData.ContainsKey( profPath ) )
            {
                SetProfession( mPastProfessionData[profPath] );
                return;
            }

            SetProfession( new ProfessionInstanceData( newProfession ) );
        }

        /// <summary>
        /// Grants experience to the profession component, leveling the character up if needed
        /// </summary>
        /// <param name="experience"></param>
        public void GainExperience( float experience )
        {
            if( !CanEarnExperience() )
            {
                return;
            }

            m_CurrentExperience += experience;
            // The level is checked against the array length by CanEarnExperience above, so this
            // index is in range.
            int expRequired = ExperienceTillNextLevel[mCurrentProfession.Level];

            // Leveled!
            if( m_CurrentExperience >= expRequired )
            {
                // Carries overflow into the next level, but only one level is gained per call;
                // e.g. table [10,20], level 0, gaining 35 leaves level 1 with 25 experience.
                m_CurrentExperience -= expRequired;
                LevelUp();
            }
        }

        /// <summary>
        /// Changes the number of stat points available by the delta passed in
        /// </summary>
        /// <param name="change"></param>
        public void ChangeStatPointsAvailable( int change )
        {
            int oldValue = m_StatPointsAvailable;
            m_StatPointsAvailable += change;
            // Attention is requested or withdrawn only when the count crosses zero, so repeated
            // changes on one side do not stack requests.
            if( oldValue <= 0 && m_StatPointsAvailable > 0 )
            {
                GetComponent<HeadlineManagerComponent>().Attention.RequestAttention();
            }
            else if( oldValue > 0 && m_StatPointsAvailable <= 0 )
            {
                GetComponent<HeadlineManagerComponent>().Attention.UnRequestAttention();
            }
        }

        /// <summary>
        /// Performs the various actions for leveling up - increase level, give player profession-leveled rewards, etc.
        /// </summary>
        public void LevelUp()
        {
            if( !CanEarnExperience() )
            {
                return;
            }

            ChangeStatPointsAvailable(1);
            CurrentProfession.OnLevelUp( this );

            // Order matters: OnLevelUp increments the level that the recalculation reads.
            CharacterManager.RecalculateMaxProfessionLevels(); // must be called after OnLevelUp
        }

        /// <summary>
        /// The amount of experience this character requires to level up. Will be -1 if no more levels to go.
        /// </summary>
        public int GetExperienceTillNextLevel()
        {
            // Returns -1 when maxed so callers can tell there is no next level.
            int currentLevel = CurrentProfession.Level;

            // Maxed
            if( currentLevel >= ExperienceTillNextLevel.Length )
            {
                return -1;
            }

            return ExperienceTillNextLevel[currentLevel];
        }

        /// <summary>
        /// Whether this character can currently earn experience in their profession
        /// </summary>
        public bool CanEarnExperience()
        {
            if( !CurrentProfession.Tuning.AllowExperienceGains )
            {
                return false;
            }

            // Maxed
            if( CurrentProfession.Level >= ExperienceTillNextLevel.Length )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the character's master object, if any
        /// </summary>
        public static GameObject GetMaster( GameObject actor )
        {
            ProfessionComponent profComp = actor.GetComponent<ProfessionComponent>();
            if( profComp != null )
            {
                // A MasterId of 0 means no master; the result then depends on what GetCharacter
                // returns for 0.
                return CharacterManager.GetCharacter( profComp.CurrentProfession.MasterId );
            }
            return null;
        }
    }

}
