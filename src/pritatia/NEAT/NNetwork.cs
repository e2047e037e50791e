/*
 * A runnable neural network built from NNode and NLink objects. Callers load sensor values with
 * LoadSensorData, run Activate, and read the output nodes' activations. Flush clears the state
 * between uses. Activate sums every non-sensor's weighted inputs first and only then updates
 * activations. It can then adjust link weights with Global.Hebbian when the network is adaptable.
 * Recurrent and FindMaxDepth answer structural questions by walking the in-links.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace pritatia.NEAT {
	/// <summary>
	/// Neural Network class. This class uses the composition of interconnected neuron nodes to form a Neural Network that is capable of accepting input data and controlling output based upon
	/// evolution via genetic algorithms and NEAT. This class utilises:
	///		1. Idiomatic Evolution
	///		2. Recurrency
	///		3. Speciation
	///		4. Growth (Mutation based Evolution)
	///		5. Mating/ Sexual Reproductions 
	/// </summary>
	[Serializable()]
	public class NNetwork {

		/// <summary>
		/// A constructor which creates a blank network.
		/// </summary>
		public NNetwork()
		{

		}

		/// <summary>
		/// A constructor which creates a Neural Network that is a hardcoded set of connections subject to no mutation but can span both incoming and outcoming values. This is essentially a 'rigid' but
		/// functional Neural Network able to affect things in the game/ programming world.
		/// </summary>
		public NNetwork(List<NNode> _allNodes, List<NNode> _inNodes, List<NNode> _outNodes, int _id, bool _adapt = false) 
		{
			// The given lists are stored by reference, not copied, so later changes to them show
			// up in this network. Every input and output node has to be in _allNodes as well,
			// because Activate only iterates nodes.
			nodes = _allNodes;
			inputs = _inNodes;
			outputs = _outNodes;
		
			// Both totals start at -1; none of the shown code counts them.
			nodeTotal = -1;
			linkTotal = -1;
			
			adaptable = _adapt;
			
			id = _id;
			name = string.Empty;
		}
		
		/// <summary>
		/// A constructor that creates a network with an ID but no list values pertaining to nodes and their links.
		/// </summary>
		public NNetwork(int _id) 
		{
			nodeTotal = -1;
			linkTotal = -1;
			adaptable = false;
			
			id = _id;
			name = string.Empty;			
		}
		
		/// <summary>
		/// A constructor that creates a network with an ID but no list values pertaining to nodes and their links. A modified version of this architecture determines if the Network
		/// will be adaptive or associative.
		/// </summary>
		public NNetwork(int _id, bool _adapt) 
		{
			nodeTotal = -1;
			linkTotal = -1;
			adaptable = _adapt;
			
			id = _id;
			name = string.Empty;			
		}

		/// <summary>
		/// Network copy constructor. Used to create a copy of a Neural Network from another network. Usually this is done from the genome data and networks are copies of this said data.
		/// </summary>
		public NNetwork(NNetwork _network) 
		{
			// Grab a copy of all the inputs (on the network which neuron nodes are considered input.)
			foreach (NNode n in _network.inputs) {
				// The NNode clone constructor gives each copy empty link lists; the hidden nodes
				// and the links are copied below. genome is not copied.
				NNode copiedNode = new NNode(n);
				
				// Update our records
				nodes.Add(copiedNode);
				inputs.Add(copiedNode);
			}
			
			// Grab a copy of all the outputs (on the network which neuron nodes are considered output.)
			foreach (NNode n in _network.outputs) {
				NNode copiedNode = new NNode(n);
				
				// Update our records
				nodes.Add(copiedNode);
				outputs.Add(copiedNode);
			}
			
			// Grab a copy of the hidden nodes (those neither input nor output.)
			foreach (NNode n in _network.nodes) {
				if (!_network.inputs.Contains(n) && !_network.outputs.Contains(n)) {
					nodes.Add(new NNode(n));
				}
			}
			
			// Rebuild every link between the copies of its ends, matched by id as in Genome.Genesis2.
			foreach (NNode n in _network.nodes) {
				foreach (NLink l in n.InLinks) {
					NLink copiedLink = new NLink(l);
					l.Params.CopyTo(copiedLink.Params, 0);
					copiedLink.InNode = nodes.Find(c => c.id == l.InNode.id);
					copiedLink.OutNode = nodes.Find(c => c.id == l.OutNode.id);
					copiedLink.OutNode.AddIncoming(copiedLink, copiedLink.InNode);
				}
			}
			
			// Retrieve specific Neural Network policies.
			this.weightMax = _network.weightMax;
			this.nodeTotal = _network.nodeTotal;
			this.linkTotal = _network.linkTotal;
			this.adaptable = _network.adaptable;
			
			// A named source gets "_copy" appended; an empty name stays empty.
			if (_network.name != string.Empty) {
				name = _network.name + "_copy";				
			}
			else {
				name = string.Empty;
			}
			
			this.id = _network.id;
		}

		/// <summary>
		/// Similar to 'Flushback' which recursively seeks a network for outputs and converts them into inactive dormant nodes, converting all values to undefined or basic 0.0f values for neural network
		/// read and processing. Remember that if there is no connected network that the activation will be forced to 0, regardless of recurrency of the links.
		/// </summary>
		public void Flush() 
		{
			// Flushes backwards from each output. Nodes with no path to an output keep their
			// activation state.
			foreach (NNode n in outputs) {
				n.Flushback();
			}
		}
		
		/// <summary>
		/// Checks whether any output neuron has not been activated yet.
		/// </summary>
		public bool InactiveOut() 
		{
			// Returns true as soon as one output has a zero count. With no outputs it returns
			// false.
			foreach(NNode n in outputs) {
				if(n.ActivationCount == 0) {
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// The main activation workflow of a network. Uses the supplied weighted sums to produce activation values on an organisms Neural Network. These net results are used to determine
		/// things about the readings supplied to an organism relative to its environment using the activation values as its basis. For adaptive networks involving Hebbian learning,
		/// the system called to update connections is also called in this function.
		/// </summary>
		public bool Activate() 
		{
			// Local Variables.
			bool oneTime = false;
			// The pass counter reaches 20 on the entry after the nineteenth pass, so at most 19
			// passes run before Activate gives up and returns false.
			int iterationExit = 20;
			int passCount = 0;

			// Keep activating until every output has been reached (at least one pass.)
			while (InactiveOut() || !oneTime) {
				// The second loop below increments ActivationCount only on non-sensors that got an
				// active input, so an output reached only through hidden nodes takes further passes.
				passCount ++;
				
				// Failsafe against networks whose outputs never get activated.
				if (passCount >= iterationExit) {
					Debug.LogWarning("Activation Failsafe reached!");
					return false;
				}
				else {
					// Phase one computes every weighted sum before any activation changes. Each
					// pass is therefore a synchronous update, and a signal advances one hop per
					// pass. Sensor sums are not recomputed here.
					foreach (NNode n in nodes) {
						if (n.Type != NodeType.Sensor) {
							n.ActiveSum = 0f;
							n.Active = false;
							
							foreach (NLink l in n.InLinks) {
							
								float addVal = 0f;
								
								if (!l.Delay) {
									// GetActivation gives 0 for a source that has never activated.
									// A target becomes Active only through non-delayed links from
									// sensors or active nodes.
									addVal = (l.Weight * l.InNode.GetActivation);
									if (l.InNode.Active || l.InNode.Type == NodeType.Sensor)
										n.Active = true;
										
									n.ActiveSum += addVal;
								}
								else {
									// Delayed links contribute the source's previous activation
									// and never mark the target active.
									addVal = l.Weight * l.InNode.GetLastActivation;
									n.ActiveSum += addVal;
								}
							}
						}
						// Done updating normal neurons.
					}
					
					// Now activate the network
					foreach (NNode n in nodes) {
						// Only non-sensors with an active input are updated and counted, so the
						// passes go on until signal has reached every output. Sensors keep their
						// loaded values, and inactive nodes keep their old state.
						if (n.Type != NodeType.Sensor) {
							if (n.Active) {
								n.LastActivation2 = n.LastActivation1;
								n.LastActivation1 = n.Activation;
						
								if (n.Overriden) {
									n.ActivateOverride();
								}
								else {
									n.Activation = Global.FSigmoid(n.ActiveSum, 4.924273f, 2.4621365f);
								}
						
								n.ActivationCount++;
							}
						}
					}
				}

				oneTime = true;
			}
			
			// The Hebbian update runs once, after the activation loop has finished, and only on
			// adaptable networks.
			if (adaptable) 
			{
				foreach (NNode n in nodes) 
				{
					if(n.Type != NodeType.Sensor) 
					{
						foreach (NLink l in n.InLinks) 
						{
							// Only links whose trait id is between 2 and 4 learn. Params 0, 1 and
							// 2 serve as the Hebb, pre and post rates. If WeightMax is left at 0,
							// Hebbian clamps every weight it updates to 0.
							if(l.TraitId >= 2 && l.TraitId <= 4) 
							{
								// Recurrent links pair the source's previous activation with the
								// target's current one. Other links use both current activations.
								if(l.Recurrent) 
								{
									// Use lastActivation (for current activation reflections)
									l.Weight = Global.Hebbian(l.Weight, weightMax, l.InNode.LastActivation1, l.OutNode.GetActivation, l.Params[0], l.Params[1], l.Params[2]);
								}
								else 
								{
									// Use the current activation.
									l.Weight = Global.Hebbian(l.Weight, weightMax, l.InNode.GetActivation, l.OutNode.GetActivation, l.Params[0], l.Params[1], l.Params[2]);
								}
							}
						}
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Calls the load sensor function on a node, generating an activation cycle and lastActivation backup value.
		/// </summary>
		public void LoadSensorData(float[] _sensorValues) 
		{
			// Go through all inputs (neuro Nodes) and load the data from the sensory readings provided. 
			for (int i = 0; i < inputs.Count; i++) {
				// Value i goes to input i. A shorter array throws IndexOutOfRangeException, and
				// extra values are ignored. Inputs that are not sensors reject their value.
				inputs[i].LoadSensor(_sensorValues[i]);
			}
		}
		
		/// <summary>
		/// Override function that pushes data out of the network manually using its own activation value.
		/// </summary>
		public void OverrideOutputs(float[] _overrideVals) 
		{
			// Value i arms a one-shot override on output i. The index rules are the same as in
			// LoadSensorData.
			for (int i = 0; i < outputs.Count; i++) {
				outputs[i].OverrideOutput(_overrideVals[i]);
			}
		}
		
		/// <summary>
		/// Recursive function used to determine whether a link is recurrent or not (used on incremental mutation steps when not using feed forward link mutation.)
		/// </summary>
		public bool Recurrent(NNode _inNode, NNode _outNode, ref int count, int threshold)
		{
			// count is shared by ref across the whole search and counts every node visited. The
			// search asks whether _outNode is reachable backwards from _inNode through
			// non-recurrent links. If it is, a link from _inNode to _outNode would close a loop.
			count = count + 1;

			// Once the visit budget is used up, the search reports not recurrent instead of
			// continuing.
			if (count > threshold) {
				return false;
			}
			
			if (_inNode == _outNode) {
				return true;
			}
			
			// Links already flagged recurrent are skipped, so existing loops are not followed.
			foreach (NLink nL in _inNode.InLinks) {
				if (!nL.Recurrent) {
					if (Recurrent(nL.InNode, _outNode, ref count, threshold)) {
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// A function which initiates the search for the maximum depth of this neural network (used to break out of output activation routines in multi-networked layouts.)
		/// </summary>
		public int FindMaxDepth() 
		{		 
			// Takes the deepest path over all outputs, each measured from depth 0. It returns 0
			// when there are no outputs.
			int maxDepth = 0;
			
			foreach (NNode n in outputs) {		// Retrieves the largest depth level in all of the output retrievals
				int newDepth = n.GetDepth(0, this);
				
				if (newDepth > maxDepth) {
					maxDepth = newDepth;
				}
			}
			
			return maxDepth;
		}

		#region Properities
		// Accessors/ Mutators
		public int NodeTotal {
			get { return nodeTotal; }
			set { nodeTotal = value; }
		}
		public int LinkTotal {
			get { return linkTotal; }
			set { linkTotal = value; }
		}
		public float WeightMax {
			get { return weightMax; }
			set { weightMax = value; }
		}
		
		public bool Adaptable {
			get { return adaptable; }
			set { adaptable = value; }
		}
		
		public List<NNode> Nodes {
			get { return nodes; }
			set { nodes = value; }
		}
		public List<NNode> Inputs {
			get { return inputs; }
			set { inputs = value; }
		}
		public List<NNode> Outputs {
			get { return outputs; }
			set { outputs = value; }
		}
		public Genome Genome {
			get { return genome; }
			set { genome = value; }
		}
		#endregion
		#region Fields
		public string name;						// Neural Network identity.
		public int id;							// Integer ID for neural network row number in genome. This guarantees equivalent generation neural networks will line up when needed and works even
															// with different data ordering.
		private int nodeTotal;					// Number of total nodes in the network (will be properly assigned provided the nodes are properly initialized)
		private int linkTotal;					// Number of total links in the network (all neural links from input to output stemming from a genome.)
		/// <summary>
		/// Read by Activate as the ceiling passed to Hebbian. It defaults to 0, and of the
		/// constructors only the copy constructor sets it.
		/// </summary>
		private float weightMax;				// Maximum weight of all links in network (something every neural network must be provided by the genome upon construction.)
		private bool adaptable;					// Is the network allowed to rewire it's own links? Used if a hebbian or similar learning algorithm is applied to links in this
											// network (by default networks are associative and not adaptable in this manner.)
		[SerializeField] private Genome genome;					// A reference to the genome properities the network has embodied. Static properities like genome's cannot be changed as they are the data
											// for all copies of this genome/one network set.
		[SerializeField] private List<NNode> nodes = new List<NNode> ();						// A list of sequential NNodes involved in all layers of this networks control system.
		[SerializeField] private List<NNode> inputs = new List<NNode> ();						// A list of the incoming nodes which accept incoming information.
		[SerializeField] private List<NNode> outputs = new List<NNode> ();						// A list of the outgoing nodes which produce outcoming activation results.
		#endregion


	}
}
