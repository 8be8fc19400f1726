/*
 * Physics mode choice None, Physics2D or Physics3D; None is the default.
 */
using UnityEngine;

namespace FoW
{
	public enum FogOfWarPhysics
	{
		None,
		Physics2D,
		Physics3D
	}
}
