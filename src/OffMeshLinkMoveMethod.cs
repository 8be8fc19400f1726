/*
 * Move method choices for off-mesh links; Teleport is the zero default.
 */
using UnityEngine;

public enum OffMeshLinkMoveMethod
{
	Teleport,
	NormalSpeed,
	Parabola,
	Curve
}
