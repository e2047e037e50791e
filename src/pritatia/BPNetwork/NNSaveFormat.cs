/*
 * Packs a network's node layers into a serializable holder. Both constructors copy only the outer
 * list, so the new holder keeps references to the same inner BPNode lists and a node changed
 * through either object changes in both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pritatia.BPNetwork
{
    [System.Serializable]
    public class NNSaveFormat
    {
        private List<List<BPNode>> nodeLayers = new List<List<BPNode>>();

        public NNSaveFormat(List<List<BPNode>> network)
        {
            foreach(List<BPNode> list in network)
            {
                nodeLayers.Add(list);
            }
        }

        public NNSaveFormat(NNSaveFormat networkSave)
        {
            foreach (List<BPNode> list in networkSave.nodeLayers)
            {
                nodeLayers.Add(list);
            }
        }

        public List<List<BPNode>> NodeLayers
        {
            get { return nodeLayers; }
        }
    }
}
