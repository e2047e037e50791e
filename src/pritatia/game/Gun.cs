/*
 * Gun is a Weapon that, while armed, recomputes a straight line of fire every frame. The line runs
 * from its barrel to a point targetDistance units ahead along the gun's own forward axis, and is
 * drawn, stored in lineParameters and passed to the parent Targeting component. Fire spaces shots
 * at least rateOfFire seconds apart, and FireBullet spawns the bullet prefab at the barrel, aimed
 * at the same forward point. Start must run before Update or Fire, because it creates the line
 * object and finds the animator and targeting. When the gun is holstered, the line collapses to
 * the world origin.
 */
using UnityEngine;
using pritatia.NEAT;

namespace pritatia.game
{
    public class Gun : Weapon
    {
        // Internal Variables
        private bool canFire = true;
        ///<summary> Value in seconds relative to one bullet fired per second </summary>
        public float rateOfFire = 0.2f;
        ///<summary> The bullet to be created </summary>
        public GameObject bulletBase;
        ///<summary> The barrel of the gun </summary>
        public GameObject barrel;
        ///<summary> The start point of the above </summary>
        protected Vector3 barrelPos;
        ///<summary> The particle system for the laser </summary>
        protected ParticleSystem laserHit;
        /// <summary>
        /// Holds the barrel point and the end point, overwritten on every armed frame;
        /// LineParameters returns this same array, so readers see later updates.
        /// </summary>
        private Vector3 [] lineParameters = new Vector3[2];
        /// <summary> Where the gun is aiming </summary>
        private Targeting targetting;

        /// <summary>
        /// Sets the length of the drawn line of fire and how far ahead each bullet's target lies.
        /// </summary>
        private float targetDistance = 100.0f;

        private Ray ray;
        private RaycastHit hit;

        // External Variables
        ///<summary> The crosshairs for the laser </summary>
        public RectTransform crossHairsTransform;
        /// <summary> Hit point for the laser </summary>
        private Vector3 target;
        /// <summary> Camera </summary>
        public Camera camera;
        /// <summary> Time since the weapon was last fired </summary>
        private float timeFired;
        /// <summary> If the gun was just fired </summary>
        private bool onCooldown = false;
        /// <summary> Line showing where the gun is aiming </summary>
        private GameObject lineOfFire;
        public Transform playerTransform;
        /// <summary> Animator that controls the different animations for the gun. </summary>
        private Animator animator;
		private CompanionData companionData;

        private void Start()
        {
            // The type is set in code, so InventoryManager recognises this weapon as a gun once
            // Start has run.
            type = WeaponType.Gun;
            barrelPos = barrel.transform.position;
            laserHit = GetComponentInChildren<ParticleSystem>();
            animator = GetComponentInChildren<Animator>();
            // Starts as a zero-length line; Update moves its endpoints each frame.
            lineOfFire = Lines.CreateLine(Vector3.zero, Vector3.zero, Color.red, 0.75f, 0.2f);
            // Searches this object and its parents, and may find nothing, which is why Update
            // checks for null.
            targetting = GetComponentInParent<Targeting>();
        }

        protected virtual void Update()
        {
            if (armed)
            {
                barrelPos = barrel.transform.position;
                target = Vector3.zero;

                // FOR NEAT BRAIN
                var barrelPoint = barrel.transform.position;
                // Measured from the gun's transform, not the barrel; a gun at the origin facing
                // (0,0,1) gives an end point of (0,0,100).
                var endPoint = this.transform.position + this.transform.forward * targetDistance;
                lineOfFire.GetComponent<LineRenderer>().SetPosition(0, barrelPoint);
                lineOfFire.GetComponent<LineRenderer>().SetPosition(1, endPoint);
                lineParameters[0] = barrelPoint;
                lineParameters[1] = endPoint;
                if (targetting != null)
                {
                    targetting.UpdateLOF(barrelPoint, endPoint);
                }
                Debug.DrawLine(barrelPoint, endPoint, Color.green);
            }
            else // gun is not armed, clear the line of fire
            {
                // Both endpoints set to the origin leave a zero-length, invisible line while the
                // gun is holstered.
                lineOfFire.GetComponent<LineRenderer>().SetPosition(0, Vector3.zero);
                lineOfFire.GetComponent<LineRenderer>().SetPosition(1, Vector3.zero);
            }
        }

        /// <summary>
        /// Position the laser hit particles based on where the GUN's raycast hits. Essentially, align the particle system to the 
        /// position of the raycast of the GUN
        /// </summary>
        /// <param name="laserRay"></param>
        private void PositionLaserHit(Ray laserRay)
        {
            // Casts up to 1000 units against the Terrain layer only; on a miss the particles stay
            // where they were.
            RaycastHit hitLocation;
            LayerMask terrainLayer = LayerMask.GetMask("Terrain");

            if (Physics.Raycast(laserRay, out hitLocation, 1000.0f, terrainLayer))
            {
                Debug.Log(hitLocation.collider.name);
                laserHit.transform.localPosition = hitLocation.transform.localPosition;
            }
        }

        public void Fire()
        {
            // Example with rateOfFire 0.2 and a shot at 3.0: a call at 3.1 stays on cooldown,
            // while a call at 3.2 clears it, resets the animation and fires in the same call.
            if (Time.time >= timeFired + rateOfFire)
            {
                onCooldown = false;
                animator.Play("Idle");
            }
            // canFire is an outside gate that can block shots even after the cooldown has passed.
            if (canFire && !onCooldown)
            {
                FireBullet();
                timeFired = Time.time;
                onCooldown = true;
                animator.Play("Gun_FIRE");
            }
        }

        private void FireBullet()
        {
            barrelPos = barrel.transform.position;
            GameObject bullet = Instantiate(bulletBase, barrelPos, transform.rotation) as GameObject;
            // The target lies on the drawn line of fire, so bullets follow the line the player
            // sees.
            bullet.GetComponent<Bullet>().Target = (this.transform.position + this.transform.forward * targetDistance);
            // Only bullet prefabs that carry a CompanionBullet get a reference back to the gun
            // that fired them.
            if (bullet.GetComponent<CompanionBullet>() != null)
            {
                bullet.GetComponent<CompanionBullet>().Gun = this;
            }
        }

        public bool CanFire { get { return canFire; } set { canFire = value; } }
        public Vector3[] LineParameters { get { return lineParameters; } }
		public Vector3 BarrelPoint { get { return barrel.transform.position; } }
		public Targeting GunTargetting { get { return targetting; } }
		public CompanionData CompanionData { get { return companionData; } set { companionData = value; } }
    }
}
