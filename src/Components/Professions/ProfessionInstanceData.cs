/*
 * Holds one character's progress in one profession: its level, its learned recipes, a recipe being
 * studied over time, and master and apprentice links stored as object ids. ProfessionComponent
 * calls OnJoinProfession, OnLevelUp and OnLeaveProfession, which forward to the
 * ProfessionDefinition in Tuning and then update recipes or links. A master keeps a list of
 * apprentice ids capped by its level. An apprentice keeps its master's id, with 0 meaning no
 * master. Leaving the profession on either side clears the link on the other character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Assets.Scripts.Service.Services;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Components.Professions
{
    /// <summary>
    /// Mutable instance data for the ProfesionComponent
    /// </summary>
    [Serializable]
    public class ProfessionInstanceData
    {
        private ProfessionDefinition mTuning = null;
        private Dictionary<string, RecipeComponent> mLearnedRecipes = new Dictionary<string, RecipeComponent>();
        private float mTimeSpentLearningCurrentRecipe = 0f;
        private RecipeComponent mRecipeToLearn = null;
        private int mLevel = 0;
        private List<long> mApprenticeIds = null;
        private long mMasterId = 0;

        /// <summary>
        /// Recipes that need level 0 and no learning time are known from creation. The apprentice
        /// list exists only for a non-apprentice profession with a LinkedProfession, so only those
        /// instances can ever accept apprentices.
        /// </summary>
        public ProfessionInstanceData( ProfessionDefinition definition )
        {
            mTuning = definition;
            AutoLearnDefaultRecipes();

            if( !mTuning.IsApprenticeProfession && mTuning.LinkedProfession != null )
            {
                mApprenticeIds = new List<long>();
            }
        }

        public ProfessionDefinition Tuning
        {
            get { return mTuning; }
        }

        public int Level
        {
            get { return mLevel; }
        }

        public long MasterId
        {
            get { return mMasterId; }
        }

        public void OnJoinProfession( ProfessionComponent profComp )
        {
            mTuning.OnAddedToProfession( profComp );
        }

        public void OnLeaveProfession( ProfessionComponent profComp )
        {
            if( mApprenticeIds != null )
            {
                // Copied to an array because RemoveApprentice removes entries from the list being
                // walked.
                long[] apprentices = mApprenticeIds.ToArray();
                for( int i = 0; i < apprentices.Length; ++i )
                {
                    RemoveApprentice( apprentices[i] );
                }
            }
            else if( mTuning.IsApprenticeProfession && mMasterId != 0 )
            {
                // An apprentice asks its master's current profession to drop it. A master that no
                // longer exists, or that lacks a ProfessionComponent, is skipped.
                GameObject master = CharacterManager.GetCharacter( mMasterId );
                if( master != null )
                {
                    ProfessionComponent profComponent = master.GetComponent<ProfessionComponent>();
                    if( profComponent != null )
                    {
                        profComponent.CurrentProfession.RemoveApprentice( Utils.GetObjectId( profComp.gameObject ) );
                    }
                }
            }

            mTuning.OnRemovedFromProfession( profComp );
        }

        public void SetMaster( long masterId )
        {
            if( masterId == mMasterId )
            {
                return;
            }

            mMasterId = masterId;
        }

        /// <summary>
        /// Refusals are silent. Only the master's list changes here; the apprentice's MasterId is
        /// set separately through SetMaster.
        /// </summary>
        public void AddApprentice( long apprenticeId )
        {
            if( !CanAddApprentice( apprenticeId ) )
            {
                return;
            }

            mApprenticeIds.Add( apprenticeId );
        }

        /// <summary>
        /// Also resets the apprentice's master id to 0, if that character still exists.
        /// </summary>
        public void RemoveApprentice( long apprenticeId )
        {
            mApprenticeIds.Remove( apprenticeId );

            GameObject apprentice = CharacterManager.GetCharacter( apprenticeId );
            if( apprentice != null )
            {
                ProfessionComponent apprenticeProfession = apprentice.GetComponent<ProfessionComponent>();
                if( apprenticeProfession != null )
                {
                    apprenticeProfession.CurrentProfession.SetMaster( 0 );
                }
            }
        }

        public bool CanAddApprentice( long apprenticeId )
        {
            if( mApprenticeIds == null )
            {
                return false;
            }

            // Ids whose objects are gone are pruned first, so they do not count against the cap.
            ValidateApprentices();

            if( mApprenticeIds.Contains( apprenticeId ) )
            {
                return false;
            }

            // The cap equals the level. At level 0 no apprentice is accepted, and at level 2 with
            // two live apprentices a third is refused.
            if( mApprenticeIds.Count >= mLevel )
            {
                return false;
            }

            return true;
        }

        public int GetNumApprentices()
        {
            if( mApprenticeIds == null )
            {
                return 0;
            }
            ValidateApprentices();

            return mApprenticeIds.Count();
        }

        private void ValidateApprentices()
        {
            // Copied because entries are removed from mApprenticeIds during the loop.
            long[] apps = mApprenticeIds.ToArray();
            for( int i = 0; i < apps.Length; ++i )
            {
                if( Services.ObjectManager.GetObject( apps[i] ) == null )
                {
                    mApprenticeIds.Remove( apps[i] );
                }
            }
        }

        public void LearnRecipe( RecipeComponent recipe )
        {
            // Keyed by asset path, so learning the same recipe twice keeps a single entry.
            mLearnedRecipes[recipe.GetAssetPath()] = recipe;
        }

        public void OnLevelUp( ProfessionComponent character )
        {
            // The level rises before AutoLearnDefaultRecipes runs, so recipes whose LevelRequired
            // equals the new level are learned in this call.
            ++mLevel;
            Tuning.OnLeveledUp( character );
            AutoLearnDefaultRecipes();
        }

        /// <summary>
        /// Automatically learn any recipes we didn't know about that are learnable from current level!
        /// </summary>
        private void AutoLearnDefaultRecipes()
        {
            foreach( RecipeComponent.RecipeLevelAndExperience recipe in Tuning.KnownRecipes )
            {
                // Recipes with a learning time are skipped here and must go through
                // SetRecipeToLearn and AddRecipeLearningTime.
                if( recipe.LevelRequired <= mLevel && recipe.Recipe.MinutesRequiredToLearn <= 0 )
                {
                    LearnRecipe( recipe.Recipe );
                }
            }
        }

        public bool KnowsRecipe( RecipeComponent recipe )
        {
            return mLearnedRecipes.ContainsKey( recipe.GetAssetPath() );
        }

        public bool CanPerformActivity( ProfessionActivity activity )
        {
            return Tuning.CanPerformActivity( activity );
        }

        public bool SetRecipeToLearn( RecipeComponent recipe )
        {
            // A different recipe is refused while one is in progress. Passing the same recipe
            // again restarts its timer at 0.
            if( mRecipeToLearn != null && mRecipeToLearn != recipe )
            {
                return false;
            }

            mRecipeToLearn = recipe;
            mTimeSpentLearningCurrentRecipe = 0;

            return true;
        }

        public void AddRecipeLearningTime( float time, float timeToLearnReduction )
        {
            if( mRecipeToLearn == null )
            {
                return;
            }

            mTimeSpentLearningCurrentRecipe += time;
            // timeToLearnReduction multiplies the recipe's minutes. For example, 60 minutes with
            // 0.5 needs 30 units of accumulated time.
            float totalTimeNeeded = timeToLearnReduction * mRecipeToLearn.MinutesRequiredToLearn;
            if( mTimeSpentLearningCurrentRecipe >= totalTimeNeeded )
            {
                LearnRecipe( mRecipeToLearn );

                mTimeSpentLearningCurrentRecipe = 0;
                mRecipeToLearn = null;
            }
        }

        public bool IsLearningARecipe()
        {
            return mRecipeToLearn != null;
        }
    }

}
