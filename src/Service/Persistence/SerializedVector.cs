/*
 * Holds a Vector3's x, y and z as plain float fields in a serializable class. SetVector copies
 * them in, and GetUnityVector returns a new Vector3 built from them.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Service.Persistence
{
  [Serializable]
  public class SerializedVector
  {
    public float X = 0.0f;
    public float Y = 0.0f;
    public float Z = 0.0f;

    public SerializedVector()
    {
    }

    public SerializedVector(Vector3 unityVector)
    {
      SetVector(unityVector);
    }

    public void SetVector(Vector3 unityVector)
    {
      X = unityVector.x;
      Y = unityVector.y;
      Z = unityVector.z;
    }

    public Vector3 GetUnityVector()
    {
      return new Vector3(X, Y, Z);
    }
  }
}
