/*
 * Follow mode choice: full XYZ, or restricted to the XZ plane.
 */
namespace VolumetricFogAndMist
{
	public enum FOG_AREA_FOLLOW_MODE
	{
		FullXYZ,
		RestrictToXZPlane
	}
}
