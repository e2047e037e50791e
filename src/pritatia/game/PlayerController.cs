/*
 * Reads input each frame: Tab switches weapons through InventoryManager, and holding the left
 * mouse button fires the gun or flags a sword attack. After that, Update checks for death, pushes
 * health to the health bar, shows the stun prefab while underAttack is set, and moves the player.
 * Input is read through virtual methods, so subclasses can supply it some other way. Hits from
 * enemy melee or ranged layers apply an impulse knockback and damage, then lock control until a
 * coroutine clears underAttack. Start must run first, because it finds the weapons and builds the
 * inventory.
 */
using UnityEngine;
using System.Collections;
using pritatia.game;
using pritatia.UI;

namespace pritatia.game
{
    public class PlayerController : MonoBehaviour {

        protected Rigidbody rb;
        protected BoxCollider jumpBox;

        /// <summary> The gun and the sword carried by the player. </summary>
        protected Gun gun; 
        protected Sword sword;

        ///<summary> Storing initial position for reset function </summary>
        protected Vector3 initialPos = Vector3.zero;

        ///<summary> Prefab containing particles and mesh for stunning </summary>
        public GameObject stunned;

        ///<summary> Particles for healing </summary>
        public ParticleSystem healthUp;
        
        /// <summary> Movement speed </summary>
        protected float speed;

        /// <summary> Move Player Upwards </summary>
        protected float jumpDistance; 

        /// <summary> Checks whether the player is falling off the map or on the floor </summary>
        protected bool onGround; 

        /// <summary> Checking the status of the player to play the ANIMATION of knockback </summary>
        protected bool underAttack;
        protected float knockBackMultiplier;

        /// <summary> Player Health </summary>
        protected int maxHealth = 300;
        /// <summary>
        /// Also exposed as Health; HealthGain caps it at maxHealth, but HealthLoss can take it
        /// below zero.
        /// </summary>
        public int health = 300;
        
        /// <summary> Player Healthbar</summary>        
        public HealthBar healthbar;
        
        private InventoryManager inventory;

        
        /// <summary> Keybindings </summary>
        protected KeyCode jumpButton;

        public virtual void Start () 
        {
            rb = GetComponent<Rigidbody>();
            jumpButton = KeyCode.Space;

            jumpBox = GetComponentInChildren<BoxCollider>();
            // Requires a direct child named "Gun" that carries a Gun component.
            gun = transform.FindChild("Gun").GetComponent<Gun>();
            sword = GetComponentInChildren<Sword>();

            speed = 8.0f;
            jumpDistance = 300.0f;

            knockBackMultiplier = 1.0f;

            //weapon properties
            inventory = new InventoryManager(gun, sword);
        }

        public virtual void Update()
        {
            if (SwitchInput())
            {
                inventory.SwitchWeapon();
            }
            
            if (ShootInput())
            {
                // Firing uses the gun field found in Start, not inventory.Current.
                if (inventory.Current.type == WeaponType.Gun)
                {
                    gun.Fire();
                }
                else if (inventory.Current.type == WeaponType.Sword)
                {
                    sword.Attack = true;
                }
            }
            
            Death();
            healthbar.currentHealth = health;
            // The stun visual follows underAttack, so it shows for exactly as long as the hit-stun
            // lasts.
            stunned.SetActive(underAttack);

            Movement();
        }

        /// <summary>
        /// Reloads the current scene when health reaches zero, but only while
        /// ProjectGlobals.playGame is true.
        /// </summary>
        public virtual void Death()
        {
            // player won't die unless the game is being played (e.g. not during NEAT brain training)
            if (ProjectGlobals.playGame && health <= 0)
            {
                // restart the scene
                Application.LoadLevel(Application.loadedLevel);
            }
        }

        private void FixedUpdate()
        {
        }

        protected void Jumping()
        {
            // Clearing onGround at once allows only one jump until a collision with the floor
            // layer sets it again.
            if(JumpInput() && onGround == true)
            {
                rb.AddForce(new Vector3(0, jumpDistance, 0));
                onGround = false;
            }
        }

