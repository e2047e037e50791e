/*
 * Spawns enemies on one of four child spawn pads, first playing a per-type particle effect at the
 * pad and then instantiating the prefab a quarter second later. There are two paths: when enabled,
 * Update spawns continuously with a default or random type, while SpawnEnemyWrapper takes the next
 * queued EnemyData, initialises the enemy with it and tracks it. Both paths share one cooldown,
 * set when a spawn starts and cleared in Update after spawnRate seconds. Tracked enemies are added
 * to the companion's sensory list and removed from it, and from the tracked list, once they die.
 */
using UnityEngine;
using System.Collections;
using pritatia.NEAT;
using System.Collections.Generic;

namespace pritatia.game
{
    public class EnemySpawner : MonoBehaviour
    {
        /// <summary>
        /// Copied onto each enemy spawned from data; in group training it is taken from the parent
        /// TrainingStage.
        /// </summary>
        public int id;
        /// <summary>
        /// Queue of pending spawns, consumed from the front by SpawnEnemyWrapper.
        /// </summary>
        public List<EnemyData> enemyData = new List<EnemyData>();
        /// <summary>
        /// NULL makes Update spawn Common enemies; Random picks a type for each spawn.
        /// </summary>
        public EnemyTypes spawnType = EnemyTypes.NULL;
        [SerializeField]
        private bool isEnabled = true;

        public float spawnRate = 2.75f; // Every 2.75 seconds.
        /// <summary>
        /// Start reads this many children of the spawner as pads, so the spawner needs at least
        /// that many children.
        /// </summary>
        private static int spawnPointSum = 4; // Four spawners.
        private float spawnTime;
        private float elapsedTime;
        private bool onCooldown;
        private List<Enemy> spawnedEnemies = new List<Enemy>();
        private CompanionNEAT stageCompanion;
        private CompanionSensory compSensory;

        /// <summary>
        /// Both lists are indexed by the integer value of EnemyTypes, so their order must match the
        /// enum.
        /// </summary>
        public List<GameObject> enemyPrefabs = new List<GameObject>();
        public List<GameObject> spawnPSystems = new List<GameObject>();
        private Transform[] spawnPoints = new Transform[spawnPointSum];

