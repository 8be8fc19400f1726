/*
 * Profession kinds; None is the zero default, then Villager through GenericEnemy.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Professions
{
	public enum ProfessionType
	{
		None,
		Villager,
		Architect,
		Miner,
		Farmer,
		Squire,
		GenericEnemy
	}
}
