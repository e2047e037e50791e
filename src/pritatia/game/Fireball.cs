/*
 * Moves a fireball through three stages. After CastFireball it follows the caster's transform each
 * frame. After ShootFireball it travels in a straight line at a fixed speed in FixedUpdate. On
 * touching anything outside the Sensor layer it explodes: it stops, hides the flight particles,
 * grows its sphere trigger for 1.25 seconds, then waits for the explosion particles to finish
 * before destroying itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace pritatia.game
{
    public class Fireball : MonoBehaviour
    {
        public bool fbInitialised;
        public bool fired;
        public bool fbExploded;
        private SphereCollider fbCollider;
        public float speed;

        public List<ParticleSystem> fireballParticles = new List<ParticleSystem>();
        public List<ParticleSystem> explosionParticles = new List<ParticleSystem>();

        private Transform pseudoParent;
        public Transform target;
        public Vector3 velocity = Vector3.zero;
        public Vector2 knockbackForce;
        public int damage;
        public int id;


        // Use this for initialization
        void Start()
        {
            fbCollider = GetComponent<SphereCollider>();
        }

        // Update is called once per frame
        void Update()
        {
            if (fbInitialised && !fired)
            {
                transform.position = pseudoParent.position;
            }
        }

        void FixedUpdate()
        {
            if (fbInitialised && fired)
            {
                transform.position += velocity * speed * Time.fixedDeltaTime;
            }
        }

        public void CastFireball(Vector3 target, Transform _pseudoParent, Vector2 _knockbackForce, int _damage, int _id)
        {
            // Repeat casts are ignored once initialised.
            if (!fbInitialised)
            {
                // Direction is fixed at cast time with a small upward bias before normalising; for
                // example, a target 3 units straight ahead gives (0, 0.75, 3), which normalises to
                // about (0, 0.24, 0.97).
                velocity = target - transform.position;
                velocity.y += 0.75f;
                velocity.Normalize();
                id = _id;
                pseudoParent = _pseudoParent;
                knockbackForce = _knockbackForce;
                damage = _damage;
                StartCoroutine(InitialiseFireball());
            }
        }

        public void ShootFireball()
        {
            fired = true;
            // The trigger only reacts after firing, because OnTriggerStay also checks fired.
            fbCollider.enabled = true;
        }

        IEnumerator InitialiseFireball()
        {
            fbInitialised = true;
            foreach (ParticleSystem _ps in fireballParticles)
            {
                _ps.Play();
            }
            yield return new WaitForSeconds(0.0f);
        }

        IEnumerator Explode()
        {
            velocity = Vector3.zero;
            fbExploded = true;
            // Hides the flight effect by deactivating the parent object of the first flight
            // particle system.
            fireballParticles[0].gameObject.transform.parent.gameObject.SetActive(false);
            foreach (ParticleSystem _ps in explosionParticles)
            {
                _ps.Play();
            }

            float elapsed = 0f;
            float seconds = 1.25f;
            while (elapsed < seconds)
            {
                // Grows by 0.1 per frame up to 2, so within the 1.25 seconds the size reached
                // depends on frame rate.
                if (fbCollider.radius < 2.0f)
                {
                    fbCollider.radius += 0.1f;
                }
                elapsed += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            fbCollider.enabled = false;
            int failsafe = 0;
            // Waits until no explosion particle system is playing, capped at 100 frames so the
            // object is always destroyed.
            while (failsafe < 100)
            {
                bool playing = false;
                foreach (ParticleSystem _ps in explosionParticles)
                {
                    playing = _ps.isPlaying;
                    if (playing)
                    {
                        break;
                    }
                }
                if (!playing)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
                failsafe++;
            }
            Destroy(this.gameObject);
        }

        void OnTriggerStay(Collider other)
        {
            // fbExploded keeps repeated contacts from starting more explosions.
            if (other.gameObject.layer != LayerMask.NameToLayer("Sensor") && !fbExploded && fired)
            {
                StartCoroutine(Explode());
            }
        }
    }
}
