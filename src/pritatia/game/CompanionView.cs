/*
 * Tracks which living enemies fall inside this camera's view frustum. Each frame it recomputes the
 * frustum planes, adds newly visible enemies to seen along with an EnemyThreat built with the
 * parent transform, and drops enemies that left the view. It also prunes entries whose enemy no
 * longer counts as alive in the scene, updates every threat, and picks the nearest living threat
 * as Closest. Enemy.Seen is set and cleared along with the list.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


namespace pritatia.game
{

    public class CompanionView : MonoBehaviour
    {
        private Enemy closest;
        private List<Enemy> detected = new List<Enemy>();

        /// <summary>
        /// Kept paired with seenThreats: an enemy added to seen gets exactly one EnemyThreat, and
        /// both are removed together.
        /// </summary>
        public List<Enemy> seen = new List<Enemy>();

        public List<EnemyThreat> seenThreats = new List<EnemyThreat>();
        private List<EnemyThreat> detectedThreats = new List<EnemyThreat>();
        private Camera camera;
        private Plane[] viewPlane;

        private void Start()
        {
            // Needs a Camera on the same object, since the frustum is built from it.
            this.camera = this.GetComponent<Camera>();
        }
        private void Update()
        {
            // Planes are computed first because LookForEnemies tests against them, and threats are
            // updated before their distances are compared.
            viewPlane = GeometryUtility.CalculateFrustumPlanes(this.camera);
            LookForEnemies();
            UpdateSeenThreats();
            if (FindClosestEnemy() != null)
            {
                this.closest = FindClosestEnemy().Enemy;
            }
            else
            {
                this.closest = null;
            }
        }

        public List<EnemyThreat> SeenThreats
        {
            get
            {
                return this.seenThreats;
            }
        }
        public Enemy Closest
        {
            get
            {
                return this.closest;
            }
        }

        /// <summary>
        /// A single threat is returned if its enemy is alive. Otherwise the smallest Distance under
        /// 10000 among living enemies wins: with distances 12 (dead), 20 and 15, the one at 15 is
        /// chosen. The result is null when none qualifies.
        /// </summary>
        private EnemyThreat FindClosestEnemy()
        {
            EnemyThreat closest = null;
            if (this.seenThreats.Count == 1 && !this.seenThreats[0].Enemy.Dead)
            {
                closest = this.seenThreats[0];
            }
            else if (this.seenThreats.Count > 0)
            {
                float minDist = 10000;
                foreach (EnemyThreat threat in this.seenThreats)
                {
                    if (threat.Distance < minDist)
                    {
                        if (!threat.Enemy.Dead)
                        {
                            minDist = threat.Distance;
                            closest = threat;
                        }
                    }
                }
            }
            return closest;

        }
        private void UpdateSeenThreats()
        {
            if (this.seenThreats.Count > 0)
            {
                foreach (EnemyThreat threat in this.seenThreats)
{
    threat.Update();
}
            }
        }
        /// <summary>
        /// Checks only enemies not marked Dead, skips any without a Collider (logging its name),
        /// and tests collider bounds against the frustum to detect enemies entering or leaving
        /// view.
        /// </summary>
        private void LookForEnemies()
        {
            foreach (Enemy enemy in GetEnemiesInScene())
            {
                var cols = enemy.gameObject.GetComponent<Collider>();
                if (cols == null)
                {
                    Debug.Log(enemy.name + " collider is null");
                    continue;
                }
                if (GeometryUtility.TestPlanesAABB(viewPlane, enemy.gameObject.GetComponent<Collider>().bounds))
                {
                    if (!this.seen.Contains(enemy))
                    {
                        enemy.Seen = true;
                        this.seen.Add(enemy);
                        this.seenThreats.Add(new EnemyThreat(enemy, this.transform.parent));
                    }
                }
                else if (this.seen.Contains(enemy))
                {
                    enemy.Seen = false;
                    this.seen.Remove(enemy);

                    EnemyThreat thr = this.seenThreats.Find(e => e.Enemy == enemy);
                    if (thr != null)
                    {
                        this.seenThreats.Remove(thr);
                    }
                }
            }
            CleanSeenList();
        }
        /// <summary>
        /// Iterates over seen while removing from a copy, so the list is not changed during its own
        /// enumeration. Dead enemies in seen are skipped and kept.
        /// </summary>
        private void CleanSeenList()
        {
            List<Enemy> currentEnemies = GetEnemiesInScene();
            List<Enemy> changedSeenList = this.seen.ToList();
            if (currentEnemies.Count > 0 && this.seen.Count > 0)
            {
                foreach (Enemy enemy in this.seen)
                {
                    if (enemy.Dead)
                        continue;
                    else if (!currentEnemies.Contains(enemy))
                    {
                        enemy.Seen = false;
                        changedSeenList.Remove(enemy);
                        EnemyThreat thr = this.seenThreats.Find(e => e.Enemy == enemy);
                        if (thr != null)
                        {
                            this.seenThreats.Remove(thr);
                        }
                    }
                }
                this.seen = changedSeenList;
            }
            else
            {
                // If no living enemy exists or nothing is seen, both lists are emptied.
                this.seen.Clear();
                this.seenThreats.Clear();
            }

            // Destroyed Unity objects compare equal to null, so threats whose enemy was destroyed
            // are dropped here.
            this.seenThreats.RemoveAll(et => et.Enemy == null);
        }
        /// <summary>
        /// Scans the scene for active Enemy components on every call and keeps those not marked
        /// Dead.
        /// </summary>
        private List<Enemy> GetEnemiesInScene()
        {
            List<Enemy> allEnemies = FindObjectsOfType<Enemy>().ToList();
            List<Enemy> currentEnemies = new List<Enemy>();

            foreach (Enemy enemy in allEnemies)
            {
                if (!enemy.Dead)
                {
                    currentEnemies.Add(enemy);
                }
            }
            return currentEnemies;
        }
    }
}
