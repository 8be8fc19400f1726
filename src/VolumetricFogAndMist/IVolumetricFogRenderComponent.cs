/*
 * Internal contract: a settable VolumetricFog reference plus a DestroySelf call.
 */
namespace VolumetricFogAndMist
{
	internal interface IVolumetricFogRenderComponent
	{
		VolumetricFog fog { get; set; }

		void DestroySelf();
	}
}
