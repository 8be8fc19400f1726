using Assets.Scripts.Components.CharacterDescription;
using Assets.Scripts.Service;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.Widgets {
    public class AddNewCharacterDialog : MonoBehaviour, IDialog {
        // Prefab of simple character description.
        public SimpleCharacterDefinitionPanel SmallCharacterInfoPrefab;
        // Parent of small character description prefabs.
        public Transform CharacterInfoParent;
        // The options to display.
        private List<SimpleCharacterDefinitionPanel> mCharacterPanels;
        // The number of options to show.
        public int NumChoices = 3;
        // Public constructor.
        public AddNewCharacterDialog() {
        }
        // The Unity Awake function.
        // Intializes each character info panel.
        private void Awake() {
            mCharacterPanels = new List<SimpleCharacterDefinitionPanel>();
            // Panels are built once here, so NumChoices must not grow after Awake or Show indexes
            // past the list.
            for (int i = 0; i < NumChoices; i++) {
                SimpleCharacterDefinitionPanel new_char =
                    Instantiate(SmallCharacterInfoPrefab, CharacterInfoParent);
                mCharacterPanels.Add(new_char);
            }
        }
        // The Unity Start function, called after all Awake functions have been called.
        // Disables this panel.
        private void Start() {
            // The dialog begins closed until Show is called.
            gameObject.SetActive(false);
        }
        // public facing function to re-activate the select new dialog.
        // Updates each information panel with a new character.
        public void Show() {
            // Refreshes only when hidden, so calling Show on an open dialog keeps the current
            // entries.
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
                List<int> new_chars = Services.Town.CurrentApplicants;
                // Only the first NumChoices applicants appear, and slots past the applicant count
                // are hidden, so an empty list shows no panels.
                for (int i = 0; i < NumChoices; i++) {
                    if (i < new_chars.Count) {
                        SimpleCharacterDescription new_char =
                            Services.CharacterManager.GetSimpleCharacterDescription(
                                Services.Factions.PlayerFactionType, new_chars[i]);
                        mCharacterPanels[i].DisplayCharacter(this, new_char);
                        mCharacterPanels[i].gameObject.SetActive(true);
                    } else {
                        mCharacterPanels[i].gameObject.SetActive(false);
                    }
                }
            }
        }
        // disables the dialog.
        public void Close() {
            gameObject.SetActive(false);
        }
    }
}
