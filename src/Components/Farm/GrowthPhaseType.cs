/*
 * Growth phases GROWING, HARVESTABLE and WITHERED; GROWING is the zero default.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Farm
{
	public enum GrowthPhaseType
	{
		GROWING,
		HARVESTABLE,
		WITHERED
	}
}
