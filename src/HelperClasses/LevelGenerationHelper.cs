using Assets.Scripts.Components;
using UnityEngine;

namespace Assets.Scripts.HelperClasses
{
    /// <summary>
    /// This components serves jsut visualization purpose - to preview what spawning the loot table will do
    /// </summary>
    public class LevelGenerationHelper : MonoBehaviour
    {
        public LootDropsTable SpawnTable;
        public Transform Center;

        public int NumToSpawn = 100;
        /// <summary>
        /// Also used directly as the gizmo sphere radius.
        /// </summary>
        public int MaxSpawnRadius = 250;    // in meters

        void OnDrawGizmosSelected()
        {
            // Preview radius is centred on Center when it is set, otherwise on this object.
            Gizmos.DrawWireSphere(Center != null ? Center.position : transform.position, MaxSpawnRadius);
        }
    }

}
