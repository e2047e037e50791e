/*
 * Gives an enemy a melee strike. When the detector reports the player and no strike is running, a
 * box trigger is enabled. Over attackSpeed seconds its center rises by attackRange while its size
 * scales by attackSize, after which it is disabled and restored. The nested HurtBox holds the
 * collider with its start and end center and size, computed once in Start from the collider's
 * authored values. Enemy reads the attack flag each frame to hold movement and ranged attacks.
 */
using UnityEngine;
using System.Collections;

namespace pritatia.game
{
    public class EnemyMelee : MonoBehaviour
    {
        public float attackRange;
        public float attackSpeed;
        public float attackSize;
        public HurtBox hurtBox;
        private ParticleSystem pSystem;

        public Detector detector;
        public Vector2 knockbackForce;
        public float hitStun;
        public int damage;
        // Use this for initialization
        void Start()
        {
            // The box's current center and size at Start become the resting pose.
            hurtBox = new HurtBox(GetComponent<BoxCollider>(), attackRange, attackSpeed, attackSize);
            pSystem = GetComponentInChildren<ParticleSystem>();
        }

        public void TriggerAttack()
        {
            // The flag keeps a swing from restarting while one is in progress.
            if (!hurtBox.attack)
            {
                if (detector.Detect.playerDetected)
                {
                    pSystem.Play();
                    Attack();
                }
            }
        }

        void Attack()
        {
            hurtBox.attack = true;
            hurtBox.box.enabled = true;
            StartCoroutine(AttackCoroutine());
        }

        IEnumerator AttackCoroutine()
        {
            float elapsed = 0f;

            // Linear sweep. For example, with speed 0.5 and range 1 from a center height of 0, at
            // 0.25 seconds step is 0.5 and the center is at height 0.5.
            while (elapsed < hurtBox.speed)
            {
                float step = elapsed / hurtBox.speed;
                hurtBox.box.center = Vector3.Lerp(hurtBox.initialPos, hurtBox.targetPos, step);
                hurtBox.box.size = Vector3.Lerp(hurtBox.initialSize, hurtBox.targetSize, step);
                elapsed += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // The loop exits on the first frame where elapsed reaches speed, so the last applied
            // pose may fall short of the target; ResetHurtBox then restores the start pose.
            hurtBox.box.enabled = false;
            hurtBox.attack = false;
            ResetHurtBox();
        }

        void ResetHurtBox()
        {
            hurtBox.box.center = hurtBox.initialPos;
            hurtBox.box.size = hurtBox.initialSize;
        }

        // Update is called once per frame
        void Update()
        {

        }

        public HurtBox GetHurtBox
        {
            get { return hurtBox; }
            set { hurtBox = value; }
        }

        // Hrerarchy equivalent 'Hurt_Box' trigger usage.
        // Only used for melee enemies, so no need to have in seperate class.
        public class HurtBox
        {
            public BoxCollider box;

            public Vector3 initialPos;  // Initial position of the box.
            public Vector3 initialSize;

            public Vector3 targetPos;   // Target position of the box.
            public Vector3 targetSize;

            public bool attack; // Stores whether or not the enemy is attacking.
            public float range; // The range (vertical) at which the box moves during an attack.
            public float speed; // The speed (seconds) to complete the attack.
            public float sizeModifier; // The size change of the box from initial to target.

            public HurtBox(BoxCollider _box, float _range, float _speed, float _sizeModifier)
            {
                box = _box;
                // The collider starts disabled and is only enabled during a swing.
                box.enabled = false;
                range = _range;
                speed = _speed;
                sizeModifier = _sizeModifier;
                initialPos = box.center;
                initialSize = box.size;
                targetPos = new Vector3(box.center.x, box.center.y + range, box.center.z);
                // A modifier of 1 keeps the size unchanged; for example, 1.5 grows a 1 by 1 by 1
                // box to 1.5 on each side.
                targetSize = box.size * sizeModifier;
            }
        }
    }
}
