/*
 * Drives one enemy each frame. It picks a target among the player and the companions, turns and
 * walks toward it on the horizontal plane, fires its melee attack and optional ranged attack, and
 * mirrors its state into animator flags. The component sits on a child of the object that holds
 * the Rigidbody, so all movement and rotation go through the parent transform. A spawner calls
 * Initialise right after instantiating, before Start runs, which is why the start boost is only
 * applied in the first Update. When health reaches zero a coroutine marks the enemy dead, records
 * the kill in its wave and destroys the parent after three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pritatia.NEAT;
using UnityEngine;

namespace pritatia.game
{
    public class Enemy : MonoBehaviour
    {
        /// <summary>
        /// Body point positions indexed by EnemyParts; the Back entry is where the death cloud
        /// appears.
        /// </summary>
        [SerializeField]
        private BodyCoords coordinates;

        [SerializeField]
        public bool canMove = true;

        /// <summary>
        /// Lowered by normalHealthLoss on every Hit; Update starts the death sequence once it is
        /// zero or below.
        /// </summary>
        public int health = 100;
        public int normalHealthLoss = 25;
        public float speed = 2.0f;
        private bool dead;
        public float angularSpeed = 5.0f;
        public int level = 1;

        private bool walking;
        private bool seen;

        private bool attacking;
        public bool rangedAttacking;

        /// <summary>
        /// Set by Initialise before Start has found the SpeedBoost, so Update consumes it once on
        /// the first frame and then clears it.
        /// </summary>
        private bool startBoost;
        private float boostPower;
        private float boostDur;

        /// <summary>
        /// Parent position from the previous frame, used to detect walking and to derive velocity.
        /// </summary>
        private Vector3 previousPos = Vector3.zero;
        /// <summary>
        /// Velocity in the x and z plane. It is only refreshed on frames where the enemy is free to
        /// move, so during an attack it keeps its last value.
        /// </summary>
        private Vector2 velocity = Vector2.zero;

        private RoundSystem.Wave wave;

        /// <summary>
        /// Slot of this enemy in the wave's Slain array, taken from its EnemyData.
        /// </summary>
        public int index;
        public int id;

        //Components
        private Rigidbody rb;
        private Animator animator;
        public Material enemyMat;
        private Transform pTransform;
        private Transform target;
        public ParticleSystem seenParticle;
        SpeedBoost boost;

        public EnemyMelee melee;
        public EnemyRanged ranged;

        private EnemyTypes enemyType = EnemyTypes.NULL;

        // Use this for initialization
        void Start()
        {
            // The Rigidbody and the moving transform are on the parent; this component is on a
            // child.
            rb = GetComponentInParent<Rigidbody>();
            animator = GetComponent<Animator>();
            pTransform = transform.parent;
            seen = false;
            seenParticle = GetComponentInChildren<ParticleSystem>();
            boost = GetComponentInChildren<SpeedBoost>();
            // In group training the spawner assigns Target after Initialise, so no lookup by name
            // is done here.
            if (!Global.GroupTraining)
            {
                ChooseTaget();
            }
        }

        /// <summary>
        /// Finds candidates by exact scene object name and picks uniformly among the ones that
        /// exist. For example, with all three present, Random.Range(0, 3) returning 1 selects the
        /// companion.
        /// </summary>
        void ChooseTaget()
        {
            GameObject player = GameObject.Find("Player");
            GameObject companion = GameObject.Find("Companion");
            GameObject neat = GameObject.Find("CompanionNEAT");

            if (player == null)
            {
                if (companion == null && neat != null)
                {
                    target = neat.transform;
                }
                else if (companion != null && neat == null)
                {
                    target = companion.transform;
                }
                else
                {
                    // The integer overload of Range excludes its upper bound, so this yields 0 or
                    // 1.
                    int randNum = UnityEngine.Random.Range(0, 2);
                    if (randNum == 0)
                    {
                        target = companion.transform;
                    }
                    else
                    {
                        target = neat.transform;
                    }
                }
            }
            else
            {
                if (companion != null && neat != null)
                {
                    int randNum = UnityEngine.Random.Range(0, 3);
                    switch (randNum)
                    {
                        case 0:
                            target = player.transform;
                            break;
                        case 1:
                            target = companion.transform;
                            break;
                        case 2:
                            target = neat.transform;
                            break;
                    }
                }
                else
                {
                    if (companion == null && neat != null)
                    {
                        int randNum = UnityEngine.Random.Range(0, 2);
                        if (randNum == 0)
                        {
                            target = neat.transform;
                        }
                        else
                        {
                            target = player.transform;
                        }
                    }
                    else if (companion != null)
                    {
                        int randNum = UnityEngine.Random.Range(0, 2);
                        if (randNum == 0)
                        {
                            target = companion.transform;
                        }
                        else
                        {
                            target = player.transform;
                        }
                    }
                    else
                    {
                        target = player.transform;
                    }
                }
            }
        }

        /// <summary>
        /// Copies spawn data onto this enemy and its attack components. Melee must already be
        /// assigned, while the ranged values are only written when a ranged component exists.
        /// </summary>
        public void Initialise(EnemyData data)
        {
            health = data.health;
            normalHealthLoss = data.healthLoss;
            speed = data.speed;
            boostPower = data.boostPower;
            boostDur = data.boostDur;
            startBoost = data.startBoost;
            melee.damage = data.damage1;
            melee.knockbackForce = data.knockback1;
            if (ranged != null)
            {
                ranged.damage = data.damage2;
                ranged.knockbackForce = data.knockback2;
                ranged.cooldown = data.cooldown;
            }
            index = data.index;
            wave = data.wave;
            enemyType = data.type;
        }

        // Update is called once per frame
        void Update()
        {
            if (startBoost)
            {
                boost.StartBoost(boostPower, boostDur);
                startBoost = false;
            }

            // Dead enemies skip targeting, movement and attacks but still update the walking flag
            // and animator, so the death animation plays.
            if (!dead)
            {
                CheckForDeath();
                // Rotation runs before movement and attacks each frame. Melee is handled before
                // ranged, so a melee swing in progress keeps a new cast from starting in the same
                // frame.
                LockOnPlayer();
                if (canMove)
                {
                    MoveTowardsPlayer();
                }
                HandleMeleeAttack();
                if (ranged != null && !attacking)
                {
                    HandleRangedAttack();
                }
                seenParticle.gameObject.SetActive(seen);
            }
            else
            {
                seenParticle.gameObject.SetActive(false);
            }

            // Walking means any change of parent position since last frame, so knockback also
            // counts as walking.
            if (pTransform.position != previousPos)
            {
                walking = true;
            }
            else
            {
                walking = false;
            }
            previousPos = pTransform.position;

            HandleAnimations();

            // Keeps only the yaw so physics impulses cannot tilt the enemy over.
            pTransform.rotation = Quaternion.Euler(new Vector3(0, pTransform.eulerAngles.y, 0));
        }

        void HandleMeleeAttack()
        {
            melee.TriggerAttack();
            // Mirrors the hurt box flag, which stays true for the whole swing and blocks movement
            // and casting.
            attacking = melee.GetHurtBox.attack;
        }

        void HandleRangedAttack()
        {
            // Trigger attack if player is detected.
            ranged.TriggerAttack(target.position);
            // Stays true during the 0.75 second cast wind-up, which pauses movement.
            rangedAttacking = ranged.attacking;
        }

        void MoveTowardsPlayer()
        {
            if (!attacking && !rangedAttacking)
            {
                float y = pTransform.position.y;
                Vector3 v = new Vector3();
                float step = speed * Time.deltaTime;
                v = Vector3.MoveTowards(pTransform.position, target.position, step);
                // Height is kept so the enemy slides on its current plane instead of climbing
                // toward a taller target.
                v.y = y;
                pTransform.position = v;

                //For sensory input.
                Vector2 pt = new Vector2(pTransform.position.x, pTransform.position.z);
                Vector2 pp = new Vector2(previousPos.x, previousPos.z);
                // Displacement since last frame divided by frame time. For example, moving 0.04
                // units in x during a 0.02 second frame gives 2 units per second.
                velocity = (pt - pp) / Time.deltaTime;
            }
        }

        void LockOnPlayer()
        {
            float x = pTransform.rotation.x;
            Quaternion r = new Quaternion();
            Vector3 targetDir = pTransform.position - target.position;
            // RotateTowards takes this as the maximum turn in radians for the frame.
            float step = angularSpeed * Time.deltaTime;
            Vector3 newDir = Vector3.RotateTowards(pTransform.forward, targetDir, step, 0.0f);
            r = Quaternion.LookRotation(newDir);
            r.x = x;
            pTransform.rotation = r;
        }

        /// <summary>
        /// Death sets dead before its first yield, and Update skips this check once dead, so the
        /// coroutine starts only once.
        /// </summary>
        void CheckForDeath()
        {
            if (health <= 0)
            {
                StartCoroutine(Death());
            }
        }

        //Overload for hit function, used by sword to decide whether to add force or not.
        public int Hit()
        {
            // Returns the amount removed so the caller knows the damage dealt.
            health -= normalHealthLoss;
            return normalHealthLoss;
        }

        //Overload for hit function.
        public void Hit(Vector3 knockback)
        {
            // Applies the same fixed loss as Hit() and adds the knockback as an impulse on the
            // parent Rigidbody.
            health -= normalHealthLoss;
            //Add knockback force.
            rb.AddForce(knockback, ForceMode.Impulse);
        }

        IEnumerator Death()
        {
            dead = true;

            // Runs on the first frame of the coroutine, before the three second wait, so the layer
            // change and kill record happen immediately.
            LayerFunctions.ChangeAllLayers(gameObject, "Enemy_DEAD");

            if (wave != null)
            {
                // Enemies spawned without a wave skip the kill record.
                wave.Slain[index] = true;
            }

            // During the wait the animator keeps receiving Dead as true each Update.
            yield return new WaitForSeconds(3);

            EnemyDeathManager.SpawnDeathCloud(coordinates[EnemyParts.Back]);

            // Destroys the parent, which removes the whole enemy, including this component.
            GameObject.Destroy(transform.parent.gameObject);
        }

        void HandleAnimations()
        {
            animator.SetBool("Walking", walking);
            animator.SetBool("Dead", dead);
            animator.SetBool("Attack", attacking);
            // The RangedAttack parameter is only set when a ranged component exists.
            if (ranged != null)
            {
                animator.SetBool("RangedAttack", rangedAttacking);
            }
        }

        IEnumerator FadeOut(float fadeTime)
        {
            Color enemyColour = enemyMat.color;
            while (enemyColour.a > 0.01f)
            {
                Debug.Log("Ey");
                enemyColour.a *= 0.98f;
                enemyMat.color = enemyColour;
                yield return new WaitForSeconds(fadeTime / enemyColour.a);
            }
        }

        /// <summary>
        /// Writable, so other code can mark the enemy dead without going through health.
        /// </summary>
        public bool Dead
        {
            get
            {
                return dead;
            }

            set
            {
                dead = value;
            }
        }

        public int Level
        {
            get { return level; }
        }

        public bool Seen
        {
            get
            {
                return seen;
            }

            set
            {
                seen = value;
            }
        }

        public BodyCoords Coordinates
        {
            get { return coordinates; }
        }

        public Vector2 Velocity
        {
            get { return velocity; }
        }

        public RoundSystem.Wave Wave
        {
            get { return wave; }
            set { wave = value; }
        }

        public bool StartBoost
        {
            get
            {
                return startBoost;
            }

            set
            {
                startBoost = value;
            }
        }

        public float BoostPower
        {
            get
            {
                return boostPower;
            }

            set
            {
                boostPower = value;
            }
        }

        public float BoostDur
        {
            get
            {
                return boostDur;
            }

            set
            {
                boostDur = value;
            }
        }

        public EnemyTypes EnemyType
        {
            get
            {
                return enemyType;
            }
        }

        /// <summary>
        /// Assigned by the spawner in group training; otherwise set by ChooseTaget in Start.
        /// </summary>
        public Transform Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
            }
        }
    }
}
