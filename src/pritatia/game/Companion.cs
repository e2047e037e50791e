/*
 * Drives an AI companion, a PlayerController, by presenting a trained network with the closest
 * enemy's bearing and acting on its outputs through a VirtualController. Each Update first handles
 * death or reset and the network hotkeys. It then turns the bearing of the enemy that
 * CompanionView sees as closest, taken relative to the companion's facing, into a value of about
 * -1 to 1. Outputs 0 to 3 become keypad presses, output 4 holds fire on button 5, and outputs 5
 * and 6 pick an aim direction that steers virtual mouse movement toward the enemy's torso.
 * Movement and Orientation then use the controller's keypad and mouse axes. The hit, miss, damage
 * and kill statistics go into one CompanionDataBP that Start shares with the gun.
 */
using UnityEngine;
using System.Linq;
using pritatia.BPNetwork;
using System.Collections;

namespace pritatia.game
{
    /// <summary>
    /// Behaviour implementation of enabling AI-controlled Companion
    /// </summary>
    public class Companion : PlayerController
    {
        // Bools to determine whether manual control
        // is active or not
        [SerializeField]
        private bool manualControl;
        /// <summary>
        /// When true, Update stops after the death handling and the timer, so no network, firing or
        /// movement runs.
        /// </summary>
        public bool lockMovements;

        // Some systems require rotation to be calculated based on normalised
        // direction values
        public float inputTest;
        // Check whether the enemy is directly in line of the companion
        // NOTE: Do not use. I donated this to the raycast. Move along :)
        // Still kinda hacky but the pitching makes this redundant
        public bool inLOF;
        // Used for training network. This is the normalised direction
        // from companion to closest enemy
        public float enemyDir;

        /// <summary>
        /// Copy of the controller's keypad state, refreshed every Update for inspection.
        /// </summary>
        public bool[] test;

        // New input controller
        private VirtualController controller = new VirtualController();
        public Vector2 inputTest2 = Vector2.zero;
        // sensitivity
        private float rotationSpeed = 5f;

        // in-game UI canvas which the script looks into to enable
        // enabling of the companion's vko
        private GameObject buttonUIparent;

        // Used for rotating the companion vertically
        public GameObject head;

        // Reference to view component
        private CompanionView view;

        // object to get player's rigidbody for impact velocities
        public GameObject player;

        // allows to keep track of how long each companion has been alive for
        // a measure to determine which is the best and highest fitness
        private float timeAlive;

        // Previous viewport distance to the target
        private Vector3 prevDistance = Vector3.zero;

        // Network
        private BPNetwork.BPNetwork NN;
        // Determines when network should start receiving calculations
        private bool beginTraining = false;
        // test variable used on enabling the training mode
        private bool restartTraining = false;
        // Keeps track of resets for analytics
        private int resetCounter;
        // Maximum amount of resets before companion's is terminated
        public int maxResets = 16;

        // To debug simple difference in movements computation
        // types between classic for-loop and single single instructions
        public float testValue;

        // Debug lines
        private GameObject mLine;
        private GameObject mLine2;

        // (debug) Used for local debug lines
        public Camera cam;
        // Data fed to network
        private CompanionDataBP data;

        // Analytics
        private BPAnalytics analytics;
        /// <summary>
        /// Must be set before Start, which creates the BPAnalytics writer only in that case;
        /// otherwise a null analytics object is passed to CompanionDataBP.
        /// </summary>
        public bool gatheringAnalytics = false;
        public string analyticsFileHeader;

        // For testing
        public float[] testOutput1;
        public float[] testOutput2;
        public float testDir;
        public float mouseTest;

