/*
 * Serializable test step that spawns an object from a catalog entry at a given position and
 * rotation, then renames it.
 */
using Assets.Scripts.Components.Catalog;
using System;
using UnityEngine;

namespace Assets.Scripts.AutoTest
{
    [Serializable]
    public class TestSetUpObject
    {
        public string DesiredName;
        public CatalogData Catalog;
        public Vector3 Position;
        public Vector3 Rotation;

        public GameObject Spawn()
        {
            // Rotation holds Euler angles in degrees, and Catalog must be set before Spawn is
            // called.
            var obj = Catalog.CreateNewObject(true, null, Position, Quaternion.Euler(Rotation));
            obj.name = DesiredName;
            return obj;
        }
    }
}
