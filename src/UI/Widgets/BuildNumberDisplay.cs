/*
 * At start, sets the attached TextMeshPro label to "Build" followed by the BuildInfo version.
 */
using static Assets.Scripts.Service.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Widgets
{
	public class BuildNumberDisplay : MonoBehaviour
	{
		private void Start() {
			TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
			text.text =  "Build " + BuildInfo.Version;
		}
	}
}
