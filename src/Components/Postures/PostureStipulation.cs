/*
 * Either no stipulation or IS_TARGET; NONE is the zero default.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Postures
{
	public enum PostureStipulation
	{
		NONE,
		IS_TARGET
	}
}
