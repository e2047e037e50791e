/*
 * Tests of the fuzzy aiming rules: the rule table, which rules fire and how strongly, and the
 * centroid of the cut output sets, for input pairs worked out by hand from MembershipFunctions.
 */
using pritatia.FuzzyLogic;
using Xunit;

namespace Tests
{
    public class FuzzyLogicTests
    {
        [Fact]
        public void RuleTableIsMirroredAboutTheMiddle()
        {
            FuzzyRules rules = new FuzzyRules();

            Assert.Equal(25, rules.Rules.Count);
            Assert.Equal(Volumes.Middle, rules.Rules[12]);
            // Distance set i with delta set j answers the mirror of distance set 4-i with delta 4-j.
            for (int t = 0; t < 25; t++)
                Assert.Equal(4, (int)rules.Rules[t] + (int)rules.Rules[24 - t]);
        }

        [Fact]
        public void RulesFireWithTheSmallerMembership()
        {
            FuzzyLogicSystem fls = new FuzzyLogicSystem();

            // Distance -2: 0.2 in the near-left set, 0.5 in the middle triangle. Delta -30: 1 in
            // the slow-left set, 1/3 in the middle triangle. Rules 6, 7, 11 and 12 fire.
            float output = fls.Output(-2f, -30f);

            float[] expected = new float[25];
            expected[6] = 0.2f;
            expected[7] = 0.2f;
            expected[11] = 0.5f;
            expected[12] = 1f / 3f;
            for (int t = 0; t < 25; t++)
            {
                Assert.Equal(expected[t] > 0, fls.rulesManager.ValidRules[t]);
                Assert.Equal(expected[t], fls.rulesManager.MembershipValues[t], 4);
            }

            // Left (0.2, 0.5) and Middle (0.2, 1/3) cut sets: every sample inside the last Middle
            // set takes its 1/3, and each adds once the midpoint toward the set's nearer border
            // (-9.25, -7.25, -5.25, 5) at 1/3, giving -175/12 over weights totalling 74/15.
            Assert.Equal(-2.956f, output, 3);
        }

        [Theory]
        [InlineData(0f, 0f, 0f)]            // only Middle fires: the centred triangle
        [InlineData(-40f, 0f, -4.5f)]       // far left, steady: the Left set's centre
        [InlineData(40f, 0f, 4.5f)]         // its mirror: the Right set's centre
        [InlineData(-40f, -80f, -11.25f)]   // far left and moving away: the FarLeft peak
        public void OutputIsTheCentroidOfTheFiringSets(float distance, float delta, float expected)
        {
            Assert.Equal(expected, new FuzzyLogicSystem().Output(distance, delta), 3);
        }
    }
}
