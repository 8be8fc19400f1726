// Stand-in for Unity: src imports these namespaces but uses nothing in them; a namespace exists only through a type.
namespace UnityEngine.Assertions
{
    internal static class AssertionsNamespace
    {
    }
}

namespace UnityEngine.Profiling
{
    internal static class ProfilingNamespace
    {
    }
}

namespace UnityEngine.Tilemaps
{
    internal static class TilemapsNamespace
    {
    }
}
