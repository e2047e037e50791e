/*TrainCompanion.cs
 * 
 * Instantiates a NEAT population and coordinates trainnig the companion
 */
using UnityEngine;
using System.Collections.Generic;
using pritatia.game;
using pritatia.UI;

namespace pritatia.NEAT
{
    /// <summary>
    /// Evolves controllers for a companion character: a Population of networks grown from a fixed
    /// seed genome is tried one organism at a time, each steering the companion until the caller or
    /// the N key ends its turn. Each frame, Update either feeds the companion's sensor readings
    /// into the current organism's phenotype and passes its outputs through the shared
    /// NetworkOutput, or scores that organism with the companion's Evaluate and steps to the next
    /// index. Once the index passes the end of the population, AdvanceGeneration ranks species,
    /// runs an epoch, logs the results and resets the index to zero. The FirstGenome methods build
    /// seed genomes of different sensor widths, most of them through GenerateGeneList.
    /// </summary>
    [System.Serializable]
    public class TrainCompanion
    {
        /// <summary>
        /// Number of epochs run so far; it starts at 0 and AdvanceGeneration raises it by one
        /// before each epoch, so it is also the index of the generation now being trained.
        /// </summary>
        private int generation = 0;
        /// <summary>
        /// Holds every organism and species; Update indexes its Organisms list with orgIndex, and
        /// AdvanceGeneration replaces its contents on each epoch.
        /// </summary>
        private Population population;
        /// <summary>
        /// Source of the sensor readings fed to each network and of the Evaluate call that scores
        /// an organism at the end of its turn.
        /// </summary>
        private CompanionNEAT companion;
        /// <summary>
        /// Turns raw phenotype outputs into the companion's controls; the caller receives this same
        /// instance through the constructor's ref parameter.
        /// </summary>
        private NetworkOutput neatOut;
        /// <summary>
        /// Collects the per-generation text written by AdvanceGeneration and is handed to Evaluate
        /// when an organism is scored.
        /// </summary>
        private NEATanalytics analytics;
        /// <summary>
        /// Index into population.Organisms of the organism currently in control; it must stay below
        /// the list's count, which is why it is reset to 0 whenever a generation ends.
        /// </summary>
        private int orgIndex;

        /// <summary>
        /// Copied from Global.PopulationSize once, at construction; later epochs may report a
        /// different list size, but this field keeps the starting value.
        /// </summary>
        private int populationSize;
        /// <summary>
        /// Set once in the constructor and exposed through InputCount.
        /// </summary>
        private int inputCount;
        /// <summary>
        /// Seconds accumulated from Time.deltaTime over every frame the trainer runs; it is never
        /// reset, so each generation's log line shows the running total for the whole session.
        /// </summary>
        private float trainingTime = 0.0f;

        /// <summary>
        /// Gate for all of Update; while false, Update returns false at once and no timer,
        /// evaluation or network activity takes place.
        /// </summary>
        private bool update = true;//is this organism still exploring?

        /// <summary>
        /// Number of output nodes the seed genome must have; FirstGenome8 builds exactly seven, and
        /// the same value sizes the NetworkOutput.
        /// </summary>
        private int outputCount = 7;
        /// <summary>
        /// Passed to every Population.Epoch call.
        /// </summary>
        private int saveEvery = 5;

        /// <summary>
        /// Last input vector fed to the active network, kept in this public field so it can be read
        /// from outside between frames.
        /// </summary>
        [SerializeField]public List<float> currentInputs = new List<float>();
        /// <summary>
        /// Filled by NetworkOutput.ReadOutputs on each frame a network runs.
        /// </summary>
        [SerializeField]public List<float> currentOutputs = new List<float>();

        /// <summary>
        /// Receives the generation, organism index and live score each frame; it is looked up in
        /// the scene once, so a TrainingUI must exist when the trainer is built or the per-frame
        /// call will hit a null reference.
        /// </summary>
        private TrainingUI UI;

