// Stand-in for Unity: the rendering enum src names.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On = 1,
        ShadowsOnly = 3
    }
}