        // Use this for initialization
        void Start()
        {
            // In group training StageCompanion must be set before Start, since its Sensory is read
            // here.
            if (Global.GroupTraining)
            {
                id = this.GetComponentInParent<TrainingStage>().id;
                compSensory = stageCompanion.Sensory;
            }
            else
            {
                compSensory = GameObject.FindObjectOfType<CompanionSensory>();
            }

            for (int i = 0; i < spawnPSystems.Count; i++)
            {
                // Each entry is replaced by an instance parented to the spawner, so after Start
                // the list holds scene objects rather than prefabs.
                spawnPSystems[i] = Instantiate(spawnPSystems[i], Vector3.zero, spawnPSystems[i].transform.rotation) as GameObject;
                spawnPSystems[i].transform.parent = transform;
            }
            //Populate the spawn point transforms.
            for (int i = 0; i < spawnPointSum; i++)
            {
                // The new particle instances are appended after the existing children, so the
                // first four children still resolve to the authored pads.
                spawnPoints[i] = transform.GetChild(i);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The spawn coroutine sets the cooldown before its first yield, which runs inside
            // StartCoroutine, so at most one spawn begins per frame.
            if (isEnabled && !onCooldown)
            {
                if (spawnType == EnemyTypes.NULL)
                {
                    StartCoroutine(SpawnEnemy(EnemyTypes.Common));
                }
                else
                {
                    StartCoroutine(SpawnEnemy(spawnType));
                }
            }

            //Set up cooldown periods.
            elapsedTime = (Time.time - spawnTime);
            // Measured from the start of the last spawn; for example, a spawn at 20 seconds with
            // rate 2.75 permits the next at 22.75.
            if (elapsedTime >= spawnRate)
            {
                onCooldown = false;
            }

            //Cleanup spawned enemies list when they are dead.
            if (spawnedEnemies.Count > 0)
            {
                // Iterates backwards so RemoveAt does not skip the element after a removed one.
                for (int i = spawnedEnemies.Count - 1; i >= 0; i--)
                {
                    Enemy enemy = spawnedEnemies[i];
                    if (enemy != null && enemy.Dead)
                    {
                        spawnedEnemies.RemoveAt(i);
                        if (compSensory != null)
                        {
                            compSensory.EnemyTransforms.Remove(enemy.transform.parent);
                        }
                    }
                }
            }
        }

        IEnumerator SpawnEnemy(EnemyTypes _type = EnemyTypes.Common)
        {
            if (_type == EnemyTypes.Random)
            {
                // Thresholds on 0 to 99 give Common 40%, Wizard 40% and Heavy 20%; for example, 57
                // lands in the Wizard band.
                int randInt = Random.Range(0, 100);
                if (randInt < 40)
                {
                    _type = EnemyTypes.Common;
                }
                else if (randInt >= 40 && randInt < 80)
                {
                    _type = EnemyTypes.Wizard;
                }
                else
                {
                    _type = EnemyTypes.Heavy;
                }
            }
            //+++ Spawn Pads.

            //Pick random spawn point from transforms.
            int spawnPointIndex = Random.Range(0, spawnPointSum);

            //Set position of the particle system.
            Vector3 spawnPos = spawnPoints[spawnPointIndex].position;
            spawnPSystems[(int)_type].transform.position = spawnPos;
            ParticleSystem ps = spawnPSystems[(int)_type].GetComponent<ParticleSystem>();
            //Initiate particle system.
            ps.Play();

            //Set cooldown period.
            spawnTime = Time.time;
            onCooldown = true;

            //Wait for a quarter second.
            yield return new WaitForSeconds(0.25f);
            //---

            //Actually spawn the enemy.
            GameObject enemy;
            // Enemies from this path are neither initialised nor added to spawnedEnemies or the
            // sensory list.
            enemy = Instantiate(enemyPrefabs[(int)_type], spawnPoints[spawnPointIndex].position, Quaternion.Euler(Vector3.zero)) as GameObject;
            enemy.name = "Enemy";
        }

        /// <summary>
        /// Returns false without spawning while on cooldown or when the queue is empty. On success
        /// the entry is removed at once, a quarter second before the enemy appears.
        /// </summary>
        public bool SpawnEnemyWrapper(int roundNum)
        {
            if (!onCooldown && enemyData.Count > 0)
            {
                StartCoroutine(SpawnEnemy(enemyData[0], roundNum));
                enemyData.RemoveAt(0);
                return true;
            }
            return false;
        }

        IEnumerator SpawnEnemy(EnemyData data, int roundNum)
        {

            //+++ Spawn Pads.

            //Pick random spawn point from transforms.
            int spawnPointIndex = Random.Range(0, spawnPointSum);

            //Set position of the particle system.
            Vector3 spawnPos = spawnPoints[spawnPointIndex].position;
            spawnPSystems[(int)data.type].transform.position = spawnPos;
            ParticleSystem ps = spawnPSystems[(int)data.type].GetComponent<ParticleSystem>();
            //Initiate particle system.
            ps.Play();

            //Set cooldown period.
            spawnTime = Time.time;
            onCooldown = true;

            //Wait for a quarter second.
            yield return new WaitForSeconds(0.25f);
            //---

            //Actually spawn the enemy.
            GameObject enemyObj;
            enemyObj = Instantiate(enemyPrefabs[(int)data.type], spawnPoints[spawnPointIndex].position, Quaternion.Euler(Vector3.zero)) as GameObject;
            Enemy enemy = enemyObj.GetComponentInChildren<Enemy>();
            enemyObj.name = data.type.ToString();
            // Initialise runs before the enemy's Start, so its stats and start boost are in place
            // for the first frame.
            enemy.Initialise(data);
            enemy.id = id;
            if(Global.GroupTraining)
            {
                // Group training targets this stage's companion directly, since Enemy skips its
                // own lookup in that mode.
                enemy.Target = stageCompanion.transform;
            }

            spawnedEnemies.Add(enemy);
            if (compSensory != null)
            {
                compSensory.EnemyTransforms.Add(enemyObj.transform);
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public bool OnCooldown
        {
            get
            {
                return onCooldown;
            }

            set
            {
                onCooldown = value;
            }
        }

        public List<EnemyData> EnemyData
        {
            get
            {
                return enemyData;
            }

            set
            {
                enemyData = value;
            }
        }

        public CompanionNEAT StageCompanion
        {
            get
            {
                return stageCompanion;
            }

            set
            {
                stageCompanion = value;
            }
        }

        public List<Enemy> SpawnedEnemies
        {
            get
            {
                return spawnedEnemies;
            }

            set
            {
                spawnedEnemies = value;
            }
        }
    }

}
