/*
 * Internal thread states Running, Stopping and Stopped; Running is the zero default.
 */
using UnityEngine;

namespace FoW
{
	internal enum FogOfWarThreadState
	{
		Running,
		Stopping,
		Stopped
	}
}
