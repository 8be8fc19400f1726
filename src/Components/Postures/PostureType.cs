/*
 * Posture kinds; NONE, value zero, is the default, followed by STANDING and others.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Postures
{
	public enum PostureType
	{
		NONE,
		STANDING,
		CARRYING_OBJECT,
		LYING_IN_BED,
		SITTING_IN_CHAIR
	}
}
