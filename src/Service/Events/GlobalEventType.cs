/*
 * Global event kinds passed to IGlobalEventHandler.OnEvent; values follow declaration order, so
 * inserting a member mid-list renumbers every later one.
 */
using UnityEngine;

namespace Assets.Scripts.Service.Events
{
	public enum GlobalEventType
	{
		/// <summary>
		/// Value zero, so an unassigned GlobalEventType reads as kUnknown.
		/// </summary>
		kUnknown,
		kCharacterSelectChanged,
		kObjectSelectChanged,
		kGatherableChangedInInventory,
		kObjectReferenceDestroyed,
		kSelectableCharacterAdded,
		kSelectableCharacterRemoved,
		kInteractionQueueChanged,
		kCharacterAddedOrRemoved,
		kBuildingWallsUpChanged,
		kPopulationLimitChanged,
		kBuildingAdded,
		kFactionMemberChanged,
		kDayChanged,
		kPopularityChanged,
		kSelectedFocusCharacterChanged,
		kHighlightedObjectChanged
	}
}
