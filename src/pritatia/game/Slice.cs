/*
 * One sensor sector around the companion. While enemy-sensor colliders stay in its trigger it
 * records their distances to the companion, and EnemyDistance reduces them to one input value: the
 * nearest, the mean, or -1 when the sector is empty. LateUpdate clears the list so each frame
 * starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pritatia.game
{
    public class Slice : MonoBehaviour
    {
        public int index;
        private List<float> enemyDistances = new List<float>();
        public Transform companion;
        private void LateUpdate()
        {
            enemyDistances.Clear();
        }

        private void OnTriggerStay(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Enemy_SENSOR"))
            {
                // In group training only enemies or fireballs whose id matches this companion's
                // CompanionNEAT id are counted; objects with other ids are ignored.
                if (NEAT.Global.GroupTraining)
                {
                    Enemy enemyScript = other.GetComponentInParent<Enemy>();
                    if (enemyScript != null)
                    {
                        if (companion.GetComponent<CompanionNEAT>().id == enemyScript.id)
                            enemyDistances.Add(Vector3.Distance(companion.position, other.transform.position));
                    }
                    else
                    {
                        Fireball fireballScript = other.GetComponentInParent<Fireball>();
                        if (fireballScript != null)
                        {
                            if (companion.GetComponent<CompanionNEAT>().id == fireballScript.id)
                                enemyDistances.Add(Vector3.Distance(companion.position, other.transform.position));
                        }
                    }
                }
                else
                    enemyDistances.Add(Vector3.Distance(companion.position, other.transform.position));
            }
        }

        public float EnemyDistance
        {
            get
            {
                // -1 marks a sector with nothing in it.
                if (enemyDistances.Count == 0)
                    return -1;
                
                if (!NEAT.Global.AverageSliceDistance)
                {
                    // The starting value of 10000 caps the nearest distance this can report.
                    float min = 10000;
                    foreach (float dist in enemyDistances)
                    {
                        if (dist < min)
                            min = dist;
                    }
                    return min;
                }
                else
                {
                    
                    float newDist = 0;
                    foreach (float dist in enemyDistances)
                    {
                        newDist += dist;
                    }
                    // Averaging across all recorded colliders, so two enemies at 2 and 6 units
                    // report 4 instead of 2.
                    newDist /= enemyDistances.Count;
                    return newDist;
                }
            }
        }
    }
}
