/*
 * Single callback, OnLevelLoaded, for implementers to act on once a level loads.
 */
using UnityEngine;

namespace Assets.Scripts.Service.Persistence
{
	public interface ILevelLoadedListener
	{
		void OnLevelLoaded();
	}
}
