/*
 * Casts a fireball at a target position with a cooldown. A cast spawns the fireball following this
 * transform, waits 0.75 seconds, then releases it, and attacking stays true for that wind-up. The
 * cooldown is counted from the start of the cast and cleared in Update; for example, a cast at 10
 * seconds with cooldown 5 allows the next at 15.
 */
using UnityEngine;
using System.Collections;

namespace pritatia.game
{
    public class EnemyRanged : MonoBehaviour
    {
        public GameObject fireballPrefab;
        public bool attacking;

        public float cooldown = 5.0f;
        public Vector2 knockbackForce;
        private float timeCast;
        private bool onCooldown;
        public int damage;
        /// <summary>
        /// The owning enemy, whose id is passed to the fireball.
        /// </summary>
        public Enemy wizard;

        // Update is called once per frame
        void Update()
        {
            if (Time.time >= timeCast + cooldown)
            {
                onCooldown = false;
            }
        }

        public void TriggerAttack(Vector3 target)
        {
            if (!attacking && !onCooldown)
            {
                timeCast = Time.time;
                onCooldown = true;
                attacking = true;
                StartCoroutine(FireballCoroutine(target));
            }
        }

        IEnumerator FireballCoroutine(Vector3 target)
        {
            GameObject fireball;
            fireball = Instantiate(fireballPrefab, transform.position, Quaternion.Euler(Vector3.zero)) as GameObject;
            fireball.name = "Fireball";
            fireball.GetComponent<Fireball>().CastFireball(target, transform, knockbackForce, damage, wizard.id);
            yield return new WaitForSeconds(0.75f);

            // Detaches the fireball if it has a parent, so it flies independently of the caster.
            if (fireball.transform.parent != null)
            {
                fireball.transform.parent = null;
            }

            fireball.GetComponent<Fireball>().ShootFireball();
            attacking = false;
        }
    }
}
