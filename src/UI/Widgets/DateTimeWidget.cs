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
		private int mPreviousMinutes = 0;
		void Update()
		{
			FormattedDate formattedDate = Services.DateTime.GetFormattedDate();
			// Minutes only advance on multiples of five, so the clock ticks in 5-minute steps. For
			// example, 12:07 still shows 12:05.
			if (formattedDate.Minutes % 5 == 0)
			{
				mPreviousMinutes = formattedDate.Minutes;
			}
			// Minutes under 10 get a leading zero, as in 9:05.
			string text = $"{formattedDate.Hours}:{(mPreviousMinutes < 10 ? "0" : string.Empty) + mPreviousMinutes}";
			m_DateTimeText.text = text;
		}
	}
}
