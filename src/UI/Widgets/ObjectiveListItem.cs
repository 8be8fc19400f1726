/*
 * One objectives-list row that mirrors an ObjectiveTracker's name and met state. SetTracker
 * registers OnTrackerChanged as the tracker's change listener and runs it once, so the row is
 * filled at once.
 */
using Assets.Scripts.Service.Objectives;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	public class ObjectiveListItem : MonoBehaviour
	{
		public TextMeshProUGUI Label;
		public Toggle ToggleObject;

		private ObjectiveTracker mTracker;

		public void SetTracker(ObjectiveTracker objectiveTracker)
		{
			mTracker = objectiveTracker;
			mTracker.SetChangeListener(OnTrackerChanged);
			OnTrackerChanged();
		}

		public void OnTrackerChanged()
		{
			Label.text = mTracker.Tuning.LocalizedName;
			// Set from the tracker on every change rather than from user input.
			ToggleObject.isOn = mTracker.CurrentlyMet;
		}
	}
}
