/*
 * Moves a fired projectile straight toward a fixed target point each frame and destroys it once
 * its lifespan runs out. A trigger on the Default, Terrain or Terrain_FLOOR layers calls Hit, and
 * a trigger on Enemy_BASE also calls Hit on the parent Enemy. Hit stops the movement, disables the
 * collider and starts a coroutine that plays the explosion, hides both trail particles and
 * destroys the object one second later. The firing code must set Target, and the child particle
 * objects are looked up by name in Start.
 */
using UnityEngine;
using System.Collections;

namespace pritatia.game
{
    /// <summary>
    /// Handles the general behaviour of Bullet Objects when spawned
    /// </summary>
    public class Bullet : MonoBehaviour
    {
        // Where the bullet is meant to go
        protected Vector3 target;
        // Timer of how long the object's been active for
        protected float timer;
        // Explosion effect
        protected ParticleSystem explosion;
        // Checks whether the bullet has hit a valid object
        protected bool hit = false;
        // Reference to its rigidbody component if used to move the object
        protected Rigidbody rb;
        protected new Collider collider;
        /// <summary>
        /// Seconds before the bullet destroys itself, even if it never hits anything.
        /// </summary>
        protected float lifespan = 15;
        /// <summary>
        /// World units per second, passed to MoveTowards.
        /// </summary>
        protected float bulletSpeed = 50;
        // Each member has a reference to the particle system
        // attached to the bullet's child
        protected GameObject[] bullet = new GameObject[2];

        /// <summary>
        /// Initialisation process
        /// </summary>
        protected void Start()
        {
            // This section can be dome in the editor but right now it's done this way
            // so i can tweak elements quickly whenever)
            explosion = transform.GetChild(0).transform.FindChild("ExplosionParticle").GetComponent<ParticleSystem>();

            // These children are found by name under the first child, so the prefab must keep this
            // hierarchy for the lookups to succeed.
            bullet[0] = transform.GetChild(0).transform.FindChild("VerticalParticle").gameObject;
            bullet[1] = transform.GetChild(0).transform.FindChild("HorizontalParticle").gameObject;

            rb = GetComponent<Rigidbody>();
            collider = GetComponent<Collider>();
        }

        /// <summary>
        /// Updates the bullet and moves it towards the intial target passed from the player's gun
        /// </summary>
        protected void Update()
        {
            // Movement stops once hit is set. MoveTowards never overshoots, so a bullet that
            // reaches target without any trigger stays there until its lifespan ends.
            if (!hit)
                transform.position = Vector3.MoveTowards(transform.position, target, bulletSpeed * Time.deltaTime);

            // The timer keeps running after a hit, so whichever comes first, the lifespan check or
            // the end of the coroutine, destroys the object.
            timer += Time.deltaTime;
            if (timer > lifespan)
                Destroy(gameObject);
        }

        /// <summary>
        /// Applies collision behaviour when the bullet is triggered by an object
        /// </summary>
        /// <param name="col">The bullet's collider</param>
        private void OnTriggerEnter(Collider col)
        {
            // Layers are looked up by name on every trigger; a trigger on any other layer leaves
            // the bullet flying.
            if (col.gameObject.layer == LayerMask.NameToLayer("Default") ||
                col.gameObject.layer == LayerMask.NameToLayer("Terrain") ||
                col.gameObject.layer == LayerMask.NameToLayer("Terrain_FLOOR"))
                Hit();

            // The Enemy component is searched for from the collider upward, so Enemy_BASE
            // colliders need an Enemy on themselves or on a parent.
            if (col.gameObject.layer == LayerMask.NameToLayer("Enemy_BASE"))
            {
                Hit();
                col.GetComponentInParent<Enemy>().Hit();
            }
        }

        /// <summary>
        /// Disables bullet mesh and handles explosion
        /// </summary>
        protected void Hit()
        {
            // The flag makes the explosion start only once, and disabling the collider stops
            // further trigger events from this bullet.
            if (!hit)
            {
                hit = true;
                collider.enabled = false;
                StartCoroutine(BulletCollision());
            }
        }

        /// <summary>
        /// Handles particle effect of bullet having a collision
        /// and hiding bullet graphics
        /// </summary>
        /// <returns>IEnumerator</returns>
        protected IEnumerator BulletCollision()
        {
            // Play explosion particle
            explosion.Play();

            // Deactivate the friendly bullet effects
            bullet[0].SetActive(false);
            bullet[1].SetActive(false);

            // The one-second wait lets the explosion particle play before the object and its
            // particles are destroyed.
            yield return new WaitForSeconds(1);
            Destroy(gameObject);
        }

        /// <summary>
        /// retrieves the target the bullet should cosmically be seeking (because magic?)
        /// </summary>
        public Vector3 Target
        {
            get { return target; }
            set { target = value; }
        }
    }
}
