/*
 * Tests of the back-propagation network: online training lowers its error, and a network saved by
 * SaveNetworkToFile and read back (from a path, and by name from StreamingAssets as Companion
 * loads it) answers every trained pattern exactly as the trained one does; Train called
 * directly, on a network built without a training thread, ends with its save.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using pritatia.BPNetwork;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BPNetworkTests
    {
        [Fact]
        public void TrainingLowersErrorAndTheSavedNetworkAnswersAlike()
        {
            StringWriter log = new StringWriter();
            Engine.output = log;
            using (new TempCwd())
            {
                // Training to the 0.1 goal takes tens of thousands of passes, so only the descent
                // of a few hundred is checked.
                BPNetwork net = new BPNetwork(false);
                for (int i = 0; i < 300; i++)
                    net.OnlineTrain(false);
                float[] errors = Regex.Matches(log.ToString(), @"Error: (\S+)").Cast<Match>()
                    .Select(m => float.Parse(m.Groups[1].Value)).ToArray();
                Assert.Equal(300, errors.Length);
                Assert.True(errors[299] < errors[0] * 0.8f, errors[0] + " -> " + errors[299]);

                net.SaveNetworkToFile();
                string file = Path.GetFileName(Directory.GetFiles(".", "BPNetwork(*).dat").Single());
                BPNetwork fromPath = new BPNetwork(false);
                fromPath.LoadNetworkFromFile(file);
                Directory.CreateDirectory(Application.streamingAssetsPath);
                File.Copy(file, Application.streamingAssetsPath + "/" + file);
                BPNetwork fromAssets = new BPNetwork(false);
                fromAssets.LoadNetworkFromFile2(file);

                foreach (Pattern p in new PatternManager().FinalPatterns3)
                {
                    for (int i = 0; i < p.Outputs.Length; i++)
                    {
                        Assert.Equal(net.Activate(p, i), fromPath.Activate(p, i));
                        Assert.Equal(net.Activate(p, i), fromAssets.Activate(p, i));
                    }
                }
            }
        }

        [Fact]
        public void TrainCalledDirectlyEndsWithItsSave()
        {
            StringWriter log = new StringWriter();
            Engine.output = log;
            using (new TempCwd())
            {
                // The shipped network is trained, so Train's first pass already meets its goal.
                BPNetwork net = new BPNetwork(false);
                net.LoadNetworkFromFile("Assets/StreamingAssets/BPNetwork(2017-23-4_06-49-46).dat");
                net.Train();
                Assert.Contains("Training completed successfully with 0 restarts", log.ToString());
                Assert.Single(Directory.GetFiles(".", "BPNetwork(*).dat"));
            }
        }
    }
}
