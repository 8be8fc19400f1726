/*
 * Sorting mode choices with explicit values 0, 1 and 2; DistanceToCamera is default.
 */
namespace VolumetricFogAndMist
{
	public enum FOG_AREA_SORTING_MODE
	{
		DistanceToCamera = 0,
		Altitude = 1,
		Fixed = 2
	}
}