        /// <summary>
        /// Builds the whole training setup, seeding the population from FirstGenome8; the order
        /// matters because Global must be initialised before its PopulationSize is read and before
        /// the Population is made.
        /// </summary>
        public TrainCompanion( CompanionNEAT _companion,ref NetworkOutput _neatOut,bool _writeAnalytics, Genome loadedGenome = null)
        {
            //set the global variables for NEAT system
            Global.Initialise();
            // Read only after Global.Initialise has run, since that call sets up the NEAT settings
            // this value comes from.
            populationSize = Global.PopulationSize;

            //assign companion to be trained
            companion = _companion;

            //create new population from the starting genome
            population = new Population(FirstGenome8(),populationSize);
            // Checked straight after creation so that a malformed seed population shows up before
            // any organism is run.
            population.Verify();

            //assign input and output information
            inputCount = population.Organisms[0].Phenotype.Inputs.Count-1;
            // The output count here has to match the seven output nodes in the seed genome; its
            // other two arguments, 5 and 2, add up to that same seven.
            neatOut = new NetworkOutput(outputCount,5,2);
            // Passing the instance back through the ref parameter lets the caller read the same
            // NetworkOutput this class writes into every frame.
            _neatOut = neatOut;

            //set hook to training UI - pause buttons etc
            UI = Object.FindObjectOfType<TrainingUI>();

            // The session name gets the current local time appended so that each run's log has its
            // own name; the long text that follows records the settings of this run, and
            // _writeAnalytics is passed along as the third argument.
            analytics = new NEATanalytics("Session 28_3 Analytics" + System.DateTime.Now.ToString("(yyyy-dd-M_HH-mm-ss)"), 
                
                "Population of " + Global.PopulationSize+" 6 Terrain - 6 Slice "+System.Environment.NewLine+
                "Fitness Calculations radically changed." + System.Environment.NewLine + 
                "1.Times added with no modifiers"+System.Environment.NewLine+
                "2.Instead of damage dealt, kills are added as fitness (C = +1, H = +10, W = +3)" + System.Environment.NewLine+
                "3.Wave completion awards 50 fitness points" + System.Environment.NewLine+
                "4.Acurracy takes no modifiers" + System.Environment.NewLine +
                " Using All Types of Enemies, " + System.Environment.NewLine+
                " Deadlock Restart Penalty removed for now"+System.Environment.NewLine
                ,_writeAnalytics, false);

            // Reading SpeciesList[0] assumes that building the population produced at least one
            // species.
            Debug.Log("Species org count: " + population.SpeciesList[0].Organisms.Count);
            Debug.Log("Species count: " + population.SpeciesList.Count);

        }

