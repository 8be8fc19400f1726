/*
 * Saves and restores a level. On init it indexes the scene's PersistableObjectParent objects by
 * type, takes this level's save data from GlobalGameData, and restores the persisted fields on the
 * services object it sits on. On start it passes the same data to ObjectManager to restore or
 * spawn saved objects. On its first Update it calls CallStart on every parent, so level-loaded
 * listeners run after Start. Saving mirrors this: each object is stored as its transform plus the
 * PersistedField fields of its IPersistable components, keyed by component type name.
 */
using UnityEngine;
using System;
using Assets.Scripts.Service.Persistence;
using UnityEngine.AI;

namespace Assets.Scripts.Service
{
  public class PersistenceService : MonoBehaviour, IService
  {
    /// <summary>
    /// Set on the first Update so the CallStart pass runs once.
    /// </summary>
    private bool mUpdated;
    /// <summary>
    /// Non-null when a save for this level was found and its service data restored without an
    /// exception; IsRestore reports this.
    /// </summary>
    private LevelSaveData mLoadedData;
    private System.Collections.Generic.Dictionary<PersistableParentType, PersistableObjectParent> mParentTypeToParentMapping;

    public string LevelName 
    {
      get { return gameObject.scene.name; }
    }

    public bool IsRestore 
    { 
      get { return mLoadedData != null; } 
    }

    public PersistenceService()
    {
    }

    /// <summary>
    /// These flags select instance fields of any visibility. Type.GetFields with them does not
    /// return private fields declared in base classes, so a persisted private field must be
    /// declared on the component's own type.
    /// </summary>
    private static System.Reflection.BindingFlags sSavedFieldsBindingFlags = System.Reflection.BindingFlags.NonPublic |
                                                                             System.Reflection.BindingFlags.Public |
                                                                             System.Reflection.BindingFlags.Instance;

    public void ServiceInit()
    {
      mParentTypeToParentMapping = new System.Collections.Generic.Dictionary<PersistableParentType, PersistableObjectParent>();
      PersistableObjectParent[] parents = GameObject.FindObjectsOfType<PersistableObjectParent>();
      int numParents = parents.Length;
      for (int i = 0; i < numParents; i++)
      {
        // When two parents share a ParentType, the last one found wins.
        mParentTypeToParentMapping[parents[i].ParentType] = parents[i];
      }

      mLoadedData = GlobalGameData.Instance.GetLevelSaveData(LevelName);
      TryLoadLevel();
    }

    public void ServiceStart()
    {
      if (mLoadedData != null)
      {
        try
        {
          // This runs in the start phase, after TryLoadLevel has already restored the services
          // object during init.
          Services.ObjectManager.Load(mLoadedData);
        }
        catch (Exception e)
        {
          Debug.LogError("Exception while loading game object data: " + e);
        }
      }
    }

    private void Update()
    {
      //this is here to line up with how Persistable things used to actually work,
      //and that is all Start funcs happen before all ILevelLoaded functions
      if (!mUpdated)
      {
        mUpdated = true;
        // The parents are searched again here rather than taken from the init-time map, so every
        // parent is visited even when several share a type.
        PersistableObjectParent[] parents = GameObject.FindObjectsOfType<PersistableObjectParent>();
        int numParents = parents.Length;
        for (int i = 0; i < numParents; i++)
        {
          parents[i].CallStart();
        }
      }
    }

    public LevelSaveData GetLevelSaveData()
    {
      LevelSaveData data = null;
      try
      {
        data = new LevelSaveData();
        data.LevelName = LevelName;
        // The services object is saved under the terrain id, -1, which also keeps the
        // missing-catalog warning in SaveGameObject from firing for it.
        data.ServicesData = SaveGameObject(ObjectManager.kTerrainObjectId, gameObject);
        Services.ObjectManager.Save(data);
      }
      catch (Exception e)
      {
        Debug.LogError("Exception while trying to generate save game data: " + e);
        // Any exception discards the partial data, and the method returns null.
        data = null;
      }

      return data;
    }

    public void TryLoadLevel()
    {
      if (mLoadedData != null)
      {
        try
        {
          // This restores the IPersistable components on this same object, which the
          // RequireComponent list on ServiceInitScript places here, such as ObjectManager's id
          // counter.
          RestoreGameObject(gameObject, mLoadedData.ServicesData); 
        }
        catch (Exception e)
        {
          Debug.LogError("Exception while loading service data: " + e);
          // Clearing the data makes ServiceStart skip object loading and makes IsRestore report
          // false, so objects are left as the scene has them.
          mLoadedData = null;
        }
      }
    }

