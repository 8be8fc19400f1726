/*
 * Keeps a pool of BuffButtons, one per buff of the shown owner. New buttons are created only when
 * the pool runs short, and extra ones are hidden rather than destroyed. Switching owner hides the
 * whole pool before it is refilled.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using UnityEngine;

namespace Assets.Scripts.UI.Widgets
{
	[DisallowMultipleComponent]
	public class BuffListWidget : MonoBehaviour
	{
		public BuffButton BuffButtonPrefab;
		
		private List<BuffButton> mBuffButtons = new List<BuffButton>();
		private GameObject mCurrentBuffOwner = null;

		public void DisplayBuffsFor(GameObject owner)
		{
			if (mCurrentBuffOwner != owner)
			{
				HideAll();
				mCurrentBuffOwner = owner;
			}
			var buffComp = owner.GetComponent<BuffComponent>();
			// An owner without a BuffComponent shows no buttons at all.
			if (buffComp == null)
			{
				HideAll();
				return;
			}
			
			int buttonsUsed = 0;
			
			foreach (var buff in buffComp.Buffs)
			{
				BuffButton buffButton = null;
				if (buttonsUsed >= mBuffButtons.Count)
				{
					buffButton = GameObject.Instantiate(BuffButtonPrefab, transform);
					mBuffButtons.Add(buffButton);
				}
				else
				{
					buffButton = mBuffButtons[buttonsUsed];
				}
				
				buffButton.UpdateData(buff);
				buffButton.gameObject.SetActive(true);
				
				++buttonsUsed;
			}

			// Hides buttons left over from a longer earlier list. For example, 5 pooled buttons
			// and 3 buffs hides indices 3 and 4.
			for (; buttonsUsed < mBuffButtons.Count; ++buttonsUsed)
			{
				mBuffButtons[buttonsUsed].gameObject.SetActive(false);
			}
		}
		
		private void HideAll()
		{
			foreach (var btn in mBuffButtons)
			{
				btn.gameObject.SetActive(false);
			}
		}
	}
}
