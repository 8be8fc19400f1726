/*
 * Marks a field whose value is written into save data and read back on restore.
 */
using System;

namespace Assets.Scripts.Service.Persistence
{
  [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
  public class PersistedFieldAttribute : Attribute
  {
    public PersistedFieldAttribute()
    {
    }
  }
}
