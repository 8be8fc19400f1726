/*
 * Three choices AutoDetectInEditor, ForcedOn and ForcedOff; AutoDetectInEditor is the zero
 * default.
 */
namespace VolumetricFogAndMist
{
	public enum SPSR_BEHAVIOUR
	{
		AutoDetectInEditor,
		ForcedOn,
		ForcedOff
	}
}
