/*
 * Builds six fixed training sets in the constructor and exposes them through read-only properties.
 * Every set uses inputs from -1 to 1 in quarter steps. The sets differ in target width (four, five
 * or seven values) and in whether a second, flag input is added. Later sets reuse the targets of
 * earlier ones and append elements, as traced below.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pritatia.BPNetwork
{
    public class PatternManager
    {
        Pattern [] trainingPatterns;
        Pattern [] trainingPatterns2;
        Pattern [] trainingPatterns3;
        Pattern [] finalPatterns;
        Pattern [] finalPatterns2;
        Pattern [] finalPatterns3;


        public PatternManager()
        {
            // Nine scalar inputs with four-element targets. Inputs 1 and -1 share the target
            // {0,0,1,0}, so both ends of the range train toward the same output.
            trainingPatterns = new Pattern[9]
            {
            new Pattern(1f, new float [] { 0, 0, 1, 0 }),
            new Pattern(0.5f, new float [] { 0, 0, 0, 1 }),
            new Pattern(0, new float [] { 1, 0, 0, 0 }),
            new Pattern(-0.5f, new float [] { 0, 1, 0, 0 }),
            new Pattern(0.75f, new float [] { 0, 0, 1, 1 }),
            new Pattern(0.25f, new float [] { 1, 0, 0, 1 }),
            new Pattern(-0.25f, new float [] { 1, 1, 0, 0 }),
            new Pattern(-0.75f, new float [] { 0, 1, 1, 0 }),
            new Pattern(-1, new float [] { 0, 0, 1, 0 }),
            };

            // Same nine inputs as TrainingPatterns, but the targets for 1, 0.75, -0.5 and -0.25
            // change. Here 1 maps to {0,1,0,0}, while -1 keeps {0,0,1,0}.
            trainingPatterns2 = new Pattern[9]
            {
            new Pattern(1f, new float [] { 0, 1, 0, 0 }),
            new Pattern(0.5f, new float [] { 0, 0, 0, 1 }),
            new Pattern(0, new float [] { 1, 0, 0, 0 }),
            new Pattern(-0.5f, new float [] { 0, 0, 1, 0 }),
            new Pattern(0.75f, new float [] { 0, 1, 0, 1 }),
            new Pattern(0.25f, new float [] { 1, 0, 0, 1 }),
            new Pattern(-0.25f, new float [] { 1, 0, 1, 0 }),
            new Pattern(-0.75f, new float [] { 0, 1, 1, 0 }),
            new Pattern(-1, new float [] { 0, 0, 1, 0 }),
            };

            // Two inputs: the nine scalar values paired first with a flag of 0 and then with a
            // flag of 1. The first four target elements always repeat TrainingPatterns2 for the
            // same scalar, and the fifth repeats the flag. For example, {0.5, 1} gives
            // {0,0,0,1,1}.
            trainingPatterns3 = new Pattern[18]
            {
                // 0 [Flag 0]
            new Pattern(new float [] { 1, 0 }, new float [] { 0, 1, 0, 0, 0 }),
            new Pattern(new float [] { 0.5f, 0 }, new float [] { 0, 0, 0, 1, 0 }),
            new Pattern(new float [] { 0, 0 }, new float [] { 1, 0, 0, 0, 0 }),
            new Pattern(new float [] { -0.5f, 0 }, new float [] { 0, 0, 1, 0, 0 }),
            new Pattern(new float [] { 0.75f, 0 }, new float [] { 0, 1, 0, 1, 0 }),
            new Pattern(new float [] { 0.25f, 0 }, new float [] { 1, 0, 0, 1, 0 }),
            new Pattern(new float [] { -0.25f , 0 }, new float [] { 1, 0, 1, 0, 0 }),
            new Pattern(new float [] { -0.75f , 0 }, new float [] { 0, 1, 1, 0, 0 }),
            new Pattern(new float [] { -1, 0 }, new float [] { 0, 0, 1, 0, 0 }),

            // 1 [Flag 1]
            new Pattern(new float [] { 1, 1 }, new float [] { 0, 1, 0, 0, 1 }),
            new Pattern(new float [] { 0.5f, 1 }, new float [] { 0, 0, 0, 1, 1 }),
            new Pattern(new float [] { 0, 1 }, new float [] { 1, 0, 0, 0, 1 }),
            new Pattern(new float [] { -0.5f, 1 }, new float [] { 0, 0, 1, 0, 1 }),
            new Pattern(new float [] { 0.75f, 1 }, new float [] { 0, 1, 0, 1, 1 }),
            new Pattern(new float [] { 0.25f, 1 }, new float [] { 1, 0, 0, 1, 1 }),
            new Pattern(new float [] { -0.25f , 1 }, new float [] { 1, 0, 1, 0, 1 }),
            new Pattern(new float [] { -0.75f , 1 }, new float [] { 0, 1, 1, 0, 1 }),
            new Pattern(new float [] { -1, 1 }, new float [] { 0, 0, 1, 0, 1 }),
            };

            // Five-element targets: the first four match TrainingPatterns2 and the fifth always
            // equals the fourth. So 0.25 gives {1,0,0,1,1} and -0.25 gives {1,0,1,0,0}.
            finalPatterns = new Pattern[9]
            {
            new Pattern(1f, new float [] { 0, 1, 0, 0, 0  }),
            new Pattern(0.5f, new float [] { 0, 0, 0, 1, 1 }),
            new Pattern(0, new float [] { 1, 0, 0, 0, 0 }),
            new Pattern(-0.5f, new float [] { 0, 0, 1, 0, 0 }),
            new Pattern(0.75f, new float [] { 0, 1, 0, 1, 1 }),
            new Pattern(0.25f, new float [] { 1, 0, 0, 1, 1 }),
            new Pattern(-0.25f, new float [] { 1, 0, 1, 0, 0 }),
            new Pattern(-0.75f, new float [] { 0, 1, 1, 0, 0 }),
            new Pattern(-1, new float [] { 0, 0, 1, 0, 0 })
            };

            // Seven-element targets. The first five match FinalPatterns for every input except -1,
            // which gives {0,1,0,0,0} here. The sixth element always equals the second, and the
            // sixth and seventh are never both 1.
            finalPatterns2 = new Pattern[9]
            {
            new Pattern(1f, new float [] { 0, 1, 0, 0, 0, 1, 0  }),
            new Pattern(0.5f, new float [] { 0, 0, 0, 1, 1, 0, 0 }),
            new Pattern(0, new float [] { 1, 0, 0, 0, 0, 0, 1 }),
            new Pattern(-0.5f, new float [] { 0, 0, 1, 0, 0, 0, 1 }),
            new Pattern(0.75f, new float [] { 0, 1, 0, 1, 1, 1, 0 }),
            new Pattern(0.25f, new float [] { 1, 0, 0, 1, 1, 0, 1 }),
            new Pattern(-0.25f, new float [] { 1, 0, 1, 0, 0, 0, 1 }),
            new Pattern(-0.75f, new float [] { 0, 1, 1, 0, 0, 1, 0 }),
            new Pattern(-1, new float [] { 0, 1, 0, 0, 0, 1, 0 })
            };

            // FinalPatterns2 plus two more inputs, 0.45 and 0.55, listed beside 0.5 rather than in
            // sorted order. All three share the first five elements {0,0,0,1,1} and differ only in
            // the last two: 0.45 ends 0,1, 0.5 ends 0,0 and 0.55 ends 1,0.
            finalPatterns3 = new Pattern[11]
            {
            new Pattern(1f, new float [] { 0, 1, 0, 0, 0, 1, 0  }),
            new Pattern(0.45f, new float [] { 0, 0, 0, 1, 1, 0, 1 }),
            new Pattern(0.5f, new float [] { 0, 0, 0, 1, 1, 0, 0 }),
            new Pattern(0.55f, new float [] { 0, 0, 0, 1, 1, 1, 0 }),
            new Pattern(0, new float [] { 1, 0, 0, 0, 0, 0, 1 }),
            new Pattern(-0.5f, new float [] { 0, 0, 1, 0, 0, 0, 1 }),
            new Pattern(0.75f, new float [] { 0, 1, 0, 1, 1, 1, 0 }),
            new Pattern(0.25f, new float [] { 1, 0, 0, 1, 1, 0, 1 }),
            new Pattern(-0.25f, new float [] { 1, 0, 1, 0, 0, 0, 1 }),
            new Pattern(-0.75f, new float [] { 0, 1, 1, 0, 0, 1, 0 }),
            new Pattern(-1, new float [] { 0, 1, 0, 0, 0, 1, 0 })
            };
        }

        /// <summary>
        /// Each getter returns the stored array itself, so editing an element through it changes
        /// that pattern for every later caller.
        /// </summary>
        public Pattern [] TrainingPatterns
        {
            get { return trainingPatterns; }
        }

        public Pattern [] TrainingPatterns2
        {
            get { return trainingPatterns2; }
        }

        public Pattern [] TrainingPatterns3
        {
            get { return trainingPatterns3; }
        }

        public Pattern [] FinalPatterns
        {
            get { return finalPatterns; }
        }

        public Pattern [] FinalPatterns2
        {
            get { return finalPatterns2;  }
        }

        public Pattern [] FinalPatterns3
        {
            get { return finalPatterns3;  }
        }
    }
}
