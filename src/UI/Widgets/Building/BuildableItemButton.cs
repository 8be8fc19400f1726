/*
 * Drives one build-panel button from a recipe and the focused selected character. If the character
 * knows the recipe, the button is enabled only when ingredients are on hand, and a click starts
 * placement through the owning panel. If the character's profession level meets the requirement,
 * an overlay shows and a click queues a learn-recipe interaction. Otherwise the icon dims, the
 * button is disabled and the tooltip gains the required level. With no recipe set, the button
 * stays disabled.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Interactions;
using Assets.Scripts.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets.Building
{
	[DisallowMultipleComponent]
	public class BuildableItemButton : MonoBehaviour
	{
		public Button ButtonComponent;
		public Image Icon;
		public Image Overlay;

		private PlaceableObjectComponent mBuildingPrefab;
		private BuildPanel mBuildUIPanel;
		private RecipeComponent.RecipeLevelAndExperience mRecipeAndLevel;
		private TooltipedUIElement mTooltipForButton;
		private int mTooltipId;

		private void Awake() {
			this.mTooltipForButton = GetComponent<TooltipedUIElement>();
		}

		/// <summary>
		/// The click listener is added in Start, once for the button's lifetime.
		/// </summary>
		private void Start() {
			ButtonComponent.onClick.AddListener(HandleClick);
		}

		/// <summary>
		/// Returns null when no recipe is set.
		/// </summary>
		private string BuildTooltip() {
			if (this.mRecipeAndLevel != null) {
				return this.mRecipeAndLevel.Recipe.GetFormattedTooltip();
			}
			return null;
		}

		public void ClearRecipe(){
			this.mRecipeAndLevel = null;
			this.mBuildingPrefab = null;
			this.mBuildUIPanel = null;
			this.mTooltipForButton.LocalizedTooltip = string.Empty;
		}

		/// <summary>
		/// Setups the button with a specific buildable item prefab.
		/// </summary>
		/// <param name="recipeLevel">Recipe and the level it requires.</param>
		/// <param name="panel">Panel that owns the button.</param>
		public void Setup(RecipeComponent.RecipeLevelAndExperience recipeLevel, BuildPanel panel) {
			mRecipeAndLevel = recipeLevel;
			mBuildingPrefab = mRecipeAndLevel.Recipe.GetComponent<PlaceableObjectComponent>();
			mBuildUIPanel = panel;
			this.Icon.sprite = this.mRecipeAndLevel.Recipe.Icon;
			UpdateAvailability();
		}

		/// <summary>
		/// True only when there is a focused selected character with a ProfessionComponent whose
		/// current profession knows the recipe.
		/// </summary>
		private bool SelectedCharacterHasRequirementsToCraft(){
			GameObject character = Services.CharacterManager.GetFocusedSelectedCharacter();
			if (character == null) {
				return false;
			}

			ProfessionComponent professionComponent = character.GetComponent<ProfessionComponent>();
			if (professionComponent == null) {
				return false;
			}

			if (professionComponent.CurrentProfession.KnowsRecipe( 
				mRecipeAndLevel.Recipe) == false){
				return false;
			}

			return true;
		}

		/// <summary>
		/// Checks the level only, not whether the recipe is known. A profession at level 3 passes a
		/// requirement of 3, and level 2 does not.
		/// </summary>
		private bool SelectedCharacterCanLearnRecipe(){
			GameObject character = Services.CharacterManager.GetFocusedSelectedCharacter();
			if (character == null) {
				return false;
			}

			ProfessionComponent professionComponent = character.GetComponent<ProfessionComponent>();
			if (professionComponent == null) {
				return false;
			}

			if (professionComponent.CurrentProfession.Level < mRecipeAndLevel.LevelRequired){
				return false;
			}

			return true;
		}

		/// <summary>
		/// Updates the availability based on the current resources available to the player
		/// </summary>
		public void UpdateAvailability() {
			// Overlay and tint are reset first, so the look from an earlier recipe or character
			// does not linger.
			Overlay.gameObject.SetActive(false);
			Icon.color = UnityEngine.Color.white;

			string tooltip = this.BuildTooltip();

			if (this.mRecipeAndLevel != null) {
				bool meetsLevelRequirement = SelectedCharacterHasRequirementsToCraft();
				// Knowing the recipe is tested before the level, so a known recipe never shows the
				// learn overlay.
				if (meetsLevelRequirement == true){
					bool hasIngredientsForRecipe = this.mRecipeAndLevel.Recipe.HasIngredientsToCraft();
					ButtonComponent.interactable = hasIngredientsForRecipe;
				}
				else if (SelectedCharacterCanLearnRecipe() == true){
					ButtonComponent.interactable = true;
					Overlay.gameObject.SetActive(true);
				}
				else{
					Icon.color = GlobalGameData.Tuning.HalfTransparent;
					ButtonComponent.interactable = false;
					// The recipe is set in this branch, so the note is appended to the recipe's
					// own tooltip.
					tooltip += "<br><i>requires level " + mRecipeAndLevel.LevelRequired + "</i>";
				}
			}
			else {
				ButtonComponent.interactable = false;
			}

			this.mTooltipForButton.LocalizedTooltip = tooltip;
		}

		public void HandleClick() {
			if (mRecipeAndLevel != null) {
				// Uses the same order of checks as UpdateAvailability, so a click does what the
				// button's look suggests.
				if (SelectedCharacterHasRequirementsToCraft() == true) {
					this.mBuildUIPanel.OnBuildClicked(this.mBuildingPrefab);
				}
				else if (SelectedCharacterCanLearnRecipe() == true) {
					GameObject character = 
						Services.CharacterManager.GetFocusedSelectedCharacter();
					ProfessionComponent professionComponent = 
						character.GetComponent<ProfessionComponent>();
					// The learn interaction is queued only when SetRecipeToLearn reports success.
					// The character is both actor and target of it.
					bool learning = professionComponent.CurrentProfession.SetRecipeToLearn(mRecipeAndLevel.Recipe);
					if (learning == true){
						var interactionData = new InteractionData(
							character, character, Interaction.InteractionPriority.USER_DIRECTED);
						var queuComp = character.GetComponent<InteractionQueueComponent>();
						queuComp.Add(GlobalGameData.Tuning.LearnRecipe.CreateAndSetupInstance(interactionData));
					}
				}
			}
		}
	}
}
