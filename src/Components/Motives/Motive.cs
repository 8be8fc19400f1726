/*
 * Named motives; UNKNOWN is the zero value an unset field holds.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Motives
{
	public enum Motive
	{
		UNKNOWN,
		FOOD,
		ENERGY,
		RELAX,
		SOCIALIZE,
		DO_WORK,
		FIGHT,
		HEALTH,
		BE_ENEMY_UNIT
	}
}
