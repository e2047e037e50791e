/*
 * Represents one evolvable network blueprint as three lists: traits, nodes sorted by id, and genes
 * sorted by innovation degree, where each gene wraps an NLink between two of the genome's nodes.
 * Constructors and Duplicate produce genomes from lists, from copies or from fixed layouts. The
 * Genesis methods turn the lists into an NNetwork and store it in phenotype; Genesis and Genesis3
 * also point each node's Analogue at its network copy. Compatibility and the three mating methods
 * walk two parents' gene lists side by side in innovation order, so methods that grow a genome go
 * through InsertGene or InsertNode to keep that order. Mutations edit weights, traits and enabled
 * flags in place, or add structure while consulting a caller-owned Innovation list and counters so
 * that the same structural change gets the same numbers in every genome, and MutateAddLink reads
 * phenotype and the nodes' Analogue references, so a network must have been built from this genome
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

namespace pritatia.NEAT
{
    /// <summary>
    /// Serializable, together with the SerializeField attributes below, lets Unity store the
    /// private lists and the phenotype with the object.
    /// </summary>
    [System.Serializable]
    public class Genome
    {
        /// <summary>
        /// Trait pool of the genome. Mating and AddNodeHelper turn a trait into a list index by
        /// subtracting traits[0].id, so trait ids are expected to run consecutively from the first
        /// entry; with a first id of 1, a trait with id 3 sits at index 2.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<Trait> traits = new List<Trait>();
        /// <summary>
        /// Nodes in ascending id order; InsertNode keeps that order, Verify rejects a list that
        /// breaks it, and LastNodeId reads the last entry as the highest id.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<NNode> nodes = new List<NNode>();
        /// <summary>
        /// Genes in innovation order; InsertGene keeps that order, and Compatibility and the mate
        /// methods depend on it because they advance through two parents' lists in step.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<Gene> genes = new List<Gene>();
        // Unique ID of this Genome
        public int id;

        /// <summary>
        /// Network last built by a Genesis method; MutateAddLink asks it whether a candidate link
        /// would close a loop.
        /// </summary>
        [UnityEngine.SerializeField]
        private NNetwork phenotype;

        /// <summary>
        /// Leaves all three lists empty and id at 0.
        /// </summary>
        public Genome() { }
        /// <summary>
        /// Creates a Genome from the Genes
        /// </summary>
        public Genome(List<Trait> _traits, List<NNode> _nodes, List<Gene> _genes, int _id)
        {
            // The lists are stored as given, not copied, so the caller and this genome hold the
            // same list objects and a later change by either is seen by both.
            traits = _traits;
            nodes = _nodes;
            genes = _genes;

            id = _id;
        }
        /// <summary>
        /// Creates a Genome from NNodes and NLinks
        /// </summary>
        /// <param name="_traits"></param>
        /// <param name="_nodes"></param>
        /// <param name="_links"></param>
        /// <param name="_id"></param>
        public Genome(List<Trait> _traits, List<NNode> _nodes, List<NLink> _links, int _id)
        {
            // traits and nodes are taken over as in the constructor above; only the links are
            // wrapped, each in a new Gene, added in the order the links arrive.
            traits = _traits;
            nodes = _nodes;

            for (int i = 0; i < _links.Count; i++)
            {
                Gene nGene = new Gene(_links[i]);
                genes.Add(nGene);
            }
            id = _id;
        }

        /// <summary>
        /// Special copy constructor makes a copy of a given Genome
        /// </summary>
        /// <param name="_genome"></param>
        public Genome(Genome _genome)
        {
            //copy the traits
            for (int i = 0; i < _genome.traits.Count; i++)
            {
                // Trait objects are added by reference, so the copy and the source share them;
                // Duplicate instead builds new Trait objects.
                traits.Add(_genome.traits[i]);
            }

            Trait nodeTrait = null;

            //duplicate NNodes
            for (int i = 0; i < _genome.nodes.Count; i++)
            {
                NNode curNode = _genome.nodes[i];

                if (curNode.NodeTrait == null)
                {
                    nodeTrait = null;
                }
                // Each copy is recorded in the source node's Duplicate field so the gene loop
                // below can swap old endpoints for new ones; nodes must therefore be copied before
                // genes, and the field on the source node stays set until a later copy overwrites
                // it.
                NNode newNode = new NNode(curNode, curNode.NodeTrait);
                curNode.Duplicate = newNode;
                nodes.Add(newNode);
            }

            for (int i = 0; i < _genome.genes.Count; i++)
            {
                Gene curGene = _genome.genes[i];


                // Every gene endpoint has to be a node of the source list, the condition Verify
                // checks by reference; otherwise Duplicate holds whatever an earlier copy left
                // there.
                NNode inode = curGene.GeneLink.InNode.Duplicate;
                NNode onode = curGene.GeneLink.OutNode.Duplicate;

                // The link trait object is passed on as it is, so genes in both genomes refer to
                // the same trait.
                Gene newGene = new Gene(curGene, curGene.GeneLink.LinkTrait, inode, onode);
                genes.Add(newGene);
            }
            // The copy keeps the source id, so the two genomes cannot be told apart by id.
            id = _genome.id;
        }

        /// <summary>
        /// Creates a simple genome with the number of Traits, In, Out and Hidden nodes
        /// </summary>
        /// <param name="_in">The number of input nodes</param>
        /// <param name="_out">The number of output nodes</param>
        /// <param name="_hidden">The number of hidden nodes</param>
        /// <param name="_hiddenMax">The max hidden nodes</param>
        /// <param name="_id">The ID of the genome</param>
        /// <param name="_recurrent">Is the network recurrent?</param>
        /// <param name="_linkProb">% chance of a link being created</param>
        public Genome(int _in, int _out, int _hidden, int _hiddenMax, int _id, bool _recurrent, float _linkProb)
        {
            // Node ids follow the order inputs, hidden, outputs, with _hiddenMax slots reserved for
            // hidden nodes. For example _in 3, _out 2, _hidden 2 and _hiddenMax 4 give totalNodes 9, 81
            // candidate connections, matrixRow 5 and outStart 8, so ids 8 and 9 are the output
            // slots and ids 6 and 7 are hidden slots left out of the matrix.
            int totalNodes = _in + _out + _hiddenMax;
            // One candidate per ordered pair of node ids, laid out as a totalNodes by totalNodes
            // matrix.
            int maxGenes = totalNodes * totalNodes; // N ^ 2
            int matrixRow = _in + _hidden;
            bool[] newGenes = new bool[maxGenes];
            int outStart = totalNodes - _out + 1;

            // tempGenes starts as a copy of the all-false newGenes array and is then overwritten
            // slot by slot, each slot set true when a RandFloat draw falls below _linkProb and
            // false otherwise.
            bool[] tempGenes = new bool[newGenes.Length];
            for (int i = 0; i < newGenes.Length; i++)
            {
                tempGenes[i] = newGenes[i];
            }

            for (int i = 0; i < tempGenes.Length; i++)
            {
                if (Global.RandFloat(0, 1) < _linkProb)
                {
                    tempGenes[i] = true;
                }
                else
                {
                    tempGenes[i] = false;
                }
            }

            //common trait for the genome
            Trait t = Trait.DummyTrait();
            // One dummy trait is shared by every node and gene this constructor creates, and it is
            // the genome's only trait.
            traits.Add(t);

            //create the INPUT nodes
            for (int i = 1; i <= _in; i++)
            {
                // Input ids run from 1 to _in; CreateNode gives the last one, id _in, Bias
                // placement instead of Input.
                NNode inputNode = CreateNode(t, NodeType.Sensor, NodePlacement.Input, i == _in, i);
                nodes.Add(inputNode);
            }

            //create the HIDDEN nodes
            for (int i = _in + 1; i <= _in + _hidden; i++)
            {
                NNode hiddenNode = CreateNode(t, NodeType.Neuron, NodePlacement.Hidden, false, i);
                nodes.Add(hiddenNode);
            }

            //creates the OUTPUT nodes
            for (int i = outStart; i <= totalNodes; i++)
            {
                NNode outputNode = CreateNode(t, NodeType.Neuron, NodePlacement.Output, false, i);
                nodes.Add(outputNode);
            }

            //create the genes
            int index = 0;
            int innov = 0;
            for (int col = 1; col <= totalNodes; col++)
            {
                for (int row = 1; row <= totalNodes; row++)
                {
                    //Only span forward connections
                    if (tempGenes[index] && col > _in)
                    {
                        // col is the target and row the source; the check above keeps targets past
                        // the inputs, and these two tests drop any pair touching an id between
                        // matrixRow and outStart. With matrixRow 5 and outStart 8, a cell with row
                        // or column 6 or 7 never becomes a gene.
                        if (col <= matrixRow || col >= outStart) 
                            if (row <= matrixRow || row >= outStart)
                            {
                                //Valid location check, only check bottom {1/2}
                                if (col > row)
                                {
                                    // A source id below the target id gives a forward link, marked
                                    // non-recurrent; both endpoints are looked up in nodes by id.
                                    NNode inNode = nodes.Find(n => n.id == (row));
                                    NNode outNode = nodes.Find(n => n.id == col);

                                    // The starting weight is RandNeg() times RandFloat(0, 1) and
                                    // is passed to Gene twice, as the weight and as the final
                                    // argument.
                                    float initWeight = Global.RandNeg() * Global.RandFloat(0, 1);

                                    Gene nGene = new Gene(t, inNode, outNode, initWeight, false, innov, initWeight);
                                    genes.Add(nGene);
                                }
                                else if (_recurrent) // It's below the diagonal, check the Recurrent toggle
                                {
                                    // Cells on or below the diagonal, col <= row, which include a
                                    // node linked to itself, only become genes when _recurrent is
                                    // true, and those genes are marked recurrent.
                                    NNode inNode = nodes.Find(n => n.id == (row));
                                    NNode outNode = nodes.Find(n => n.id == col);

                                    float initWeight = Global.RandNeg() * Global.RandFloat(0, 1);

                                    Gene nGene = new Gene(t, inNode, outNode, initWeight, true, innov, initWeight);
                                    genes.Add(nGene);
                                }
                            }
                    }
                    //Always increment
                    index++;
                    //Increment the innov counter.
                    innov++;
                }
            }
            id = _id;
        }

        /// <summary>
        /// Creates a genome of the given layout type with In, Out and Hidden nodes
        /// </summary>
        /// <param name="_in">The number of input nodes</param>
        /// <param name="_out">The number of output nodes</param>
        /// <param name="_hidden">The number of hidden nodes</param>
        /// <param name="_type">The layout of the genome</param>
        public Genome(int _in, int _out, int _hidden, GenomeType _type)
        {
            // Lists of the nodes by role, handed to the layout builder chosen by _type.
            List<NNode> inputNodes = new List<NNode>();
            List<NNode> hiddenNodes = new List<NNode>();
            List<NNode> outputNodes = new List<NNode>();
            NNode bias = null;

            //common trait for the genome
            Trait t = Trait.DummyTrait();
            traits.Add(t);

            if (_type == GenomeType.NoHidden)
            {
                _hidden = 0;
            }
            else if (_type == GenomeType.OneHidden)
            {
                // OneHiddenGenome uses a fresh hidden node for every input-output pair, so the
                // hidden count is set to their product; 3 inputs and 2 outputs ask for 6.
                _hidden = _in * _out;
            }

            // Taken once NoHidden or OneHidden has replaced _hidden, so the output ids follow the
            // hidden ones.
            int totalNodes = _in + _hidden + _out;

            //create the INPUT nodes
            for (int i = 1; i <= _in; i++)
            {
                NNode inputNode = null;
                if (i < _in)
                {
                    inputNode = new NNode(NodeType.Sensor, NodePlacement.Input, i);
                }
                else
                {
                    inputNode = new NNode(NodeType.Sensor, NodePlacement.Bias, i);
                    bias = inputNode;
                }
                nodes.Add(inputNode);
                inputNodes.Add(inputNode);
            }

            //create the HIDDEN nodes
            for (int i = _in + 1; i <= _in + _hidden; i++)
            {
                NNode hiddenNode = new NNode(NodeType.Neuron, NodePlacement.Hidden, i);
                nodes.Add(hiddenNode);
                hiddenNodes.Add(hiddenNode);
            }

            //create the OUTPUT nodes
            for (int i = _in + _hidden + 1; i <= totalNodes; i++)
            {
                NNode outputNode = new NNode(NodeType.Neuron, NodePlacement.Output, i);
                nodes.Add(outputNode);
                outputNodes.Add(outputNode);
            }

            // Builds the genes for the chosen layout; a GenomeType not listed here leaves the
            // genome with nodes and no genes.
            switch (_type)
            {
                case GenomeType.NoHidden:
                    NoHiddenGenome(ref inputNodes, ref outputNodes);
                    break;
                case GenomeType.OneHidden:
                    OneHiddenGenome(ref inputNodes, ref hiddenNodes, ref outputNodes);
                    break;
                case GenomeType.Connected:
                    ConnectedGenome(ref inputNodes, ref hiddenNodes, ref outputNodes, ref bias);
                    break;
            }
            // Every genome from this constructor has id 0, whatever layout was built.
            id = 0;
        }

        /// <summary>
        /// Connects every input straight to every output with weight 0, numbering innovations from
        /// 1 output by output: with inputs A, B and outputs X, Y, A→X is 1, B→X 2, A→Y 3 and B→Y 4.
        /// Each gene gets its own new dummy trait, separate from the one stored in traits.
        /// </summary>
        private void NoHiddenGenome(ref List<NNode> _input, ref List<NNode> _output)
        {
            int innov = 1;
            foreach (NNode _out in _output)
            {
                foreach (NNode _in in _input)
                {
                    Gene nGene = new Gene(Trait.DummyTrait(), _in, _out, 0f, false, innov, 0f);
                    genes.Add(nGene);

                    innov++;
                }
            }
        }

        /// <summary>
        /// For each input-output pair, adds input to hidden and hidden to output through the next
        /// unused hidden node, with consecutive innovations. With inputs A, B and output X: A→h0 is
        /// 1, h0→X 2, B→h1 3, h1→X 4. _hidden needs at least inputs times outputs entries, or the
        /// index runs past its end.
        /// </summary>
        private void OneHiddenGenome(ref List<NNode> _input, ref List<NNode> _hidden, ref List<NNode> _output)
        {
            int innov = 1;
            int curHidden = 0;

            foreach (NNode _out in _output)
            {
                foreach (NNode _in in _input)
                {
                    Gene nGene = new Gene(Trait.DummyTrait(), _in, _hidden[curHidden], 0f, false, innov, 0f);
                    genes.Add(nGene);
                    innov++;

                    Gene nGene2 = new Gene(Trait.DummyTrait(), _hidden[curHidden], _out, 0f, false, innov, 0f);
                    genes.Add(nGene2);
                    innov++;

                    curHidden++;
                }
            }
        }

        /// <summary>
        /// Adds four blocks in a fixed order, so each gene's innovation depends only on the node
        /// counts: inputs to hidden, hidden to outputs, bias to outputs, then every hidden node to
        /// every hidden node, itself included, as recurrent links. With 2 inputs, 2 hidden and 1
        /// output the blocks take 1–4, 5–6, 7 and 8–11.
        /// </summary>
        private void ConnectedGenome(ref List<NNode> _input, ref List<NNode> _hidden, ref List<NNode> _output, ref NNode _bias)
        {
            int innov = 1;

            foreach (NNode hid in _hidden)
            {
                foreach (NNode inp in _input)
                {
                    Gene nGene = new Gene(Trait.DummyTrait(), inp, hid, 0f, false, innov, 0f);
                    genes.Add(nGene);
                    innov++;
                }
            }

            foreach (NNode outp in _output)
            {
                foreach (NNode hid in _hidden)
                {
                    Gene nGene = new Gene(Trait.DummyTrait(), hid, outp, 0f, false, innov, 0f);
                    genes.Add(nGene);
                    innov++;
                }
            }

            foreach (NNode outp in _output)
            {
                Gene nGene = new Gene(Trait.DummyTrait(), _bias, outp, 0f, false, innov, 0f);
                genes.Add(nGene);
                innov++;
            }

            foreach (NNode hid in _hidden)
            {
                foreach (NNode inner in _hidden)
                {
                    Gene nGene = new Gene(Trait.DummyTrait(), inner, hid, 0f, true, innov, 0f);
                    genes.Add(nGene);
                    innov++;
                }
            }
        }

        /// <summary>
        /// Returns a node carrying the given trait; lastIndex switches its placement to Bias, which
        /// is how the random-layout constructor marks its last input.
        /// </summary>
        private NNode CreateNode(Trait _trait, NodeType _type, NodePlacement _initialPlacement, bool lastIndex, int _id)
        {
            if (lastIndex)
                _initialPlacement = NodePlacement.Bias;
            return new NNode(_type, _initialPlacement, _id) { NodeTrait = _trait };
        }

        /// <summary>
        /// Builds a network from fresh nodes made from each node's type and id, with a trait
        /// derived from the node's trait. Bias and Input nodes become network inputs, Output nodes
        /// outputs, and hidden nodes go only into the full list. Each genome node's Analogue is
        /// pointed at its fresh node, which the gene loop below and MutateAddLink both read.
        /// </summary>
        public NNetwork Genesis3(int _id)
        {
            NNetwork network = null;
            List<NNode> inputNodes = new List<NNode>();
            List<NNode> outputNodes = new List<NNode>();
            List<NNode> allNodes = new List<NNode>();

            foreach (NNode n in nodes)
            {
                NNode tmpNode = new NNode(n.Type, n.id);
                tmpNode.DeriveTrait(n.NodeTrait);

                if (n.Placement == NodePlacement.Bias || n.Placement == NodePlacement.Input)
                {
                    inputNodes.Add(tmpNode);
                }
                else if (n.Placement == NodePlacement.Output)
                {
                    outputNodes.Add(tmpNode);
                }
                allNodes.Add(tmpNode);
                // Analogue has to be set for every node before the gene loop, which maps each
                // gene's endpoints through it.
                n.Analogue = tmpNode;
            }

            float tmpWeight = 0f;
            float maxWeight = 0f;

            for (int i = 0; i < genes.Count; i++)
            {
                // Only enabled genes become links; disabled genes stay in the genome and still
                // take part in Compatibility and mating.
                if (genes[i].Enabled)
                {
                    NLink tmpLink = genes[i].GeneLink;
                    NNode inNode = tmpLink.InNode.Analogue;
                    NNode outNode = tmpLink.OutNode.Analogue;

                    // Each link is added to the target's InLinks and the source's OutLinks, so the
                    // network can be walked in either direction.
                    NLink analogueLink = new NLink(inNode, outNode, tmpLink.Weight, tmpLink.Recurrent);
                    analogueLink.DeriveTrait(tmpLink.LinkTrait);
                    outNode.InLinks.Add(analogueLink);
                    inNode.OutLinks.Add(analogueLink);

                    // Tracks the largest absolute link weight as WeightMax; enabled weights 0.4,
                    // -1.2 and 0.9 give 1.2, and a genome with no enabled genes gives 0.
                    if (analogueLink.Weight > 0)
                        tmpWeight = analogueLink.Weight;
                    else
                        tmpWeight = -analogueLink.Weight;
                    if (tmpWeight > maxWeight)
                        maxWeight = tmpWeight;

                }
            }

            network = new NNetwork(allNodes, inputNodes, outputNodes, _id, false);
            // The network points back at this genome and is kept as phenotype, replacing any
            // earlier one.
            network.Genome = this;
            phenotype = network;
            network.WeightMax = maxWeight;


            return network;
        }

        /// <summary>
        /// Converts the GenomeMap into a Phenotype (Network)
        /// </summary>
        public NNetwork Genesis2(int _id)
        {
            // Builds a network from copies made by the NNode copy constructor, sorted by placement
            // as in Genesis3; it leaves each genome node's Analogue as it was, so only Genesis and
            // Genesis3 prepare the nodes for MutateAddLink.
            NNetwork network = null;
            List<NNode> inputNodes = new List<NNode>();
            List<NNode> outputNodes = new List<NNode>();
            List<NNode> allNodes = new List<NNode>();

            foreach (NNode n in nodes)
            {
                NNode tmpNode = new NNode(n);
                if (tmpNode.Placement == NodePlacement.Bias || tmpNode.Placement == NodePlacement.Input)
                {
                    inputNodes.Add(tmpNode);
                }
                else if (tmpNode.Placement == NodePlacement.Output)
                {
                    outputNodes.Add(tmpNode);
                }
                allNodes.Add(tmpNode);
            }

            float tmpWeight = 0f;
            float maxWeight = 0f;

            for (int i = 0; i < genes.Count; i++)
            {
                if(genes[i].Enabled)
                {
                    NLink _link = genes[i].GeneLink;

                    // Gene endpoints are matched to the copies by id rather than by reference, so
                    // the links join network nodes only; with repeated ids the first copy in list
                    // order wins.
                    NNode inNode = allNodes.Find(n => n.id == _link.InNode.id);
                    NNode outNode = allNodes.Find(n => n.id == _link.OutNode.id);

                    NLink analogueLink = new NLink(_link.LinkTrait, inNode, outNode, _link.Weight, _link.Recurrent);
                    analogueLink.DeriveTrait(_link.LinkTrait);
                    // The link is registered through the target node's AddIncoming together with
                    // its source, and the largest absolute weight is tracked as in Genesis3.
                    outNode.AddIncoming(analogueLink, inNode);

                    tmpWeight = Mathf.Abs(_link.Weight);
                    if (tmpWeight > maxWeight)
                        maxWeight = tmpWeight;
                }
            }

            network = new NNetwork(allNodes, inputNodes, outputNodes, _id, false);
            network.WeightMax = maxWeight;
            network.Genome = this;
            phenotype = network;

            return network;
        }
        /// <summary>
        /// Builds a network whose fresh nodes take the id, type, derived trait and copies of the
        /// links of the genome's nodes, then swaps in copies of gene links and repoints the copies'
        /// endpoints at the fresh nodes in two passes, so the genome's own nodes and genes stay as
        /// they were; WeightMax is tracked over input and output nodes only.
        /// </summary>
        public NNetwork Genesis(int _id)
        {
            List<NNode> inputNodes = new List<NNode>();
            List<NNode> outputNodes = new List<NNode>();
            List<NNode> allNodes = new List<NNode>();

            float tmpWeight = 0f;
            NNetwork net = null;

            // Populate the NNodes
            for (int n = 0; n < nodes.Count; n++)
            {
                NNode tmpNode = new NNode(nodes[n].Type, nodes[n].id);
                tmpNode.InLinks = nodes[n].InLinks.ConvertAll(l => new NLink(l));
                tmpNode.OutLinks = nodes[n].OutLinks.ConvertAll(l => new NLink(l));

                 Trait tmpTrait = nodes[n].NodeTrait;
                tmpNode.DeriveTrait(tmpTrait);

                float curWeight = 0f;

                // WORKAROUND BEGIN
                if (nodes[n].Placement == NodePlacement.Bias || nodes[n].Placement == NodePlacement.Input)
                {
                    foreach (Gene g in genes)
                    {
                        if (g.Enabled)
                        {
                            for (int i = 0; i < tmpNode.OutLinks.Count; i++)
                            {
                                if (tmpNode.OutLinks[i].InNode.id == g.GeneLink.InNode.id && tmpNode.OutLinks[i].OutNode.id == g.GeneLink.OutNode.id)
                                {
                                    tmpNode.OutLinks[i] = new NLink(g.GeneLink);
                                    curWeight = Mathf.Abs(g.GeneLink.Weight);
                                }
                            }// WORKAROUND END
                        }
                    }
                    inputNodes.Add(tmpNode);
                }
                else if (nodes[n].Placement == NodePlacement.Output)
                {
                    // Output nodes get the same treatment on their in-links; hidden nodes are not
                    // scanned and add nothing to WeightMax.
                    foreach (Gene g in genes)
                    {
                        if (g.Enabled)
                        {
                            for (int i = 0; i < tmpNode.InLinks.Count; i++)
                            {
                                if (tmpNode.InLinks[i].InNode.id == g.GeneLink.InNode.id && tmpNode.InLinks[i].OutNode.id == g.GeneLink.OutNode.id)
                                {
                                    tmpNode.InLinks[i] = new NLink(g.GeneLink);
                                    curWeight = Mathf.Abs(g.GeneLink.Weight);
                                }
                            }// WORKAROUND END
                        }
                    }
                    outputNodes.Add(tmpNode);
                }

                // WeightMax ends as the largest per-node curWeight over the input and output
                // nodes.
                if (curWeight > tmpWeight)
                    tmpWeight = curWeight; // WORKAROUND END

                allNodes.Add(tmpNode);

                // As in Genesis3, Analogue is pointed at the new node, which MutateAddLink reads.
                nodes[n].Analogue = tmpNode;
            }

            // Second pass, run once all new nodes exist: a sensor's out-links get this node as
            // source and the new node with the matching target id as target, and a neuron's
            // in-links get the new node with the matching source id as source and this node as
            // target. If no new node has the needed id, Find returns null.
            for (int n = 0; n < allNodes.Count; n++)
            {
                if (allNodes[n].Type == NodeType.Sensor)
                {
                    // WORKAROUND 
                    foreach (NLink currLink in allNodes[n].OutLinks)
                    {
                        NLink tmpLink = currLink;
                        tmpLink.OutNode = allNodes.Find(nd => nd.id == tmpLink.OutNode.id);
                        tmpLink.InNode = allNodes[n];
                    }
                }
                else if (allNodes[n].Type == NodeType.Neuron)
                {
                    // WORKAROUND 
                    foreach (NLink currLink in allNodes[n].InLinks)
                    {
                        NLink tmpLink = currLink;
                        tmpLink.InNode = allNodes.Find(nd => nd.id == tmpLink.InNode.id);
                        tmpLink.OutNode = allNodes[n];
                    }
                }
            }
            // END WORKAROUND

            net = new NNetwork(allNodes, inputNodes, outputNodes, _id, false);
            net.WeightMax = tmpWeight;
            net.Genome = this;
            
            phenotype = net;
            return net;
        }

        /// <summary>
        /// Performs a diagnostic search upon this Genome to determine if there are any errors.
        /// </summary>
        /// <returns></returns>
        public bool Verify()
        {
            
            if (this == null)
                Debug.LogWarning("The Genome is empty (null)");

            // Gene endpoints must be the very node objects held in nodes, compared by reference; a
            // node with the same id but a different object, such as one from another genome,
            // counts as missing and fails the check.
            for (int i = 0; i < genes.Count; i++)
            {
                //verify incoming NNode
                NNode _inNode = genes[i].GeneLink.InNode;
                NNode _outNode = genes[i].GeneLink.OutNode;

                NNode foundIn = nodes.Find(n => n == _inNode);
                NNode foundOut = nodes.Find(n => n == _outNode);

                if (foundIn == null)
                {
                    Debug.LogWarning("Missing Incoming Node!");
                    return false;
                }
                //verify outgoing NNode 
                if (foundOut == null)
                {
                    Debug.LogWarning("Missing Outgoing Node!");
                    return false;
                }
            }

            // Ids must never decrease along the list; equal neighbours pass, so 1, 2, 2, 5 is
            // accepted and 1, 3, 2 fails at the 2.
            int id = 0;
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].id < id)
                {
                    Debug.LogWarning("Nodes are out of order!");
                    return false;
                }
                id = nodes[i].id;
            }

            // Genes with the same endpoint ids and the same recurrence are only logged, not
            // failed; each pair is compared from both sides, so one duplicate pair is logged
            // twice.
            for (int i = 0; i < genes.Count; i++)
            {
                for (int j = 0; j < genes.Count; j++)
                {
                    if (i != j)//don't compare the same gene
                    {
                        if (genes[i].GeneLink.Recurrent == genes[j].GeneLink.Recurrent && genes[i].GeneLink.InNode.id == genes[j].GeneLink.InNode.id && genes[i].GeneLink.OutNode.id == genes[j].GeneLink.OutNode.id)
                        {
                            Debug.LogWarning("Duplicate Genes found! " + genes[i] + " = " + genes[j] + " T: " + Time.time);
                        }
                    }
                }
            }

            // The check for two disabled genes in a row runs only on genomes of 500 or more nodes
            // and, like the duplicate check, only logs.
            if (nodes.Count >= 500)
            {
                bool lastState = false;
                for (int i = 0; i < genes.Count; i++)
                {
                    if (!genes[i].Enabled && lastState)
                        Debug.LogWarning("Two disabled Genes in a row");
                    lastState = !(genes[i].Enabled);
                }
            }

            // Reaching here means every endpoint was found and the ids were in order; logged
            // duplicates do not change the result.
            Debug.Log("No major problems found in the Genome");


            return true;
        }

        /// <summary>
        /// Duplicates this Genome
        /// </summary>
        /// <param name="_id">The id of the newly created Genome Object</param>
        /// <returns></returns>
        public Genome Duplicate(int _id)
        {
            // Unlike the copy constructor, new Trait objects are built with the Trait copy
            // constructor, and the copied nodes and genes refer to those rather than to this
            // genome's traits.
            List<Trait> traits_dup = new List<Trait>();
            List<NNode> nodes_dup = new List<NNode>();
            List<Gene> genes_dup = new List<Gene>();

            //Duplicate the pool of traits
            for (int i = 0; i < traits.Count; i++)
            {
                traits_dup.Add(new Trait(traits[i]));
            }

            Trait curNodeTrait = null;

            //Duplicate the NNodes
            foreach (NNode node in nodes)
            {
                // A node with no trait keeps none; otherwise its new trait is found by the node's
                // TraitId, and Find gives null when no duplicated trait has that id.
                if (node.NodeTrait == null)
                    curNodeTrait = null;
                else
                    curNodeTrait = traits_dup.Find(t => t.id == node.TraitId);

                NNode newNode = new NNode(node, curNodeTrait);
                // As in the copy constructor, the source node's Duplicate field carries the
                // mapping to the gene loop, so nodes are copied first.
                node.Duplicate = newNode;
                
                nodes_dup.Add(newNode);
            }

            // Duplicate the Genes
            foreach (Gene gene in genes)
            {
                NNode inNode = gene.GeneLink.InNode.Duplicate;
                NNode outNode = gene.GeneLink.OutNode.Duplicate;

                Trait curGeneTrait = gene.GeneLink.LinkTrait;
                Trait newTrait = null;
                // Gene traits are matched by their own id among the new traits; a gene without a
                // trait gets null.
                if (curGeneTrait != null)
                {
                    curGeneTrait = traits_dup.Find(t => t.id == curGeneTrait.id);
                    newTrait = curGeneTrait;
                }

                Gene newGene = new Gene(gene, newTrait, inNode, outNode);
                genes_dup.Add(newGene);
            }

            //Finall, return the Genome
            return new Genome(traits_dup, nodes_dup, genes_dup, _id);
        }
        /// <summary>
        /// Return a Value representing the "compatibility" between this genome and the other
        /// </summary>
        /// <param name="_genome">The other Genome to compare this one to</param>
        /// <returns></returns>
        public float Compatibility(Genome _genome)
        {
            float compatibility = 0;

            float num_disjoint = 0;
            float num_excess = 0;
            float similar = 0;
            float total_diff = 0;
            float tmpDiff = 0;

            int largerGeneCount = 0;

            if (genes.Count > _genome.genes.Count)
            {
                largerGeneCount = genes.Count;
            }
            else
            {
                largerGeneCount = _genome.genes.Count;
            }

            int count = 0;
            int j = 0;

            // Merge walk over both lists in innovation order. Equal innovations count as similar
            // and add the absolute MutationValue difference; the smaller unmatched one counts as
            // disjoint; once either list is used up, every gene left in the other counts as
            // excess. For innovations 1, 2, 4 against 1, 3: 1 matches, 2 and 3 are disjoint, 4 is
            // excess.
            while (count != genes.Count || j != _genome.genes.Count)
            {
                if (count == genes.Count)
                {
                    j++;
                    num_excess++;

                }
                else if (j == _genome.genes.Count)
                {
                    count++;
                    num_excess++;
                }
                else
                {
                    float tmpInnov1 = genes[count].InnovationDegree;
                    float tmpInnov2 = _genome.genes[j].InnovationDegree;

                    if (tmpInnov1 == tmpInnov2)
                    {
                        similar++;
                        tmpDiff = genes[count].MutationValue - _genome.genes[j].MutationValue;
                        if (tmpDiff < 0)
                            tmpDiff *= -1;

                        total_diff += tmpDiff;
                        count++;
                        j++;
                    }
                    else if (tmpInnov1 < tmpInnov2)
                    {
                        count++;
                        num_disjoint++;
                    }
                    else if (tmpInnov1 > tmpInnov2)
                    {
                        j++;
                        num_disjoint++;
                    }
                }
            }

            //the compatibility formula
            compatibility = (Global.DisJointCoeff * (num_disjoint / 1f) + (Global.ExcessCoeff * (num_excess / 1f)) + (Global.MutDiffCoeff * (similar > 0 ? total_diff / similar : 0)));

            // The Global coefficients weight the disjoint and excess counts, which enter unscaled
            // since they are divided by 1, and the mean MutationValue difference of matching
            // genes, total_diff / similar, or 0 when none match. With coefficients 1, 1 and 0.4,
            // the example above with a difference of 0.5 scores 2 + 1 + 0.2 = 3.2.
            return compatibility;
        }
        /// <summary>
        /// Compare the external parameters of the two traits
        /// </summary>
        /// <param name="_t1"></param>
        /// <param name="_t2"></param>
        /// <returns></returns>
        public float CompareTraits(Trait _t1, Trait _t2)
        {
            int id1, id2;
            id1 = _t1.id;
            id2 = _t2.id;
            float diff = 0f;
            // Trait id 1 against an id of 2 or more scores a fixed 0.5. When the first id is 2 or
            // more, the score is the summed absolute difference of Params 0 to 2 divided by 4:
            // differences 0.2, 0.4 and 0.2 give 0.2. Any other pair, such as two traits of id 1,
            // scores 0.
            if ((id1 == 1 && id2 >= 2) || (id2 == 1 && id1 >= 2))
            {
                return 0.5f;
            }
            else
            {
                if(id1 >= 2)
                {
                    for (int i = 0; i <= 2; i++)
                    {
                        diff += Mathf.Abs(_t1.Params[i] - _t2.Params[i]);
                    }
                    diff /= 4;
                    return diff;
                }
                return 0f;
            }

        }

        /// <summary>
        /// Returns the number of connections enabled
        /// </summary>
        /// <returns></returns>
        public int Extrons()
        {
            // Counts enabled genes only; disabled genes still in the list are left out.
            int count = 0;
            for (int n = 0; n < genes.Count; n++)
            {
                if (genes[n].Enabled)
                    count++;
            }
            return count;
        }
        /// <summary>
        /// Change the traits of all the genes randomly.
        /// </summary>
        public void RandomizeTraits()
        {
            int tcount = traits.Count;
            int traitNum = 0;

            for (int i = 0; i < nodes.Count; i++)
            {
                // Draws a trait id with RandInt(1, tcount, true) for every node and every gene and
                // sets both the id field and the trait object, so the two agree; the lookup is by
                // id, so trait ids are expected to be the numbers RandInt can return here, and
                // Find gives null for an id with no trait.
                traitNum = Global.RandInt(1, tcount, true);
                nodes[i].TraitId = traitNum;
                nodes[i].NodeTrait = traits.Find(t => t.id == traitNum);
            }
            for (int i = 0; i < genes.Count; i++)
            {
                traitNum = Global.RandInt(1, tcount, true);
                genes[i].GeneLink.TraitId = traitNum;
                genes[i].GeneLink.LinkTrait = traits.Find(t => t.id == traitNum);
            }
        }
        //properties
        public List<NNode> Nodes
        {
            // Setting Nodes or Genes replaces the list wholesale; the new list must already be in
            // id or innovation order for the methods that depend on it.
            get { return nodes; }
            set { nodes = value; }
        }
        public List<Gene> Genes
        {
            get { return genes; }
            set { genes = value; }
        }
        public int LastNodeId
        {
            // One past the id of the last node, which is the highest id while the list stays
            // sorted; with an empty list the indexer throws ArgumentOutOfRangeException.
            get { return (nodes[nodes.Count - 1].id + 1); }
        }
        /// <summary>
        /// Get the last innovation degree, used to classify the Gene by important information. The higher the value the more highly evolved the creature.
        /// </summary>
        public float LastInnov
        {
            // One past the innovation of the last gene, the highest while the list stays sorted;
            // an empty list throws as in LastNodeId.
            get { return genes[genes.Count - 1].InnovationDegree + 1; }
        }

        /// <summary>
        /// Mate the given Genomes using the Multipoint method.
        /// </summary>
        /// <param name="mate"></param>
        /// <param name="_id"></param>
        /// <param name="_fitness1"></param>
        /// <param name="_fitness2"></param>
        /// <param name="_interspection"></param>
        /// <returns></returns>
        public Genome MateMultipoint(Genome mate, int _id, float _fitness1, float _fitness2, bool _interspection)
        {
            List<Trait> newTraitList = new List<Trait>();
            List<NNode> newNodeList = new List<NNode>();
            List<Gene> newGeneList = new List<Gene>();
            NNode inode = null;
            NNode onode = null;
            NNode tmpNode = null;

            //choose the more fit genes
            bool mom_is_betterFit = false;
            int mateCounter = 0;

            // Traits are paired by position, this genome's trait i with the mate's trait i, and
            // combined by the two-argument Trait constructor; the mate needs at least as many
            // traits as this genome.
            for (int i = 0; i < this.traits.Count; i++)
            {
                //randomly select a trait from parent1 or 2
                newTraitList.Add(new Trait(this.traits[i], mate.traits[mateCounter]));
                mateCounter++;
            }

            // Determine which is more fit
            if (_fitness1 > _fitness2) mom_is_betterFit = true;
            else if (_fitness1 == _fitness2)
            {
                // mom_is_betterFit is true when this genome's fitness is higher, or on equal
                // fitness when it has fewer genes than the mate; in every other case the mate
                // counts as fitter.
                if (this.genes.Count < mate.genes.Count) mom_is_betterFit = true;
                else mom_is_betterFit = false;
            }

            // The child starts with the mate's nodes of every placement except Hidden, copied with
            // the trait at the matching offset and inserted in id order; hidden nodes arrive only
            // with the genes that use them.
            foreach (NNode n in mate.nodes)
            {
                if (n.Placement != NodePlacement.Hidden)
                {
                    int traitPosition = 0;
                    if (n.NodeTrait == null)
                        traitPosition = 0;
                    else
                        traitPosition = n.NodeTrait.id - traits[0].id;
                    tmpNode = new NNode(n, newTraitList[traitPosition]);
                    InsertNode(tmpNode, newNodeList);
                }
            }

            int count = 0;
            int j = 0;

            // Same merge walk as Compatibility. Matching innovations are inherited from either
            // parent at random; unmatched genes, disjoint or excess, are kept only from the fitter
            // parent, and skip is set for those of the other.
            while (count != this.genes.Count || j != mate.genes.Count)
            {

                bool skip = false;
                bool mutateAble = false;
                Gene curGene = null;

                // Past the length of genome one of the genomes
                //therefore these are disjoint or excess genes
                if (count == this.genes.Count)
                {
                    curGene = mate.genes[j];
                    j++;
                    if (mom_is_betterFit)
                        skip = true;
                }

                else if (j == mate.genes.Count)
                {
                    curGene = this.genes[count];
                    count++;
                    if (!mom_is_betterFit)
                        skip = true;
                }
                else
                {
                    float tmpInnov1 = this.genes[count].InnovationDegree;
                    float tmpInnov2 = mate.genes[j].InnovationDegree;

                    if (tmpInnov1 == tmpInnov2)
                    {
                        if (Global.RandFloat(0, 1) < 0.5f)
                            curGene = this.genes[count];
                        else
                            curGene = mate.genes[j];

                        // Check to see if the current gene is disabled, and the other one is also disabled or enabled.
                        if (!this.genes[count].Enabled || !mate.genes[j].Enabled)
                        {
                            // If either parent has the gene disabled, the child's copy is disabled
                            // with probability 0.75, even when the chosen parent's copy is
                            // enabled.
                            if (Global.RandFloat(0, 1) < 0.75f)
                                mutateAble = true;
                            // 75% of the time, disable
                        }
                        //will crossover 
                        count++;
                        j++;
                    }
                    //this gene is not in the mate genome
                    else if (tmpInnov1 < tmpInnov2)
                    {
                        curGene = this.genes[count];
                        count++;
                        if (!mom_is_betterFit)
                            skip = true;
                    }
                    //mate is not in this genome
                    else if (tmpInnov1 > tmpInnov2)
                    {
                        curGene = mate.genes[j];
                        j++;

                        if (mom_is_betterFit)
                            skip = true;
                    }
                }
                //check to make sure a newly created link doesn't exist

                for (int k = 0; k != newGeneList.Count; k++)
                {
                    Gene tmpGene = newGeneList[k];
                    if (tmpGene != null)
                    {
                        // A gene is dropped when the child already has one with the same endpoint
                        // ids and recurrence, or a non-recurrent one running the opposite way
                        // while this gene is non-recurrent too; so after A→B, a plain B→A is
                        // refused.
                        if (
                            //A match exists where In and Out are equal and recurrent is the same
                            (tmpGene.GeneLink.InNode.id == curGene.GeneLink.InNode.id &&
                            tmpGene.GeneLink.OutNode.id == curGene.GeneLink.OutNode.id &&
                            tmpGene.GeneLink.Recurrent == curGene.GeneLink.Recurrent)
                            ||
                            //-OR-
                            //A match exists where In and Out are reversed and the gene being added is not recurrent
                            //and the gene existing in the pool is not recurrent
                            (tmpGene.GeneLink.OutNode.id == curGene.GeneLink.InNode.id &&
                            tmpGene.GeneLink.InNode.id == curGene.GeneLink.OutNode.id && !tmpGene.GeneLink.Recurrent && !curGene.GeneLink.Recurrent))
                        {
                            skip = true;
                        }
                    }
                    
                }

                // I've now found the more fit gene. If it's disabled either by parents being disabled or because
                // it's disjoint or excess, then determine if it should be as such in the baby.

                // Check to see if it already exists in the baby
                // then add the current gene to the baby's gene list
                if (!skip)
                {
                    int traitPosition = 0;
                    if (curGene.GeneLink.LinkTrait == null)
                    {
                        traitPosition = traits[0].id - 1;
                    }
                    else
                    {
                        // A gene's trait index is its trait id minus the first trait's id: with a
                        // first trait id of 1, trait 3 maps to index 2 of newTraitList.
                        traitPosition = curGene.GeneLink.LinkTrait.id - traits[0].id;
                    }

                    NNode tmpInNode = curGene.GeneLink.InNode;
                    NNode tmpOutNode = curGene.GeneLink.OutNode;

                    // Both endpoints are found in the child by id, or copied in from the parent's
                    // node when missing, and the gene is rebuilt with the child's node objects as
                    // endpoints.
                    if (tmpInNode.id < tmpOutNode.id)
                    {
                        AddNodeHelper(newNodeList, newTraitList, tmpInNode, ref inode);
                        AddNodeHelper(newNodeList, newTraitList, tmpOutNode, ref onode);
                    }
                    else
                    {
                        AddNodeHelper(newNodeList, newTraitList, tmpOutNode, ref onode);
                        AddNodeHelper(newNodeList, newTraitList, tmpInNode, ref inode);
                    }
                    Gene newGene = new Gene(curGene, newTraitList[traitPosition], inode, onode);
                    if (mutateAble)
                    {
                        newGene.Enabled = false;
                        mutateAble = false;
                    }
                    newGeneList.Add(newGene);
                }

            }
            // The child gets the combined traits, the nodes collected in id order, and the genes
            // in the order the walk added them, which follows innovation order.
            return new Genome(newTraitList, newNodeList, newGeneList, _id);
        }

        /// <summary>
        /// Mate the given Genomes by taking the average properties of Genes, weights and other properties
        /// </summary>
        /// <param name="mate"></param>
        /// <param name="_id"></param>
        /// <param name="_fitness1"></param>
        /// <param name="_fitness2"></param>
        /// <param name="_interspection"></param>
        /// <returns></returns>
        public Genome MateMultipointAvg(Genome mate, int _id, float _fitness1, float _fitness2, bool _interspection)
        {
            List<Trait> newTraitList = new List<Trait>();
            List<NNode> newNodeList = new List<NNode>();
            List<Gene> newGeneList = new List<Gene>();
            NNode tmpInNode = null;
            NNode tmpOutNode = null;
            NNode inode = null;
            NNode onode = null;
            Gene avgGene = null;
            Gene chosenGene = null;
            
            bool mom_is_better_fit = false;
            int mateCounter = 0;

            for (int i = 0; i < traits.Count; i++)
            {
                //randomly select a trait from parent1 or 2
                newTraitList.Add(new Trait(traits[i], mate.traits[mateCounter]));
                
                mateCounter++;
            }

            // One scratch gene is reused for every matching pair. Each pass overwrites its fields,
            // so whatever the child keeps from it must be taken by the Gene constructor further
            // down before the next pass.
            avgGene = new Gene(null, null, null, 0, false, 0, 0);

            // Same starting nodes as in MateMultipoint: the mate's non-hidden nodes, inserted in
            // id order.
            foreach (NNode n in mate.nodes)
            {
                if (n.Placement != NodePlacement.Hidden)
                {
                    int traitPosition = 0;
                    if (n.NodeTrait == null)
                        traitPosition = 0;
                    else
                        traitPosition = (n.TraitId - traits[0].id);
                    onode = new NNode(n, newTraitList[traitPosition]);
                    InsertNode(onode, newNodeList);
                }
            }

            // Fitness decides as in MateMultipoint: higher fitness wins, and on a tie the parent
            // with fewer genes.
            if (_fitness1 > _fitness2)
                mom_is_better_fit = true;
            else if (_fitness1 < _fitness2)
                mom_is_better_fit = false;
            else
            {
                if (this.genes.Count < mate.genes.Count)
                    mom_is_better_fit = true;
                else
                    mom_is_better_fit = false;
            }

            int i_count = 0;
            int j_count = 0;

            while (i_count != genes.Count || j_count != mate.genes.Count)
            {

                // Enabled is reset every pass because the scratch gene still carries the previous
                // pass's value.
                avgGene.Enabled = true;
                //this is done by default excluding later changes

                bool skip = false;
                if (i_count == genes.Count)
                {
                    chosenGene = mate.genes[j_count];
                    j_count++;
                    if (mom_is_better_fit)
                        skip = true;
                }
                else if (j_count == mate.genes.Count)
                {
                    chosenGene = genes[i_count];
                    i_count++;
                    if (!mom_is_better_fit)
                        skip = true;
                }
                else
                {
                    float tmpInnov1 = genes[i_count].InnovationDegree;
                    float tmpInnov2 = mate.genes[j_count].InnovationDegree;

                    // Matching genes are blended rather than picked whole: trait, source node,
                    // target node and recurrence each come from a parent by separate coin flips,
                    // while weight and MutationValue are averaged, so weights 0.6 and -0.2 give
                    // 0.2. Source and target may come from different parents; both are then
                    // matched in the child by id.
                    if (tmpInnov1 == tmpInnov2)
                    {
                        if (Global.RandFloat(0, 1) > 0.5f)
                            avgGene.GeneLink.LinkTrait = genes[i_count].GeneLink.LinkTrait;
                        else
                            avgGene.GeneLink.LinkTrait = mate.genes[j_count].GeneLink.LinkTrait;

                        avgGene.GeneLink.Weight = (genes[i_count].GeneLink.Weight + mate.genes[j_count].GeneLink.Weight) / 2;

                        if (Global.RandFloat(0, 1) > 0.5f)
                            avgGene.GeneLink.InNode = genes[i_count].GeneLink.InNode;
                        else
                            avgGene.GeneLink.InNode = mate.genes[j_count].GeneLink.InNode;
                        if (Global.RandFloat(0, 1) > 0.5f)
                            avgGene.GeneLink.OutNode = genes[i_count].GeneLink.OutNode;
                        else
                            avgGene.GeneLink.OutNode = mate.genes[j_count].GeneLink.OutNode;

                        if (Global.RandFloat(0, 1) > 0.5f)
                            avgGene.GeneLink.Recurrent = genes[i_count].GeneLink.Recurrent;
                        else
                            avgGene.GeneLink.Recurrent = mate.genes[j_count].GeneLink.Recurrent;

                        avgGene.InnovationDegree = tmpInnov1;
                        avgGene.MutationValue = (genes[i_count].MutationValue + mate.genes[j_count].MutationValue) / 2;

                        // As in MateMultipoint, a gene disabled in either parent comes out
                        // disabled with probability 0.75.
                        if (!genes[i_count].Enabled || !mate.genes[j_count].Enabled)
                        {
                            if (Global.RandFloat(0, 1) < 0.75f)
                                avgGene.Enabled = false;
                            //75% of the time, disable
                        }
                        chosenGene = avgGene;
                        i_count++;
                        j_count++;
                    }
                    else if (tmpInnov1 < tmpInnov2)
                    {
                        chosenGene = genes[i_count];
                        i_count++;
                        if (!mom_is_better_fit)
                            skip = true;
                    }
                    else if (tmpInnov1 > tmpInnov2)
                    {
                        chosenGene = mate.genes[j_count];
                        j_count++;
                        if (mom_is_better_fit)
                            skip = true;
                    }
                }

                // Same duplicate and reverse-link test as in MateMultipoint, stopping at the first
                // hit.
                for (int i = 0; i != newGeneList.Count; ++i)
                {
                    Gene tmpGene = newGeneList[i];
                    if (tmpGene != null)
                    {
                        if (
                            //A match exists where In and Out are equal and recurrent is the same
                            (tmpGene.GeneLink.InNode.id == chosenGene.GeneLink.InNode.id &&
                            tmpGene.GeneLink.OutNode.id == chosenGene.GeneLink.OutNode.id &&
                            tmpGene.GeneLink.Recurrent == chosenGene.GeneLink.Recurrent)                          
                            ||
                            //-OR-

                            //A match exists where In and Out are reversed and the gene being added is not recurrent
                            //and the gene existing in the pool is not recurrent
                            (tmpGene.GeneLink.OutNode.id == chosenGene.GeneLink.InNode.id &&
                            tmpGene.GeneLink.InNode.id == chosenGene.GeneLink.OutNode.id && !tmpGene.GeneLink.Recurrent && !chosenGene.GeneLink.Recurrent))
                        {
                            skip = true;
                            break;
                        }
                    }
                }
                int traitPosition = 0;

                if (!skip)
                {
                    traitPosition = 0;
                    if (chosenGene.GeneLink.LinkTrait == null)
                    {
                        // A gene with no link trait takes index traits[0].id - 1, which is 0 when
                        // the first trait id is 1; otherwise the offset from the first trait id is
                        // used.
                        traitPosition = traits[0].id - 1;
                    }
                    else
                        traitPosition = chosenGene.GeneLink.LinkTrait.id - traits[0].id;

                    tmpInNode = chosenGene.GeneLink.InNode;
                    tmpOutNode = chosenGene.GeneLink.OutNode;

                    if (tmpInNode.id < tmpOutNode.id)
                    {
                        AddNodeHelper(newNodeList, newTraitList, tmpInNode, ref inode);
                        AddNodeHelper(newNodeList, newTraitList, tmpOutNode, ref onode);
                    }
                    else
                    {
                        AddNodeHelper(newNodeList, newTraitList, tmpOutNode, ref onode);
                        AddNodeHelper(newNodeList, newTraitList, tmpInNode, ref inode);
                    }

                    // The child gene is built from chosenGene, which for matching pairs is the
                    // scratch gene, with the child's trait and node objects.
                    Gene newGene = new Gene(chosenGene, newTraitList[traitPosition], inode, onode);

                    newGeneList.Add(newGene);
                }
            }
            return new Genome(newTraitList, newNodeList, newGeneList, _id);
        }
        /// <summary>
        /// Mate using single point mating
        /// </summary>
        /// <param name="mate"></param>
        /// <param name="_id"></param>
        /// <returns></returns>
        public Genome MateSinglePoint(Genome mate, int _id)
        {
            List<Trait> newTraitList = new List<Trait>();
            List<NNode> newNodeList = new List<NNode>();
            List<Gene> newGeneList = new List<Gene>();
            int mateCounter = 0;

            NNode inode = null;
            NNode onode = null;
            NNode tmpInNode = null;
            NNode tmpOutNode = null;
            Gene avgGene = null;
            Gene chosenGene = null;
            int crosspoint = 0;

            bool skip = false;

            for (int i = 0; i < traits.Count; i++)
            {
                //randomly select a trait from parent1 or 2
                newTraitList.Add(new Trait(traits[i], mate.traits[mateCounter]));
                mateCounter++;
            }

            avgGene = new Gene(null, null, null, 0, false, 0, 0);

            // ownGenes always names this genome's genes and mateGenes the mate's; pi1 takes the shorter
            // list and pi2 the longer, whichever parent owns them.
            IEnumerable<Gene> ownGenes = genes, mateGenes = mate.genes;
            mIterator<Gene> pi1, pi2;

            int longerEnd = 0, shorterEnd = 0, pi2End = 0;

            // crosspoint is drawn with RandInt over 0 to the shorter list's count. In both
            // branches longerEnd and pi2End are the count of the longer list, one past its last
            // index, and shorterEnd that of the shorter: 4 and 6 genes give shorterEnd 4 and
            // longerEnd 6.
            if (genes.Count < mate.genes.Count)
            {
                crosspoint = Global.RandInt(0, genes.Count, true);
                pi1 = new mIterator<Gene>(ownGenes);
                pi2 = new mIterator<Gene>(mateGenes);

                longerEnd = mate.genes.Count;
                shorterEnd = genes.Count;
                pi2End = mate.genes.Count;
            }
            else
            {
                crosspoint = Global.RandInt(0, mate.genes.Count, true);
                pi1 = new mIterator<Gene>(mateGenes);
                pi2 = new mIterator<Gene>(ownGenes);

                longerEnd = genes.Count;
                shorterEnd = mate.genes.Count;
                pi2End = genes.Count;
            }
            // Both move onto their first gene without counting, so Index is Current's position.
            pi1.Iterator.MoveNext();
            pi2.Iterator.MoveNext();

            int count = 0;
            //mate the two
            while (pi2.Index != longerEnd)
            {
                // The walk ends when pi2 has passed the longer list's last gene, and once pi1 has
                // passed the shorter list's last gene the genes come from pi2 alone; Enabled on
                // the scratch gene is reset each pass as in MateMultipointAvg.
                avgGene.Enabled = true;
                
                //this is done by default excluding later changes
                if (pi1.Index == shorterEnd)
                {
                    chosenGene = pi2.Iterator.Current;
                    pi2++;
                }
                else if (pi2.Index == pi2End)
                {
                    chosenGene = pi1.Iterator.Current;
                    pi1++;
                }
                else
                {
                    // count counts genes taken in step on pi1's side. For matching innovations the
                    // pi1 gene is taken before the crosspoint and the pi2 gene after it; exactly
                    // at the crosspoint the two are blended into the scratch gene as in
                    // MateMultipointAvg, and the blend is disabled whenever either parent's copy
                    // is, with no random chance.
                    float tmpInnov1 = pi1.Current.InnovationDegree;
                    float tmpInnov2 = pi2.Current.InnovationDegree;

                    if (tmpInnov1 == tmpInnov2)
                    {
                        if (count < crosspoint)
                            chosenGene = pi1.Current;
                        else if (count > crosspoint)
                            chosenGene = pi2.Current;
                        else
                        {
                            //Random average
                            if (Global.RandFloat(0, 1) > 0.5f)
                                avgGene.GeneLink.LinkTrait = pi1.Current.GeneLink.LinkTrait;
                            else
                                avgGene.GeneLink.LinkTrait = pi2.Current.GeneLink.LinkTrait;

                            avgGene.GeneLink.Weight = (pi1.Current.GeneLink.Weight + pi2.Current.GeneLink.Weight) / 2;

                            if (Global.RandFloat(0, 1) > 0.5f)
                                avgGene.GeneLink.InNode = pi1.Current.GeneLink.InNode;
                            else
                                avgGene.GeneLink.InNode = pi2.Current.GeneLink.InNode;
                            if (Global.RandFloat(0, 1) > 0.5f)
                                avgGene.GeneLink.OutNode = pi1.Current.GeneLink.OutNode;
                            else
                                avgGene.GeneLink.OutNode = pi2.Current.GeneLink.OutNode;

                            if (Global.RandFloat(0, 1) > 0.5f)
                                avgGene.GeneLink.Recurrent = pi1.Current.GeneLink.Recurrent;
                            else
                                avgGene.GeneLink.Recurrent = pi2.Current.GeneLink.Recurrent;

                            avgGene.InnovationDegree = pi1.Current.InnovationDegree;
                            avgGene.MutationValue = (pi1.Current.MutationValue + pi2.Current.MutationValue) / 2;

                            if (!pi1.Current.Enabled || !pi2.Current.Enabled)
                            {
                                avgGene.Enabled = false;
                            }
                            chosenGene = avgGene;
                        }
                        //will crossover 
                        pi1++;
                        pi2++;
                        count++;
                    }
                    else if (tmpInnov1 < tmpInnov2)
                    {
                        // A gene found only in pi1's list is taken from pi1 before the crosspoint;
                        // from the crosspoint on, the current pi2 gene is taken instead and only
                        // pi2 moves.
                        if (count < crosspoint)
                        {
                            chosenGene = pi1.Current;
                            pi1++;
                            count++;
                        }
                        else
                        {
                            chosenGene = pi2.Current;
                            pi2++;
                        }

                    }
                    else if (tmpInnov1 > tmpInnov2)
                    {
                        // A gene found only in pi2's list is passed over: pi2 moves on and skip
                        // drops this pass.
                        pi2++;
                        skip = true;
                    }
                }
                //check to make sure a newly created link doesn't exist

                for (int i = 0; i != newGeneList.Count; ++i)
                {
                    Gene tmpGene = newGeneList[i];
                    if (tmpGene != null)
                    {
                        if (
                            //A match exists where In and Out are equal and recurrent is the same
                            (tmpGene.GeneLink.InNode.id == chosenGene.GeneLink.InNode.id &&
                            tmpGene.GeneLink.OutNode.id == chosenGene.GeneLink.OutNode.id &&
                            tmpGene.GeneLink.Recurrent == chosenGene.GeneLink.Recurrent)
                            ||
                            //-OR-
                            //A match exists where In and Out are reversed and the gene being added is not recurrent
                            //and the gene existing in the pool is not recurrent
                            (tmpGene.GeneLink.OutNode.id == chosenGene.GeneLink.InNode.id &&
                            tmpGene.GeneLink.InNode.id == chosenGene.GeneLink.OutNode.id && !tmpGene.GeneLink.Recurrent && !chosenGene.GeneLink.Recurrent))
                        {
                            skip = true;
                            break;
                        }
                    }
                    
                }

                int traitPosition = 0;
                if (!skip)
                {
                    traitPosition = 0;
                    if (chosenGene.GeneLink.LinkTrait == null)
                    {
                        traitPosition = traits[0].id - 1;
                    }
                    else
                        traitPosition = chosenGene.GeneLink.LinkTrait.id - traits[0].id;

                    tmpInNode = chosenGene.GeneLink.InNode;
                    tmpOutNode = chosenGene.GeneLink.OutNode;

                    if (tmpInNode.id < tmpOutNode.id)
                    {
                        AddNodeHelper(newNodeList, newTraitList, tmpInNode, ref inode);
                        AddNodeHelper(newNodeList, newTraitList, tmpOutNode, ref onode);
                    }
                    else
                    {
                        AddNodeHelper(newNodeList, newTraitList, tmpOutNode, ref onode);
                        AddNodeHelper(newNodeList, newTraitList, tmpInNode, ref inode);
                    }

                    // Add the Nodes independently

                    Gene newGene = new Gene(chosenGene, newTraitList[traitPosition], inode, onode);

                    newGeneList.Add(newGene);
                }
                // skip is declared outside the loop, so it is cleared after every pass.
                skip = false;
            }
            return new Genome(newTraitList, newNodeList, newGeneList, _id);
        }

        /// <summary>
        /// Inserts a Gene sequentially by its Innovation Degree property.
        /// </summary>
        public void InsertGene(Gene _gene, List<Gene> _geneList)
        {
            // Linear scan for the first gene whose innovation is not smaller; the new gene goes in
            // front of it, so it lands before any gene with an equal value: inserting 3 into 1, 3,
            // 5 gives 1, 3 (new), 3, 5. An empty list just receives the gene.
            float curInnovation = _gene.InnovationDegree;
            int i = 0;
            while (i != _geneList.Count && _geneList[i].InnovationDegree < curInnovation)
                ++i;

            _geneList.Insert(i, _gene);
        }
        /// <summary>
        /// Inserts a Node sequentially in the list.
        /// </summary>
        public void InsertNode(NNode _node, List<NNode> _nodeList)
        {
            // Same scan by id, so a node with an id already present is inserted before the
            // existing one rather than replacing it; AddNodeHelper checks for the id first.
            int curId = _node.id;
            int i = 0;
            while (i != _nodeList.Count && _nodeList[i].id < curId)
                ++i;

            _nodeList.Insert(i, _node);
        }
        /// <summary>
        /// Returns through _newNode the child's node with the same id as _node, creating it only
        /// when absent, so each id appears once in the child however many genes use it.
        /// </summary>
        private void AddNodeHelper(List<NNode> childNodes, List<Trait> childTraits, NNode _node, ref NNode _newNode)
        {
            int i = 0;
            while (i != childNodes.Count && childNodes[i].id != _node.id) // if it's not at the end and the id doesn't match, continue onward until
                ++i;

            if (i == childNodes.Count) // if it's at the end of the list, every object was checked and the id wasn't found, add a new one
            {
                int traitPosition = 0;
                // The new node's trait index is the offset from this genome's first trait id, even
                // when _node came from the mate; a node without a trait gets index 0.
                if (_node.NodeTrait != null)
                    traitPosition = _node.NodeTrait.id - traits[0].id;
                _newNode = new NNode(_node, childTraits[traitPosition]);
                InsertNode(_newNode, childNodes);
            }
            else // Otherwise, the ID was found. Make those inNode/outNode the ones that were added.
                _newNode = childNodes[i];
        }
        /// <summary>
        /// Mutate the trait of a link or node
        /// </summary>
        public void MutateRandomTrait()
        {
            // Mutates one trait of the pool, chosen by RandInt over the trait count.
            int tcount = Global.RandInt(0, traits.Count, true);
            traits[tcount].Mutate();
        }
        /// <summary>
        /// Mutate all "_times" of a Gene using a random trait
        /// </summary>
        public void MutateLinkTrait(int _times)
        {
            // The loop starts at 1, so it makes _times - 1 picks: 3 gives two, and 1 or less gives
            // none. A frozen gene is left as it is, but the pick still counts.
            for (int i = 1; i < _times; i++)
            {
                int randTrait = Global.RandInt(0, traits.Count, true);
                int randGene = Global.RandInt(0, genes.Count, true);

                if (!genes[randGene].FrozenMut)
                    genes[randGene].GeneLink.LinkTrait = traits[randTrait];
            }
        }
        /// <summary>
        /// Mutate an "_times" number of Nodes using a random trait.
        /// </summary>
        public void MutateNodeTrait(int _times)
        {
            // Same scheme for nodes: _times - 1 random picks, frozen nodes untouched but counted.
            for (int i = 1; i < _times; i++)
            {
                int randTrait = Global.RandInt(0, traits.Count, true);
                int randNode = Global.RandInt(0, nodes.Count, true);

                if (!nodes[randNode].FrozenMut)
                    nodes[randNode].NodeTrait = traits[randTrait];
            }
        }
        /// <summary>
        /// Ramp weights by random or gaussian method.
        /// </summary>
        public void MutateWeights(float _power, float _rate, Mutator _m)
        {
            // oldmut is drawn once per call; when set, every gene uses the fixed thresholds 0.3
            // and 0.1.
            bool oldmut = false;
            if (Global.RandFloat(0, 1) > 0.5f)
                oldmut = true;

            int gcount = 0;//genes.count
            float genesave = genes.Count * 0.8f;
            float ramp = 1.0f;
            float max_weight = 8;

            float perturb_chance;
            float cold_chance;

            // For each non-frozen gene a draw span decides: above perturb_chance the weight is
            // nudged by randStep, above cold_chance it is replaced, otherwise it stays. With the
            // oldmut thresholds a span of 0.5 nudges, 0.2 replaces and 0.05 keeps.
            foreach (Gene gene in genes)
            {
                if (!gene.FrozenMut)
                {
                    if (oldmut)
                    {
                        perturb_chance = 0.3f;
                        cold_chance = 0.1f;

                    }
                    else if (genes.Count >= 10 && gcount > genesave)
                    {
                        // With at least 10 genes, those past 80 percent of the count get 0.5 and
                        // 0.3; with 20 genes genesave is 16, so this applies from the 18th
                        // non-frozen gene onward, since gcount only counts non-frozen genes.
                        perturb_chance = 0.5f;
                        cold_chance = 0.3f;
                    }
                    else
                    {
                        // Otherwise thresholds follow _rate: _rate 0.3 gives perturb_chance 0.7,
                        // so spans above 0.7 nudge, and cold_chance is 0.6 or 0.7 by coin flip, so
                        // spans between 0.6 and 0.7 replace on one side of the flip and none do on
                        // the other.
                        if (Global.RandFloat(0f, 1f) > 0.5f)
                        {
                            perturb_chance = 1 - _rate;
                            cold_chance = 1 - _rate - 0.1f;
                        }
                        else
                        {
                            perturb_chance = 1 - _rate;
                            cold_chance = 1 - _rate;
                        }
                    }

                    // The step is RandNeg() times RandFloat(0, 1) times _power; ramp stays 1 here.
                    float randStep = Global.RandNeg() * Global.RandFloat(0, 1) * _power * ramp;

                    if (_m == Mutator.Gaussian)
                    {
                        float span = Global.RandFloat(0, 1);
                        if (span > perturb_chance)
                            gene.GeneLink.Weight += randStep;
                        else if (span > cold_chance)
                            gene.GeneLink.Weight = randStep;
                    }
                    else if (_m == Mutator.ColdGaussian)
                    {
                        // ColdGaussian replaces every non-frozen weight outright with the step
                        // value.
                        gene.GeneLink.Weight = randStep;
                    }

                    // Weights are clamped to ±8 whatever the mutator, and MutationValue follows
                    // the final weight, which is the value Compatibility compares.
                    if (gene.GeneLink.Weight > max_weight)
                        gene.GeneLink.Weight = max_weight;
                    else if (gene.GeneLink.Weight < -max_weight)
                        gene.GeneLink.Weight = -max_weight;

                    gene.MutationValue = gene.GeneLink.Weight;

                    ++gcount;
                }
            }
        }

        /// <summary>
        /// Toggle the enabled state of some random genes comprising _times "Toggles"
        /// </summary>
        public void MutateEnableToggle(int _times)
        {
            // Makes _times - 1 random picks, as the trait mutations do.
            for (int i = 1; i < _times; i++)
            {

                int randgene = Global.RandInt(0, genes.Count, true);

                bool check = genes[randgene].Enabled;

                if (check == true)
                {
                    int count = 0;
                    // An enabled gene is disabled only if another enabled gene with a different
                    // innovation leaves the same source node object, so this method never switches
                    // off a node's last enabled outgoing gene. A disabled pick is always switched
                    // back on.
                    for (; count != genes.Count && (genes[count].GeneLink.InNode != genes[randgene].GeneLink.InNode || !genes[count].Enabled || genes[count].InnovationDegree == genes[randgene].InnovationDegree); count++) ;


                    if (count != genes.Count)
                        genes[randgene].Enabled = false;

                }
                else
                    genes[randgene].Enabled = true;
            }

        }
        /// <summary>
        /// Enable a gene
        /// </summary>
        public void MutateReEnable()
        {

            // Re-enables the first disabled gene in innovation order and stops; a genome with none
            // is unchanged.
            foreach (Gene g in genes)
            {
                if (!g.Enabled)
                {
                    g.Enabled = true;
                    break;
                }
            }
        }
        public bool MutateAddNode(List<Innovation> _innovs, ref int _nodeId, ref float _curInnov)
        {
            float tWeight;
            int tries = 0;
            int maxtries = 20;
            bool found = false;

            int rand1 = 0;
            int splitIndex = 0;

            Gene gene = null;
            NLink link = null;
            NNode newin = null;
            NNode newout = null;
            Gene newgene1 = null;
            Gene newgene2 = null;

            // Up to 20 random picks look for an enabled gene whose source is not the Bias node; if
            // none is found the genome is unchanged and the result is false.
            while (tries < maxtries && !found)
            {
                rand1 = Global.RandInt(0, genes.Count, true);
                if (!genes[rand1].Enabled || genes[rand1].GeneLink.InNode.Placement == NodePlacement.Bias)
                    ++tries;
                else
                {
                    splitIndex = rand1;
                    gene = genes[rand1];
                    found = true;
                }
            }
            if (!found)
            {
                return false;
            }
            // The split gene stays in the genome, disabled, so its innovation remains for
            // Compatibility and mating.
            genes[splitIndex].Enabled = false;
            link = gene.GeneLink;
            tWeight = link.Weight;
            newin = link.InNode;
            newout = link.OutNode;

            NNode tmpNode = null;
            Trait tmpTrait = null;

            //===============Create the new Gene==========
            bool done = false;
            int innovIndex = 0;
            // Scans the shared innovations for the same split: a NewNode entry with the same in
            // and out ids and the same old innovation. A hit reuses its node id and both
            // innovation numbers, so the same split in different genomes produces matching genes.
            while (!done)
            {
                Innovation curInnov = null;
                if (innovIndex < _innovs.Count)
                    curInnov = _innovs[innovIndex];

                // No earlier split matched, so fresh numbers come from the caller's counters:
                // _nodeId is used and then advanced, and with _curInnov at 40 the genes get 40 and
                // 41, _curInnov ends at 42, and the new Innovation records 40, 41 and the old
                // gene's innovation.
                if (innovIndex >= _innovs.Count)
                {
                    tmpTrait = link.LinkTrait;
                    tmpNode = new NNode(NodeType.Neuron, NodePlacement.Hidden, _nodeId++);
                    tmpNode.NodeTrait = traits[0];

                    // The incoming half gets weight 1 and the split link's recurrence, the
                    // outgoing half keeps the old weight; the new hidden node takes the first
                    // trait and both genes the split link's trait.
                    newgene1 = new Gene(tmpTrait, newin, tmpNode, 1f, link.Recurrent, _curInnov, 0);
                    newgene2 = new Gene(tmpTrait, tmpNode, newout, tWeight, false, _curInnov + 1, 0);

                    _curInnov = _curInnov + 2;
                    _innovs.Add(new Innovation(newin.id, newout.id, _curInnov - 2, _curInnov - 1, gene.InnovationDegree, tmpNode.id));

                    done = true;
                }
                else if (curInnov.Type == InnovationType.NewNode && curInnov.InNodeId == newin.id && curInnov.OutNodeId == newout.id && curInnov.OldInnovVal == gene.InnovationDegree)
                {
                    tmpTrait = link.LinkTrait;
                    tmpNode = new NNode(NodeType.Neuron, NodePlacement.Hidden, curInnov.NewNodeId);
                    tmpNode.NodeTrait = traits[0];

                    newgene1 = new Gene(tmpTrait, newin, tmpNode, 1f, link.Recurrent, curInnov.InnovVal1, 0);
                    newgene2 = new Gene(tmpTrait, tmpNode, newout, tWeight, false, curInnov.InnovVal2, 0);

                    done = true;
                }
                else
                {
                    innovIndex++;
                }
            }

            // Both genes and the node go in through the ordered inserts, keeping the lists sorted
            // for later merges and for LastNodeId and LastInnov.
            InsertGene(newgene1, genes);
            InsertGene(newgene2, genes);
            InsertNode(tmpNode, nodes);

            return true;
        }

        public bool MutateAddLink(List<Innovation> _innovs, ref float _curInnov, int tries)
        {
            int inode = 0;
            int onode = 0;
            NNode newin_node = null;
            NNode newout_node = null;
            int loopcount = 0;
            // max_attempts, the node count squared, is handed to phenotype.Recurrent as a bound on
            // its search.
            int max_attempts = nodes.Count * nodes.Count;
            // makeRecurrent, drawn once against Global.RecurrOnlyProb, decides whether this call
            // looks only for a loop-forming link or only for a plain forward link.
            bool makeRecurrent = Global.RandFloat(0, 1) < Global.RecurrOnlyProb;

            bool loop_recur = false;

            bool found = false;
            int tryCount = 0;

            int first_nonsensor = 0;
            // Targets are drawn from the first non-sensor index on, which assumes sensors come
            // first in id order; if every node is a sensor, first_nonsensor stays 0.
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].Type != NodeType.Sensor)
                {
                    first_nonsensor = i;
                    break;
                }
            }

            // PICK A RANDOM NODE!
            if (makeRecurrent)
            {
                while (tryCount < tries)
                {
                    bool shouldSynapse = Global.RandFloat(0, 1) > 0.5f;

                    // Half the time in recurrent mode the source and target are the same
                    // non-sensor node, giving a self-loop.
                    if (shouldSynapse)
                    {
                        inode = onode = Global.RandInt(first_nonsensor, nodes.Count, true);
                    }
                    else
                    {
                        inode = Global.RandInt(0, nodes.Count, true);
                        onode = Global.RandInt(first_nonsensor, nodes.Count, true);
                    }


                    newin_node = nodes[inode];
                    newout_node = nodes[onode];

                    int genecounter = 0;
                    // The scan stops at the first gene that already links these exact source and
                    // target objects as a recurrent link, and a sensor target stops it at the
                    // first gene; either way the try is used up.
                    for (; genecounter != genes.Count && (newout_node.Type != NodeType.Sensor && (genes[genecounter].GeneLink.InNode != newin_node || genes[genecounter].GeneLink.OutNode != newout_node || !genes[genecounter].GeneLink.Recurrent)); genecounter++) ;

                    if (genecounter != genes.Count)
                    {
                        tryCount++;
                    }
                    else
                    {
                        int count = 0;
                        // Recurrent is asked about the network copies through Analogue, with count
                        // starting at 0. A link touching an Output node counts as a loop here, so
                        // recurrent mode accepts it, while the forward mode below accepts a
                        // candidate only when no loop is reported and neither end is an Output
                        // node.
                        loop_recur = phenotype.Recurrent(newin_node.Analogue, newout_node.Analogue, ref count, max_attempts);
                        if (newin_node.Placement == NodePlacement.Output || newout_node.Placement == NodePlacement.Output)
                            loop_recur = true;
                        if (!loop_recur)
                        {
                            ++tryCount;
                        }
                        else
                        {
                            // Setting tryCount to tries ends the search with the current pair.
                            tryCount = tries;
                            found = true;
                        }
                    }
                }

            }
            else
            {
                while (tryCount < tries)
                {
                    newin_node = nodes[Global.RandInt(0, nodes.Count, true)];
                    newout_node = nodes[Global.RandInt(first_nonsensor, nodes.Count, true)];

                    int genecounter = 0;
                    // Same existence scan for the forward mode, matching only non-recurrent genes.
                    for (; genecounter != genes.Count && (newout_node.Type != NodeType.Sensor && (genes[genecounter].GeneLink.InNode != newin_node || genes[genecounter].GeneLink.OutNode != newout_node || genes[genecounter].GeneLink.Recurrent)); genecounter++) ;

                    if (genecounter != genes.Count)
                    {
                        tryCount++;
                    }
                    else
                    {
                        int count = 0;
                        loop_recur = phenotype.Recurrent(newin_node.Analogue, newout_node.Analogue, ref count, max_attempts);
                        if (newin_node.Placement == NodePlacement.Output || newout_node.Placement == NodePlacement.Output)
                            loop_recur = true;
                        if (loop_recur)
                        {
                            ++tryCount;
                        }
                        else
                        {
                            tryCount = tries;
                            found = true;
                        }
                    }
                }
            }
            if(found)
            {
                if (makeRecurrent)
                    loop_recur = true;

                int count = 0;
                while (true)
                {
                    Innovation curInnov = null;
                    if (count < _innovs.Count)
                        curInnov = _innovs[count];

                    // No earlier NewLink with the same ids and recurrence: the gene gets
                    // innovation _curInnov, a random trait and a weight of RandNeg() times
                    // RandFloat(0, 1); the Innovation records that trait index and weight, and
                    // _curInnov then goes up by 1.
                    if (count == _innovs.Count)
                    {
                        int traitRand = Global.RandInt(0, traits.Count, true);

                        float newWeight = Global.RandNeg() * Global.RandFloat(0, 1);
                        Gene newGene = new Gene(traits[traitRand], newin_node, newout_node, newWeight, loop_recur, _curInnov, 0);
                        _innovs.Add(new Innovation(newin_node.id, newout_node.id, _curInnov, newWeight, traitRand, false));
                        _curInnov = _curInnov + 1.0f;

                        InsertGene(newGene, genes);
                        break;
                    }
                    else if (curInnov.Type == InnovationType.NewLink)
                    {
                        // A recorded NewLink with the same ids and recurrence is reused with its
                        // trait index, weight and innovation, so genomes that grow the same link
                        // end up with matching genes.
                        if (curInnov.InNodeId == newin_node.id && curInnov.OutNodeId == newout_node.id && curInnov.Recurrent == loop_recur)
                        {
                            Gene newGene = new Gene(traits[curInnov.NewTraitNum], newin_node, newout_node, curInnov.NewWeight, loop_recur, curInnov.InnovVal1, 0);
                            InsertGene(newGene, genes);
                            break;
                        }
                    }
                    //no else needed, not found, keep going until the end of the list.
                    count++;
                }
            }
           

            return found;
        }

        public bool MutateAddSensor(List<Innovation> _innovs, ref float _curInnov)
        {
            List<NNode> in_nodes = new List<NNode>();
            List<NNode> out_nodes = new List<NNode>();
            NNode in_node = null;
            NNode isensor = null;
            NNode thruer = null;
            Gene tmpGene2 = null;

            // Sorts the nodes into sensors and Output nodes.
            foreach (NNode n in nodes)
            {
                if (n.Type == NodeType.Sensor)
                    in_nodes.Add(n);
                else if (n.Placement == NodePlacement.Output)
                    out_nodes.Add(n);
            }
            // outway counts the genes from this sensor to an Output node, so a sensor already
            // feeding every output is flagged: with 3 outputs and 3 such genes it is left out.
            // RemoveSensor is set on the genome's own node objects and is not cleared here.
            foreach (NNode inNode in in_nodes)
            {
                int outway = 0;
                foreach (Gene gene in genes)
                {
                    if (gene.GeneLink.InNode == inNode && gene.GeneLink.OutNode.Placement == NodePlacement.Output)
                        outway++;
                }
                if (outway == out_nodes.Count)
                    inNode.RemoveSensor = true;
            }

            in_nodes.RemoveAll(s => s.RemoveSensor == true);

            // With no unflagged sensor left the method adds nothing and returns false.
            if (in_nodes.Count == 0)
            {
                return false;
            }
            //choose a random one from the remaining sensors
            isensor = in_nodes[Global.RandInt(0, in_nodes.Count, true)];

            // please find a house for this little guys

            // check every outNode and see if the sensor is already connected.
            // then insert genes.
            foreach (NNode outNode in out_nodes)
            {
                // For each output, checks by object reference whether the chosen sensor already
                // feeds it; only missing links are added.
                bool created = false;
                foreach (Gene search in genes)
                {
                    if (search.GeneLink.InNode == isensor)
                    {
                        if (search.GeneLink.OutNode == outNode)
                        {
                            created = true;
                        }
                    }
                }
                if (!created) //not created
                {
                    int innovCount = 0;
                    while (true)
                    {
                        Innovation curInnov = null;
                        if (innovCount < _innovs.Count)
                            curInnov = _innovs[innovCount];

                        // A new link gets innovation _curInnov, a random trait, and a weight of
                        // RandNeg() times RandFloat(0, 1) times 3, also passed as the gene's final
                        // argument; the Innovation is recorded and _curInnov rises by 1.
                        if (innovCount == _innovs.Count)
                        {
                            int trait_num = Global.RandInt(0, traits.Count, true);
                            float newWeight = Global.RandNeg() * Global.RandFloat(0, 1) * 3f;

                            tmpGene2 = new Gene(traits[trait_num], isensor, outNode, newWeight, false, _curInnov, newWeight);

                            _innovs.Add(new Innovation(isensor.id, outNode.id, _curInnov, newWeight, trait_num, false));

                            _curInnov = _curInnov + 1.0f;

                            break;
                        }
                        else if (curInnov.Type == InnovationType.NewLink && curInnov.InNodeId == isensor.id && curInnov.OutNodeId == outNode.id && !curInnov.Recurrent)
                        {
                            // A recorded non-recurrent NewLink between the same ids is reused with
                            // its trait, weight and innovation.
                            tmpGene2 = new Gene(traits[curInnov.NewTraitNum], isensor, outNode, curInnov.NewWeight, false, curInnov.InnovVal1, 0);
                            break;
                        }
                        innovCount++;
                    }
                    InsertGene(tmpGene2, genes);
                }
            }
            // Returns true once a sensor was chosen, whether or not any output still lacked a link
            // from it.
            return true;
        }
    }
}