        /// <summary>
        /// The virtual controller and view are set up before base.Start, and the data object must
        /// exist before it is handed to the gun so that bullets can record their results.
        /// </summary>
        public override void Start()
        {
            buttonUIparent = GameObject.Find("ButtonUI");

            controller.Initialise(buttonUIparent, null);

            view = GetComponentInChildren<CompanionView>();

            // Debug lines
            mLine = Lines.CreateLine(Vector3.zero, Vector3.zero, Color.cyan, 0.75f, 0.2f);

            base.Start();

            knockBackMultiplier = 0.75f;

            if (gatheringAnalytics)
                analytics = new BPAnalytics("BPCompanion" + System.DateTime.Now.ToString("(yyyy-dd-M_HH-mm-ss)"), analyticsFileHeader, true);

            // One CompanionDataBP is shared by this companion and its gun, and CompanionBullet
            // reaches it through gun.CompanionData to count hits, misses, damage and kills.
            data = new CompanionDataBP(this, FindObjectOfType<RoundSystem>(), analytics);

            gun.CompanionData = data;

            // Spawn point used by both Death and ResetCompanion.
            initialPos = transform.position;

            // Keeps the game updating while the window is out of focus.
            Application.runInBackground = true;

            // The network is built with false and then loaded from the named file, so
            // RespondToEnemy uses the loaded network from the first frame.
            NN = new BPNetwork.BPNetwork(false);

            NN.LoadNetworkFromFile2("BPNetwork(2017-23-4_06-49-46).dat");

        }

        /// <summary>
        /// Handles trainier delay
        /// </summary>
        /// <returns></returns>
        private IEnumerator TrainNetwork()
        {
            // Wait a bit for data to load from file2
            yield return new WaitForSeconds(5f);

            // delay for training
            Debug.Log("Network Training will begin in 3 seconds...");
            // Waits 8 seconds in all, 5 for loading and then the announced 3, before replacing NN
            // with a network built with true.
            yield return new WaitForSeconds(3f);
            Debug.Log("Training has started");

            // start training
            NN = new BPNetwork.BPNetwork(true);
        }

        /// <summary>
        /// Handles trainier delay. Pauses trainer until a later time in the game
        /// </summary>
        /// <returns>IEnumerator</returns>
        private IEnumerator TrainNetworkOnline()
        {
            // Wait a bit for training thread to be ready
            yield return new WaitForSeconds(7f);

            // delay for training
            Debug.Log("Network Training will begin in 3 seconds...");
            // After 10 seconds in all, beginTraining lets HandleNetwork call OnlineTrain every
            // frame until it reports completion.
            yield return new WaitForSeconds(3f);
            Debug.Log("Training has started");

            // start training
            beginTraining = true;
        }

        /// <summary>
        /// Updates the AI controlled character
        /// </summary>
        public override void Update()
        {
            // Automatic resetting of the companion whenever it dies, useful for training
            // used also to upload companion data analytics to a text file
            if (!ProjectGlobals.playGame && health <= 0)
            {
                // Outside play mode a dead companion is reset rather than respawned. Once
                // resetCounter reaches maxResets (16 by default) with analytics on, the averages
                // are printed on that reset and on every later one.
                if (gatheringAnalytics && resetCounter >= maxResets)
                {
                    data.PrintBPAverages();
                    
                }
                ResetCompanion();
                resetCounter++;

                        

                // Returning skips the rest of the frame, including Death, so a reset and a respawn
                // never both run in one frame.
                return;
            }

            // Normal repositioning whenever the companion dies
            Death();

            // timeAlive is zeroed only by ResetCompanion, so in play mode it keeps counting across
            // respawns.
            timeAlive += Time.deltaTime;

            // Stop any movement of the companion
            if (lockMovements)
                return;

            // Controls testing of the network.
            // test setup still needs im0provements
            HandleNetwork();

            // No difference to how the actual player fires a bullet
            if (ShootInput())
                gun.Fire();

            // Allow automatic answers of how the companion should respond when
            // they can see the player
            RespondToEnemy();

            // Update virtual controller
            // because some values are polled within this update block
            controller.Update();
            
            // Test value for evaluating companion's pitch orientation
            test = controller.KeypadInput;

            // Debug lines to check target
            DrawDebugLine();

            // Update hit state for visual feedback
            stunned.SetActive(underAttack);

            // move this character
            Movement();
            // Rotate the character
            Orientation();

            // same as previous buttons procedures
            controller.PrevButtons = controller.Buttons;

            // Runs last, after Movement and Orientation have read this frame's keypad and mouse
            // state and the button state has been copied into PrevButtons.
            controller.LateUpdate();

        }

