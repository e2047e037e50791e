/*
 * Holds one more set of nine single-input patterns: the same inputs from -1 to 1 in quarter steps,
 * each with a two-element target whose values are -1, 0 or 1. The getter returns the stored array
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pritatia.BPNetwork
{
    public class PatternManager2
    {
        Pattern [] trainingPatterns;

        public PatternManager2()
        {
            trainingPatterns = new Pattern[9]
            {
            new Pattern(1f, new float [] { 1, 0 }),
            new Pattern(0.5f, new float [] { 0, -1 }),
            new Pattern(0, new float [] { -1, 0 }),
            new Pattern(-0.5f, new float [] { 0, 1 }),
            new Pattern(0.75f, new float [] { 1, -1 }),
            new Pattern(0.25f, new float [] { -1, -1 }),
            new Pattern(-0.25f, new float [] { -1, 1 }),
            new Pattern(-0.75f, new float [] { 1, 1 }),
            new Pattern(-1, new float [] { 1, 0 }),
            };
        }

        public Pattern [] TrainingPatterns
        {
            get { return trainingPatterns; }
        }
    }
}
