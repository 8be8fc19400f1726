/*
 * Maps numeric object ids to their ObjectIdComponent, hands out new ids, and saves and reloads the
 * registered objects of a level. Saving passes each object to PersistenceService.SaveGameObject.
 * Loading restores registered objects in place when the save has their id, destroys those it lacks
 * except the terrain object, and creates the remaining saved objects from their catalog prefab.
 * Only after all of that does it send OnRestore to each restored or created object. The next-id
 * counter is a persisted field, so numbering continues after a load.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.Components;

namespace Assets.Scripts.Service
{
  [DisallowMultipleComponent]
  public class ObjectManager : MonoBehaviour, IPersistable, IService
  {
    /// <summary>
    /// 0 is reserved as the invalid id and -1 as the terrain id. Generated ids start at 1 and rise
    /// by one per call, so fresh ids stay clear of both.
    /// </summary>
    public const long kInvalidObjectId = 0;
    public const long kTerrainObjectId = -1;

    // We must start at 1; 0 = InvalidObjectId
    [PersistedField]
    private long m_NextInstancedObjectId = 1;

    private Dictionary<long, ObjectIdComponent> mObjects = new Dictionary<long, ObjectIdComponent>();
    private bool mLogInvalidRegisters = true;

    public ObjectManager()
    {
    }

    public long GetNextInstancedObjectId()
    {
      // This is a post-increment: the first call returns 1 and leaves the counter at 2.
      return m_NextInstancedObjectId++;
    }

    // IService Methods
    public void ServiceInit()
    {
    }

    public void ServiceStart()
    {
    }

    public void SetLogInvalidRegisters(bool shouldLog)
    {
      mLogInvalidRegisters = shouldLog;
    }

    public bool RegisterObject(ObjectIdComponent comp)
    {
      // Registering the same component again is accepted. A different component under an id
      // already in use is refused, and the existing entry stays.
      if (mObjects.ContainsKey(comp.Id) &&
          mObjects[comp.Id] != comp)
      {
        // The flag only silences the error; the register is still refused.
        if (mLogInvalidRegisters)
        {
          Debug.LogError("ObjectIdComp " + comp + 
            " attempting to register in ObjectManager even though " + 
            mObjects[comp.Id] + " is already registered with the same id:" + comp.Id);
        }

        return false;
      }

      mObjects[comp.Id] = comp;
      return true;
    }

    public void UnregisterObject(long objectId)
    {
      mObjects.Remove(objectId);
    }

    public GameObject GetObject(long objectId)
    {
      ObjectIdComponent objectIdComp = null;
      if (mObjects.TryGetValue(objectId, out objectIdComp))
      {
        return objectIdComp.gameObject;
      }

      return null;
    }

    // IPersistable interface
    public void Save(LevelSaveData data)
    {
      foreach (ObjectIdComponent objectIdComp in mObjects.Values)
      {
        GameObject objectToSave = objectIdComp.gameObject;
        SerializedGameObject serializedObj = PersistenceService.SaveGameObject(objectIdComp.Id, objectToSave);
        // Objects whose save returns null, such as those carrying NotPersistedComponent, are left
        // out of the data.
        if (serializedObj != null)
        {
          data.AllGameObjects.Add(serializedObj);
        }
      }
    }

    public void Load(LevelSaveData saveData)
    {
      // Seeding the set with every registered id means the second loop never spawns a copy of an
      // object that already exists here, whether it is restored or about to be destroyed.
      var usedSerializedGameObjects = new HashSet<long>(mObjects.Keys);
      var objectsToDestroy = new List<GameObject>();
      var objectsToRunRestore = new List<GameObject>();
      foreach (ObjectIdComponent existingObjIdComp in mObjects.Values)
      {
        long objectId = existingObjIdComp.Id;
        // GetGameObject relies on saveData.OnLoad having built its id map first.
        SerializedGameObject serializedObject = saveData.GetGameObject(objectId);
        if (serializedObject != null)
        {
          PersistenceService.RestoreGameObject(existingObjIdComp.gameObject, serializedObject);
          usedSerializedGameObjects.Add(objectId);
          objectsToRunRestore.Add(existingObjIdComp.gameObject);
        }
        else if (objectId != kTerrainObjectId)
        {
          // Registered objects with no saved entry are removed, but the terrain object stays even
          // when it is absent from the save.
          objectsToDestroy.Add(existingObjIdComp.gameObject);
        }
      }

      foreach (SerializedGameObject serializedObject in saveData.AllGameObjects)
      {
        if (usedSerializedGameObjects.Contains(serializedObject.Id))
        {
          continue;
        }

        if (string.IsNullOrEmpty(serializedObject.PrefabPath))
        {
          Debug.LogWarning("could not load " + serializedObject.DebugName + " because its prefab path was null");
          continue;
        }

        GameObject actualPrefab = ResourceDB.GetPrefab(serializedObject.PrefabPath);
        if (actualPrefab == null)
        {
          Debug.LogWarning("could not load " + serializedObject.DebugName + " because its prefab path is not in the DB : " + serializedObject.PrefabPath);
          continue;
        }

        // A prefab found in the database is expected to carry CatalogData, which creates the new
        // instance.
        Components.Catalog.CatalogData catalogData = actualPrefab.GetComponent<Components.Catalog.CatalogData>();

        // instantiate it
        var newGameObj = catalogData.CreateNewObject(false);

        // roll back to where it should be.
        newGameObj.transform.position = Vector3.zero;
        // This reset transform is overwritten by the saved position and rotation when
        // RestoreGameObject runs next.
        newGameObj.transform.rotation = Quaternion.identity;

        PersistenceService.RestoreGameObject(newGameObj, serializedObject);
        objectsToRunRestore.Add(newGameObj);

        // make it active
        newGameObj.SetActive(true);
      }

      // safe destroy the objects that we didn't find
      {
        // Destruction is deferred until both passes over the data have finished.
        int objectCount = objectsToDestroy.Count;
        for (int i = 0; i < objectCount; ++i)
        {
          Utils.DestroyObjectSafe(objectsToDestroy[i]);
        }
      }

      {
        int objectCount = objectsToRunRestore.Count;
        for (int i = 0; i < objectCount; ++i)
        {
          // OnRestore goes out only after every object has been restored, created or destroyed, so
          // a handler can look up other loaded objects. DontRequireReceiver skips objects that
          // lack the method without an error.
          objectsToRunRestore[i].SendMessage("OnRestore", SendMessageOptions.DontRequireReceiver);
        }
      }
    }
  }
}