        protected virtual void Movement()
        {
            // While knocked back, both walking and jumping are ignored.
            if (!underAttack) //if the player is not in the knock back state, the player is free to control the movement 
            {
                float inputX = Input.GetAxis("Horizontal");
                float inputY = Input.GetAxis("Vertical");

                Vector2 direction = new Vector2(inputX, inputY);
                // Normalizing makes diagonal and partial inputs move at full speed; for example,
                // input (1,1) becomes about (0.707,0.707) before scaling by 8 times the frame
                // time.
                direction.Normalize();
                direction *= speed * Time.deltaTime;

                // Moves the rigidbody's position directly, along the player's own forward and
                // right axes, rather than through velocity.
                rb.position += transform.forward * direction.y + transform.right * direction.x;
                Jumping();
            }
        }

        protected virtual bool ShootInput()
        {
            return (Input.GetKey(KeyCode.Mouse0));
        }

        protected virtual bool JumpInput()
        {
            return (Input.GetKeyDown(jumpButton));
        }
        
        protected virtual bool SwitchInput()
        {
            return (Input.GetKeyDown(KeyCode.Tab));
        }

        // if the player bumps into the ground object, the player can jump.
        private void OnCollisionEnter(Collision collision)
        {
            if(collision.collider.gameObject.layer == LayerMask.NameToLayer("Terrain_FLOOR"))
            {
                onGround = true;
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            // The underAttack check makes the player immune to further hits until the hit-stun
            // ends.
            if (collider.gameObject.layer == LayerMask.NameToLayer("Enemy_ATTACK") && underAttack == false)
            {
                EnemyMelee melee = collider.GetComponent<EnemyMelee>();
                underAttack = true; 

                // Scales the offset from the attacker by knockbackForce.x, then lifts the vertical
                // part to at least knockbackForce.y; an offset of (2,0,0) with force (2,2) gives
                // (4,2,0), so the push grows with distance.
                Vector3 direction = transform.position - collider.transform.position;
                direction *= melee.knockbackForce.x;
                if (direction.y < melee.knockbackForce.y)
                {
                    direction.y = melee.knockbackForce.y;
                }
                direction *= knockBackMultiplier;

                rb.AddForce(direction, ForceMode.Impulse);
                HealthLoss(melee.damage);

                // Melee attacks set their own stun time, while fireballs always stun for 0.35
                // seconds.
                StartCoroutine(AttackKnockback(melee.hitStun));
            }
            if (collider.gameObject.layer == LayerMask.NameToLayer("Enemy_RANGED_ATTACK") && underAttack == false)
            {
                Fireball fireball = collider.GetComponent<Fireball>();
                underAttack = true;

                Vector3 direction = transform.position - collider.transform.position;
                direction *= fireball.knockbackForce.x;
                if (direction.y < fireball.knockbackForce.y)
                {
                    direction.y = fireball.knockbackForce.y;
                }
                direction *= knockBackMultiplier;

                rb.AddForce(direction, ForceMode.Impulse);
                HealthLoss(fireball.damage);

                StartCoroutine(AttackKnockback(0.35f));
            }
        }

        protected IEnumerator AttackKnockback(float _hitStun)
        {
            yield return new WaitForSeconds(_hitStun);
            underAttack = false;
        }

        protected void HealthLoss(int damage)
        {
            // previousHealth is recorded before the change, so the bar gets both the old and the
            // new values.
            healthbar.previousHealth = health;
            health -= damage;
            healthbar.currentHealth = health;
        }

        public void HealthGain(int gain)
        {
            healthUp.Play();

            healthbar.previousHealth = health;
            health += gain;
            // Healing past the maximum is capped; for example, 290 plus 50 gives 300.
            if(health > maxHealth)
            {
                health = maxHealth;
            }
            healthbar.currentHealth = health;
        }

        // when the ground is no longer under the player, set the bool onGround to false. 
        private void OnTriggerExit(Collider collider)
        {
            // Floor contact is gained on a physical collision but lost on a trigger exit from a
            // floor-layer collider.
            if (collider.gameObject.layer == LayerMask.NameToLayer("Terrain_FLOOR"))
            {
                onGround = false;
            }
        }

        public int Health { get { return health; } set { health = value; } }
        public int MaxHealth { get { return maxHealth; } set { maxHealth = value; } }
    }
}
