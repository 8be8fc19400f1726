// Stand-in for Unity: Resources. Every prefab asset counts as lying in a Resources folder.
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Host.PrefabAssets.OfType<T>().ToArray();
        }
    }
}
