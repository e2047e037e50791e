/*
 * Runs a player character whose inputs come from a virtual controller rather than from a person.
 * Each frame Update records line-of-fire data and then picks one of three paths: a single trainer
 * decides when a life ends, group training only flags death, or a loaded NEAT organism turns
 * sensor readings into controller input. After that, the shared controller state drives shooting,
 * movement and rotation. Start must run first. It builds CompanionData, loads the brain file,
 * creates the trainer or output decoder, and initialises CompanionSensory so its arrays exist.
 * ResetCompanion returns position, counters and data to a fresh life between trials.
 */
using pritatia.NEAT;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Color = UnityEngine.Color;

namespace pritatia.game
{
    public class CompanionNEAT : PlayerController
    {
        private CompanionView view;
        /// <summary>
        /// Shared by every path: the brain or trainer writes buttons and axes here, and the input
        /// overrides, Movement and Orientation read them in the same frame.
        /// </summary>
        private VirtualController controller = new VirtualController();

        /// <summary>
        /// Updated each frame by GetInput from a raycast along the gun's line against the
        /// Enemy_BASE layer.
        /// </summary>
        public bool inLOF;
        public float enemyDir;
        public float enemyDist;
        public float timeAlive;
        /// <summary>
        /// Seconds during which an enemy was in the line of fire while Attack_Two was in the
        /// Pressed state; cleared by ResetCompanion.
        /// </summary>
        public float LOFtime;
        public float LOFdistance;

        /// <summary>
        /// Holds the same array object as sensory.Hits, so the values the sweeps write each frame
        /// show up here without copying again.
        /// </summary>
        public float[] HitInputs;

        public bool useBrain;
        /// <summary>
        /// Only BrainType.SIXTERRAIN_SIXSLICE_LOF_LOFDIST changes behaviour here: it adds the
        /// line-of-fire distance as an extra network input in UseBrain.
        /// </summary>
        public BrainType brainType;

        /// <summary>
        /// Set only by GroupTrainingLoop when the controller reports a deadlock, read through
        /// Deadlocked, and cleared by ResetCompanion.
        /// </summary>
        private bool companionDeadlocked;

        public int id;
        private GameObject buttonUIparent;
        public GameObject head;
        public GameObject player;
        private GameObject mLine;
        private GameObject mLine2;
        public Camera cam;

        private CompanionData data;
        /// <summary>
        /// Replaced in Start by a new TrainCompanion when runNEAT is on outside group training.
        /// </summary>
        [SerializeField] private TrainCompanion trainer;
        private TrainCompanionGroup groupTrainer;
        private CompanionSensory sensory;
        /// <summary>
        /// Passed by ref into the TrainCompanion constructor, or built in Start for brain-only
        /// mode; in group training it is not created here, so it must be assigned through NeatOut
        /// before GroupTrainingLoop uses it.
        /// </summary>
        private NetworkOutput neatOut;
        private NEATanalytics organismAnalysis;
        private TrainingDrill drill;
        private Organism brain;
        public RoundSystem roundSystem;

        /// <summary>
        /// Multiplies the virtual mouse axes before they are applied as yaw and pitch in
        /// Orientation.
        /// </summary>
        private float rotationSpeed = 5;

        /// <summary>
        /// Will perform NEAT training on this companion when enabled, disable to test training.
        /// </summary>
        public bool runNEAT = true;

        /// <summary>
        /// Enable/disable writing *_Analytics.txt files. 
        /// </summary>
        public bool writeAnalytics = true;

        /// <summary>
        /// Enable/disable writing *.organism and _TestGenome.txt files.
        /// </summary>
        public bool saveOrganisms = true;

        /// <summary>
        /// Renames the brain to be loaded will move to packaging. Example: Brain_Sample.Organism.
        /// </summary>
        public string brainName = string.Empty;

        /// <summary>
        /// Set from outside through the Stagnation property; either training loop treats it as an
        /// end of life.
        /// </summary>
        private bool stagnation;
        public bool dead;
        /// <summary>
        /// Counts brain evaluations, one per death in brain-test mode.
        /// </summary>
        private int testCounter;
        /// <summary>
        /// Seconds the position has stayed exactly unchanged between frames, measured in
        /// TrainingLoop and zeroed on any movement or reset.
        /// </summary>
        private float immobileCounter;

