/*
 * UI state kinds; UNKNOWN is zero, with IN_WORLD and IN_BUILD following.
 */
using UnityEngine;

namespace Assets.Scripts.UI.StateMachine
{
	public enum StateType
	{
		UNKNOWN,
		IN_WORLD,
		IN_BUILD
	}
}
