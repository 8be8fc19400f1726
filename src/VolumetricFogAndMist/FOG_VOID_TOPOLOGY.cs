/*
 * Sphere is 0 and Box 1, unlike FOG_AREA_TOPOLOGY's values 1 and 2.
 */
namespace VolumetricFogAndMist
{
	public enum FOG_VOID_TOPOLOGY
	{
		Sphere,
		Box
	}
}