        /// <summary>
        /// Written at the start of Movement, before the move. TrainingLoop runs earlier in the next
        /// Update, so it compares last frame's starting position with the current one.
        /// </summary>
        private Vector3 previousPos = new Vector3();

        //this is just for testing
        public List<float> outputTest = new List<float>();

        public override void Start()
        {
            // In group training the id comes from the parent TrainingStage and the controller gets
            // no button UI. Otherwise the on-screen button panel is found, a cyan debug line is
            // created for DrawDebugLine, and the app keeps running while unfocused.
            if (Global.GroupTraining)
            {
                this.id = this.GetComponentInParent<TrainingStage>().id;
                controller.Initialise(null, this);
            }
            else
            {
                buttonUIparent = GameObject.Find("ButtonUI");
                controller.Initialise(buttonUIparent, this);
                mLine = Lines.CreateLine(Vector3.zero, Vector3.zero, Color.cyan, 0.75f, 0.2f);
                Application.runInBackground = true;
            }


            base.Start();
            // Overrides the knockback after base setup and records the spawn point that Death and
            // ResetCompanion return to.
            knockBackMultiplier = 0.75f;
            initialPos = transform.position;
            drill = FindObjectOfType<TrainingDrill>();
            // Group training uses the round system assigned to this companion's stage; single mode
            // uses the first RoundSystem found in the scene.
            if (Global.GroupTraining)
            {
                data = new CompanionData(this, roundSystem, false);
            }
            else
            {
                data = new CompanionData(this, FindObjectOfType<RoundSystem>(), false);
            }
            // The gun gets the same CompanionData instance, so what it records goes into this
            // companion's data.
            gun.CompanionData = this.data;
            // A non-empty project-wide organism name overrides the inspector brainName.
            if (!string.IsNullOrEmpty(ProjectGlobals.organismName))
            {
                this.brainName = ProjectGlobals.organismName;
            }
            // Reads the named file from StreamingAssets and deserialises it; if the result is not
            // an Organism, the as cast leaves brain null and brain mode is skipped later.
            if (brainName != string.Empty && useBrain)
            {
                brain = new Organism();
                MemoryStream dStream = new MemoryStream(File.ReadAllBytes(Application.streamingAssetsPath + "/" + brainName));
                BinaryFormatter rebuilder = new BinaryFormatter();
                brain = rebuilder.Deserialize(dStream) as Organism;
                dStream.Close();
            }

            // runNEAT takes precedence: a loaded brain is only driven when training is off.
            if (runNEAT)
            {
                if (Global.GroupTraining)
                {
                    groupTrainer = FindObjectOfType<TrainCompanionGroup>();
                }
                else
                {
                    // Saving of organisms is copied into the global flag that the NEAT code reads.
                    trainer = new TrainCompanion(this, ref neatOut, writeAnalytics, null);
                    Global.SaveEnabled = this.saveOrganisms;
                }
            }
            else if (brain != null && useBrain)
            {
                Global.Initialise();
                // The output decoder is sized from the phenotype's output count.
                neatOut = new NetworkOutput(brain.Phenotype.Outputs.Count, 5, 2);
                if (writeAnalytics)
                {
                    // The analytics file name combines the brain name with a timestamp, so each
                    // run writes a new file.
                    organismAnalysis = new NEATanalytics(brainName + "_Analytics" + System.DateTime.Now.ToString("(yyyy-dd-M_HH-mm-ss)"), brainName + " Analysis, 2 Spawners (hard): " + Environment.NewLine, true, true);
                    data.printAverages = true;
                }
            }

            // Sensory must be initialised before its Hits array is read at the end of Start.
            sensory = GetComponentInChildren<CompanionSensory>();

            if (brain != null && useBrain && !runNEAT)
            {
                // One is subtracted because UseBrain prepends a constant 1 to the inputs. With
                // SensoryStructure.Mixed, Initialise sizes its arrays from Global.SensorCount and
                // the slice count instead of from this argument.
                sensory.Initialise(brain.Phenotype.Inputs.Count - 1, false, SensoryStructure.Mixed);
            }
            else if (runNEAT)
            {
                if (Global.GroupTraining)
                {
                    sensory.Initialise(groupTrainer.InputCount, false, SensoryStructure.Mixed);
                }
                else
                {
                    sensory.Initialise(trainer.InputCount, false, SensoryStructure.Mixed);
                }
            }
            this.HitInputs = sensory.Hits;
        }

