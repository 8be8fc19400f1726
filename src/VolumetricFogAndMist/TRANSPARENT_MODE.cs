/*
 * Transparent mode choice None or Blend; None is the zero default.
 */
namespace VolumetricFogAndMist
{
	public enum TRANSPARENT_MODE
	{
		None,
		Blend
	}
}