        /// <summary>
        /// Reset companion whenever it dies
        /// </summary>
        public override void Death()
        {
            // Only in play mode; outside it, Update's reset branch has already handled the death
            // and returned.
            if (ProjectGlobals.playGame)
            {
                if (health <= 0)
                {
                    // A respawn restores position, rotation and health but, unlike ResetCompanion,
                    // keeps timeAlive, the seen list and the round data.
                    transform.position = initialPos;
                    transform.rotation = Quaternion.Euler(Vector3.zero);
                    health = maxHealth;

                    healthbar.ResetHealthBar();
                }
            }
        }


        /// <summary>
        /// Calculates companion's automatic response to the player
        /// </summary>
        private void RespondToEnemy()
        {
            // If an enemy is within the companion's view
            if (view.Closest != null)
            {
                // Determine normalised direction
                float dir = EnemyDetectionWithRotation(view.Closest.transform.parent);

                // Set the direction
                enemyDir = dir;

                // Response of network output
                float[] output = NN.PresentPattern(new Pattern(dir));

                // Set the controller
                float[] buttonsToPress = output.ToList().GetRange(0, 4).ToArray();
                // The first four outputs become the four keypad states. Together with the indexes
                // below, the network must return at least seven values.
                controller.KeypadInput = Conversions.FloatToBool(buttonsToPress);


                // Output 4 holds or releases button 5, which ShootInput reads, so firing goes on
                // for as long as the output stays on.
                if (Conversions.FloatToBool(output[4]))
                    controller.PressButton((int)ButtonType.Attack_Two);
                else
                    controller.ReleaseButton((int)ButtonType.Attack_Two);

                // Outputs 5 and 6 choose the sign of the horizontal aim. Left wins if both are on,
                // and if neither is on the value stays 0, which TargetClosest3 replaces with the
                // sign of the target's x.
                bool aimLeft = Conversions.FloatToBool(output[5]);
                bool aimRight = Conversions.FloatToBool(output[6]);

                float xAim = 0;

                if (aimLeft)
                    xAim = -1;
                else if (aimRight)
                    xAim = 1;

                testDir = xAim;

                // Control the mouse movements to target player
                TargetClosest3(xAim);

            }
            else
            {
                // Release companion controls whenever there is no player to respond to
                controller.KeypadInput = new bool[4];
                // With nothing in view, the keypad and fire button are released so the companion
                // stops moving and shooting, and EnemyDir reads 0.
                controller.ReleaseButton((int)ButtonType.Attack_Two);
                enemyDir = 0;
                inLOF = false;
            }

        }

        /// <summary>
        /// Handles calls to control the network's behaviour
        /// </summary>
        private void HandleNetwork()
        {
            // Quick control of restart condition
            if (Input.GetKeyDown(KeyCode.R))
                restartTraining = true;

            // Allow delay in network training
            if (beginTraining)
                // Begin training and determine if training is complete
                if (NN.OnlineTrain(restartTraining))
                    beginTraining = false;

            // Shift+S saves the current network to file.
            if (Input.GetKey(KeyCode.LeftShift))
            {
                if (Input.GetKeyDown(KeyCode.S))
                    NN.SaveNetworkToFile();
            }

            // Cleared after the OnlineTrain call, so pressing R asks for a restart on that frame's
            // call only.
            restartTraining = false;

            // Test canned output
            if (Input.GetKeyDown(KeyCode.T))
                NN.Test();

            // Stop training
            if (Input.GetKeyDown(KeyCode.Delete))
                NN.TerminateTrainingThread();
        }

        /// <summary>
        /// Determines angle from player to companion
        /// </summary>
        /// <param name="_enemy"></param>
        /// <returns>direction between player and companion</returns>
        private float EnemyDetectionWithRotation(Transform _enemy)
        {
            // make 2d vector with X and Z because Z is vertical axis
            Vector2 companionPos = new Vector2(transform.position.x, transform.position.z);
            // companionPos holds this object's x/z position and enemyPos holds _enemy's, so target
            // points from this companion to the enemy on the ground plane.
            Vector2 enemyPos = new Vector2(_enemy.transform.position.x, _enemy.transform.position.z);

            // Calculate directional vector between enemy and companion
            Vector2 target = enemyPos - companionPos;

            // Determine the angle in degrees
            // to calculate angle you need the direction vector between point A and B, and then
            // convert to degrees
            float angle = Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg;

            // determine cmpanion's rotation
            float compRot = Conversions.RotationClamp(transform.rotation.eulerAngles.y, 180);

            // calculate angle relative to companions rotation
            angle += compRot;

            // The world bearing in degrees, from Atan2 times 57.29578, has the companion's yaw
            // added, and both values pass through Conversions.RotationClamp with 180.
            angle = Conversions.RotationClamp(angle, 180);

            // Normalise angle
            float direction = angle * 0.0055555557f;

            // Multiplying by 0.0055555557 scales the angle so that 180 becomes 1 and 90 becomes
            // about 0.5. A value beyond ±1 only logs a warning and is still returned.
            if (direction > 1 || direction < -1)
                Debug.LogWarning("Invalid relative direction");

            inputTest = direction;
            return direction;
        }

