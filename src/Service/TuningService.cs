/*
 * Inspector-assigned tuning data shared by gameplay code: interaction and posture definitions, UI
 * sprites and cursors, placement materials, buff and faction colors, and mood thresholds. Awake
 * initializes ResourceDB. GetPopularityChangeForMood turns a mood value into a popularity change
 * using the four thresholds.
 */
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Interactions;
using UnityEngine;

namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class TuningService : MonoBehaviour
    {
        [Header("Interactions")]
        public InteractionDefinition PickUpInteraction;
        public InteractionDefinition GatherItemInteraction;
        public InteractionDefinition PutInStorageInteraction;
        public InteractionDefinition LearnRecipe;
        public InteractionDefinition GoHere;
        public InteractionDefinition ChangeProfession;
        public InteractionDefinition ChaseTargetInteraction;

        public InteractionDefinition GoToTownInteraction;

        [Header("Postures")]
        public ObjectLinkedPostureDefinition CarryPostureDefinition;
        public PostureDefinition StandingPostureDefinition;

        [Header("UI")]
        public Sprite InteractionIconBuild;
        public Sprite UnknownInteractionIcon;

        public Texture2D MouseCursorInteractable;
        public Texture2D MouseCursorWalkable;
        public Texture2D MouseCursorSelectable;

        [Header("Materials")]
        public Material ValidPlacementTransparent;
        public Material InvalidPlacement;
        public Material NotYetBuilt;

        [Header("Buff Background Colors")]
        public Color NeutralColor = Color.white;
        public Color PositiveColor = Color.green;
        public Color NegativeColor = Color.red;
        public Color HalfTransparent = Color.white;

        [Header("Faction Reaction Colors")]
        public Color NeutralFactionColor = Color.white;
        public Color FriendlyFactionColor = Color.green;
        public Color HostileFactionColor = Color.red;

        /// <summary>
        /// The thresholds work in pairs with the popularity change placed next to each one. The low
        /// pair is checked against values at or below it, and the high pair against values at or
        /// above it.
        /// </summary>
        [Header("Mood")]
        public int MoodThresholdElated = 85;
        public float PopularityChangeMoodElated = 1;
        public int MoodThresholdHappy = 50;
        public float PopularityChangeMoodHappy = .5f;
        public int MoodThresholdSad = -50;
        public float PopularityChangeMoodSad = -.5f;
        public int MoodThresholdMiserable = -85;
        public float PopularityChangeMoodMiserable = -1;

        [Header("Statistics")]
        public float ConstructionSpeedIncreasePerIntellectPoint = 0.05f;

        public void Awake()
        {
            ResourceDB.Initialize();
        }

        /// <summary>
        /// The low thresholds are checked first, then the high ones, and all boundaries are
        /// inclusive. With the default values: mood -90 gives -1, -50 gives -0.5, 0 gives 0, 50
        /// gives 0.5, and 90 gives 1.
        /// </summary>
        public float GetPopularityChangeForMood(int mood)
        {
            if (mood <= MoodThresholdMiserable)
            {
                return PopularityChangeMoodMiserable;
            }
            if (mood <= MoodThresholdSad)
            {
                return PopularityChangeMoodSad;
            }
            if (mood >= MoodThresholdElated)
            {
                return PopularityChangeMoodElated;
            }
            if (mood >= MoodThresholdHappy)
            {
                return PopularityChangeMoodHappy;
            }
            return 0;
        }
    }
}
