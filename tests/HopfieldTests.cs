/*
 * Tests of the Hopfield network as Grid uses it: recall of b1 after learning b1 alone, and after
 * b3's weights are added on top; arithmetic on its weight matrix leaves the weights alone.
 */
using System.Linq;
using pritatia;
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

        [Fact]
        public void MatrixArithmeticLeavesTheWeightsAlone()
        {
            HopfieldNetwork hn = new HopfieldNetwork(4);
            hn.TrainNetwork(new[] { false, true, false, true });
            Matrix w = hn.WeightMatrix;

            // w[0, 1] is -1; each operator gives a new matrix and leaves w as it was.
            Matrix[] results = { w + 1f, w - 1f, w * 2f, w / 2f, -w, w - w * 3f };
            Assert.Equal(new[] { 0f, -2f, -2f, -0.5f, 1f, 2f }, results.Select(m => m[0, 1]));
            Assert.Equal(-1f, w[0, 1]);
        }
    }
}
