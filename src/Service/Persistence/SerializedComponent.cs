/*
 * Saved data for one persistable component: its type name and its persisted field values, each
 * stored by field name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Assets.Scripts.Service.Persistence
{
  [Serializable]
  public class SerializedComponent
  {
    public string Identifier;

    public List<FieldNamePair> SavedFields = new List<FieldNamePair>();

    public SerializedComponent()
    {
    }
  }
}
