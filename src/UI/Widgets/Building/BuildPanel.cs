/*
 * Shows up to ButtonsPerRow placeable recipes on a fixed pool of buttons. Their availability is
 * refreshed whenever a gatherable changes in the inventory. Clicking a buildable moves the UI into
 * the build state and starts placing its prefab. Awake must run before DisplayRecipes, because it
 * creates the buttons that DisplayRecipes indexes.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;
using Assets.Scripts.UI.StateMachine;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Widgets.Building
{
	[DisallowMultipleComponent]
	public class BuildPanel : MonoBehaviour, IGlobalEventHandler
	{
		public BuildableItemButton ButtonPrefab;
		public int ButtonsPerRow = 8;

		private List<BuildableItemButton> mButtons = new List<BuildableItemButton>();

		private void Awake() {
			// fill our buttons list with disabled buttons.
			for (var i = 0; i < ButtonsPerRow; ++i) {
				GameObject buttonGo = GameObject.Instantiate(ButtonPrefab.gameObject, transform);
				this.mButtons.Add(buttonGo.GetComponent<BuildableItemButton>());
			}
		}

		public void DisplayRecipes(RecipeComponent.RecipeLevelAndExperience[] buildables){
			int index = 0;
			foreach (var recipe in buildables) {
				// Recipes beyond ButtonsPerRow are not shown.
				if (index >= ButtonsPerRow) {
					break;
				}
				PlaceableObjectComponent placeableComponent = recipe.Recipe.GetComponent<PlaceableObjectComponent>();
				// Recipes without a PlaceableObjectComponent take no slot, so index counts only
				// the buttons actually shown.
				if (placeableComponent != null) {
					GameObject button = this.mButtons[index].gameObject;
					button.SetActive(true);
					this.mButtons[index].Setup(recipe, this);
					++index;
				}
			}
			// clear the remaining buttons
			for (int i = index; i < ButtonsPerRow; ++i){
				mButtons[i].ClearRecipe();
				this.mButtons[i].gameObject.SetActive(false);
			}

			// The listener is added on each call, and availability is then refreshed at once for
			// the new set of recipes.
			Services.EventsManager.AddListener(GlobalEventType.kGatherableChangedInInventory, this.gameObject);
			this.UpdateBuildingsAvailable();
		}

		public void OnBuildClicked(PlaceableObjectComponent prefab) {
			Services.UI.TransitionToState(StateType.IN_BUILD);
			// The cast depends on the transition having made InBuildState the current state.
			var inBuildState = Services.UI.GetCurrentState() as InBuildState;
			inBuildState.StartObjectPlacement(prefab);
		}

		private void UpdateBuildingsAvailable(){
			foreach(BuildableItemButton button in mButtons){
				button.UpdateAvailability();
			}
		}

		#region IGlobalEventHandler implementation

		public void OnEvent(GlobalEventType eventType, BaseEventData eventData) {
			if (eventType == GlobalEventType.kGatherableChangedInInventory) {
				UpdateBuildingsAvailable();
			}
		}
		#endregion
	}
}
