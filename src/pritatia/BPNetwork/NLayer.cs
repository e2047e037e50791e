/*
 * Groups BPNode objects into one layer. It can hold bare nodes for an input layer, nodes fully
 * linked to a previous layer with random weights, or a new list holding existing nodes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pritatia.BPNetwork
{
    public class NLayer
    {
        /// <summary>
        /// Applies to the layer field below despite the blank line.
        /// </summary>
        [SerializeField]

        public List<BPNode> layer = new List<BPNode>();
        public NLayer(int _size)
        {
            for (int i = 0; i < _size; i++)
            {
                layer.Add(new BPNode());
            }
        }

        public NLayer(int _size, NLayer _layer, System.Random _rand)
        {
            for (int i = 0; i < _size; i++)
            {
                layer.Add(new BPNode(_layer.layer, _rand));
            }
        }

        public NLayer(List<BPNode> layerNodes)
        {
            for(int i = 0; i < layerNodes.Count; i++)
            {
                layer.Add(layerNodes[i]);
            }
        }
    }
}
