/*
 * Serializable snapshot of one level: its name, the services object's data and the saved game
 * objects. The id lookup map is not serialized, so OnLoad must run after deserialization and
 * before GetGameObject. If two entries share an id, the later one wins.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Service.Persistence
{
  [Serializable]
  public class LevelSaveData
  {
    public string LevelName;
    public List<SerializedGameObject> AllGameObjects = new List<SerializedGameObject>();
    public SerializedGameObject ServicesData;

    [NonSerialized]
    private Dictionary<long, SerializedGameObject> mIdToGameObjectMap;

    public SerializedGameObject GetGameObject(long id)
    {
      SerializedGameObject obj = null;
      if (mIdToGameObjectMap.TryGetValue(id, out obj))
      {
        return obj;
      }

      return null;
    }

    public void OnLoad()
    {
      mIdToGameObjectMap = new Dictionary<long, SerializedGameObject>();
      foreach (SerializedGameObject serializedObject in AllGameObjects)
      {
        mIdToGameObjectMap[serializedObject.Id] = serializedObject;
      }
    }
  }
}
