/*
 * Object-collection scope All, Volume or Children; All is the zero default.
 */
using UnityEngine.Tilemaps;

namespace UnityEngine.AI
{
	public enum CollectObjects
	{
		All,
		Volume,
		Children
	}
}