        /// <summary>
        /// Order matters. GetInput refreshes inLOF before the brain reads it, the brain or trainer
        /// sets buttons before controller.Update, and PrevButtons is copied last so the next frame
        /// can tell new presses from held ones.
        /// </summary>
        public override void Update()
        {
            GetInput();

            if(runNEAT)
            {
                if(Global.GroupTraining)
                {
                    GroupTrainingLoop();
                }
                else
                {
                    TrainingLoop();
                }
            }
            else if (brain != null && useBrain)
            {
                // Outside play mode a death is scored, counted and followed by a reset before the
                // brain runs again this frame.
                if (!ProjectGlobals.playGame && health <= 0)
                {
                    data.Evaluate(true, 0, 0, false, organismAnalysis);
                    testCounter++;
                    ResetCompanion();
                }
                UseBrain();
                // Does nothing unless ProjectGlobals.playGame is set.
                Death();
            }
            controller.Update();
            // Pressing 1 prints the current fitness.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                data.PrintCurrentFitness();
            }

            // The health bar and debug line exist only outside group training.
            if (!Global.GroupTraining)
            {
                healthbar.currentHealth = this.health;
                DrawDebugLine();
            }

            stunned.SetActive(underAttack);
            if (ShootInput())
            {
                gun.Fire();
            }
            Movement();
            Orientation();
            // Saves this frame's button states so the next frame can compare against them.
            controller.PrevButtons = controller.Buttons;
            controller.LateUpdate();
        }
        /// <summary>
        /// In play mode a dead companion respawns at its start point with full health and a reset
        /// bar; outside play mode nothing happens here.
        /// </summary>
        public override void Death()
        {
            if (ProjectGlobals.playGame)
            {
                if (health <= 0)
                {
                    this.transform.position = initialPos;
                    this.transform.rotation = Quaternion.Euler(Vector3.zero);
                    health = maxHealth;
                    healthbar.ResetHealthBar();
                }
            }
        }

