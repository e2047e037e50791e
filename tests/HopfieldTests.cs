/*
 * Tests of the Hopfield network as Grid uses it: recall of b1 after learning b1 alone, and after
 * b3's weights are added on top.
 */
using pritatia.HopfieldNetwork;
using Xunit;

namespace Tests
{
    public class HopfieldTests
    {
        [Fact]
        public void RecallsFirstPatternAfterEachTrainingStep()
        {
            bool[] b1 = { false, true, false, true };
            bool[] b3 = { false, false, true, true };
            HopfieldNetwork hn = new HopfieldNetwork(4);

            // b1 as -1,1,-1,1 times (b1 b1^T - I) is 3 b1.
            hn.TrainNetwork(b1);
            Assert.Equal(b1, hn.PresentPattern(b1));

            // b3 is orthogonal to b1, so its weights add -b1 and the recall is 2 b1.
            hn.TrainNetwork(b3);
            Assert.Equal(b1, hn.PresentPattern(b1));
            Assert.Equal(b3, hn.PresentPattern(b3));
        }
    }
}
