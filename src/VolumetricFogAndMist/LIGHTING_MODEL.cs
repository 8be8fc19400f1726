/*
 * Classic is implicitly 0, Natural 1 and SingleLight 2; Classic is default.
 */
using UnityEngine;

namespace VolumetricFogAndMist
{
	public enum LIGHTING_MODEL
	{
		Classic,
		Natural = 1,
		SingleLight = 2
	}
}
