/*
 * Selects a coordinate plane, XY, YZ or XZ; XY is the zero default.
 */
using UnityEngine;

namespace FoW
{
	public enum FogOfWarPlane
	{
		XY,
		YZ,
		XZ
	}
}
