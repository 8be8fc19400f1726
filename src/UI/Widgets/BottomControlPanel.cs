/*
 * Routes every change of the walls-up toggle to the UI service's ToggleWallsUp handler, hooked up
 * once at Start.
 */
using Assets.Scripts.Service;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Widgets
{
	public class BottomControlPanel : MonoBehaviour
	{
		public Toggle ToggleWallsUpButton;
		
		private void Start() {
			this.ToggleWallsUpButton.onValueChanged.RemoveAllListeners();
			this.ToggleWallsUpButton.onValueChanged.AddListener(Services.UI.ToggleWallsUp);
		}
	}
}