        /// <summary>
        /// Same bearing and scaling as EnemyDetectionWithRotation, but in world terms, without the
        /// companion's yaw.
        /// </summary>
        private float EnemyDetection(Transform _enemy)
        {
            // make 2d vector with X and Z because Z is vertical axis
            Vector2 companionPos = new Vector2(transform.position.x, transform.position.z);
            Vector2 enemyPos = new Vector2(_enemy.transform.position.x, _enemy.transform.position.z);

            // Calculate directional vector between enemy and companion
            Vector2 target = enemyPos - companionPos;

            // Determine the angle in degrees
            float angle = Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg;

            float direction = angle * 0.0055555557f;

            return direction;
        }

        /// <summary>
        /// Controls the movemetns of the companion
        /// </summary>
        protected override void Movement()
        {
            // At the moment there is no sprinting for the companion, may be added later
            Vector2 position = new Vector2(controller.VirtualKeypad.x, controller.VirtualKeypad.y);

            // Normalising keeps diagonal moves at the same speed as straight ones, and a zero
            // input stays zero.
            position.Normalize();
            position *= speed * Time.deltaTime;

            // y moves forward and back and x strafes, both along the companion's current facing.
            transform.position += transform.forward * position.y;
            transform.position += transform.right * position.x;

            Jumping();
        }

        /// <summary>
        /// Handles vertical rotation of companion
        /// </summary>
        private void Orientation()
        {
            // Fetch mouse movement
            float horizontal = (controller.Mouse.Axes.x) * rotationSpeed;
            // The virtual mouse axes are used like the player's real mouse: scaled by
            // rotationSpeed, with y negated.
            float vertical = -(controller.Mouse.Axes.y) * rotationSpeed;

            // Rotate companion in its x and y axes
            transform.Rotate(0, horizontal, 0);
            head.transform.Rotate(vertical, 0, 0);

            // Clamp angles so that it doesn't rotate back onto itself
            Quaternion tempQuat = head.transform.localRotation;
            // Same pitch limits as CameraController: the quaternion's x component is kept between
            // -0.2 and 0.5 and z is zeroed.
            tempQuat.x = Mathf.Clamp(tempQuat.x, -0.2f, 0.5f);
            tempQuat.z = 0;

            // The clamped head rotation is also copied onto the gun, and the mouse axes are then
            // zeroed so each movement is applied only once.
            head.transform.localRotation = tempQuat;

            // Set the gun's rotation to match the companion as closely as possible to where it's looking
            gun.transform.localRotation = tempQuat;

            // reset axes movement and wait for next function call
            controller.Mouse.Axes = Vector2.zero;
        }

        /// <summary>
        /// Rotates the companion towards the closest enemy
        /// </summary>
        private void TargetClosest()
        {
            // Turns the whole body toward the parent's local position raised by 2 units, covering
            // 5 * deltaTime of the remaining rotation each frame.
            if (view.Closest != null)
            {
                Vector3 direction = (view.Closest.transform.parent.localPosition + Vector3.up * 2) - transform.position;
                Quaternion rot = Quaternion.LookRotation(direction);
                transform.rotation = Quaternion.Lerp(transform.rotation, rot, 5 * Time.deltaTime);
            }
        }