        #region Data collection functions
        /// <summary>
        /// Adds the frame time to timeAlive and casts a ray of length 1000 from the first gun line
        /// point toward the second. The ray tests only the Enemy_BASE layer to decide whether an
        /// enemy is in the line of fire.
        /// </summary>
        private void GetInput()
        {
            timeAlive += Time.deltaTime;

            Ray LOF = new Ray(gun.LineParameters[0], gun.LineParameters[1] - gun.LineParameters[0]);
            RaycastHit hit;
            LayerMask mask = LayerMask.GetMask("Enemy_BASE");
            inLOF = Physics.Raycast(LOF, out hit, 1000, mask);
            // Uses the x part of GetDistance, which is 0 when no closest enemy is known.
            LOFdistance = GetDistance().x;

            if (inLOF && controller.Buttons[(int)ButtonType.Attack_Two] == ButtonState.Pressed)
            {
                LOFtime += Time.deltaTime;
            }
        }
        /// <summary>
        /// Puts the companion back to its start pose and clears the per-life counters and flags,
        /// the deadlock check and the mouse axes. It also resets data (passing disableRoundSystem
        /// on), the drill if one exists, and health.
        /// </summary>
        public void ResetCompanion(bool disableRoundSystem = false)
        {
            this.transform.position = initialPos;
            this.transform.rotation = Quaternion.Euler(Vector3.zero);
            gun.transform.localRotation = Quaternion.Euler(Vector3.zero);
            head.transform.localRotation = Quaternion.Euler(Vector3.zero);
            controller.Mouse.Axes = Vector2.zero;
            stagnation = false;
            dead = false;
            immobileCounter = 0;
            timeAlive = 0;
            LOFtime = 0;
            controller.deadlockCheck = 0;
            companionDeadlocked = false;
            data.Reset(disableRoundSystem);
            if (drill != null)
            {
                drill.ResetDrill();
            }
            health = maxHealth;
            if (!Global.GroupTraining)
            {
                // The health bar exists only outside group training.
                healthbar.ResetHealthBar();
            }
        }
        /// <summary>
        /// In brain-test mode with analytics on, the collected averages are written once when the
        /// app quits.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (this.brain != null && this.useBrain && this.writeAnalytics)
            {
                this.data.PrintAverages(this.organismAnalysis);
            }
        }

        /// <summary>
        /// Movement is in local space. The keypad vector is normalised so diagonals are not faster:
        /// (1,1) becomes about (0.707,0.707) before scaling by speed and frame time. A zero vector
        /// stays zero.
        /// </summary>
        protected override void Movement()
        {
            previousPos = this.transform.position;
            Vector2 movementVector = new Vector2(controller.VirtualKeypad.x, controller.VirtualKeypad.y);
            movementVector.Normalize();
            movementVector *= speed * Time.deltaTime;

            this.transform.position += (this.transform.forward * movementVector.y) + (this.transform.right * movementVector.x);
            Jumping();
        }

        /// <summary>
        /// Applies the mouse x axis as yaw on the body and the negated y axis as pitch on the head.
        /// The axes are then cleared, so one rotation input acts for only one frame.
        /// </summary>
        private void Orientation()
        {
            float x = controller.Mouse.Axes.x * rotationSpeed;
            float y = -controller.Mouse.Axes.y * rotationSpeed;

            this.transform.Rotate(0, x, 0);

            head.transform.Rotate(y, 0, 0);

            Quaternion headrot = head.transform.localRotation;
            // Pitch is limited by clamping the raw quaternion x component to -0.2..0.5, and roll
            // is removed by zeroing z before the rotation is written back.
            headrot.x = Mathf.Clamp(headrot.x, -0.2f, 0.5f);
            headrot.z = 0;
            head.transform.localRotation = headrot;

            // The gun copies the head's local rotation so it points where the head looks.
            gun.transform.localRotation = headrot;
            controller.Mouse.Axes = Vector2.zero;
        }

        /// <summary>
        /// Returns zero when there is no closest enemy. Otherwise it doubles the targeting
        /// distance, so (0.3,-0.1) becomes (0.6,-0.2).
        /// </summary>
        public Vector2 GetDistance()
        {
            Vector2 returnDist = Vector2.zero;
            if (sensory.Closest != null)
            {

                Vector3 worldPos = sensory.Closest.position;
                returnDist = gun.GunTargetting.DistanceToClosestPoint(worldPos, false);
                returnDist *= 2;
            }
            return returnDist;
        }
        /// <summary>
        /// Builds the network input in a fixed order: a constant 1, every ray hit, every slice
        /// enemy value, optionally the LOF distance, then inLOF as -1 or 1. With 6 rays and 6
        /// slices on the LOF-distance brain type that is 15 values. The order must match the one
        /// the organism was trained with.
        /// </summary>
        private void UseBrain()
        {
            List<float> inputList = new List<float>();
            inputList.Add(1);
            for (int i = 0; i < this.sensory.Hits.Length; i++)
            {
                inputList.Add(sensory.Hits[i]);
            }
            for (int i = 0; i < this.sensory.enemies.Length; i++)
            {
                inputList.Add(sensory.enemies[i]);
            }
            if (this.brainType == BrainType.SIXTERRAIN_SIXSLICE_LOF_LOFDIST)
            {
                inputList.Add(this.GetDistance().x);
            }
            inputList.Add(Conversions.BoolToFloat(inLOF, -1f, 1f));

            brain.Phenotype.LoadSensorData(inputList.ToArray());
            // If activation fails, a warning is logged but the outputs are still read and applied.
            if (!brain.Phenotype.Activate())
            {
               Debug.LogWarning("Phenotype Activation failed...");
            }

            neatOut.ReadOutputs(brain.Phenotype.Outputs, ref outputTest);
            // Writes the decoded outputs into the shared controller by ref, together with the
            // current target distance.
            neatOut.SetController(ref controller, GetDistance());
        }
        /// <summary>
        /// Tracks stillness, then asks the trainer to advance. Death, a deadlock, the R key or
        /// stagnation tell it this life is over.
        /// </summary>
        private void TrainingLoop()
        {
            if (this.previousPos == this.transform.position)
            {
                this.immobileCounter += Time.deltaTime;
            }
            else
            {
                immobileCounter = 0;
            }

            bool deadLock = controller.Deadlock;

            // A false return from the trainer resets the companion and skips writing controller
            // input this frame.
            if (!trainer.Update((health <= 0) || deadLock || Input.GetKeyDown(KeyCode.R) || stagnation, ref outputTest, deadLock))
            {
                ResetCompanion();
                return;
            }

            neatOut.SetController(ref controller, GetDistance());
        }

        /// <summary>
        /// Does no scoring itself. An ended life only sets dead, plus companionDeadlocked on a
        /// deadlock, and stops feeding the controller until ResetCompanion or the Dead setter
        /// clears the flag.
        /// </summary>
        private void GroupTrainingLoop()
        {
            // check for end of life
            if (health <= 0 || stagnation || controller.Deadlock)
            {
                if (controller.Deadlock)
                {
                    this.companionDeadlocked = true;
                }
                dead = true;
            }
            else
            {
                neatOut.SetController(ref controller, GetDistance());
            }
        }
        private void LateUpdate()
        {
        }
        #endregion

        #region Get Inputs from External Controller or Physical Joystick
        protected override bool JumpInput()
        {
            // Jump needs button index 4 in the Down state.
            return controller[4] == ButtonState.Down;
        }

        protected override bool ShootInput()
        {
            // Firing continues for as long as Attack_Two is held, not only on the frame it is
            // pressed.
            return controller[(int)ButtonType.Attack_Two] == ButtonState.Held || controller[(int)ButtonType.Attack_Two] == ButtonState.Pressed;
        }

        /// <summary>
        /// This companion never reports a switch input.
        /// </summary>
        protected override bool SwitchInput()
        {
            return false;
        }

        #endregion

        #region Properties
        public CompanionData Data
        {
            get
            {
                return this.data;
            }
        }
        public CompanionSensory Sensory
        {
            get
            {
                return this.sensory;
            }
        }
        public float EnemyDir
        {
            get
            {
                return this.enemyDir;
            }
        }
        public float EnemyDist
        { get { return this.enemyDist; } }
        /// <summary>
        /// Setting this from outside ends the current life at the next training-loop check.
        /// </summary>
        public bool Stagnation
        {
            get
            {
                return this.stagnation;
            }
            set
            {
                this.stagnation = value;
            }
        }
        public bool Dead
        {
            get
            {
                return this.dead;
            }
            set
            {
                this.dead = value;
            }
        }
        public NEATanalytics OrganismAnalysis
        {
            get
            {
                return this.organismAnalysis;
            }
            set
            {
                this.organismAnalysis = value;
            }
        }
        public NetworkOutput NeatOut
        {
            get
            {
                return this.neatOut;
            }
            set
            {
                this.neatOut = value;
            }
        }
        /// <summary>
        /// True only when a group-training life ended through a controller deadlock.
        /// </summary>
        public bool Deadlocked
        {
            get
            {
                return this.companionDeadlocked;
            }
        }
        #endregion

        /// <summary>
        /// Stretches the debug line from the companion to the closest enemy, or collapses it to
        /// zero length when there is none. It runs only outside group training, the only case where
        /// Start creates mLine.
        /// </summary>
        private void DrawDebugLine()
        {
            if (this.sensory.Closest != null)
            {
                this.mLine.GetComponent<LineRenderer>().SetPosition(0, this.transform.position);
                this.mLine.GetComponent<LineRenderer>().SetPosition(1, this.sensory.Closest.position);
            }
            else
            {
                this.mLine.GetComponent<LineRenderer>().SetPosition(0, this.transform.position);
                this.mLine.GetComponent<LineRenderer>().SetPosition(1, this.transform.position);
            }
        }
    }
}
