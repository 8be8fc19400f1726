/*
 * Connects a fog-of-war calculator to a volumetric fog renderer: position queries go straight to
 * the calculator, and every frame the calculator's rendered fog texture is copied as pixel data
 * into the renderer.
 */
using Assets.Scripts.Service.Persistence;
using static Assets.Scripts.Service.Utils;
using UnityEngine;

namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class FogOfWarService : MonoBehaviour, IService, IPersistable
    {
        [SerializeField]
        private VolumetricFogAndMist.VolumetricFog m_FogRenderer;
        [SerializeField]
        private FoW.FogOfWar m_FogOfWarCalculator;
        private Texture2D mConversionTexture = null;

        public void ServiceInit()
        {
        }

        public void ServiceStart()
        {
        }

        public byte GetFogValue(Vector3 position)
        {
            return m_FogOfWarCalculator.GetFogValue(position);
        }

        public bool IsInCompleteFog(Vector3 position)
        {
            return m_FogOfWarCalculator.IsInCompleteFog(position);
        }


        private void Update()
        {
            if (m_FogOfWarCalculator.fogTexture == null)
            {
                // nothing to render
                return;
            }

            // Created once, at the size of the calculator's fog texture, and handed to the
            // calculator as its rendered texture; DontSave keeps it out of scenes and assets, and
            // clamp wrapping stops edge pixels from repeating across borders.
            if (mConversionTexture == null)
            {
                mConversionTexture = new Texture2D(m_FogOfWarCalculator.fogTexture.width, m_FogOfWarCalculator.fogTexture.height, TextureFormat.ARGB32, false);
                mConversionTexture.hideFlags = HideFlags.DontSave;
                mConversionTexture.filterMode = FilterMode.Bilinear;
                mConversionTexture.wrapMode = TextureWrapMode.Clamp;

                m_FogOfWarCalculator.RenderedFogTexture = mConversionTexture;
            }

            m_FogRenderer.fogOfWarTextureData = m_FogOfWarCalculator.RenderedFogTexture.GetPixels32();
        }
    }
}
