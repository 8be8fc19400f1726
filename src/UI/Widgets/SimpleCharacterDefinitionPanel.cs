/*
 * Shows a town applicant's name, a fixed "Villager" description and predefined stats inside a
 * dialog, with a button that accepts the applicant. DisplayCharacter must run before the button is
 * clicked. The click uses the stored description to accept the applicant by id and then closes the
 * stored dialog.
 */
using Assets.Scripts.Components.CharacterDescription;
using Assets.Scripts.Service;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	public class SimpleCharacterDefinitionPanel : MonoBehaviour
	{
		[SerializeField] private Text m_SelectedObjectNameText;
		[SerializeField] private Text m_SelectedObjectDescriptionText;
		[SerializeField] private RawImage m_ThumbnailImage;
		[SerializeField] private GameObject m_StatsPanel;
		[SerializeField] private Button m_SelectButton;

		private SimpleCharacterDescription mCharacterDef;
		private IDialog mDialog;

		private void Start()
		{
			// Listeners are cleared first so this handler is registered only once.
			m_SelectButton.onClick.RemoveAllListeners();
			m_SelectButton.onClick.AddListener(OnSelectButtonClicked);
		}

		private void OnSelectButtonClicked()
		{
			Services.Town.AcceptTownApplicant(mCharacterDef.Id);
			mDialog.Close();
		}

		public void DisplayCharacter(IDialog dialog, SimpleCharacterDescription character)
		{
			this.mCharacterDef = character;
			this.mDialog = dialog;

			m_SelectedObjectNameText.text = mCharacterDef.FullName;
			m_SelectedObjectDescriptionText.text = "Villager";

			Service.FactionManager.FactionType defaultFaction = character.DefaultFaction;
			for (int i = 0; i < mCharacterDef.Stats.Length; i++) {
				// Stat value i goes to the row named after the faction's predefined stat at index
				// i plus "_Row"; rows that are not found are skipped.
				Transform statRowTransform = m_StatsPanel.transform.Find(Services.CharacterManager.GetPredefinedStatAtIndex(defaultFaction, i) + "_Row");
				if (statRowTransform != null) {
					statRowTransform.Find("ValueLabel").GetComponent<Text>().text = this.mCharacterDef.Stats[i].ToString();
				}
			}
			
			// When the town cannot accept applicants, the button is disabled and its tooltip
			// explains the housing shortage; otherwise the tooltip is cleared.
			m_SelectButton.interactable = Services.Town.CanTownAcceptApplicants();
			TooltipedUIElement tooltip = m_SelectButton.GetComponent<TooltipedUIElement>();
			tooltip.LocalizedTooltip = m_SelectButton.interactable ? string.Empty : "Not enough housing";
		}
	}
}
