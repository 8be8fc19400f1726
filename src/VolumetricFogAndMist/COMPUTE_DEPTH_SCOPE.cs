/*
 * Three depth-compute scope choices; OnlyTreeBillboards has value zero, the default.
 */
using UnityEngine;

namespace VolumetricFogAndMist
{
	public enum COMPUTE_DEPTH_SCOPE
	{
		OnlyTreeBillboards,
		EverythingInLayer,
		TreeBillboardsAndTransparentObjects
	}
}
