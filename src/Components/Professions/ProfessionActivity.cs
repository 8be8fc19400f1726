/*
 * Activity bit flags combined with |, e.g. ChopTrees|Mine gives 0x4|0x8 = 0xC; None is zero.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Professions
{
	[System.Flags]
	public enum ProfessionActivity
	{
		None = 0x0,
		StockGatherables = 0x2,
		ChopTrees = 0x4,
		Mine = 0x8,
		Build = 0x10,
		TendFarm = 0x40,
		Fight = 0x80,
		SimpleHarvesting = 0x100
	}
}
