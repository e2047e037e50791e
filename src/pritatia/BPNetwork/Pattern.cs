/*
 * Holds one training example: an input, either as a float array or as one float, and a target
 * float array. Each constructor fills only the fields it takes and leaves the rest null or 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pritatia.BPNetwork
{
    public class Pattern
    {
        private float [] inputs;
        private float [] outputs;
        /// <summary>
        /// Single input for scalar patterns; stays 0 when an array constructor is used.
        /// </summary>
        private float input;
        /// <summary>
        /// No constructor sets this; it holds 0 until Output is assigned.
        /// </summary>
        private float output;

        public Pattern(float [] _inputs, float [] _outputs)
        {
            inputs = _inputs;
            outputs = _outputs;
        }

        public Pattern(float _input, float [] _outputs)
        {
            input = _input;
            outputs = _outputs;
        }

        public Pattern(float _input)
        {
            input = _input;
        }

        public Pattern(float [] _inputs)
        {
            inputs = _inputs;
        }

        public float [] Inputs
        {
            get { return inputs; }
            set { inputs = value; }
        }

        public float [] Outputs
        {
            get { return outputs; }
            set { outputs = value;  }
        }

        public float Input
        {
            get { return input; }
            set { input = value; }
        }

        public float Output
        {
            get { return output; }
            set { output = value;  }
        }
    }
}
