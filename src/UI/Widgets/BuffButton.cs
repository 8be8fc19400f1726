/*
 * Shows one buff as a button with its icon, remaining time, a background tinted by the buff's
 * alignment, and its tooltip. Clicks do nothing until UpdateData has set a buff; after that, a
 * click asks that buff to try to solve itself.
 */
using Assets.Scripts.Components.Buff;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	public class BuffButton : MonoBehaviour {
		public Image Icon;
		public Text TimeRemainingText;
		public Image BackgroundImage;

		private BuffInstance mDisplayedBuff;

		private int mTooltipId;

		public void OnBuffClicked() {
			if (this.mDisplayedBuff != null) {
				this.mDisplayedBuff.TryToSolve();
			}
		}
		public void UpdateData(BuffInstance buff) {
			mDisplayedBuff = buff;
			Icon.sprite = buff.Definition.Icon;
			var button = GetComponent<Button>();
			// Only buffs tied to a known motive can be clicked.
			button.interactable = buff.Definition.MotiveToSolve != Motive.UNKNOWN;
			// An ExpireTime of zero or less shows dashes instead of a time. For example,
			// ExpireTime 500 with 300 game ticks elapsed formats 200 ticks.
			if (mDisplayedBuff.ExpireTime > 0) {
				long timeRemaining = mDisplayedBuff.ExpireTime - Services.DateTime.GameTicksElapsed;
				TimeRemainingText.text = new Service.DateTime.FormattedDate(timeRemaining).GetTimeString();
			}
			else {
				TimeRemainingText.text = "--";
			}
			switch (buff.Definition.Alignment) {
				case BuffDefinition.BuffAlignment.NEGATIVE:
					BackgroundImage.color = GlobalGameData.Tuning.NegativeColor;
					break;
				case BuffDefinition.BuffAlignment.POSITIVE:
					BackgroundImage.color = GlobalGameData.Tuning.PositiveColor;
					break;
				default:
					BackgroundImage.color = GlobalGameData.Tuning.NeutralColor;
					break;
			}
			GetComponent<TooltipedUIElement>().LocalizedTooltip = this.mDisplayedBuff.GetTooltip();
		}

	}
}
