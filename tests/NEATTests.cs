/*
 * Tests of the NEAT library the training and brain scenes rest on: the seed population that
 * TrainCompanion builds, mating, mutation and Epoch keeping genomes valid, the genomes the layout
 * constructors build, Genesis leaving its genome intact, trait crossover, the controller state
 * NetworkOutput sets, the NEATanalytics file, and an organism saved by NEATDATABASE read back as
 * CompanionNEAT.Start reads a brain. Population, Species and Organism are internal to
 * the scripts, so they are reached by reflection.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using pritatia.game;
using pritatia.NEAT;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Several tests here change static Global settings, and PhysicsTests sets GroupTraining to
    /// true when it spawns enemies. Tests in this assembly run one at a time, so each test sets or
    /// resets the Global values it depends on before using them.
    /// </summary>
    public class NEATTests
    {
        /// <summary>
        /// Looks up a public property by name on the object's runtime type. A misspelled or renamed
        /// property gives a null PropertyInfo, and the call then throws, so the test fails rather
        /// than passing silently.
        /// </summary>
        private static object Prop(object o, string name) { return o.GetType().GetProperty(name).GetValue(o); }

        /// <summary>
        /// GetMethod with only a name throws AmbiguousMatchException when the method is overloaded,
        /// so this helper only fits methods that have a single public overload.
        /// </summary>
        private static object Call(object o, string name, params object[] args) { return o.GetType().GetMethod(name).Invoke(o, args); }

        /// <summary>
        /// Wraps the non-generic IList that Organisms returns so LINQ can count and search it. Each
        /// call reads the property afresh, so it sees organisms removed through the list.
        /// </summary>
        private static IEnumerable<object> Organisms(object population) { return ((IList)Prop(population, "Organisms")).Cast<object>(); }

        private static Genome Genotype(object organism) { return (Genome)Prop(organism, "Genotype"); }

        /// <summary>
        /// Builds an internal Organism from its full type name. Activator picks the constructor
        /// that matches the runtime argument types: Genome, float and int.
        /// </summary>
        private static object NewOrganism(Genome g) { return System.Activator.CreateInstance(typeof(Genome).Assembly.GetType("pritatia.NEAT.Organism"), g, 0f, 1); }

        /// <summary> The population TrainCompanion seeds from its first genome, with Global set as its constructor sets it. </summary>
        private static object SeedPopulation()
        {
            // GroupTraining is fixed before the constructor runs, because a physics test earlier
            // in the run may have left it true.
            Global.GroupTraining = false;
            // The constructor takes this argument by ref. Null goes in, and whatever comes back is
            // not used here.
            NetworkOutput neatOut = null;
            TrainCompanion trainer = new TrainCompanion(null, ref neatOut, false);
            // SaveEnabled is cleared only after the constructor has run, so this override holds
            // for the rest of the test whatever the constructor set.
            Global.SaveEnabled = false;
            // The field is private, so it is read with NonPublic | Instance binding. The result is
            // the internal Population, used only through Prop and Call.
            return typeof(TrainCompanion).GetField("population", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(trainer);
        }

        /// <summary>
        /// Checks what every generation must keep: the organism count, each genome passing Verify,
        /// each phenotype having 9 inputs and 7 outputs, and the species lists covering the
        /// population.
        /// </summary>
        private static void AssertValid(object population, int size)
        {
            Assert.Equal(size, Organisms(population).Count());
            foreach (object o in Organisms(population))
            {
                Assert.True(Genotype(o).Verify());
                NNetwork net = (NNetwork)Prop(o, "Phenotype");
                Assert.Equal(9, net.Inputs.Count);
                Assert.Equal(7, net.Outputs.Count);
            }
            // Each organism sits in exactly one listed species.
            List<object> inSpecies = ((IList)Prop(population, "SpeciesList")).Cast<object>()
                .SelectMany(s => ((IList)Prop(s, "Organisms")).Cast<object>()).ToList();
            // Equal counts plus containment rule out an organism sitting in two species. With size
            // entries, a duplicate would crowd some other organism out, and the Contains check
            // below would fail.
            Assert.Equal(size, inSpecies.Count);
            Assert.True(Organisms(population).All(inSpecies.Contains));
        }

        [Fact]
        public void SeedPopulationStaysValidAndSizedThroughEpochs()
        {
            object population = SeedPopulation();
            AssertValid(population, Global.PopulationSize);
            // Population.Verify is checked on the seed only. Later generations are checked through
            // AssertValid alone.
            Assert.True((bool)Call(population, "Verify"));

            // As TrainCompanion.AdvanceGeneration, with every organism scored.
            for (int generation = 1; generation <= 3; generation++)
            {
                // Random scores from 1 to 100 give the organisms different fitness values to rank.
                foreach (object o in Organisms(population))
                    o.GetType().GetProperty("Fitness").SetValue(o, Global.RandFloat(1, 100));
                Call(population, "RankSpecies");
                // Epoch is passed the generation number and 5. The check right after it requires
                // Epoch to refill the population to PopulationSize every generation.
                Call(population, "Epoch", generation, 5);
                AssertValid(population, Global.PopulationSize);
            }
        }

        [Fact]
        public void ALoneStagnantSpeciesStillBreedsTheWholePopulation()
        {
            object population = SeedPopulation();
            // Every offspring joins the first species; no fitness ever rises, so from DropOffAge + 5
            // generations on Epoch hands the whole population to the one species left.
            Global.CompatThreshold = 1000f;
            try
            {
                // The loop runs through generation DropOffAge + 8, so the hand-over to the one
                // species left happens on four generations in a row.
                for (int generation = 1; generation <= Global.DropOffAge + 8; generation++)
                {
                    foreach (object o in Organisms(population))
                        o.GetType().GetProperty("Fitness").SetValue(o, 1f);
                    Call(population, "RankSpecies");
                    Call(population, "Epoch", generation, 5);
                    Assert.Equal(Global.PopulationSize, Organisms(population).Count());
                }
                Assert.Single((IList)Prop(population, "SpeciesList"));
            }
            finally
            {
                // This sits in finally so it runs even when an assertion fails, before any later
                // test reads Global.
                Global.Initialise();
            }
        }

        [Fact]
        public void AGenerationThatAllScoresZeroStillBreeds()
        {
            object population = SeedPopulation();
            // One species of 19: an odd count, which once floored NaN expectations into int.MinValue.
            Global.CompatThreshold = 1000f;
            try
            {
                // Taking the last organism out of the seed population leaves the 19 the comment
                // names.
                object removed = Organisms(population).Last();
                // The organism leaves its own species first, reached through its Species property,
                // so the species lists and the population list still agree for AssertValid.
                Call(Prop(removed, "Species"), "RemoveOrganism", removed);
                ((IList)Prop(population, "Organisms")).Remove(removed);
                // Zero for every organism makes both the sum and the average fitness zero, which
                // is the case Epoch must still breed from.
                foreach (object o in Organisms(population))
                    o.GetType().GetProperty("Fitness").SetValue(o, 0f);
                Call(population, "RankSpecies");
                Call(population, "Epoch", 1, 5);
                // The expected size is 19, not Global.PopulationSize, so Epoch must breed back to
                // the population's current count.
                AssertValid(population, 19);
            }
            finally
            {
                Global.Initialise();
            }
        }

        [Fact]
        public void MatingAndMutationKeepGenomesValid()
        {
            object population = SeedPopulation();
            Genome mom = Genotype(Organisms(population).First());
            Genome dad = Genotype(Organisms(population).Last());

            // The crossovers Species.PerformMating picks with Global's settings (single point has
            // probability 0 there).
            Genome[] children = { mom.MateMultipoint(dad, 101, 2, 1, false), mom.MateMultipointAvg(dad, 102, 1, 2, false) };
            // Each child must pass Verify and build, from its own id, a network with the 7 outputs
            // the parents have.
            foreach (Genome child in children)
            {
                Assert.True(child.Verify());
                Assert.Equal(7, child.Genesis3(child.id).Outputs.Count);
            }

            // The counts below compare g with mom, so they hold only if Duplicate gives g node and
            // gene lists of its own.
            Genome g = mom.Duplicate(104);
            // The population's counters are copied into locals and passed by ref. The changed
            // values are never written back, so the population's own counters stay as they were.
            int nodeId = (int)Prop(population, "CurNodeId");
            float innov = (float)Prop(population, "CurInnovNum");
            List<Innovation> innovations = (List<Innovation>)Prop(population, "Innovations");
            // Adding a node splits a link, which gives one more node and two more genes, as the
            // next two asserts check.
            Assert.True(g.MutateAddNode(innovations, ref nodeId, ref innov));
            Assert.Equal(mom.Nodes.Count + 1, g.Nodes.Count);
            Assert.Equal(mom.Genes.Count + 2, g.Genes.Count);
            g.Genesis3(g.id);
            g.MutateAddLink(innovations, ref innov, Global.NewLinkTries);
            g.MutateWeights(Global.WeightMutationPower, 1, Mutator.ColdGaussian);
            g.MutateRandomTrait();
            g.MutateLinkTrait(3);
            g.MutateNodeTrait(3);
            // Verify after the whole chain of structural, weight and trait mutations checks that
            // together they still leave a consistent genome.
            Assert.True(g.Verify());

            // The phenotype is built by wrapping g in an Organism. It takes nine sensor values,
            // matching the nine inputs AssertValid expects.
            NNetwork net = (NNetwork)Prop(NewOrganism(g), "Phenotype");
            net.LoadSensorData(new float[] { 1, 0.5f, -0.5f, 0.2f, 0.9f, 0, 0.3f, 2, -1 });
            Assert.True(net.Activate());

            // Mating pairs traits by position and averages their parameters.
            Trait mixed = new Trait(new Trait(new float[] { 0.2f, 1, 0, 0, 0, 0.5f }, 2), new Trait(new float[] { 0.4f, 0, 0, 1, 0, 0.5f }, 3));
            // The mixed trait keeps the first parent's id, 2.
            Assert.Equal(2, mixed.id);
            // Each parameter is the mean of the pair: (0.2 + 0.4) / 2 = 0.3, (1 + 0) / 2 = 0.5, (0
            // + 1) / 2 = 0.5, (0.5 + 0.5) / 2 = 0.5, and the zeros stay 0.
            Assert.Equal(new float[] { 0.3f, 0.5f, 0, 0.5f, 0, 0.5f }, mixed.Params);
        }

        [Fact]
        public void BuiltGenomesHoldEveryNodeTheirGenesUse()
        {
            // Global is initialised first so settings left by an earlier test do not shape the
            // genomes built here.
            Global.Initialise();
            // Random layout: 3 inputs, 2 of 4 hidden slots and 2 outputs, every candidate linked.
            Genome random = new Genome(3, 2, 2, 4, 1, false, 1f);
            Assert.True(random.Verify());
            // The four neurons are the 2 hidden nodes picked from the 4 slots plus the 2 outputs.
            // Sensors are not counted.
            Assert.Equal(4, random.Nodes.Count(n => n.Type == NodeType.Neuron));
            Assert.Equal(2, random.Genesis3(1).Outputs.Count);

            // Each fixed layout must also pass Verify and build a network with exactly the
            // requested 3 inputs and 2 outputs.
            foreach (GenomeType type in new[] { GenomeType.NoHidden, GenomeType.OneHidden, GenomeType.Connected })
            {
                Genome layout = new Genome(3, 2, 2, type);
                Assert.True(layout.Verify());
                NNetwork net = layout.Genesis3(0);
                Assert.Equal(3, net.Inputs.Count);
                Assert.Equal(2, net.Outputs.Count);
            }
        }

        [Fact]
        public void HandBuiltGenomeBuildsMatesAndGainsASensor()
        {
            Global.Initialise();
            // One trait with six zero parameters is shared by all three nodes.
            List<Trait> traits = new List<Trait> { new Trait(new float[6], 1) };
            // Node ids run 1 for the bias, 2 for the input and 3 for the output. The input node
            // appears in no gene.
            List<NNode> nodes = new List<NNode> { new NNode(NodeType.Sensor, NodePlacement.Bias, traits, 0, 1),
                new NNode(NodeType.Sensor, NodePlacement.Input, traits, 0, 2), new NNode(NodeType.Neuron, NodePlacement.Output, traits, 0, 3) };
            // A gene with no link trait, also listed at both of its nodes.
            Gene gene = new Gene(nodes[0], nodes[2], 0.5f, false, 1, 0);
            nodes[2].AddIncoming(gene.GeneLink, nodes[0]);
            Genome genome = new Genome(traits, nodes, new List<Gene> { gene }, 1);

            // The network is built with Genesis, not Genesis3, before any mating.
            genome.Genesis(1);
            Assert.True(genome.Verify());
            // Mating the genome with its own duplicate makes every gene match. Single-point
            // crossover must then keep exactly the one gene there is.
            Assert.True(genome.MateMultipoint(genome.Duplicate(2), 3, 1, 1, false).Verify());
            Genome single = genome.MateSinglePoint(genome.Duplicate(2), 4);
            Assert.True(single.Verify());
            Assert.Single(single.Genes);

            // The input feeds no output, so it gets its link.
            float innov = 2;
            // An empty innovation list is passed, so the result does not depend on any
            // population's history.
            Assert.True(genome.MutateAddSensor(new List<Innovation>(), ref innov));
            // The new gene is found by node identity: it must run from the input node to the
            // output node.
            Assert.Contains(genome.Genes, g => g.GeneLink.InNode == nodes[1] && g.GeneLink.OutNode == nodes[2]);
        }

        [Fact]
        public void SavedOrganismLoadsAsABrainWithTheSameOutputs()
        {
            // TempCwd keeps the saved file inside a temporary folder that is deleted afterwards.
            object organism = Organisms(SeedPopulation()).First();
            using (new TempCwd())
            {
                // Save is generic and Organism is internal, so Save is closed over the organism's
                // runtime type by reflection. The name has no extension, and the read below
                // expects ".organism" to have been added.
                typeof(NEATDATABASE).GetMethod("Save").MakeGenericMethod(organism.GetType()).Invoke(null, new object[] { organism, "Gen 1 - HighFit 5" });

                // As CompanionNEAT.Start, with brainName "Gen 1 - HighFit 5.organism".
                MemoryStream dStream = new MemoryStream(File.ReadAllBytes(Application.streamingAssetsPath + "/" + "Gen 1 - HighFit 5.organism"));
                // BinaryFormatter rebuilds the whole object graph. The type check confirms that
                // what comes back is an Organism again.
                object brain = new BinaryFormatter().Deserialize(dStream);
                Assert.IsType(organism.GetType(), brain);

                NNetwork original = (NNetwork)Prop(organism, "Phenotype");
                NNetwork loaded = (NNetwork)Prop(brain, "Phenotype");
                // Both networks get the same nine inputs, including values such as 3.5 and -1 that
                // lie outside 0 to 1.
                float[] inputs = { 1, 0.8f, -0.3f, 0.1f, 0, 0.6f, -1, 3.5f, 1 };
                original.LoadSensorData(inputs);
                loaded.LoadSensorData(inputs);
                Assert.True(original.Activate());
                Assert.True(loaded.Activate());
                // The output sequences are compared element by element and exactly, so the loaded
                // network must compute the same floats.
                Assert.Equal(original.Outputs.Select(n => n.GetActivation), loaded.Outputs.Select(n => n.GetActivation));
            }
        }

        [Fact]
        public void NetworkOutputSetsKeypadAndFireButton()
        {
            Player.Project.Setup(1);
            Global.GroupTraining = false;
            // VirtualController.Initialise is given a ButtonUI with children Button0 to Button5,
            // each holding a Light child with an Image. Child 5's Image is read below as the fire
            // light.
            GameObject buttonUI = new GameObject("ButtonUI");
            for (int i = 0; i < 6; i++)
            {
                GameObject button = new GameObject("Button" + i);
                button.transform.parent = buttonUI.transform;
                new GameObject("Light").AddComponent<Image>().transform.parent = button.transform;
            }
            new GameObject("Marker");
            VirtualController controller = new VirtualController();
            controller.Initialise(buttonUI);
            NetworkOutput neatOut = new NetworkOutput(7, 5, 2);
            List<float> copy = new List<float>();

            // The two arrays differ only at index 4, 0.8 against 0.3, and the asserts tie that
            // value to fire button 5. Indices 0 to 3 give the keypad: 0.9 and 0.7 count as on, 0.1
            // and 0.5 do not.
            float[] on = { 0.9f, 0.1f, 0.7f, 0.5f, 0.8f, 0.2f, 0.2f };
            float[] fireOff = { 0.9f, 0.1f, 0.7f, 0.5f, 0.3f, 0.2f, 0.2f };
            // Fire on, held, off, and on again: a press after a release fires too.
            ButtonState[] fire = { ButtonState.Pressed, ButtonState.Pressed, ButtonState.Released, ButtonState.Pressed };
            for (int frame = 0; frame < fire.Length; frame++)
            {
                // As CompanionNEAT each frame: the last frame's end, UseBrain, then controller.Update.
                controller.PrevButtons = controller.Buttons;
                controller.LateUpdate();
                // Only frame 2 uses fireOff, matching the Released entry in fire.
                float[] activations = frame != 2 ? on : fireOff;
                List<NNode> outputs = new List<NNode>();
                for (int i = 0; i < activations.Length; i++)
                {
                    // Sensor nodes are used so that LoadSensor can set each activation directly.
                    outputs.Add(new NNode(NodeType.Sensor, i));
                    outputs[i].LoadSensor(activations[i]);
                }
                neatOut.ReadOutputs(outputs, ref copy);
                neatOut.SetController(ref controller, Vector2.zero);
                controller.Update();

                Assert.Equal(activations, copy);
                // On above 0.5: output 3 at 0.5 leaves Down up.
                Assert.Equal(new bool[] { true, false, true, false }, controller.KeypadInput);
                Assert.Equal(fire[frame], controller[5]);
                // The fire light's Image follows the fire output: it is on in every frame except
                // frame 2.
                Assert.Equal(frame != 2, buttonUI.transform.GetChild(5).GetChild(0).GetComponent<Image>().enabled);
            }
            // After four frames, buttons 0 and 1 end Pressed and Released, matching the first two
            // keypad entries, true and false.
            Assert.Equal(ButtonState.Pressed, controller[0]);
            Assert.Equal(ButtonState.Released, controller[1]);
        }

        [Fact]
        public void AnalyticsWritesHeaderAndEntriesOnlyWhenEnabled()
        {
            using (new TempCwd())
            {
                // With the third argument true and the fourth false, the file goes straight into
                // Assets/NEATAnalytics.
                NEATanalytics session = new NEATanalytics("Session", "Population of 20\n", true, false);
                session.Add("Generation: 0 over.\n");
                session.Add("Training Time: 12\n");
                // The header is written first, then each Add in order, with no separator added
                // between them.
                Assert.Equal("Population of 20\nGeneration: 0 over.\nTraining Time: 12\n", File.ReadAllText("Assets/NEATAnalytics/Session.txt"));

                // The fourth argument true puts the file in the Organism Analysis subfolder
                // instead.
                new NEATanalytics("Gen 3.organism_Analytics", "Gen 3.organism Analysis\n", true, true).Add("Fitness: 4\n");
                Assert.Equal("Gen 3.organism Analysis\nFitness: 4\n", File.ReadAllText("Assets/NEATAnalytics/Organism Analysis/Gen 3.organism_Analytics.txt"));

                // Assets is deleted first, so the check below shows that a disabled instance
                // creates no folder at all.
                Directory.Delete("Assets", true);
                new NEATanalytics("Off", "header", false, false).Add("entry");
                Assert.False(Directory.Exists("Assets"));
            }
        }
    }
}
