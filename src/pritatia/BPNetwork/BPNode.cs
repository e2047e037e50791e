/*
 * A sigmoid neuron trained by backpropagation. Input-layer nodes get their values through the
 * Output setter. Other nodes sum their weighted upstream outputs in ActivateNode, which must run
 * layer by layer from the input side. During training, WeightAdjustment stores the node's error
 * and updates its weights and bias, and ErrorFeedback then hands that error back to each upstream
 * node.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace pritatia.BPNetwork
{
    [Serializable]
    public class BPNode
    {
        public List<BPLink> inLinks = new List<BPLink>();
        public List<BPLink> outLinks = new List<BPLink>();

        /// <summary>
        /// float.MinValue marks an unset output; any other value skips the sigmoid.
        /// </summary>
        float output = float.MinValue;
        float errorSum;

        /// <summary>
        /// Sigmoid steepness: with input plus bias of 0.5 the output is 1 / (1 + e^-3), about 0.95.
        /// </summary>
        float lambda = 6f;
        float learnRate = 0.5f;
        float input;
        float bias;

        public BPNode() { }

        public BPNode(List<BPNode> inNodes, System.Random rand)
        {
            foreach (BPNode n in inNodes)
            {
                // NextDouble lies in [0, 1), so each starting weight falls in [-1, 1).
                float r = (float)rand.NextDouble() * 2f - 1f;
                AddIncomingBPNode(n, r);
            }
        }

        public void AddIncomingBPNode(BPNode inputNode, float _linkWeight)
        {
            BPLink link = new BPLink(inputNode, this, _linkWeight);
            inLinks.Add(link);
            inputNode.outLinks.Add(link);
        }

        public void ActivateNode()
        {
            input = 0f;
            foreach (BPLink i in inLinks)
            {
                input += (i.Weight * i.InputNode.Output);
            }
        }

        public float ErrorFeedback(BPNode inputNode)
        {
            // Uses errorSum from the last WeightAdjustment call, so that call must come first.
            // When no link matches, a random factor in [0, 1] replaces the weight.
            BPLink link = inLinks.Find(l => l.InputNode == inputNode);

            if(link == null)
            {
                Debug.Log("Link not found.");
                return errorSum * Derivative * UnityEngine.Random.Range(0f, 1f);
            }
            else
            {
                return errorSum * Derivative * link.Weight;
            }
        }

        public void WeightAdjustment(float _errorVal)
        {
            errorSum = _errorVal;

            foreach (BPLink l in inLinks)
            {
                l.Weight += errorSum * Derivative * learnRate * l.InputNode.Output;
            }

            bias += errorSum * Derivative * learnRate;
        }

        public float Output
        {
            get
            {
                if (output != float.MinValue)
                    return output;

                // Sigmoid
                return 1f / (1f + Mathf.Exp(-lambda * (input + bias)));
            }
            set
            {
                output = value;
            }
        }

        public float Derivative
        {
            get { float o = Output; return o * (1f - o); }
        }
    }
}
