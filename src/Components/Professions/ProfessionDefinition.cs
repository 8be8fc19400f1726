using UnityEngine;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.HelperClasses;
using Assets.Scripts.Interactions;

namespace Assets.Scripts.Components.Professions
{
    /// <summary>
    /// This class will define all properties of a given profession
    /// </summary>
    [DisallowMultipleComponent]
    public class ProfessionDefinition : TuningDefinitionComponent
    {
        /// <summary>
        /// The type of this profession
        /// </summary>
        public ProfessionType ProfType;
        /// <summary>
        /// The localized name of this profession
        /// </summary>
        public string LocalizedName;
        /// <summary>
        /// The icon for this profession
        /// </summary>
        public Sprite Icon;
        /// <summary>
        /// Is this the ApprenticeProfession?
        /// </summary>
        public bool IsApprenticeProfession;
        /// <summary>
        /// Any motives this profession provides to the character. Should only contain negative-conscience motives!
        /// </summary>
        public MotiveTuning[] AddedMotives;
        /// <summary>
        /// The equipment to grant the player while in this profession
        /// </summary>
        public EquipmentDefinitionComponent[] InitialEquipment;
        /// <summary>
        /// Always display the hand equipment?
        /// </summary>
        public bool AlwaysDisplayHandEquipment;
        /// <summary>
        /// Recipes this profession can perform. Recipes should not be awarded multiple times, only to the lowest level they belong) 
        /// </summary>
        public RecipeComponent.RecipeLevelAndExperience[] KnownRecipes;
        /// <summary>
        /// Walk style used when this profession's character is sent somewhere.
        /// </summary>
        public RoutingComponent.WalkStyle GoHereWalkStyle;
        /// <summary>
        /// What actions this profession can perform. Bitwise combination of allowed activities.
        /// </summary>
        [FlagsChecklist( typeof( ProfessionActivity ) )]
        public ProfessionActivity KnownActivities;
        /// <summary>
        /// The linked profession that goes hand-in-hand with this profession
        /// </summary>
        public ProfessionDefinition LinkedProfession;
        /// <summary>
        /// Does this profession grant experience on performance?
        /// </summary>
        public bool AllowExperienceGains = true;

        /// <summary>
        /// A list of interactions that this profession allows a character to perform (always, regardless of having a master or not)
        /// </summary>
        public InteractionDefinition[] ProfessionSpecificSoloInteractions;

        /// <summary>
        /// Should this profession be shown in the stat panel? (Some non-standard professions should require specific methods to show)
        /// </summary>
        public bool ShowInCharacterPanel = true;

        /// <summary>
        /// Quick function to verify if this class defines a profession that can perform the given activity
        /// </summary>
        public bool CanPerformActivity( ProfessionActivity activity )
        {
            // True if any bit of the given activity is set in KnownActivities, so a combined mask
            // passes when just one of its flags is known.
            return ( KnownActivities & activity ) == 0 ? false : true;
        }

        /// <summary>
        /// Grant any properties given to character when joining this profession
        /// </summary>
        public void OnAddedToProfession( ProfessionComponent character )
        {
            // Equipment is optional; characters without a holder simply skip it.
            EquipmentHolderComponent equipHolder = character.GetComponent<EquipmentHolderComponent>();
            if( equipHolder != null && InitialEquipment != null )
            {
                foreach( EquipmentDefinitionComponent equip in InitialEquipment )
                {
                    equipHolder.EquipItem( equip );
                }
            }

            // Unlike equipment, a MotiveComponent is required here and in OnRemovedFromProfession.
            // Equipment is not removed on leaving.
            MotiveComponent motives = character.GetComponent<MotiveComponent>();
            motives.AddMotives( AddedMotives );
        }

        /// <summary>
        /// Remove any properties given to character when joining this profession
        /// </summary>
        public void OnRemovedFromProfession( ProfessionComponent character )
        {
            MotiveComponent motives = character.GetComponent<MotiveComponent>();
            motives.RemoveMotives( AddedMotives );
        }

        /// <summary>
        /// Called when a character levels up in their profession
        /// </summary>
        public void OnLeveledUp( ProfessionComponent character )
        {

        }
    }
}
