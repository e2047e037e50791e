/*
 * A weighted, directed connection between two BPNode objects; only the three-argument constructor
 * fills both ends. Only the weight carries SerializeField, so Unity serialization stores the
 * weight but not the node references.
 */
using System;
using UnityEngine;

namespace pritatia.BPNetwork
{
    [Serializable]
    public class BPLink
    {
        [SerializeField] float weight;
        float weightAdjustment;

        BPNode inputNode;
        BPNode outputNode;

        public BPLink() { }

        public BPLink(float _weight)
        {
            weight = _weight;
        }

        public BPLink(BPNode _input, BPNode _output, float _weight)
        {
            inputNode = _input;
            outputNode = _output;
            weight = _weight;
        }

        public float Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        public BPNode InputNode
        {
            get { return inputNode; }
        }

        public BPNode OutputNode
        {
            get { return outputNode; }
        }
    }
}