        /// <summary>
        /// process each "player" int the game depending on mode
        /// </summary>
        public bool Update(bool moveToNext,ref List<float> test, bool deadlockPenalty)
        {
            // Returns true only on a frame where the current organism's network was activated and
            // its outputs read; the frame that scores an organism and moves on returns false, and
            // so does any call while update is false.
            if (update)
            {
                //increment timer for training time (useful for analysis)
                trainingTime += Time.deltaTime;

                // Fetched before the branch because both paths use it: one to store its fitness,
                // the other to run its network.
                Organism org = population.Organisms[orgIndex];

                //if currently exploring
                if(moveToNext || Input.GetKeyDown(KeyCode.N))
                {
                    // Either the caller's moveToNext flag or a press of N ends the current
                    // organism's turn, so a run can be skipped by hand.
                    Debug.Log("Next Organism");
                    //evaluate, find fitness, move to CPU for next
                    org.Fitness = companion.Data.Evaluate(true,orgIndex,generation,deadlockPenalty,analytics);

                    // After this step orgIndex points at the next organism; with a population of
                    // 50, scoring index 49 sets it to 50, which triggers the end of the generation
                    // below.
                    orgIndex++;
                    //check if population emptyed
                    if (orgIndex >= population.Organisms.Count)
                    {
                        // Ending the generation resets orgIndex to 0, so the next call runs the
                        // first organism of the new population.
                        Debug.Log("Population size reached!");
                        AdvanceGeneration();
                        return false;
                    }
                    // Either way no network runs on the frame an organism is scored, so the caller
                    // gets no fresh outputs that frame.
                    return false;
                }
                else
                {
                    // The scoring call here passes false and no analytics object, and its result
                    // is used only to show the live score on screen.
                    UI.SetCurOrganismText(generation,orgIndex,companion.Data.Evaluate(false,0,0,false,null));

                    //begin generation - explore mode
                    List<float> inputs = new List<float>();
                    //add essential sensor data (things that are always there - keeping inputs consistant)
                    inputs.Add(1.0f);

                    // The input list is built in a fixed order, because each slot feeds the same
                    // sensor node every frame: a constant 1.0 for the bias node, then every hit
                    // value, every enemy value, the x of the distance and the line-of-fire flag as
                    // −1 or 1. With FirstGenome8's nine sensor nodes, 1 + 2 = 3 slots are fixed,
                    // so Hits and enemies together supply the other six.
                    for (int i = 0; i < companion.Sensory.Hits.Length; i++)
                    {
                        inputs.Add(companion.Sensory.Hits[i]);
                    }
                    for (int i = 0; i < companion.Sensory.enemies.Length; i++)
                    {
                        inputs.Add(companion.Sensory.enemies[i]);
                    }
                    // Only the x component of the companion's distance is used.
                    inputs.Add(companion.GetDistance().x);
                    // The line-of-fire flag becomes one of two floats given here, −1 and 1,
                    // instead of a bool.
                    inputs.Add(Conversions.BoolToFloat(companion.inLOF,-1,1));
                    // The list is stored before it is loaded into the phenotype, so it can be read
                    // back even when activation fails.
                    currentInputs = inputs;

                    //Process Info
                    org.Phenotype.LoadSensorData(inputs.ToArray());

                    // A failed activation is only logged; the outputs are still read and passed on
                    // below, whatever values they hold.
                    if (!org.Phenotype.Activate()) { Debug.Log("Failed to Activate"); }

                    //take outputs and send to the player
                    neatOut.ReadOutputs(org.Phenotype.Outputs,ref currentOutputs);
                    // Signals to the caller that fresh outputs were written for this frame.
                    return true;
                }			
            }
            // Reached only while update is false.
            return false;
        }
	
        /// <summary>
        /// Complete Generation Process
        /// </summary>
        private void AdvanceGeneration()
        {
            //push organisms to next generation
            population.RankSpecies();

            //increment generation counter
            generation++;

            // Species are ranked first so the epoch works on an ordered list; generation has
            // already been raised, so Epoch receives the number of the generation being created.
            population.Epoch(generation, saveEvery);
            // Logs generation − 1 because the counter was raised above: after the first full pass,
            // generation is 1 and the line reports generation 0 as finished.
            Debug.Log("GEN: " + (generation - 1) + " Highest Fit: " + population.HighestFitness);

            analytics.Add("Generation: " + (generation - 1) + " over. Highest Fitness Rating: " + population.HighestFitness + "---------------------------------------------------------------" + System.Environment.NewLine +
                "New Population Size is : " + population.Organisms.Count + " New Species Count is: " + population.SpeciesList.Count+System.Environment.NewLine);

            // The new population may differ in size from the old one, so the index restarts at 0
            // instead of wrapping.
            orgIndex = 0;
            Debug.Log("Generation: " + generation + "New population size: " + population.Organisms.Count + " New species count: " + population.SpeciesList.Count);

            // Checks the offspring right after the epoch and before any of them is run.
            population.Verify();

            // trainingTime is the running total since construction, not the length of this
            // generation.
            analytics.Add(System.Environment.NewLine + "Training Time: " + trainingTime + System.Environment.NewLine);
        }

        //--AI test code--

