/*
 * Inventory item categories; UNCATEGORIZED has value zero, so it is the default.
 */
using UnityEngine;

namespace Assets.Scripts.Components
{
	public enum InventoryItemType
	{
		UNCATEGORIZED,
		WOOD,
		STONE,
		METAL,
		FOOD,
		GOLD,
		WEAPONS,
		ARMOR,
		FURNITURE,
		PROFESSION_TOKEN,
		TEMPORARY
	}
}
