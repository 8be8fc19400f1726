/*
 * Slot bit flags; TWO_HANDED is MAIN_HAND|OFF_HAND (0x3), FULL_BODY is HEAD|BODY (0xc).
 */
using UnityEngine;

namespace Assets.Scripts.Components
{
	[System.Flags]
	public enum EquipmentSlot
	{
		NONE = 0x0,
		MAIN_HAND = 0x1,
		OFF_HAND = 0x2,
		TWO_HANDED = 0x3,
		HEAD = 0x4,
		BODY = 0x8,
		FULL_BODY = 0xc
	}
}