        //structured NN for testing -  phase 1 - straight through
        private Genome FirstGenome1()
        {
            // Seed with a bias node, one input node and seven outputs, linked by hand: each output
            // gets one gene from the bias and one from the input, fourteen genes in all.

            // Three traits that differ only in their first value (0.1, 0.2, 0.3); the genes below
            // take them in turn.
            List<Trait> traits = new List<Trait>();
            traits.Add(new Trait(new float[6] { 0.1f, 0, 0, 0, 0, 0 }, 1));
            traits.Add(new Trait(new float[6] { 0.2f, 0, 0, 0, 0, 0 }, 2));
            traits.Add(new Trait(new float[6] { 0.3f, 0, 0, 0, 0, 0 }, 3));

            List<NNode> nodes = new List<NNode>();
            // The last NNode argument counts up from 1, giving each node a distinct number in list
            // order.
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 3));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 4));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 5));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 6));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 7));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 8));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 9));
           

            List<Gene> genes = new List<Gene>();
            // The sixth argument runs 1 to 14 so that every gene has its own value; gene lists
            // made by GenerateGeneList count from 0 instead.
            genes.Add(new Gene(traits[0], nodes[0], nodes[2], 0f, false,1f,0f));
            genes.Add(new Gene(traits[1], nodes[1], nodes[2], 0f, false,2f,0f));
            genes.Add(new Gene(traits[2], nodes[0], nodes[3], 0f, false,3f,0f));
            genes.Add(new Gene(traits[0], nodes[1], nodes[3], 0f, false,4f,0f));
            genes.Add(new Gene(traits[1], nodes[0], nodes[4], 0f, false,5f,0f));
            genes.Add(new Gene(traits[2], nodes[1], nodes[4], 0f, false,6f,0f));
            genes.Add(new Gene(traits[0], nodes[0], nodes[5], 0f, false,7f,0f));
            genes.Add(new Gene(traits[1], nodes[1], nodes[5], 0f, false,8f,0f));
            genes.Add(new Gene(traits[2], nodes[0], nodes[6], 0f, false,9f,0f));
            genes.Add(new Gene(traits[0], nodes[1], nodes[6], 0f, false,10f,0f));
            genes.Add(new Gene(traits[1], nodes[0], nodes[7], 0f, false,11f,0f));
            genes.Add(new Gene(traits[2], nodes[1], nodes[7], 0f, false,12f,0f));
            genes.Add(new Gene(traits[0], nodes[0], nodes[8], 0f, false,13f,0f));
            genes.Add(new Gene(traits[1], nodes[1], nodes[8], 0f, false,14f,0f));

            return new Genome(traits,nodes,genes,1);
        }

        //first structured NN with multiple layers and inputs
        private Genome FirstGenome2()
        {
            // Seed with a bias node, three input nodes and seven outputs; every output gets four
            // genes, one from each sensor node, for 28 genes in all.
            List<Trait> traits = new List<Trait>();
            traits.Add(new Trait(new float[6] { 0.1f, 0, 0, 0, 0, 0 }, 1));
            traits.Add(new Trait(new float[6] { 0.2f, 0, 0, 0, 0, 0 }, 2));
            traits.Add(new Trait(new float[6] { 0.3f, 0, 0, 0, 0, 0 }, 3));

            List<NNode> nodes = new List<NNode>();
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 3));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 4));

            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 5));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 6));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 7));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 8));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 9));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 10));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 11));


            List<Gene> genes = new List<Gene>();
            // Genes are grouped by output: indices 0 to 3 are the sensors, 4 to 10 the outputs,
            // and the trait cycles through all three across the groups.
            genes.Add(new Gene(traits[0], nodes[0], nodes[4], 0f, false, 1f, 0f));
            genes.Add(new Gene(traits[1], nodes[1], nodes[4], 0f, false, 2f, 0f));
            genes.Add(new Gene(traits[2], nodes[2], nodes[4], 0f, false, 3f, 0f));
            genes.Add(new Gene(traits[0], nodes[3], nodes[4], 0f, false, 4f, 0f));

            genes.Add(new Gene(traits[1], nodes[0], nodes[5], 0f, false, 5f, 0f));
            genes.Add(new Gene(traits[2], nodes[1], nodes[5], 0f, false, 6f, 0f));
            genes.Add(new Gene(traits[0], nodes[2], nodes[5], 0f, false, 7f, 0f));
            genes.Add(new Gene(traits[1], nodes[3], nodes[5], 0f, false, 8f, 0f));
            
            genes.Add(new Gene(traits[2], nodes[0], nodes[6], 0f, false, 9f, 0f));
            genes.Add(new Gene(traits[0], nodes[1], nodes[6], 0f, false, 10f, 0f));
            genes.Add(new Gene(traits[1], nodes[2], nodes[6], 0f, false, 11f, 0f));
            genes.Add(new Gene(traits[2], nodes[3], nodes[6], 0f, false, 12f, 0f));

            genes.Add(new Gene(traits[0], nodes[0], nodes[7], 0f, false, 13f, 0f));
            genes.Add(new Gene(traits[1], nodes[1], nodes[7], 0f, false, 14f, 0f));
            genes.Add(new Gene(traits[2], nodes[2], nodes[7], 0f, false, 15f, 0f));
            genes.Add(new Gene(traits[0], nodes[3], nodes[7], 0f, false, 16f, 0f));

            genes.Add(new Gene(traits[1], nodes[0], nodes[8], 0f, false, 17f, 0f));
            genes.Add(new Gene(traits[2], nodes[1], nodes[8], 0f, false, 18f, 0f));
            genes.Add(new Gene(traits[0], nodes[2], nodes[8], 0f, false, 19f, 0f));
            genes.Add(new Gene(traits[1], nodes[3], nodes[8], 0f, false, 20f, 0f));

            genes.Add(new Gene(traits[2], nodes[0], nodes[9], 0f, false, 21f, 0f));
            genes.Add(new Gene(traits[0], nodes[1], nodes[9], 0f, false, 22f, 0f));
            genes.Add(new Gene(traits[1], nodes[2], nodes[9], 0f, false, 23f, 0f));
            genes.Add(new Gene(traits[2], nodes[3], nodes[9], 0f, false, 24f, 0f));

            genes.Add(new Gene(traits[0], nodes[0], nodes[10], 0f, false, 25f, 0f));
            genes.Add(new Gene(traits[1], nodes[1], nodes[10], 0f, false, 26f, 0f));
            genes.Add(new Gene(traits[2], nodes[2], nodes[10], 0f, false, 27f, 0f));
            genes.Add(new Gene(traits[0], nodes[3], nodes[10], 0f, false, 28f, 0f));

            return new Genome(traits, nodes, genes, 1);
        }

        //first structured NN with multiple layers and inputs using the gene list and pretested as workable
        private Genome FirstGenome3()
        {
            // Seed with a bias node and five inputs (six sensor nodes) and seven outputs, wired
            // fully by GenerateGeneList: 7 outputs × 6 sensors gives 42 genes.
            List<Trait> traits = new List<Trait>();
            traits.Add(new Trait(new float[6] { 0.1f, 0, 0, 0, 0, 0 }, 1));
            traits.Add(new Trait(new float[6] { 0.2f, 0, 0, 0, 0, 0 }, 2));
            traits.Add(new Trait(new float[6] { 0.3f, 0, 0, 0, 0, 0 }, 3));

            List<NNode> nodes = new List<NNode>();
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 3));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 4));

            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 5));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 6));

            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 7));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 8));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 9));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 10));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 11));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 12));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 13));

            // Passing 0 and 6 makes the generator connect nodes 0 to 5, bias included, to each of
            // nodes 6 to 12.
            List<Gene> genes = GenerateGeneList(ref nodes, ref traits, 0,6,6);

            return new Genome(traits, nodes, genes, 1);
        }

        //first structured NN with multiple layers and inputs using the gene list and pretested as workable
        private Genome FirstGenome4()
        {
            // Seed with seven sensor nodes (bias plus six inputs) and seven outputs; full wiring
            // gives 7 × 7 = 49 genes.
            List<Trait> traits = new List<Trait>();
            traits.Add(new Trait(new float[6] { 0.1f, 0, 0, 0, 0, 0 }, 1));
            traits.Add(new Trait(new float[6] { 0.2f, 0, 0, 0, 0, 0 }, 2));
            traits.Add(new Trait(new float[6] { 0.3f, 0, 0, 0, 0, 0 }, 3));

            List<NNode> nodes = new List<NNode>();
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 3));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 4));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 5));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 6));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 7));

            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 8));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 9));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 10));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 11));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 12));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 13));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 14));

            // Output nodes begin at index 7, which is also the exclusive end of the sensor range.
            List<Gene> genes = GenerateGeneList(ref nodes, ref traits, 0, 7, 7);

            return new Genome(traits, nodes, genes, 1);
        }

        //first structured NN with multiple layers and inputs using the gene list and and lots of mixed sensory pretested as workable
        private Genome FirstGenome5()
        {
            // Seed with fourteen sensor nodes (bias plus thirteen inputs) and seven outputs; full
            // wiring gives 7 × 14 = 98 genes.
            List<Trait> traits = new List<Trait>();
            traits.Add(new Trait(new float[6] { 0.1f, 0, 0, 0, 0, 0 }, 1));
            traits.Add(new Trait(new float[6] { 0.2f, 0, 0, 0, 0, 0 }, 2));
            traits.Add(new Trait(new float[6] { 0.3f, 0, 0, 0, 0, 0 }, 3));

            List<NNode> nodes = new List<NNode>();
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 3));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 4));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 5));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 6));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 7));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 8));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 9));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 10));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 11));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 12));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 13));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 14));

            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 15));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 16));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 17));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 18));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 19));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 20));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 21));

            // Output nodes begin at index 14, right after the last sensor node.
            List<Gene> genes = GenerateGeneList(ref nodes, ref traits, 0, 14, 14);

            return new Genome(traits, nodes, genes, 1);
        }

        //first structured NN with multiple layers and inputs using the gene list and and lots of mixed sensory pretested as workable
        private Genome FirstGenome6()
        {
            // Seed with fifteen sensor nodes (bias plus fourteen inputs) and seven outputs; full
            // wiring gives 7 × 15 = 105 genes.
            List<Trait> traits = new List<Trait>();
            traits.Add(new Trait(new float[6] { 0.1f, 0, 0, 0, 0, 0 }, 1));
            traits.Add(new Trait(new float[6] { 0.2f, 0, 0, 0, 0, 0 }, 2));
            traits.Add(new Trait(new float[6] { 0.3f, 0, 0, 0, 0, 0 }, 3));

            List<NNode> nodes = new List<NNode>();
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 3));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 4));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 5));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 6));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 7));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 8));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 9));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 10));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 11));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 12));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 13));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 14));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 15));

            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 16));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 17));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 18));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 19));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 20));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 21));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 22));

            // Output nodes begin at index 15, right after the last sensor node.
            List<Gene> genes = GenerateGeneList(ref nodes, ref traits, 0, 15, 15);

            return new Genome(traits, nodes, genes, 1);
        }

        //v7 - everything added to get values from the raycast rxtra entities added
        private Genome FirstGenome7()
        {
            // Seed with thirteen sensor nodes (bias plus twelve inputs) and seven outputs; full
            // wiring gives 7 × 13 = 91 genes.
            List<Trait> traits = new List<Trait>();
            traits.Add(new Trait(new float[6] { 0.1f, 0, 0, 0, 0, 0 }, 1));
            traits.Add(new Trait(new float[6] { 0.2f, 0, 0, 0, 0, 0 }, 2));
            traits.Add(new Trait(new float[6] { 0.3f, 0, 0, 0, 0, 0 }, 3));

            List<NNode> nodes = new List<NNode>();
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 3));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 4));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 5));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 6));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 7));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 8));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 9));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 10));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 11));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 12));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 13));

            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 14));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 15));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 16));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 17));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 18));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 19));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 20));

            // Output nodes begin at index 13, right after the last sensor node.
            List<Gene> genes = GenerateGeneList(ref nodes, ref traits, 0, 13, 13);

            return new Genome(traits, nodes, genes, 1);
        }

        //same as sev7 however removed the last 6 empty rays values n those rays
        private Genome FirstGenome8()
        {
            // The seed the constructor uses: nine sensor nodes (bias plus eight inputs) and seven
            // outputs, fully wired into 7 × 9 = 63 genes. Its sensor count must match the length
            // of the input list Update builds, and its output count must match outputCount.
            List<Trait> traits = new List<Trait>();
            traits.Add(new Trait(new float[6] { 0.1f, 0, 0, 0, 0, 0 }, 1));
            traits.Add(new Trait(new float[6] { 0.2f, 0, 0, 0, 0, 0 }, 2));
            traits.Add(new Trait(new float[6] { 0.3f, 0, 0, 0, 0, 0 }, 3));

            List<NNode> nodes = new List<NNode>();
            // Node 0 is the bias, which Update always feeds 1.0; nodes 1 to 8 take the remaining
            // input slots in order.
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 3));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 4));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 5));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 6));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 7));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 8));
            nodes.Add(new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 9));

            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 10));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 11));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 12));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 13));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 14));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 15));
            nodes.Add(new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 16));

            // Sensors span indices 0 to 8 and outputs 9 to 15, so both the first-output index and
            // the exclusive end of the inputs are 9.
            List<Gene> genes = GenerateGeneList(ref nodes, ref traits, 0, 9, 9);

            return new Genome(traits, nodes, genes, 1);
        }

        /// <summary>
        /// generate an evenly distributed array of gene connections from input to output neurons
        /// </summary>
        private List<Gene> GenerateGeneList(ref List<NNode> nodes, ref List<Trait> traits,int firstInput, int firstOutput, int inputCount)
        {
            // Connects every node from firstInput up to, but not including, inputCount to every
            // node from firstOutput to the end of the list. inputCount is therefore an end index,
            // not a count, unless firstInput is 0; and if firstOutput is at or past nodes.Count,
            // the result is an empty list.
            List<Gene> genes = new List<Gene>();

            // Cycles through the traits gene by gene, so traits must not be empty or traits[0] is
            // out of range.
            int traitIter = 0;
            // Running gene number from 0, one higher for each gene; for FirstGenome8 it ends at
            // 62.
            float iter = 0;

            // Outer loop over outputs, so genes are grouped by their target node, each group
            // listing the inputs in order.
            for (int i = firstOutput; i < nodes.Count; i++)
            {
                for (int j = firstInput; j < inputCount; j++)
                {
                    // Every gene starts with the same zero in the fourth argument and false in the
                    // fifth; genes differ only in their end nodes, trait and running number.
                    genes.Add(new Gene(traits[traitIter], nodes[j], nodes[i], 0f, false, iter, 0f));
                    traitIter++;
                    // The trait index runs on across output groups without resetting: with nine
                    // inputs and three traits each group starts on trait 0 again, but with seven
                    // inputs (FirstGenome4) the second group starts on trait 1.
                    if (traitIter >= traits.Count) { traitIter = 0; }
                    iter += 1;
                }
            }

            return genes;
        }

        /// <summary>
        /// Writes zero into the Weight of every link reached from the phenotype's nodes, both
        /// incoming and outgoing, so a link listed at both its ends is simply zeroed twice.
        /// </summary>
        private void SetAllWeightsToZero(Organism organism)
        {
            foreach (NNode node in organism.Phenotype.Nodes)
            {
                if (node.InLinks.Count > 0)
                {
                    foreach (NLink link in node.InLinks)
                    {
                        link.Weight = 0;
                    }
                }

                if (node.OutLinks.Count > 0)
                {
                    foreach (NLink link in node.OutLinks)
                    {
                        link.Weight = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Value fixed at construction: one less than the size of the first organism's phenotype
        /// Inputs list. If that list holds all nine sensor nodes of FirstGenome8, this returns 8.
        /// </summary>
        public int InputCount
        {
            get
            {
                return inputCount;
            }
        }
    }
}
