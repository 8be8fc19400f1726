/*
 * Shape kinds Circle, Box and Texture; Circle, value zero, is the default.
 */
using UnityEngine;

namespace FoW
{
	public enum FogOfWarShapeType
	{
		Circle,
		Box,
		Texture
	}
}
