/*
 * Tests of NEAT library parts no scene run shows plainly: a network with a hidden node activated
 * and copied, interspecies mating over many species, and two mIterators walking at once. Species
 * and Population are internal to the scripts, so they are reached by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using pritatia.NEAT;
using Xunit;

namespace Tests
{
    public class NEATLibraryTests
    {
        [Fact]
        public void NetworkPassesSignalThroughAHiddenNodeAndCopiesWhole()
        {
            // Sensor 1 feeds hidden node 3, which alone feeds output 2; the output comes first, as
            // in a genome whose hidden nodes were added later.
            NNode sensor = new NNode(NodeType.Sensor, 1), output = new NNode(NodeType.Neuron, 2), hidden = new NNode(NodeType.Neuron, 3);
            hidden.AddIncoming(sensor, 1f);
            output.AddIncoming(hidden, 1f);
            NNetwork net = new NNetwork(new List<NNode> { sensor, output, hidden }, new List<NNode> { sensor }, new List<NNode> { output }, 1);
            net.WeightMax = 1f;
            NNetwork copy = new NNetwork(net);

            foreach (NNetwork n in new[] { net, copy })
            {
                n.LoadSensorData(new float[] { 1 });
                Assert.True(n.Activate());
                Assert.Equal(Global.FSigmoid(Global.FSigmoid(1)), n.Outputs[0].GetActivation);
            }
            Assert.Equal(3, copy.Nodes.Count);
            Assert.Empty(copy.Nodes.Intersect(net.Nodes));
            Assert.Equal(1f, copy.WeightMax);
        }

        [Fact]
        public void InterspeciesMatingPicksOnlyListedSpecies()
        {
            Global.GroupTraining = false;
            NetworkOutput neatOut = null;
            TrainCompanion trainer = new TrainCompanion(null, ref neatOut, false);
            Global.SaveEnabled = false;
            object population = typeof(TrainCompanion).GetField("population", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trainer);
            IList organisms = (IList)population.GetType().GetProperty("Organisms").GetValue(population);

            // Ten species of two members each, best first; every baby of the first mates across species.
            Type speciesType = typeof(Genome).Assembly.GetType("pritatia.NEAT.Species");
            IList sorted = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(speciesType));
            for (int i = 0; i < 10; i++)
            {
                object species = Activator.CreateInstance(speciesType, 100 + i, false);
                speciesType.GetMethod("AddOrganism").Invoke(species, new[] { organisms[2 * i] });
                speciesType.GetMethod("AddOrganism").Invoke(species, new[] { organisms[2 * i + 1] });
                sorted.Add(species);
            }
            Global.MutateOnlyProb = 0;
            Global.InterspiecesMateRate = 1;
            try
            {
                speciesType.GetProperty("ExpectedOffspring").SetValue(sorted[0], 20);
                Assert.True((bool)speciesType.GetMethod("Reproduce").Invoke(sorted[0], new[] { population, sorted, 2 }));
            }
            finally
            {
                Global.Initialise();
            }
        }

        [Fact]
        public void IteratorsWalkTheirOwnLists()
        {
            mIterator<int> a = new mIterator<int>(new List<int> { 1, 2, 3 });
            mIterator<int> b = new mIterator<int>(new List<int> { 7, 8 });
            a++;
            a++;
            b++;
            Assert.Equal(2, a.Current);
            Assert.Equal(2, a.Index);
            Assert.Equal(7, b.Current);
            Assert.Equal(1, b.Index);
        }
    }
}
