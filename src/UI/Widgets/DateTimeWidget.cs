/*
 * Each frame writes the game clock as hours and minutes, with the minutes rounded down to five.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Widgets
{
	[DisallowMultipleComponent]
	public class DateTimeWidget : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI m_DateTimeText;
		void Update()
		{
			FormattedDate formattedDate = Services.DateTime.GetFormattedDate();
			// Minutes are shown in 5-minute steps. For example, 12:07 shows 12:05.
			int displayedMinutes = formattedDate.Minutes - formattedDate.Minutes % 5;
			// Minutes below 10 get a leading zero, so 5 shows as 05. Hours are not padded.
			m_DateTimeText.text = $"{formattedDate.Hours}:{(displayedMinutes < 10 ? "0" : string.Empty) + displayedMinutes}";
		}
	}
}
