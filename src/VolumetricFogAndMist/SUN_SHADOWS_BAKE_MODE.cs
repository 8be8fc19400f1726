/*
 * Bake mode choices Realtime or Discrete; Realtime is the zero default.
 */
namespace VolumetricFogAndMist
{
	public enum SUN_SHADOWS_BAKE_MODE
	{
		Realtime,
		Discrete
	}
}
