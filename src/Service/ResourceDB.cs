using System.Collections.Generic;
using Assets.Scripts.Components.Tuning;
using UnityEngine;

namespace Assets.Scripts.Service
{
    /// <summary>
    /// Finds prefab assets by the name in their ResourceDBNameComponent.
    /// </summary>
    public static class ResourceDB
    {
        private static Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Indexes every prefab asset under a Resources folder whose root carries a named
        /// ResourceDBNameComponent.
        /// </summary>
        public static void Initialize()
        {
            mPrefabs.Clear();
            foreach (GameObject prefab in Resources.LoadAll<GameObject>(""))
            {
                var resourceName = prefab.GetComponent<ResourceDBNameComponent>();
                if (resourceName != null && !string.IsNullOrEmpty(resourceName.ResourceName))
                {
                    mPrefabs[resourceName.ResourceName] = prefab;
                }
            }
        }

        /// <summary>
        /// Null for an unknown or missing name.
        /// </summary>
        public static GameObject GetPrefab(string path)
        {
            GameObject prefab;
            if (path != null && mPrefabs.TryGetValue(path, out prefab))
            {
                return prefab;
            }
            return null;
        }
    }
}
