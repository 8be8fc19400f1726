/*
 * Sphere is 1 and Box is 2, so no member has value zero.
 */
namespace VolumetricFogAndMist
{
	public enum FOG_AREA_TOPOLOGY
	{
		Sphere = 1,
		Box = 2
	}
}
