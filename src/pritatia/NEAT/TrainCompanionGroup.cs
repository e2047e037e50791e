/*
 * Runs a neuroevolution training session in which every living companion is driven each frame by
 * one organism's network, and that organism is scored once its companion dies. Start builds the
 * population from a hand-built starting genome. It then pairs companions with output decoders and,
 * in async mode, with organisms. Update runs one of two loops: the lockstep loop, where organism i
 * always drives companion i, or the async loop, where a companion that dies is reset and handed
 * the next unassigned organism. Both loops watch the shared evaluated flags; once all are set,
 * AdvanceGeneration breeds the next population, clears the scene and re-pairs everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pritatia.UI;
using pritatia.game;

namespace pritatia.NEAT
{

    /// <summary>
    /// Expects RoundSystem and CompanionNEAT components in the scene, found once at Start, and
    /// pairs them with organisms purely by list index.
    /// </summary>
    public class TrainCompanionGroup : MonoBehaviour
    {

        // UI elements
        public TrainingUI UI;
        /// <summary>
        /// Seconds summed from Time.deltaTime, so it follows the time scale; it is logged and
        /// written to analytics when the application quits.
        /// </summary>
        private float trainingTime = 0f;
        /// <summary>
        /// Incremented before Epoch runs, so the logs report generation - 1 as the generation that
        /// just finished.
        /// </summary>
        private int generation = 0;

        // Evaluation stuff
        public bool[] evaluated;
        public List<float> test = new List<float>();
        /// <summary>
        /// Async mode only: the index of the next organism not yet handed to a companion; it equals
        /// the organism count once every organism has been assigned.
        /// </summary>
        private int lastOrgIndex = 0;

        // Performance
        private float deltaTime = 0.0f;
        private float fps = 0.0f;
        /// <summary>
        /// Best fitness seen in the current generation, truncated to an int; it is reset to 0 after
        /// each epoch.
        /// </summary>
        private int currentGenHighFit = 0;

        // Settings
        public bool saveOrganisms = false;
        /// <summary>
        /// Copied to every RoundSystem's play flag at Start and on full resets.
        /// </summary>
        public bool play = false;
        public bool asyncTraining = false;
        public bool useLOFdist = false;
        public bool writeAnalytics = true;
        /// <summary>
        /// Async mode only: when above zero it replaces Global.PopulationSize; in lockstep mode the
        /// population size always equals the number of RoundSystems.
        /// </summary>
        public int overridePopCount = 0;
        public int saveEvery = 5;
        /// <summary>
        /// Number of outputs each NetworkOutput reads; the starting genomes all have seven output
        /// nodes.
        /// </summary>
        public int outputCount = 7;
        /// <summary>
        /// The phenotype's input count minus the bias node, exposed through InputCount.
        /// </summary>
        private int inputCount;

        // Organism stuff
        private Population population;
        List<CompanionNEAT> companions = new List<CompanionNEAT>();
        List<AsyncCompanion> companionsAsync = new List<AsyncCompanion>();
        /// <summary>
        /// Filled in the same order as companions, so companion k owns neatOutputs[k].
        /// </summary>
        List<NetworkOutput> neatOutputs = new List<NetworkOutput>();

        // Analytics
        private NEATanalytics analytics;

        // Game stuff
        List<RoundSystem> roundSystems = new List<RoundSystem>();


        /// <summary>
        /// Order matters here: round systems must be found before the population size is fixed, and
        /// the population must exist before inputCount and the async pairings read its organisms.
        /// </summary>
        void Start()
        {
            // Keeps training frames running when the window loses focus.
            Application.runInBackground = true;

            Global.Initialise();
            Global.GroupTraining = true;
            Global.SaveEnabled = saveOrganisms;

            roundSystems = FindObjectsOfType<RoundSystem>().ToList();
            SetRoundSystems();

            int popSize = 0;

            // Create Population
            if(!asyncTraining) 
            {
                // Lockstep mode gives one organism per RoundSystem, e.g. 6 round systems give a
                // population of 6.
                popSize = roundSystems.Count;
                Global.PopulationSize = popSize;
            } else { 
                if(overridePopCount > 0) {
                    Global.PopulationSize = overridePopCount;
                }
                popSize = Global.PopulationSize;
            }
            
            // Seeds the population from the 14-sensor, 7-output genome built by FirstGenome3.
            population = new Population(FirstGenome3(), popSize);
            population.Verify();

            // Create Analytics
            analytics = new NEATanalytics("Session 34 Analytics" + DateTime.Now.ToString("(yyyy-dd-M_HH-mm-ss)"), "" +
                "Population of " + popSize + " 6 Terrain - 6 Slice - No LOF Distance" + Environment.NewLine +
                "Reverting to old fitness calculations, re-adding Deadlock penalty" + Environment.NewLine +
                "Trying increased speciation, high mutation and children stealing" + Environment.NewLine +
                "Async Group Training with 4 Companions",
                 writeAnalytics, false);

            // Get CompanionNEAT list
            companions = FindObjectsOfType<CompanionNEAT>().ToList();
            // Taken from the first organism's phenotype only.
            inputCount = population.Organisms[0].Phenotype.Inputs.Count - 1; // We subtract 1 to remove the bias

            // Create NetworkOutputs from outputCount
            evaluated = new bool[popSize];
            foreach(CompanionNEAT comp in companions)
            {
                // Each companion gets its own decoder, so one network's outputs never drive
                // another companion.
                NetworkOutput neatOut = new NetworkOutput(outputCount, 5, 2);
                comp.NeatOut = neatOut;
                neatOutputs.Add(neatOut);
            }

            if(asyncTraining) 
            {
                for(int i = 0; i < companions.Count; i++)
                {
                    // Pairs companion i with organism i, so the population needs at least as many
                    // organisms as there are companions.
                    companionsAsync.Add(new AsyncCompanion(companions[i], population.Organisms[i], i));
                }

                // Next organism to hand out, e.g. with 4 companions, organisms 0 to 3 are running
                // and organism 4 is next.
                lastOrgIndex = companionsAsync.Count;
            }

        }

        void OnApplicationQuit()
        {
            Debug.Log("Group Training time: " + trainingTime);
            analytics.Add(Environment.NewLine + "Group Training time: " + trainingTime);
        }

        // Statics outlive the scene, so the flag set in Start is cleared when the scene is left.
        void OnDestroy()
        {
            Global.GroupTraining = false;
        }

        /// <summary>
        /// Runs one training step per frame, activating the network of every living companion once.
        /// </summary>
        void Update()
        {
            trainingTime += Time.deltaTime;

            if(asyncTraining)
            {
                AsyncTrainingLoop();
            } else 
            {
                TrainingLoop();
            }

            // Update UI if we have one
            if (UI != null)
            {
                UpdateUI();
            }
        }


        /// <summary>
        /// Lockstep step: organism i drives companions[i], so the loop relies on there being at
        /// least as many companions as organisms.
        /// </summary>
        void TrainingLoop()
        {
            // Loop through all organisms
            // Get their inputs, activate the network and feed the outputs into the dedicated NetworkOutput
            for (int i = 0; i < population.Organisms.Count; i++)
            {
                // Checked before each organism so the generation advances as soon as every flag is
                // set. The break is needed because AdvanceGeneration replaces the population and
                // the evaluated array, so the rest of this pass would index stale data.
                if (AllEvaluated)
                {
                    AdvanceGeneration();
                    break;
                }

                // Evaluated organisms are skipped, so their dead companions stay idle until the
                // whole generation finishes.
                if (evaluated[i]) { continue; }
                // An organism past the last companion, once Epoch has grown the population, has
                // no companion to play it, so it is passed over unscored.
                if (i >= companions.Count) { evaluated[i] = true; continue; }

                Organism org = population.Organisms[i];

                // If the companion is dead then we should evaluate their current populations organism,
                if (companions[i].Dead && !evaluated[i])
                {
                    // Fitness comes from the companion's own data record with the deadlock flag
                    // passed in; the organism index and generation go with it into the analytics
                    // log.
                    org.Fitness = companions[i].Data.Evaluate(true, i, generation, companions[i].Deadlocked, analytics);
                    // Stagnation penalty - slice walking doesn't matter so much
                    if (companions[i].Stagnation) { org.Fitness /= 2f; }

                    // Compared against the truncated int record, e.g. a fitness of 81.4 halved for
                    // stagnation to 40.7 becomes a record of 40.
                    if (org.Fitness > currentGenHighFit) { currentGenHighFit = (int)org.Fitness; }
                    // Marking here means a companion is scored exactly once per generation, even
                    // though its Dead flag stays set on later frames.
                    evaluated[i] = true;
                }
                else // Alternatively they are still alive - get the current organisms inputs and ask it to activate
                {
                    // Inputs are rebuilt from the companion's sensors every frame; their order
                    // must match the genome's sensor nodes, with the bias first.
                    org.Phenotype.LoadSensorData(GetNetworkInput(companions[i]).ToArray());
                    // A failed activation is only logged, and the outputs are still read below.
                    if (!org.Phenotype.Activate())
                    {
                        Debug.Log("Failed to Activate at Organism: " + i);
                    }

                    // Hands the output nodes to this companion's own NetworkOutput; the shared
                    // test list is passed along by reference.
                    companions[i].NeatOut.ReadOutputs(org.Phenotype.Outputs, ref test);
                }
            }
        }

        /// <summary>
        /// Async step: a fixed set of companions works through the whole population, each taking a
        /// new organism as soon as its current one has been scored.
        /// </summary>
        void AsyncTrainingLoop()
        {
            // Loop through all organisms
            // Get their inputs, activate the network and feed the outputs into the dedicated NetworkOutput
            for (int i = 0; i < companionsAsync.Count; i++)
            {
                if (AllEvaluated)
                {
                    AdvanceGeneration();
                    break;
                }

                // Checked by organism index rather than slot index, because slots are given new
                // organisms as their companions die.
                if (evaluated[companionsAsync[i].orgIndex]) { continue; }

                Organism org = companionsAsync[i].organism;

                // If the companion is dead then we should evaluate their current populations organism,
                if (companionsAsync[i].companion.Dead && !evaluated[companionsAsync[i].orgIndex])
                {
                    Debug.Log("D locked: " + companionsAsync[i].companion.Deadlocked);
                    // Same scoring as the lockstep loop, except that the analytics index is the
                    // organism's population index rather than the companion slot.
                    org.Fitness = companionsAsync[i].companion.Data.Evaluate(true, companionsAsync[i].orgIndex, generation, companionsAsync[i].companion.Deadlocked, analytics);
                    // Stagnation penalty - slice walking doesn't matter so much
                    if (companionsAsync[i].companion.Stagnation) { org.Fitness /= 2f; }

                    if (org.Fitness > currentGenHighFit) { currentGenHighFit = (int)org.Fitness; }
                    evaluated[companionsAsync[i].orgIndex] = true;

                    // While unassigned organisms remain, the slot is recycled at once. E.g. with 4
                    // companions and 10 organisms, the first death hands organism 4 to that
                    // companion; after the sixth death lastOrgIndex reaches 10, and any later
                    // death leaves its companion idle until the generation ends.
                    if (lastOrgIndex != population.Organisms.Count)
                    {
                        // Clears only this companion and its own enemies and fireballs, so the
                        // other companions keep playing.
                        ResetSingleCompanion(companionsAsync[i].companion);

                        // The pairing is rebuilt rather than edited, so companion, organism and
                        // index always change together.
                        companionsAsync[i] = new AsyncCompanion(companionsAsync[i].companion, population.Organisms[lastOrgIndex], lastOrgIndex);
                        lastOrgIndex++;
                    }
                }
                else // Alternatively they are still alive - get the current organisms inputs and ask it to activate
                {
                    org.Phenotype.LoadSensorData(GetNetworkInput(companionsAsync[i].companion).ToArray());
                    if (!org.Phenotype.Activate())
                    {
                        // Logs the slot index i, not the organism index.
                        Debug.Log("Failed to Activate at Organism: " + i);
                    }

                    companionsAsync[i].companion.NeatOut.ReadOutputs(org.Phenotype.Outputs, ref test);
                }
            }
        }

        /// <summary>
        /// Ends a generation: species are ranked and averages estimated before Epoch breeds the
        /// next population. Then the scene and all per-generation state are reset to match the new
        /// organism count.
        /// </summary>
        void AdvanceGeneration()
        {
            population.RankSpecies(); population.EstimateAverages();
            generation++;
            population.Epoch(generation, saveEvery);
            population.Verify();

            // generation was already incremented, so generation - 1 is the generation that just
            // ended.
            Debug.Log("GEN: " + (generation - 1) + " Highest Fitness: " + population.HighestFitness);
            analytics.Add("Generation: " + (generation-1) + " over. Highest Fitness Rating: " + population.HighestFitness
                                                          + "---------------------------------------------------------------"
                                                          + Environment.NewLine + "New Population Size is : " + population.Organisms.Count + 
                                                          " New Species Count is: " + population.SpeciesList.Count
                                                          + Environment.NewLine);
            Debug.Log("Generation: " + generation + "New population size: " + population.Organisms.Count + " New species count: " + population.SpeciesList.Count);
            ResetCompanions();
            // Sized from the new population, which Epoch may have grown or shrunk.
            evaluated = new bool[population.Organisms.Count];
            currentGenHighFit = 0;

            if (asyncTraining)
            {
                // Rebuilds the pairings from scratch: companion i takes organism i again, and
                // lastOrgIndex restarts at the number paired. With fewer organisms than companions
                // the surplus companions stay unpaired, as ResetCompanions left them.
                companionsAsync.Clear();
                for (int i = 0; i < companions.Count && i < population.Organisms.Count; i++)
                {
                    companionsAsync.Add(new AsyncCompanion(companions[i], population.Organisms[i], i));
                }
                lastOrgIndex = companionsAsync.Count;
            }
        }

        /// <summary>
        /// Resets one companion and destroys only the enemies and fireballs whose id equals the
        /// companion's id, which is how each companion's objects are told apart.
        /// </summary>
        void ResetSingleCompanion(CompanionNEAT comp)
        {
            comp.ResetCompanion();

            // Destroy any Enemies belonging to this companion
            Enemy[] enemies = FindObjectsOfType<Enemy>();

            foreach (Enemy enemy in enemies)
            {
                if (enemy.id == comp.id)
                {
                    // Destroys the enemy's parent object, so the whole enemy hierarchy goes, not
                    // just the object holding the Enemy component.
                    Destroy(enemy.transform.parent.gameObject);
                }
            }

            // Destroy any fireballs left in the world
            Fireball[] fireballs = FindObjectsOfType<Fireball>();

            foreach (Fireball fireball in fireballs)
            {
                if (fireball.id == comp.id)
                {
                    Destroy(fireball.gameObject);
                }
            }
        }

        /// <summary>
        /// Resets companions according to the new population size, then clears every enemy and
        /// fireball regardless of owner.
        /// </summary>
        void ResetCompanions()
        {
            // Full-size population, or one organism per companion: every companion is reset and
            // the play flag is pushed to the round systems again.
            if (population.Organisms.Count == Global.PopulationSize || population.Organisms.Count == companions.Count)
            {
                foreach (CompanionNEAT comp in companions)
                {
                    comp.ResetCompanion();
                }

                SetRoundSystems();
            }
            else if (population.Organisms.Count != companions.Count) // Companions are inactive
            {
                // Reached when the population size differs from both Global.PopulationSize and the
                // companion count. A lockstep population larger than the companion count is
                // handled as in async mode below.
                if (!asyncTraining && population.Organisms.Count < companions.Count)
                {
                    // The first companions, one per organism, are reset normally, and the surplus
                    // is reset with true; e.g. 5 organisms and 6 companions leaves companion 5
                    // reset with true.
                    for (int i = 0; i < population.Organisms.Count; i++)
                    {
                        companions[i].ResetCompanion();
                    }

                    for (int i = population.Organisms.Count; i < companions.Count; i++)
                    {
                        companions[i].ResetCompanion(true);
                    }
                }
                else
                {
                    // With fewer organisms than companions, the surplus is treated the same way;
                    // with more, every companion is reset, since in async mode the companions take
                    // turns through the population and in lockstep mode each plays its own.
                    if (population.Organisms.Count < companions.Count)
                    {
                        for (int i = 0; i < population.Organisms.Count; i++)
                        {
                            companions[i].ResetCompanion();
                        }

                        for (int i = population.Organisms.Count; i < companions.Count; i++)
                        {
                            companions[i].ResetCompanion(true);
                        }
                    } else
                    {
                        foreach (CompanionNEAT comp in companions)
                        {
                            comp.ResetCompanion();
                        }

                        SetRoundSystems();
                    }
                }
            }

            

            // Destroy any Enemies
            Enemy[] enemies = FindObjectsOfType<Enemy>();

            foreach (Enemy enemy in enemies)
            {
                // Unlike ResetSingleCompanion, there is no id check: every enemy's parent object
                // is destroyed.
                Destroy(enemy.transform.parent.gameObject);
            }

            // Destroy any fireballs left in the world
            Fireball[] fireballs = FindObjectsOfType<Fireball>();

            foreach (Fireball fireball in fireballs)
            {
                Destroy(fireball.gameObject);
            }
        }

        /// <summary>
        /// Builds the sensor vector in a fixed order (bias, raycast hits, enemy sensors, optional
        /// LOF sign, LOF flag) that must line up with the genome's sensor nodes; its length depends
        /// on useLOFdist and the sizes of the sensor arrays.
        /// </summary>
        List<float> GetNetworkInput(CompanionNEAT companion)
        {
            List<float> inputs = new List<float>();

            // First input is a bias so that the network can create threshold connections
            inputs.Add(1.0f);

            // Then we go over all of our raycast inputs and feed them in
            for (int i = 0; i < companion.Sensory.Hits.Length; i++)
            {
                inputs.Add(companion.Sensory.Hits[i]);
            }

            // Next we go over our enemy sensors and feed them in
            for (int i = 0; i < companion.Sensory.enemies.Length; i++)
            {
                inputs.Add(companion.Sensory.enemies[i]);
            }

            // Add the distance between the companion and the player along the LOF, this should only really be added when we're getting too close
            if(useLOFdist) {
                // Only the sign of the x distance is fed in, so the value is 1 or -1, e.g. a
                // distance of -3.2 gives -1; Mathf.Sign returns 1 for zero.
                inputs.Add(Mathf.Sign(companion.GetDistance().x)); 
            }

            // The flag is mapped onto -1 or 1 rather than 0 or 1.
            inputs.Add(Conversions.BoolToFloat(companion.inLOF, -1, 1)); // @NOTE: Changed from normal 0 and 1, so hopefully more big brain?

            return inputs;
        }

        /// <summary>
        /// True only when every flag is set; an empty array counts as all evaluated.
        /// </summary>
        bool AllEvaluated {
            get {
                foreach(bool b in evaluated) {
                    if(!b) { return false; }
                }

                return true;
            }
        }

        /// <summary>
        /// Binds a companion slot to the organism it is currently running and to that organism's
        /// index into population.Organisms and evaluated.
        /// </summary>
        private class AsyncCompanion {
            public CompanionNEAT companion;
            public Organism organism;
            public int orgIndex;

            public AsyncCompanion(CompanionNEAT _comp, Organism _org, int index) {
                companion = _comp;
                organism = _org;
                orgIndex = index;
            }
        }
        #region Generate First Genome

        /// <summary>
        /// Pushes the inspector's play flag to every RoundSystem found at Start.
        /// </summary>
        private void SetRoundSystems()
        {
            foreach (RoundSystem rs in roundSystems)
            {
                rs.play = play;
            }
        }

        /// <summary>
        /// A bias and 14 inputs (15 sensor nodes) feed 7 outputs starting at list index 15, fully
        /// connected as 15 × 7 = 105 genes.
        /// </summary>
        private Genome FirstGenome()
        {
            // Three traits that differ only in their first parameter; GenerateGeneList cycles the
            // genes through them.
            List<Trait> tList = new List<Trait>()
            {
                new Trait(new float[] { 0.1f, 0, 0, 0, 0, 0 }, 1),
                new Trait(new float[] { 0.2f, 0, 0, 0, 0, 0 }, 2),
                new Trait(new float[] { 0.3f, 0, 0, 0, 0, 0 }, 3)
            };

            // Create Node List and Populate with 1 bias, inputs and outputs
            List<NNode> nList = new List<NNode>()
            {
                new NNode(NodeType.Sensor, NodePlacement.Bias, tList, 0, 1),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 2),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 3),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 4),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 5),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 6),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 7),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 8),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 9),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 10),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 11),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 12),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 13),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 14),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 15),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 16),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 17),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 18),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 19),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 20),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 21),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 22),
            };

            // Create Gene List - 15 inputs fully connected to 7 outputs
            List<Gene> gList = GenerateGeneList(ref nList, ref tList, 0, 15, 15);

            // Create Genome with above genes
            return new Genome(tList, nList, gList, 1);
        }

        /// <summary>
        /// Same layout with a bias and 8 inputs feeding 7 outputs starting at list index 9, giving
        /// 9 × 7 = 63 genes.
        /// </summary>
        private Genome FirstGenome2()
        {
            List<Trait> tList = new List<Trait>()
            {
                new Trait(new float[] { 0.1f, 0, 0, 0, 0, 0 }, 1),
                new Trait(new float[] { 0.2f, 0, 0, 0, 0, 0 }, 2),
                new Trait(new float[] { 0.3f, 0, 0, 0, 0, 0 }, 3)
            };

            // Create Node List and Populate with 1 bias, inputs and outputs
            List<NNode> nList = new List<NNode>()
            {
                new NNode(NodeType.Sensor, NodePlacement.Bias, tList, 0, 1),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 2),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 3),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 4),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 5),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 6),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 7),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 8),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 9),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 10),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 11),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 12),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 13),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 14),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 15),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 16),
            };

            // Create Gene List - 9 inputs fully connected to 7 outputs
            List<Gene> gList = GenerateGeneList(ref nList, ref tList, 0, 9, 9);

            // Create Genome with above genes
            return new Genome(tList, nList, gList, 1);
        }

        /// <summary>
        /// The genome that seeds the population: a bias and 13 inputs (node ids 1 to 14) feed 7
        /// outputs (ids 15 to 21), fully connected as 14 × 7 = 98 genes with innovation numbers 0
        /// to 97.
        /// </summary>
        private Genome FirstGenome3()
        {
            List<Trait> tList = new List<Trait>()
            {
                new Trait(new float[] { 0.1f, 0, 0, 0, 0, 0 }, 1),
                new Trait(new float[] { 0.2f, 0, 0, 0, 0, 0 }, 2),
                new Trait(new float[] { 0.3f, 0, 0, 0, 0, 0 }, 3)
            };

            // Create Node List and Populate with 1 bias, inputs and outputs
            List<NNode> nList = new List<NNode>()
            {
                new NNode(NodeType.Sensor, NodePlacement.Bias, tList, 0, 1),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 2),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 3),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 4),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 5),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 6),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 7),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 8),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 9),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 10),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 11),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 12),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 13),
                new NNode(NodeType.Sensor, NodePlacement.Input, tList, 0, 14),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 15),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 16),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 17),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 18),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 19),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 20),
                new NNode(NodeType.Neuron, NodePlacement.Output, tList, 0, 21),
            };

            // Create Gene List - 14 inputs fully connected to 7 outputs
            List<Gene> gList = GenerateGeneList(ref nList, ref tList, 0, 14, 14);

            // Create Genome with above genes
            return new Genome(tList, nList, gList, 1);
        }

        /// <summary>
        /// Connects every node from firstInput up to, but not including, inputCount to every node
        /// from firstOutput to the end of the list, so the outputs must sit after all sensors.
        /// Innovation numbers start at 0 in output-major order; e.g. with FirstGenome3, gene 0
        /// links index 0 to index 14 and gene 14 links index 0 to index 15.
        /// </summary>
        private List<Gene> GenerateGeneList(ref List<NNode> nodes, ref List<Trait> traits, int firstInput, int firstOutput, int inputCount)
        {
            List<Gene> gList = new List<Gene>();

            int tCounter = 0;
            float innov = 0;
            #region Simple Fully Connected Genome, Random Weight, Cycle through traits

            // This is to replicate having a full population of fully connected organisms already, with the increased connection weights
            // from doing the evolutionary process

            // So we go through each output and connect it to all inputs with random weights
            for (int outputIndex = firstOutput; outputIndex < nodes.Count; outputIndex++)
            {
                for (int inputIndex = firstInput; inputIndex < inputCount; inputIndex++)
                {
                    // Create and add gene based on input / output etc
                    gList.Add(new Gene(traits[tCounter], nodes[inputIndex], nodes[outputIndex], 0, false, innov,
                        0));

                    tCounter++; // count through our traits so each gene doesn't have the same params
                    // Wraps so the index stays in range for any trait count, e.g. with three
                    // traits, genes 0, 3 and 6 share the first trait.
                    if (tCounter >= traits.Count) { tCounter = 0; }

                    innov++;
                }
            }

            #endregion

            return gList;
        }
        #endregion

        #region UI

        void UpdateUI()
        {
            // calc fps
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            // The smoothed frame time moves 10% toward each new frame time, e.g. 0.020 s followed
            // by a 0.030 s frame gives 0.021 s, about 47 FPS. Starting from 0, the first readings
            // are far too high until it settles.
            fps = 1.0f / deltaTime;

            // Set UI text
            UI.groupTrainingText.text = "Generation: " + generation + "\n" +
                "Current Highest Fitness: " + currentGenHighFit + "\n" +
                "Highest Fitness ever: " + population.HighestFitness + "\n" +
                "Organisms Evaluated: " + EvaluatedOrganisms + "/" + population.Organisms.Count + "\n" +
                "FPS: " + (int)fps;
        }

        /// <summary>
        /// Counts the set flags; the local variable shadows the field, so the loop reads
        /// this.evaluated.
        /// </summary>
        int EvaluatedOrganisms
        {
            get
            {
                int evaluated = 0;

                foreach (bool b in this.evaluated)
                {
                    if (b) { evaluated++; }
                }

                return evaluated;
            }
        }

        /// <summary>
        /// Sensor count without the bias, as read from the first organism in Start; it is 0 before
        /// Start runs.
        /// </summary>
        public int InputCount { get { return inputCount; } }

        #endregion
    }
}
