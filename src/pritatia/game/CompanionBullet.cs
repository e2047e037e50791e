/*
 * A bullet fired by the companion that also records the shot's outcome in the CompanionData of the
 * gun that fired it. A hit on the environment counts as a miss. A hit on an enemy adds the damage
 * returned by Enemy.Hit, counts a hit, and counts a kill by enemy type when the enemy's health is
 * then at or below zero. The firing code must set Gun before any collision, because every branch
 * uses it.
 */
using UnityEngine;

namespace pritatia.game
{
    /// <summary>
    /// the projectile/entity used to communicate the successful attack
    /// of a companion
    /// </summary>
    public class CompanionBullet : Bullet
    {
        // Reference to gun to access that gun's data pool
        private Gun gun;
              
        /// <summary>
        /// Assign set functionality to gun reference
        /// </summary>
        public Gun Gun { set { gun = value; } }

        /// <summary>
        /// Controls collision behaviours for the companion-fired bullet
        /// </summary>
        /// <param name="col">the collider of the bullet object</param>
        private void OnTriggerEnter(Collider col)
        {
            // These counters are updated on every qualifying trigger; the hit flag only controls
            // the explosion.
            if (col.gameObject.layer == LayerMask.NameToLayer("Default") ||
                col.gameObject.layer == LayerMask.NameToLayer("Terrain") ||
                col.gameObject.layer == LayerMask.NameToLayer("Terrain_FLOOR"))
            {
                Hit();

                gun.CompanionData.Misses++;
            }

            if (col.gameObject.layer == LayerMask.NameToLayer("Enemy_BASE"))
            {
                Hit();
                Enemy e = col.GetComponentInParent<Enemy>();

                // The damage returned by Enemy.Hit is credited before the health check below reads
                // the result.
                gun.CompanionData.DamageDealt += e.Hit();

                // A kill is counted whenever the health is at or below zero after this hit.
                if (e.health <= 0)
                {
                    // Enemy types other than these three are not counted as kills.
                    switch (e.EnemyType)
                    {
                        case EnemyTypes.Common:
                            gun.CompanionData.CommonKilled++;
                            break;
                        case EnemyTypes.Heavy:
                            gun.CompanionData.HeavyKilled++;
                            break;
                        case EnemyTypes.Wizard:
                            gun.CompanionData.WizardKilled++;
                            break;
                    }
                }

                // A hit is counted for every enemy trigger, whether or not it kills.
                gun.CompanionData.Hits++;
            }
        }

        
    }
}
