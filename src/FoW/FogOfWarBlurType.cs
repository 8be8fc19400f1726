/*
 * Blur choices Gaussian3, Gaussian5 or Antialias; Gaussian3 is the zero default.
 */
using UnityEngine;

namespace FoW
{
	public enum FogOfWarBlurType
	{
		Gaussian3,
		Gaussian5,
		Antialias
	}
}
