/*
 * Shows a portrait button for each currently selected character and highlights the one with focus.
 * Awake creates a pool of InitialNumButtons buttons, each wired once to HandleButtonClick.
 * UpdateButtons refills them on Start and on selection, selectable-character and focus events. A
 * button's sibling index under ButtonParent is its position in the id list built by the last
 * refresh. Clicking one moves focus to that character and zooms the camera to it.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	[DisallowMultipleComponent]
	public class SelectedCharactersPanel : MonoBehaviour, IGlobalEventHandler
	{
		public GameObject ButtonPrefab;
		public Transform ButtonParent;
		/// <summary>
		/// Pool size; selected characters past the number of children under ButtonParent are still
		/// recorded but get no button.
		/// </summary>
		public int InitialNumButtons = 24;
		public Color SelectedCharacterColor;
		public Color NotSelectedCharacterColor;

		/// <summary>
		/// Ids in selection order; entry i belongs to the child of ButtonParent at index i.
		/// </summary>
		private List<long> mListedSelectedCharacters = new List<long>();

		private void Awake()
		{
			for (int i = 0; i < InitialNumButtons; i++)
			{
				GameObject newButton = GameObject.Instantiate(ButtonPrefab, ButtonParent);
				newButton.name = "CharacterButton_" + i;
				// HandleButtonClick reads this sibling index, so the order set here defines which
				// character a button refers to.
				newButton.transform.SetSiblingIndex(i);
				
				Button buttonComponent = newButton.GetComponent<Button>();
				// Wired only here because the pool is never recreated.
				buttonComponent.onClick.AddListener(HandleButtonClick);
			}
		}

		private void Start()
		{
			Services.EventsManager.AddListener(GlobalEventType.kCharacterSelectChanged, this.gameObject);
			Services.EventsManager.AddListener(GlobalEventType.kSelectableCharacterAdded, this.gameObject);
			Services.EventsManager.AddListener(GlobalEventType.kSelectableCharacterRemoved, this.gameObject);
			Services.EventsManager.AddListener(GlobalEventType.kSelectedFocusCharacterChanged, this.gameObject);
			
			UpdateButtons();
		}

		public void OnEvent(GlobalEventType eventType, BaseEventData eventData)
		{
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			mListedSelectedCharacters.Clear();
			int index = 0;
			foreach (GameObject character in Services.CharacterManager.GetSelectedCharactersList())
			{
				long characterId = character.GetObjectId();
				mListedSelectedCharacters.Add(characterId);

				// Characters past the pool are still added to the id list above.
				if (index < ButtonParent.childCount)
				{
					GameObject button = ButtonParent.GetChild(index).gameObject;

					button.SetActive(true);

					RawImage icon = button.GetComponentInChildren<RawImage>();
					icon.texture = Services.ThumbnailService.GetThumbnail(character.GetComponent<CharacterDescriptionComponent>());	

					
					Image border = button.GetComponent<Image>();
					// Every listed character is selected, so the border marks focus instead.
					bool isSelected = Services.CharacterManager.IsFocus(characterId);
					border.color = isSelected ? SelectedCharacterColor : NotSelectedCharacterColor;

				}

				index++;
			}
			
			// Continues from the count of selected characters to hide the rest; for example, 5
			// selected with 24 buttons hides buttons 5 to 23.
			for (; index < ButtonParent.childCount; index++)
			{
				GameObject button = ButtonParent.GetChild(index).gameObject;
				button.SetActive(false);
			}
		}

		public void HandleButtonClick()
		{
			if (EventSystem.current.currentSelectedGameObject != null)
			{
				Button buttonComponent = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
				if (buttonComponent != null)
				{
					// Only active buttons can be clicked, and those are exactly the ones filled
					// from the id list.
					int buttonIndex = buttonComponent.transform.GetSiblingIndex();

					if (buttonIndex >= 0 && buttonIndex < ButtonParent.childCount)
					{
						long characterId = mListedSelectedCharacters[buttonIndex];
						Services.CharacterManager.ChangeFocus(characterId);
						Services.UI.RequestCameraZoomToTarget(Services.ObjectManager.GetObject(characterId));
					}
				}
			}
		}
	}
}
