/*
 * A sword weapon driven by an Animator. Setting Attack requests one slash, which Update turns into
 * the Slash animator flag; it also marks attacking, which is exposed to the Weapon base as
 * preoccupied. While a slash's trigger overlaps enemies, each enemy is knocked back once per
 * slash. Particles start when the sword becomes armed and stop while it is unarmed, and the
 * Holstered flag follows the armed state except during an attack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pritatia.game
{
    public class Sword : Weapon
    {
        Animator animator;
        bool previousArmedState = false;
        bool attack = false;

        public bool attacking = false;

        public ParticleSystem[] pSystems;
        List<Enemy> enemiesHit = new List<Enemy>();
        // Use this for initialization
        void Start()
        {
            type = WeaponType.Sword;
            animator = GetComponent<Animator>();
        }

        // Update is called once per frame
        void Update()
        {
            if (armed)
            {
                // Comparing with last frame's state starts the particles only on the frame the
                // sword becomes armed.
                if (armed != previousArmedState)
                    PlayParticles();
            }
            else
            {
                StopParticles();
            }

            HandleAnimations();
            preoccupied = attacking;
            previousArmedState = armed;
        }

        void HandleAnimations()
        {
            HandleAttack();
            // Only swaps to un/holster animation if we are not attacking
            if (attacking == false)
                animator.SetBool("Holstered", !armed);
        }

        void HandleAttack()
        {
            if (attack && !attacking)
            {
                // The hit list is emptied only when a new slash starts, so each enemy can be
                // struck at most once per slash.
                enemiesHit.Clear();
                animator.SetBool("Slash", true);
                attack = false;
                attacking = true;
            }
            if (!attack && !attacking)
            {
                animator.SetBool("Slash", false);
            }
            
        }

        void PlayParticles()
        {
            pSystems[0].gameObject.SetActive(true);
            foreach (ParticleSystem pSystem in pSystems)
            {
                pSystem.Play();
            }
        }

        public void StopParticles()
        {
            pSystems[0].gameObject.SetActive(false);
            foreach (ParticleSystem pSystem in pSystems)
            {
                pSystem.Stop();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Enemy_BASE"))
            {
                Enemy enemyHit = other.GetComponent<Enemy>();
                if (enemyHit == null)
                    enemyHit = other.GetComponentInParent<Enemy>();
                if(enemyHit == null)
                {
                    Debug.Log("Enemy Script could not be found");
                    return;
                }

                if (enemiesHit.Contains(enemyHit))
                {
                    return;
                }

                // Knockback points from the sword to the enemy, tilted up by 2.5 and scaled to
                // length 12.5. An enemy 3 units straight ahead gives about (0, 8.0, 9.6).
                Vector3 dirFromSword = enemyHit.transform.position - transform.position;
                dirFromSword.y += 2.5f;
                dirFromSword.Normalize();
                dirFromSword *= 12.5f;
                enemyHit.Hit(dirFromSword);
                enemiesHit.Add(enemyHit);
            }
        }

        #region Properties
        public bool Attack
        {
            get
            {
                return attack;
            }
            set
            {
                attack = value;
            }
        }

        #endregion
    }
}
