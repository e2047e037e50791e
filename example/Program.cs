/*
 * The README's example, for the library parts that no scene calls: trains a back-propagation
 * network on its own thread (it saves itself as BPNetwork(date).dat in the working folder), loads
 * that file, tests it, and asks the fuzzy-logic aiming system for the mouse speed of a few
 * distance/delta pairs. The shipped Assets/StreamingAssets/BPNetwork(2017-23-4_06-49-46).dat is
 * the file a run of this program saved (README.md).
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using pritatia.BPNetwork;
using pritatia.FuzzyLogic;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // Training runs on the network's own (private) thread; wait for it to save and end.
            BPNetwork trained = new BPNetwork(true);
            ((Thread)typeof(BPNetwork).GetField("trainingThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(trained)).Join();

            string saved = new DirectoryInfo(".").GetFiles("BPNetwork(*).dat").OrderBy(f => f.LastWriteTime).Last().Name;
            BPNetwork loaded = new BPNetwork(false);
            loaded.LoadNetworkFromFile(saved);
            loaded.Test();
            foreach (float input in new[] { 0.5f, -0.25f, 1.5f })
                loaded.SpecificTest(input);

            FuzzyLogicSystem fuzzy = new FuzzyLogicSystem();
            foreach (float[] pair in new[] { new[] { 0f, 0f }, new[] { 15f, 30f }, new[] { -25f, -30f }, new[] { 40f, 80f } })
                fuzzy.TestOutput(pair[0], pair[1]);
        }
    }
}
