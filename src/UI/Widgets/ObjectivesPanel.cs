/*
 * Creates one list item per objective at Start and shows the days left to complete them. It
 * subscribes to day-change events and recomputes the count on each one. When the count reaches
 * zero or below, it triggers game over.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.Events;
using Assets.Scripts.Service.Objectives;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Widgets
{
	public class ObjectivesPanel : MonoBehaviour, IGlobalEventHandler
	{
		[SerializeField] private TextMeshProUGUI m_TimeRemainingText;
		[SerializeField] private Transform m_ObjectiveListParent;
		[SerializeField] private ObjectiveListItem m_ListItemPrefab;

		public void OnEvent(GlobalEventType eventType, BaseEventData eventData)
		{
			UpdateDaysText();
		}

		private void UpdateDaysText()
		{
			// For example, DaysToComplete 10 on day 7 gives 3.
			int daysRemaining = Services.Objectives.DaysToComplete - Services.DateTime.GetFormattedDate().Days;
			this.m_TimeRemainingText.text = "Days Remaining: " + daysRemaining;
			// Checked on every call, including the one in Start, so this also fires on each later
			// day change once time has run out.
			if (daysRemaining <= 0)
			{
				Services.UI.TriggerGameOver("You've run out of time");
			}
		}

		private void Start()
		{
			foreach (ObjectiveTracker tracker in Services.Objectives.GetObjectives())
			{
				ObjectiveListItem obj = Instantiate(m_ListItemPrefab, m_ObjectiveListParent);
				obj.SetTracker(tracker);
			}
			
			Services.EventsManager.AddListener(GlobalEventType.kDayChanged, gameObject);
			// Fills the text immediately instead of waiting for the first day change.
			UpdateDaysText();
		}
	}
}
