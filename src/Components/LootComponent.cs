using System.Collections.Generic;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Interactions;
using Assets.Scripts.Components.Professions;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// What an object gives when it is used up or killed: rolled loot, experience and popularity.
    /// </summary>
    public class LootComponent : MonoBehaviour
    {
        public LootDropsTable LootTable = new LootDropsTable();

        public ProfessionFloatPair[] ExperienceGains;

        /// <summary>
        /// Town popularity change when the player's faction takes part in the kill.
        /// </summary>
        public float PoplarityGain;

        /// <returns>The experience listed for the profession, or 0 if none is.</returns>
        public float GetExperienceGain(ProfessionType profession)
        {
            foreach (var pair in ExperienceGains)
            {
                if (pair.Profession == profession)
                {
                    return pair.Value;
                }
            }
            return 0f;
        }

        /// <returns>The first object spawned, or null if the roll dropped nothing.</returns>
        public GameObject RollAndInstantiateLoot(Vector3 position, float radius)
        {
            return SpawnLoot(LootTable.Roll(), position, radius);
        }

        /// <summary>
        /// Spawns one object per counted item at random spots within radius of position (on the
        /// horizontal plane).
        /// </summary>
        /// <returns>The first object spawned, or null if nothing was.</returns>
        public static GameObject SpawnLoot(Dictionary<CatalogData, int> loot, Vector3 position, float radius)
        {
            GameObject firstSpawned = null;
            foreach (var drop in loot)
            {
                for (int i = 0; i < drop.Value; i++)
                {
                    float angle = Random.Range(0f, 2f * Mathf.PI);
                    float distance = Random.Range(0f, radius);
                    var spawnPosition = position + new Vector3(Mathf.Cos(angle) * distance, 0f, Mathf.Sin(angle) * distance);

                    // Created inactive so its CatalogReferenceComponent has its Catalog before it wakes.
                    var spawned = drop.Key.CreateNewObject(false, null, spawnPosition, Quaternion.identity);
                    spawned.SetActive(true);
                    if (firstSpawned == null)
                    {
                        firstSpawned = spawned;
                    }
                }
            }
            return firstSpawned;
        }
    }
}
