/*
 * Pairs an enemy with the companion's transform and scores its threat as 1, plus the enemy's
 * level, plus a proximity bonus within 10 units. Update refreshes only the distance, so the score
 * changes only when DetermineThreatLevel is called again.
 */
using UnityEngine;

namespace pritatia.game
{
    [System.Serializable]
    public class EnemyThreat
    {
        [SerializeField]
        private Enemy enemy;
        private const float maxDistanceThreshold = 10.0f;

        private Transform companion;
        private float distance;
        private int threatLevel;

        /// <summary>
        /// Leaves every field unset; Update skips its refresh while enemy is null.
        /// </summary>
        public EnemyThreat() { }

        public EnemyThreat(Enemy _enemy, Transform _character)
        {
            enemy = _enemy;
            companion = _character;
            distance = Vector3.Distance(_enemy.transform.position, _character.position);
            DetermineThreatLevel();
        }

        public void DetermineThreatLevel()
        {
            // Start threat off at 1 so it's never zero
            threatLevel = 1;

            // Add threat based on the level of the enemy
            threatLevel += enemy.Level;

            // Add threat based on the distance from the character
            if (distance < maxDistanceThreshold)
            {
                // The cast truncates, so a distance of 3.7 gives 10 - 3 = 7 and 9.9 gives 1;
                // distances from 0 up to 10 add between 1 and 10.
                int proximity = 10 - ((int)distance);
                threatLevel += proximity;
            }
        }

        public void Update()
        {
            if (enemy != null)
            {
                distance = Vector3.Distance(enemy.transform.position, companion.position);
            }
        }
        public Enemy Enemy { get { return enemy; } }
        public float Distance { get { return distance; } }
    }
}
