// Stand-in for the "Fog of War" asset (namespace FoW): the map starts in complete fog; each update
// clears the texels within the radius of every enabled FogOfWarUnit, and what was uncovered stays
// uncovered. It keeps the fog texture and renders it into the texture it is handed.
using UnityEngine;

namespace FoW
{
    public class FogOfWar : MonoBehaviour
    {
        private static readonly Color32 kComplete = new Color32(0, 0, 0, 255);
        private static readonly Color32 kClear = new Color32(0, 0, 0, 0);

        // The square of the x,z plane the fog texture covers, centred on mapOffset.
        public int mapResolution = 128;
        public float mapSize = 128f;
        public Vector2 mapOffset;

        public Texture2D fogTexture { get; private set; }

        public Texture2D RenderedFogTexture { get; set; }

        // The fog values as the texture holds them.
        private Color32[] mFog;

        private void Awake()
        {
            fogTexture = new Texture2D(mapResolution, mapResolution);
            mFog = fogTexture.GetPixels32();
            System.Array.Fill(mFog, kComplete);
            fogTexture.SetPixels32(mFog);
        }

        // Uncovers the fog around the units, then renders it into the texture it was handed, as
        // the asset does each frame.
        private void Update()
        {
            foreach (FogOfWarUnit unit in FindObjectsOfType<FogOfWarUnit>())
            {
                if (!unit.enabled)
                {
                    continue;
                }
                Vector3 position = unit.transform.position;
                for (int y = Texel(position.z - unit.radius, mapOffset.y); y <= Texel(position.z + unit.radius, mapOffset.y); y++)
                {
                    for (int x = Texel(position.x - unit.radius, mapOffset.x); x <= Texel(position.x + unit.radius, mapOffset.x); x++)
                    {
                        // From the unit to the texel's centre.
                        float dx = ((x + 0.5f) / mapResolution - 0.5f) * mapSize + mapOffset.x - position.x;
                        float dz = ((y + 0.5f) / mapResolution - 0.5f) * mapSize + mapOffset.y - position.z;
                        if (dx * dx + dz * dz <= unit.radius * unit.radius)
                        {
                            mFog[y * mapResolution + x] = kClear;
                        }
                    }
                }
            }
            fogTexture.SetPixels32(mFog);
            RenderedFogTexture?.SetPixels32(mFog);
        }

        // The texel row or column of a world coordinate, clamped to the texture.
        private int Texel(float coordinate, float offset)
        {
            return Mathf.Clamp(Mathf.FloorToInt(((coordinate - offset) / mapSize + 0.5f) * mapResolution), 0, mapResolution - 1);
        }

        // The fog value (0 clear, 255 complete fog) is the alpha of the texel under the position.
        public byte GetFogValue(Vector3 position)
        {
            if (mFog == null)
            {
                return 0;
            }

            return mFog[Texel(position.z, mapOffset.y) * mapResolution + Texel(position.x, mapOffset.x)].a;
        }

        public bool IsInCompleteFog(Vector3 position)
        {
            return GetFogValue(position) == 255;
        }
    }

    // Stand-in for the asset's unit: a component that uncovers the fog within its radius.
    public class FogOfWarUnit : MonoBehaviour
    {
        public float radius = 10f;
    }
}
