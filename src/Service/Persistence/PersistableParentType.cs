/*
 * Parent groupings for persisted objects; UNSPECIFIED is the zero default.
 */
using UnityEngine;

namespace Assets.Scripts.Service.Persistence
{
	public enum PersistableParentType
	{
		UNSPECIFIED,
		PLAYER_CHARACTERS,
		NPC_CHARACTERS,
		TREES,
		OTHER_HARVESTABLES,
		GATHERABLES,
		BUILDINGS
	}
}