        /// <summary>
        /// Control mouse movements to direct the companion to look at the player
        /// </summary>
        private void TargetClosest2()
        {
            if (view.Closest != null)
            {
                Vector2 targetDirection = Vector2.zero;

                // Aims at the head point; the offset that gun.GunTargetting.DistanceToClosestPoint
                // returns has its x and y doubled into mouse movement.
                Vector3 closest = view.Closest.Coordinates[EnemyParts.Head];

                Vector3 viewportPos = gun.GunTargetting.DistanceToClosestPoint(closest, true);

                // The idea here is to track velocity (hence distance / time elapsed)
                // which can give a faster response at the time of writing
                float distX = (viewportPos.x - prevDistance.x) / Time.fixedDeltaTime;

                targetDirection.x = viewportPos.x * 2;
                targetDirection.y = viewportPos.y * 2;


                controller.Mouse.MoveMouse(targetDirection);

                prevDistance = viewportPos;

            }
        }
        /// <summary>
        /// Control mouse movements to direct the companion to look at the player
        /// </summary>
        private void TargetClosest3(float xDirection)
        {
            // Needs view.Closest to be non-null; RespondToEnemy calls this only inside that check.
            Vector2 targetDirection = Vector2.zero;

            Vector3 closest = view.Closest.Coordinates[EnemyParts.Torso];

            Vector3 viewportPos = gun.GunTargetting.DistanceToClosestPoint(closest, true);

            // Account for 0 x values on the x axis to determine the next direction
            if (xDirection == 0)
                xDirection = Mathf.Sign(viewportPos.x);

            // The network sets only the horizontal sign, while the size comes from the torso
            // offset: an offset x of -0.3 with xDirection 1 moves the mouse +0.6.
            targetDirection.x = Mathf.Abs(viewportPos.x) * xDirection * 2;
            // The network does not decide the vertical aim, which always follows twice the
            // offset's y.
            targetDirection.y = viewportPos.y * 2;


            controller.Mouse.MoveMouse(targetDirection);
        }

        /// <summary>
        /// Resets the conditions of the companion
        /// </summary>
        private void ResetCompanion()
        {
            // A full reset for training: besides position and health, it zeroes the gun and head
            // rotation, any pending mouse movement, the enemies seen so far and the round data.
            transform.position = initialPos;
            transform.rotation = Quaternion.Euler(Vector3.zero);
            gun.transform.localRotation = Quaternion.Euler(Vector3.zero);
            head.transform.localRotation = Quaternion.Euler(Vector3.zero);
            controller.Mouse.Axes = Vector2.zero;
            view.seen.Clear();
            // Reset round data for analytics
            data.Reset(false);

            timeAlive = 0;

            health = maxHealth;
            healthbar.ResetHealthBar();
        }

        /// <summary>
        /// Enables jump input from virtual controller
        /// </summary>
        /// <returns></returns>
        protected override bool JumpInput()
        {
            // A jump needs button 4 in the Down state only, unlike ShootInput, which also accepts
            // Pressed.
            return controller[4] == ButtonState.Down;
        }
        /// <summary>
        /// Enables shoot input from virtual controller
        /// </summary>
        /// <returns></returns>
        protected override bool ShootInput()
        {
            // Accepting Pressed as well as Down keeps the gun firing while output 4 holds button
            // 5.
            return controller[(int)ButtonType.Attack_Two] == ButtonState.Down || controller[(int)ButtonType.Attack_Two] == ButtonState.Pressed;
        }
        /// <summary>
        /// No practical use for companion switch input
        /// </summary>
        /// <returns></returns>
        protected override bool SwitchInput()
        {
            return false;
        }

        /// <summary>
        /// Allows companion data to be fetched by other scripts
        /// </summary>
        public pritatia.NEAT.CompanionData Data { get { return data; } }

        /// <summary>
        /// Companion direction to the player
        /// </summary>
        public float EnemyDir { get { return enemyDir; } }
        /// <summary>
        /// Time companion has been alive for on a single round
        /// </summary>
        public float TimeAlive { get { return timeAlive; } }

        /// <summary>
        /// Draw Debug Line between player and  companion
        /// </summary>
        private void DrawDebugLine()
        {
            // With no target, the line's end is pulled back to the companion, which collapses the
            // line while its start stays where it was last set.
            if (view.Closest != null)
            {
                mLine.GetComponent<LineRenderer>().SetPosition(0, transform.position);
                mLine.GetComponent<LineRenderer>().SetPosition(1, view.Closest.transform.position);

            }
            else
                mLine.GetComponent<LineRenderer>().SetPosition(1, transform.position);
        }
    }
}
