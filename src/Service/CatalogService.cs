/*
 * Resolves the CatalogData describing a game object and caches the result per instance id. The
 * lookup prefers a CatalogReferenceComponent on the object and falls back to a CatalogData
 * directly on it. Comparing two objects' catalogs, fetching a component from the catalog object,
 * and loading a catalog from a prefab path all build on this lookup.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using UnityEngine;

namespace Assets.Scripts.Service
{
	[DisallowMultipleComponent]
	public class CatalogService : MonoBehaviour, IService
	{
		/// <summary>
		/// Keyed by GetInstanceID. Null results are cached as well, and this class removes no
		/// entries, so an object keeps its first answer.
		/// </summary>
		private Dictionary<int, CatalogData> mCatalogCache = new Dictionary<int, CatalogData>();

		public void ServiceInit()
		{
		}

		public void ServiceStart()
		{
		}

		/// <summary>
		/// Same lookup as GetCatalog, but it neither reads nor fills the cache.
		/// </summary>
		public static CatalogData GetCatalogNoCache(GameObject obj)
		{
			var catalogReferenceComponent = obj.GetComponent<CatalogReferenceComponent>();
			if (catalogReferenceComponent != null)
			{
				return catalogReferenceComponent.Catalog;
			}
			return obj.GetComponent<CatalogData>();
		}

		public CatalogData GetCatalog(GameObject obj)
		{
			CatalogData retval = null;

			var id = obj.GetInstanceID();

			if (!mCatalogCache.TryGetValue(id, out retval))
			{
				var catalogReferenceComponent = obj.GetComponent<CatalogReferenceComponent>();
				if (catalogReferenceComponent != null)
				{
					retval = catalogReferenceComponent.Catalog;
				}
				else
				{
					retval = obj.GetComponent<CatalogData>();
				}

				mCatalogCache[id] = retval;
			}

			return retval;
		}

		public bool AreSameCanonically(GameObject a, GameObject b)
		{
			var aCatalog = GetCatalog(a);
			var bCatalog = GetCatalog(b);

			// Two objects without a catalog also compare equal, since both resolve to null.
			return aCatalog == bCatalog;
		}

		public T GetCatalogComponent<T>(GameObject obj) 
		{
			var catalogObject = GetCatalog(obj);
			if (catalogObject != null)
			{
				return catalogObject.GetComponent<T>();
			}
			// Objects without a catalog yield the default of T, for example null for component
			// types.
			return default(T);
		}

		public CatalogData GetCatalogFromPath(string catalogPrefabPath)
		{
			var catalogObj = ResourceDB.GetPrefab(catalogPrefabPath);
			if (catalogObj == null)
			{
				Debug.LogWarning("Unable to back convert to find catalog object for path " + catalogPrefabPath);
				return null;
			}
			return catalogObj.GetComponent<CatalogData>();
		}
	}
}
