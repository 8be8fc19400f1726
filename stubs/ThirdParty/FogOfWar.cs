// Stand-in for the "Fog of War" asset (namespace FoW): keeps a fog texture and renders it into the
// texture it is handed; nothing in the project reveals or covers fog, so it stays clear.
using UnityEngine;

namespace FoW
{
    public class FogOfWar : MonoBehaviour
    {
        // The square of the x,z plane the fog texture covers, centred on mapOffset.
        public int mapResolution = 128;
        public float mapSize = 128f;
        public Vector2 mapOffset;

        public Texture2D fogTexture { get; private set; }

        public Texture2D RenderedFogTexture { get; set; }

        private void Awake()
        {
            // A new texture is clear: fog value 0 everywhere.
            fogTexture = new Texture2D(mapResolution, mapResolution);
        }

        // Renders the fog into the texture it was handed, as the asset does each frame.
        private void Update()
        {
            RenderedFogTexture?.SetPixels32(fogTexture.GetPixels32());
        }

        // The fog value (0 clear, 255 complete fog) is the alpha of the texel under the position.
        public byte GetFogValue(Vector3 position)
        {
            if (fogTexture == null)
            {
                return 0;
            }

            int width = fogTexture.width;
            int height = fogTexture.height;
            int x = Mathf.Clamp(Mathf.FloorToInt(((position.x - mapOffset.x) / mapSize + 0.5f) * width), 0, width - 1);
            int y = Mathf.Clamp(Mathf.FloorToInt(((position.z - mapOffset.y) / mapSize + 0.5f) * height), 0, height - 1);
            return fogTexture.GetPixels32()[y * width + x].a;
        }

        public bool IsInCompleteFog(Vector3 position)
        {
            return GetFogValue(position) == 255;
        }
    }
}
