/*
 * Loads the death cloud prefab from Resources once in Init and instantiates it at a given position
 * with the prefab's own rotation; Init has to run before any cloud is spawned.
 */
using UnityEngine;


namespace pritatia.game
{
    public class EnemyDeathManager
    {
        public GameObject deathCloudPrefab;
        private static GameObject staticPrefab;

        // Use this for initialization
        public static void Init()
        {
            staticPrefab = Resources.Load("Prefabs/ParticleSystems/DeathCloud") as GameObject;
        }

        public static void SpawnDeathCloud(Vector3 position)
        {
            GameObject deathCloud;
            deathCloud = GameObject.Instantiate(staticPrefab, position, staticPrefab.transform.rotation) as GameObject;
            deathCloud.name = "DeathCloud";
        }
    }

}
