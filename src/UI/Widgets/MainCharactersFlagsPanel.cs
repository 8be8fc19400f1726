/*
 * Shows up to MaxButtons portrait buttons for selectable characters whose current profession is
 * tuned to appear in the character panel, sorted by full name. Awake creates the buttons once.
 * UpdateButtons fills them on Start and again on each selection change or selectable-character add
 * or remove event. A click reads the index back from the button's name suffix and looks it up in
 * the sorted list from the last refresh. It then makes that character the only selection and asks
 * the UI to zoom the camera to it.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.CharacterDescription;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	[DisallowMultipleComponent]
	public class MainCharactersFlagsPanel : MonoBehaviour, IGlobalEventHandler
	{
		/// <summary>
		/// Read once in Awake to size the button pool, so later changes add no buttons; listed
		/// characters past this count get no button.
		/// </summary>
		public int MaxButtons = 8;
		public GameObject ButtonPrefab;
		public Color SelectedCharacterColor;
		public Color NotSelectedCharacterColor;

		private GameObject[] mCharacterButtons;
		/// <summary>
		/// Rebuilt on every refresh; position i in this list is the character shown on button i.
		/// </summary>
		private List<CharacterDescriptionComponent> mListedSelectableCharacters = new List<CharacterDescriptionComponent>();

		private void Awake()
		{
		  // Fixed amount of buttons, limited by MaxButtons
		  mCharacterButtons = new GameObject[MaxButtons];
		  for (int i = 0; i < MaxButtons; i++) 
		  {
			// Parented under this panel; the "_i" name suffix is what HandleButtonClick parses
			// back into a list index.
			mCharacterButtons[i] = GameObject.Instantiate(ButtonPrefab, this.gameObject.transform);
			mCharacterButtons[i].name = "CharacterButton_" + i;
		  }
		}

		private void Start()
		{
		  // Each of these events leads, through OnEvent, to a full rebuild of the buttons.
		  Services.EventsManager.AddListener(GlobalEventType.kCharacterSelectChanged, this.gameObject);
		  Services.EventsManager.AddListener(GlobalEventType.kSelectableCharacterAdded, this.gameObject);
		  Services.EventsManager.AddListener(GlobalEventType.kSelectableCharacterRemoved, this.gameObject);
		  UpdateButtons();
		}

		/// <summary>
		/// Every subscribed event type is handled the same way, and the event data is ignored.
		/// </summary>
		public void OnEvent(GlobalEventType eventType, BaseEventData eventData)
		{
		  UpdateButtons();
		}

		private void UpdateButtons()
		{
		  mListedSelectableCharacters.Clear();
		  foreach (long character in Services.CharacterManager.GetSelectableCharacterIds()) 
		  {
			  GameObject obj = Services.CharacterManager.GetCharacter(character);

			  ProfessionComponent profession = obj.GetComponent<ProfessionComponent>();
			  // Characters without a ProfessionComponent, or whose profession tuning hides them,
			  // are left out of the list.
			  if (profession != null && profession.CurrentProfession.Tuning.ShowInCharacterPanel)
			  {
				  mListedSelectableCharacters.Add(obj.GetComponent<CharacterDescriptionComponent>());
			  }
		  }

		  // Sort the displayed list alphabetically
		  mListedSelectableCharacters.Sort((x, y) => x.FullName.CompareTo(y.FullName));

		  // Buttons with no character are deactivated; for example, 3 listed characters and 8
		  // buttons leave buttons 3 to 7 inactive.
		  for (int i = 0; i < mCharacterButtons.Length; i++) 
		  {
			bool hasCharacterToDisplay = i < mListedSelectableCharacters.Count;		  
			GameObject button = mCharacterButtons[i];
			  
			button.SetActive(hasCharacterToDisplay);
			if (hasCharacterToDisplay) 
			{
				RawImage icon = button.GetComponentInChildren<RawImage>();
				icon.texture = Services.ThumbnailService.GetThumbnail(mListedSelectableCharacters[i]);	
				
				Image border = button.GetComponent<Image>();
				// Border colour shows whether this character is in the selected list.
				bool isSelected = Services.CharacterManager.IsSelected(mListedSelectableCharacters[i].gameObject.GetObjectId());
				border.color = isSelected ? SelectedCharacterColor : NotSelectedCharacterColor;
				
				// Profession icon next to the thumbnail
                Image professionIvon = button.transform.Find("ProfessionIcon").GetComponent<Image>();
				// Disabled first so a reused button does not keep a previous character's sprite
				// when the new profession has no icon.
				professionIvon.enabled = false;
				ProfessionComponent profession = mListedSelectableCharacters[i].GetComponent<ProfessionComponent>();
				if(profession != null)
				{
					Sprite professionSprite = profession.CurrentProfession.Tuning.Icon;
					if(professionSprite != null)
					{
						professionIvon.sprite = professionSprite;
						professionIvon.enabled = true;
					}
				}
				
				Button uiButton = button.GetComponent<Button>();
				// Old listeners are removed before adding, so repeated refreshes do not stack
				// handlers on the same button.
				uiButton.onClick.RemoveAllListeners();
				uiButton.onClick.AddListener(HandleButtonClick);
			}
		  }
		}
		
		public void HandleButtonClick() 
		{			
		  // The clicked button is taken to be the EventSystem's currently selected object.
		  if (EventSystem.current.currentSelectedGameObject != null)
		  {		
			Button buttonComponent = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();				
			if(buttonComponent != null)
			{
				int buttonIndex = -1;
				string buttonName = buttonComponent.name;
				// For example, "CharacterButton_5" parses to 5.
				int.TryParse(buttonName.Substring(buttonName.LastIndexOf('_') + 1), out buttonIndex);
			  
				if(buttonIndex >= 0 && buttonIndex < MaxButtons) 
				{
				    CharacterDescriptionComponent character = mListedSelectableCharacters[buttonIndex];
					if(character != null)
					{
					  // Cleared before adding, so the clicked character replaces the whole
					  // selection.
					  Services.CharacterManager.ClearSelectedList();
					  Services.CharacterManager.AddToSelectedList(character.gameObject.GetObjectId());
					  Services.UI.RequestCameraZoomToTarget(character.gameObject);
					}
				}
			}
		  }
		}
	}
}
