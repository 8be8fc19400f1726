/*
 * Shows details of the focused selected character: name, thumbnail, profession and experience,
 * known recipes, health, stats with increase buttons, mood, current interaction, buffs and a route
 * destination arrow. Update re-reads the focused character every frame and redraws everything, so
 * no events are needed. With nothing focused, Root is hidden and the shared route arrow is reset.
 * Stat rows are found by the name pattern "<StatType>_Row" under m_StatsPanel.
 * OnStatIncreaseButtonClicked reverses that pattern from the clicked button's parent to spend one
 * stat point.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Stats;
using Assets.Scripts.Interactions;
using Assets.Scripts.Service;
using Assets.Scripts.UI.Widgets.Building;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	[DisallowMultipleComponent]
	public class SelectedObjectInfo : MonoBehaviour
	{
		public GameObject Root;
		
		[SerializeField] private Text m_SelectedObjectNameText;
		[SerializeField] private Text m_SelectedObjectDescriptionText;
		[SerializeField] private Button m_ChangeProfessionButton;
		[SerializeField] private Text m_InteractionNameText;
		[SerializeField] private BuffListWidget m_BuffListWidget;
		[SerializeField] private RawImage m_ThumbnailImage;
		[SerializeField] private Image m_ProfessionIcon;
		[SerializeField] private TextMeshProUGUI m_ExperienceText;
		[SerializeField] private TextMeshProUGUI m_HealthText;
		[SerializeField] private GameObject m_StatsPanel;
		[SerializeField] private BuildPanel m_BuildPanel;
		[SerializeField] private Slider m_MoodSlider;

		private GameObject mDisplayedCharacter;
		/// <summary>
		/// Makes Hide and Show act only when the state changes, not on every frame.
		/// </summary>
		private bool mHidden = false;

		private void Hide()
		{
			if (!mHidden)
			{
				mHidden = true;
				this.Root.SetActive(false);
				// The arrow belongs to the shared UI service; it is reset so it no longer marks
				// the previous character's route.
				Services.UI.RouteDestinationArrow.transform.position = Vector3.zero;
				Services.UI.RouteDestinationArrow.SetActive(false);
			}
		}

		public void Show()
		{
			if (mHidden)
			{
				this.Root.SetActive(true);
				mHidden = false;
			}
		}

		private void DisplaySelectedCharacter()
		{
			// Reached when nothing is focused; Unity's null check also covers a destroyed
			// character.
			if (mDisplayedCharacter == null)
			{
				Hide();
				return;
			}

			this.Show();

			// Without this component, the name and thumbnail keep whatever was shown before.
			CharacterDescriptionComponent characterDescription = mDisplayedCharacter.GetComponent<CharacterDescriptionComponent>();
			if (characterDescription != null)
			{
				m_SelectedObjectNameText.text = characterDescription.FullName;
				m_ThumbnailImage.texture = characterDescription.Thumbnail;
			}

			ProfessionComponent profession = mDisplayedCharacter.GetComponent<ProfessionComponent>();
			bool statPointsAvailable = false;
			bool canSelectProfession = false;

			// Hidden first and re-enabled only when the profession tuning has an icon.
			m_ProfessionIcon.enabled = false;
			if (profession != null && profession.CurrentProfession != null)
			{
				if (profession.CanEarnExperience())
				{
					// Experience is floored, so 37.8 toward 100 shows "37/100".
					m_ExperienceText.text =
						Mathf.FloorToInt(profession.CurrentExperience) + "/" + profession.GetExperienceTillNextLevel();
					m_SelectedObjectDescriptionText.text =  $"Lvl {profession.CurrentProfession.Level} {profession.CurrentProfession.Tuning.LocalizedName}";
				}
				else
				{
					m_ExperienceText.text = "N/A";
					m_SelectedObjectDescriptionText.text = $"{profession.CurrentProfession.Tuning.LocalizedName}";
				}
				
				m_BuildPanel.DisplayRecipes(profession.CurrentProfession.Tuning.KnownRecipes);

				// Stat increase buttons appear only when points are available, and never for a
				// character without a current profession.
				statPointsAvailable = profession.StatPointsAvailable > 0;
				// The change-profession button is enabled only when a current profession exists.
				canSelectProfession = true;	
				
				Sprite professionSprite = profession.CurrentProfession.Tuning.Icon;
				if (profession.CurrentProfession.Tuning.Icon != null)
				{
					m_ProfessionIcon.sprite = professionSprite;
					m_ProfessionIcon.enabled = true;
				}
			}
			else
			{
				// Nothing is left from the character shown before.
				m_ExperienceText.text = string.Empty;
				m_SelectedObjectDescriptionText.text = string.Empty;
				// An empty array clears the build panel's recipe list.
				m_BuildPanel.DisplayRecipes(new RecipeComponent.RecipeLevelAndExperience[0]);
			}

			m_ChangeProfessionButton.interactable = canSelectProfession;
			

			MotiveComponent motiveComponent = mDisplayedCharacter.GetComponent<MotiveComponent>();
			if (motiveComponent != null)
			{
				MotiveIntensityPair healthData = motiveComponent.GetMotiveData(Motive.HEALTH);
				if (healthData != null)
				{
					// For example, health 42.7 with a maximum of 100 shows "42/100".
					m_HealthText.text = Mathf.FloorToInt(healthData.Value) + "/" + healthData.MaxValueWithOverride;
				}
			}

			StatisticComponent statComponent = mDisplayedCharacter.GetComponent<StatisticComponent>();
			if (statComponent != null)
			{
				// Walks every StatType value; only stats the character has and that have a
				// matching row are updated.
				foreach (object statTypeNameObj in System.Enum.GetValues(typeof(StatisticComponent.StatType)))
				{
					StatisticComponent.StatType statType = (StatisticComponent.StatType)statTypeNameObj;
					if (statComponent.HasStat(statType))
					{
						// The row name is the enum name plus "_Row"; OnStatIncreaseButtonClicked
						// strips those four characters off again.
						Transform statRowTransform = m_StatsPanel.transform.Find(statType + "_Row");
						if (statRowTransform != null)
						{
							statRowTransform.Find("ValueLabel").GetComponent<Text>().text = statComponent.GetStatValue(statType).ToString();
							statRowTransform.Find("IncreaseStatButton").gameObject.SetActive(statPointsAvailable);
						}
					}
				}
				
				// Mood feeds the slider rather than a stat row.
				m_MoodSlider.value = statComponent.GetStatValue(StatisticComponent.StatType.MOOD);
			}

			InteractionQueueComponent interactionQueue =
				mDisplayedCharacter.GetComponent<InteractionQueueComponent>();
			if (interactionQueue != null)
			{
				if (interactionQueue.CurrentVisibleInteraction != null)
				{
					m_InteractionNameText.text = interactionQueue.CurrentVisibleInteraction.GetLocalizedName();
				}
				else
				{
					// Shown when a queue exists but has no visible interaction.
					m_InteractionNameText.text = "idle";
				}

				// The arrow appears only for a running interaction that implements
				// IDisplayRouteDestination and asks for it; in every other case it is hidden.
				if (interactionQueue.RunningInteraction is IDisplayRouteDestination displayRouteDestintation
					&& displayRouteDestintation.ShouldDisplayRouteDestination())
				{
					Services.UI.RouteDestinationArrow.SetActive(true);
					Vector3 position = displayRouteDestintation.GetRouteDestination();
					position.y += 0.2f;
					Services.UI.RouteDestinationArrow.transform.position = position;
				}
				else
				{
					Services.UI.RouteDestinationArrow.SetActive(false);
				}
			}

			m_BuffListWidget.DisplayBuffsFor(mDisplayedCharacter);
		}

		private void Start()
		{
			// Every Button under the stats panel gets the increase handler, so any button placed
			// there is treated as a stat button.
			Button[] allButtons = m_StatsPanel.GetComponentsInChildren<Button>();
			foreach (Button button in allButtons)
			{
				button.onClick.AddListener(OnStatIncreaseButtonClicked);
			}
			m_ChangeProfessionButton.onClick.AddListener(OnChangeProfessionButtonClicked);
			
			// Drawn here so the panel is filled before the first Update.
			mDisplayedCharacter = Services.CharacterManager.GetFocusedSelectedCharacter();
			DisplaySelectedCharacter();
		}

		private void Update()
		{
			mDisplayedCharacter = Services.CharacterManager.GetFocusedSelectedCharacter();
			DisplaySelectedCharacter();
		}

		/// <summary>
		/// Opens the dialog of profession tokens in the inventory for the displayed character.
		/// </summary>
		public void OnChangeProfessionButtonClicked()
		{
			if (mDisplayedCharacter != null)
			{
				Services.UI.ShowDialog(new Dialog.SelectProfessionTokenDialogController(mDisplayedCharacter));
			}
		}

		public void OnStatIncreaseButtonClicked()
		{
			if (EventSystem.current.currentSelectedGameObject != null)
			{
				// The parent is expected to be a "<StatType>_Row" object.
				Transform parentTransform = EventSystem.current.currentSelectedGameObject.transform.parent;
				if (parentTransform != null)
				{
					// Drops the trailing "_Row"; Enum.Parse then matches case-insensitively and
					// throws if no StatType has that name.
					string statTypeString = parentTransform.name.Substring(0, parentTransform.name.Length - 4);
					StatisticComponent.StatType statType =
						(Assets.Scripts.Components.StatisticComponent.StatType) System.Enum.Parse(typeof(Assets.Scripts.Components.StatisticComponent.StatType),
							statTypeString, true);

					StatisticComponent statComp = mDisplayedCharacter.GetComponent<StatisticComponent>();
					StatData statData = statComp.GetStatData(statType);
					if (statData != null)
					{
						// Raises the base value by one and spends one point, then redraws so the
						// increase buttons disappear when no points remain.
						statData.ChangeBaseValue(1);

						ProfessionComponent profession =
							mDisplayedCharacter.GetComponent<ProfessionComponent>();
						profession.ChangeStatPointsAvailable(-1);

						DisplaySelectedCharacter();
					}
				}
			}
		}
	}
}
