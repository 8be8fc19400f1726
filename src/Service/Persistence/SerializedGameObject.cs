/*
 * Saved form of one game object: its id, prefab path, debug name, position, rotation and
 * per-component field data. GetComponent builds a lookup from type name to component data the
 * first time it is called. That map is not serialized and is built only once, so Components must
 * be complete before the first lookup. Duplicate identifiers keep the later entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Service.Persistence
{
  [Serializable]
  public class SerializedGameObject
  {
    public long Id;
    public string PrefabPath;
    public string DebugName;

    public SerializedVector Position;
    public SerializedVector Rotation;

    public List<SerializedComponent> Components = new List<SerializedComponent>();

    [NonSerialized]
    private Dictionary<string, SerializedComponent> mComponentNameToDataMap;

    private void CreateComponentMap()
    {
      mComponentNameToDataMap = new Dictionary<string, SerializedComponent>();
      foreach (var component in Components)
      {
        mComponentNameToDataMap[component.Identifier] = component;
      }
    }

    public SerializedComponent GetComponent(string typeIdentifier)
    {
      if (mComponentNameToDataMap == null)
      {
        CreateComponentMap();
      }

      SerializedComponent data;
      if (mComponentNameToDataMap.TryGetValue(typeIdentifier, out data))
      {
        return data;
      }

      return null;
    }
  }
}
