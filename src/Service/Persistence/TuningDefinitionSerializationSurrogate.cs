/*
 * Serializes a tuning definition as its asset path plus its assembly-qualified type name rather
 * than its fields. On deserialization it loads the prefab at that path and returns that prefab's
 * own component of that type. A missing prefab or component yields null. An exception, such as one
 * from an unresolvable type name, is logged and also yields null. An empty asset path is logged
 * but still written.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace Assets.Scripts.Service.Persistence
{
  public class TuningDefinitionSerializationSurrogate : ISerializationSurrogate
  {
    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
    {
      ITuningDefinition tuningDef = (ITuningDefinition) obj;

      string assetPath = tuningDef.GetAssetPath();
      if (string.IsNullOrEmpty(assetPath))
      {
        Debug.LogError("Could not get assetpath for object " + obj);
      }

      info.AddValue("AssetPath", tuningDef.GetAssetPath());
      info.AddValue("Type", obj.GetType().AssemblyQualifiedName);
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
      string assetPath = info.GetString("AssetPath");

      try
      {
        Type type = Type.GetType(info.GetString("Type"), true, true);
        GameObject actualPrefab = ResourceDB.GetPrefab(assetPath);
        if (actualPrefab != null)
        {
          Component comp = actualPrefab.GetComponent(type);
          if (comp != null)
          {
            return comp;
          }
        }
      }
      catch (Exception e)
      {
        Debug.LogError("Unable to restore object due to exception " + e);
      }

      return null;
    }
  }
}
