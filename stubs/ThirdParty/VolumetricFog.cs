// Stand-in for the "Volumetric Fog & Mist" asset: holds the fog-of-war data it is given, draws nothing.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public class VolumetricFog : MonoBehaviour
    {
        public Color32[] fogOfWarTextureData { get; set; }
    }
}
