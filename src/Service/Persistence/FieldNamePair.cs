using System;

namespace Assets.Scripts.Service.Persistence
{
  //this class exists so that unity can serialize it. C# KeyValuePair<K,V> is not serializable by Unity, weirdly enough
  [Serializable]
  public class FieldNamePair
  {
    /// <summary>
    /// Only GENERIC_SERIALIZABLE is written by the save path shown.
    /// </summary>
    public enum FieldType
    {
      GENERIC_SERIALIZABLE = 0,
      OBJECT_REFERENCE = 1,
    };

    public string FieldName;
    public FieldType Type;
    /// <summary>
    /// The value must itself be serializable by the runtime serializer, or by a surrogate.
    /// </summary>
    public object Data;

    public FieldNamePair(string field, object data)
      : this(field, FieldType.GENERIC_SERIALIZABLE, data)
    {
    }

    public FieldNamePair(string field, FieldType fieldType, object data)
    {
      FieldName = field;
      Type = fieldType;
      Data = data;
    }
  }
}