    public static SerializedGameObject SaveGameObject(long id, GameObject objectToSave)
    {
      // An object marked NotPersistedComponent produces no entry, so callers must handle a null
      // result.
      if (objectToSave.GetComponent<NotPersistedComponent>() != null)
      {
        return null;
      }

      var serializedObject = new SerializedGameObject();
      serializedObject.DebugName = objectToSave.name;
      serializedObject.Id = id;

      serializedObject.Position = new SerializedVector(objectToSave.transform.position);
      // Rotation is stored as Euler angles and written back through eulerAngles on restore.
      serializedObject.Rotation = new SerializedVector(objectToSave.transform.eulerAngles);

      Components.Catalog.CatalogData catalogData = Services.Catalog.GetCatalog(objectToSave);
      if (catalogData != null)
      {
        serializedObject.PrefabPath = catalogData.GetAssetPath();
        if (string.IsNullOrEmpty(serializedObject.PrefabPath))
        {
          Debug.LogError("null prefab path for object " + objectToSave.name, objectToSave);
        }
      }
      else if (serializedObject.Id > 0)
      {
        Debug.LogWarning("Attempting to save an object not already present in the level data that doesn't have a catalog. " +
                         "We won't know how to spawn this object on load. " + objectToSave.name, objectToSave);
      }

      IPersistable[] persistableComponents = objectToSave.GetComponents<IPersistable>();
      if (persistableComponents.Length > 0)
      {
        foreach (IPersistable persistable in persistableComponents)
        {
          ISaveListener saveListener = persistable as ISaveListener;
          if (saveListener != null)
          {
            // OnBeforeSave runs before the fields are read, so any value it sets is the one saved.
            saveListener.OnBeforeSave();
          }

          var serializedComp = new SerializedComponent();
          var type = persistable.GetType();
          // The full type name is the key RestoreGameObject uses to match data back to a
          // component, so renaming or moving the type leaves its saved data unmatched.
          serializedComp.Identifier = type.ToString();

          var fields = new System.Collections.Generic.List<System.Reflection.FieldInfo>(type.GetFields(sSavedFieldsBindingFlags));
          // Only fields carrying PersistedField are kept. Each is recorded by name through the
          // two-argument FieldNamePair constructor, which marks it GENERIC_SERIALIZABLE.
          fields = fields.FindAll((p) => p.GetCustomAttributes(typeof(PersistedFieldAttribute), true).Length > 0);

          foreach (System.Reflection.FieldInfo fieldInfo in fields)
          {
            var idPair = new FieldNamePair(fieldInfo.Name, fieldInfo.GetValue(persistable));
            serializedComp.SavedFields.Add(idPair);
          }

          serializedObject.Components.Add(serializedComp);
        }
      }

      return serializedObject;
    }

    public static void RestoreGameObject(GameObject objToRestore, SerializedGameObject savedData)
    {
      NavMeshAgent navMeshAgent = objToRestore.GetComponent<NavMeshAgent>();
      bool navMeshAgentWasEnabled = false;
      if (navMeshAgent != null)
      {
        navMeshAgentWasEnabled = navMeshAgent.enabled;
        // An enabled agent drives the transform itself, so it is switched off while position and
        // rotation are written, then returned to its earlier enabled state.
        navMeshAgent.enabled = false;
      }

      objToRestore.transform.position = savedData.Position.GetUnityVector();
      objToRestore.transform.eulerAngles = savedData.Rotation.GetUnityVector();

      IPersistable[] persistedComponents = objToRestore.GetComponents<IPersistable>();
      foreach (IPersistable persistedComp in persistedComponents)
      {
        Type type = persistedComp.GetType();
        string identifier = type.ToString();
        // A component with no saved entry keeps its current values. So does a saved field whose
        // name no longer matches a field on the type.
        SerializedComponent savedComponent = savedData.GetComponent(identifier);
        if (savedComponent != null)
        {
          foreach (FieldNamePair savedField in savedComponent.SavedFields)
          {
            var fieldInfo = type.GetField(savedField.FieldName, sSavedFieldsBindingFlags);
            if (fieldInfo != null)
            {
              // Only GENERIC_SERIALIZABLE data is assigned; any other field type is logged and
              // left unset.
              switch (savedField.Type)
              {
                case FieldNamePair.FieldType.GENERIC_SERIALIZABLE:
                  {
                    fieldInfo.SetValue(persistedComp, savedField.Data);
                  }
                  break;
                default:
                  {
                    Debug.Log("Unsupposed fieldnamepair field type " + savedField.Type);
                  }
                  break;
              }
            }
          }
        }
      }

      if (navMeshAgent != null)
      {
        navMeshAgent.enabled = navMeshAgentWasEnabled;
      }
    }

    public Transform GetDefaultPersistenceParent(GameObject obj)
    {
      Components.Catalog.CatalogData catalog = Services.Catalog.GetCatalog(obj);
      if (catalog != null)
      {
        // Objects without catalog data fall back to the UNSPECIFIED parent.
        return GetDefaultPersistenceParent(catalog.DefaultParentType);
      }

      // if it doesn't have catalog data, defer to the unspecified group
      return GetDefaultPersistenceParent(PersistableParentType.UNSPECIFIED);
    }

    public Transform GetDefaultPersistenceParent(PersistableParentType persistType)
    {
      PersistableObjectParent parent = null;
      if(mParentTypeToParentMapping.TryGetValue(persistType, out parent))
      {
        // The null check also treats a destroyed parent as missing. In either case the warning is
        // logged and null is returned.
        if(parent != null)
        {
          return parent.transform;
        }
      }

      Debug.LogWarning("Unable to find a persist parent of type " + persistType.ToString() + " in the scene! all objects of this type will not get IStart called on them.");
      return null;
    }
  }
}
