using System;
using System.Runtime.Serialization;

namespace Assets.Scripts.Service.Persistence
{
  /// <summary>
  /// Lets a save file read from disk name only the types a save is made of: the game's own,
  /// primitives, strings, and the generic collections of those. Any other type stops the load.
  /// </summary>
  public class SaveGameSerializationBinder : SerializationBinder
  {
    public override Type BindToType(string assemblyName, string typeName)
    {
      Type type = Type.GetType(typeName + ", " + assemblyName, false);
      if (type == null || !IsSaveType(type))
      {
        throw new SerializationException("A save game may not hold the type " + typeName);
      }

      return type;
    }

    private static bool IsSaveType(Type type)
    {
      if (type.IsArray)
      {
        return IsSaveType(type.GetElementType());
      }

      if (type.IsGenericType && !type.IsGenericTypeDefinition)
      {
        foreach (Type argument in type.GetGenericArguments())
        {
          if (!IsSaveType(argument))
          {
            return false;
          }
        }

        return IsSaveType(type.GetGenericTypeDefinition());
      }

      return type.Assembly == typeof(SaveGameSerializationBinder).Assembly || type.IsPrimitive || type == typeof(string)
        || (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic");
    }
  }
}
