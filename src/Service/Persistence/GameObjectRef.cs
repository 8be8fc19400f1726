/*
 * Holds an object's numeric id instead of the object itself. Get resolves the id through the
 * object manager on every call and returns null when nothing is registered under it.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.Service.Persistence
{
  [Serializable]
  public class GameObjectRef
  {
    public GameObjectRef(GameObject obj)
      : this(Utils.GetObjectId(obj))
    {

    }

    public GameObjectRef(long objectId)
    {
      mObjectId = objectId;
    }

    // Public Methods
    public GameObject Get()
    {
      return Services.ObjectManager.GetObject(mObjectId);
    }

    // Member Vars
    private long mObjectId;
  }
}
