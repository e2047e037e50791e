/*
 * A network neuron with its own incoming and outgoing link lists, a current activation, and two
 * earlier activations kept as history. Sensors receive values through LoadSensor. Other nodes are
 * summed and squashed by NNetwork.Activate, which reads GetActivation for normal links and
 * GetLastActivation for delayed ones. Flushback walks backwards through the in-links to zero
 * activation state. OverrideOutput and ActivateOverride replace the computed activation for one
 * pass. GetDepth measures the longest path back to a sensor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace pritatia.NEAT {
	/// <summary>
	/// The NNode class is used to handle the behavior and properities of the nodes which will be integral components of the rest of the systems.
	/// Neuro Nodes are used to link genes and networks together and contain all of the information about activation values and procedures.
	/// </summary>
	[Serializable()]
	public class NNode {
		/// <summary>
		/// A constructor which creates a default node with blank values.
		/// </summary>
		public NNode() 
		{ 
		 
		}

		/// <summary>
		/// A constructor which creates a node with a type and id (hidden placement by default.)
		/// </summary>
		public NNode(NodeType _type, int _id) 
		{
			// Gets a fresh Trait object, but the parameters array stays zeroed until DeriveTrait
			// is called.
			type = _type;
			id = _id;
			placement = NodePlacement.Hidden;	// Hidden set as default value.
			
			// Create a trait for this node.
			trait = new Trait();
			traitId = 1;			// Set manually default to (1).
		}

		/// <summary>
		/// A constructor which creates a node with a type and placement values. 
		/// </summary>
		public NNode(NodeType _type, NodePlacement _placement, int _id) 
		{
			type = _type;
			id = _id;
			placement = _placement;
			
			// Create a trait for this node.
			trait = new Trait();
			traitId = 1;			// Set manually default to (1).			
		}
		
		/// <summary>
		/// Constructor which creates a node with type and placement values, as well as traits which apply to said node.
		/// </summary>
		public NNode(NodeType _type, NodePlacement _placement, List<Trait> _traits, int traitNum, int _id) 
		{
			type = _type;
			id = _id;
			placement = _placement;
			
			// Apply the derived trait by going through all traits and applying it to this node.
			if (traitNum == 0) {
				// A trait number of 0 means no trait, and traitId stays 0.
				trait = null;
			}
			else { 
				// Takes the first trait whose id matches. If none matches, trait stays null and
				// traitId stays 0.
				foreach (Trait t in _traits) {
					if (t.id == traitNum) {
						this.trait = t;
						this.traitId = t.id;
						break;
					}
					
				}
			}		
		}
		
		/// <summary>
		/// A constructor that creates a node (copy) using the parameters from another neuro node and configures it with its own trait.
		/// </summary>
		public NNode(NNode _node, Trait _trait) 
		{
			this.type = _node.type;
			this.id = _node.id;
			this.placement = _node.placement;
			// These assign list references, so the new node shares its InLinks and OutLinks list
			// objects with _node. A link added to either node appears in both.
			this.inLinks = _node.inLinks;	
			this.OutLinks = _node.OutLinks;	
			
			if (_trait != null) {
				this.trait = _trait;
				this.traitId = _trait.id;
			}
			else {
				this.trait = null;
			}
		}
		
		/// <summary>
		/// A constructor that creates a node with another node (makes a clone.)
		/// </summary>
		public NNode(NNode _node) 
		{
			// A full state clone with no links. The copy gets new, empty link lists and a zeroed
			// parameters array. Activation history, override, frozen-mutation and crossover
			// references are copied.
			this.type = _node.type;
			this.id = _node.id;
			this.placement = _node.placement;			
			this.trait = _node.trait;
			this.traitId = _node.traitId;
			
			// Flushback copy.
			this.activationCount = _node.activationCount;
			this.lastActivation1 = _node.lastActivation1;
			this.lastActivation2 = _node.lastActivation2;
			this.active = _node.active;
			this.activeSum = _node.activeSum;
			this.activation = _node.activation;
			
			// Copy mutation 
			this.frozenMut = _node.frozenMut;
			
			// Override copy
			this.overrideNode = _node.overrideNode;
			this.overrideVal = _node.overrideVal;
			
			// Innovation Copy
			this.duplicate = _node.duplicate;
			this.analogue = _node.analogue;
		}
		
		#region Fields
		/// <summary>
		/// GetActivation and GetLastActivation return 0 while this is 0. NNetwork.InactiveOut also
		/// treats an output as not yet reached while it is 0. LoadSensor and each Activate pass
		/// that finds an active input increment it, and a flush resets it to 0.
		/// </summary>
		protected int activationCount;					// Used to allow nodes to deactivate and be tracked for output purposes (needed for outdated Node values so that weighted sums are more accurate in networks which have excess nodes with no incoming connections.)
		/// <summary>
		/// Activate shifts the previous activation here before each update. Delayed links read this
		/// value through GetLastActivation, and recurrent Hebbian updates read it too.
		/// </summary>
		protected float lastActivation1;				// Used by the output override mechanism for data offloading.
		protected float lastActivation2;				// Used by the output override mechanism for data offloading.
		
		// Trait Properities.
		[SerializeField] protected Trait trait;							// The Traits object that influences this node (extra parameter.)
		protected int traitId;							// Used to identify the trait that applies to this particular node (int).
		[SerializeField] protected NNode duplicate;						// Used in cross/ mating procedures.
		[SerializeField] protected NNode analogue;						// Used in cross/ mating procedures.
		protected bool overrideNode;					// Used to control activation when overriding this node (from ai scripts.)
		protected float overrideVal;					// Set this value to override the activation values on this node.
		
		// Properities
		private bool frozenMut;							// Used to prevent future mutation of this node (updated internally when links are mutated.)

		private NodeType type;							// Sensor, Hidden, Output, Bias
		private NodePlacement placement;				// Layer 1 depiction (input, hidden, output)
		private bool active;							// If the node is active? (carries info over to activationsum.) (default false)
		private float activeSum;						// Level of activation (sum total and internal record.)
		private float activation;						// Transformed value of (activeSum)
		private float output;							// Use this for output of weighted sums and such.
		private bool removeSensor;						// A mutation guard which indicates that this node is a sensor which cannot be connected to recurrent or previously NOT existing nodes (so it does not break links randomly.)
		public int id;
	
		private float[] parameters = new float[Global.TraitParamsNum];				// Used to store trait parameters (inheritance to links if not manifested inside traits)
		[SerializeField] private List<NLink> inLinks = new List<NLink>();					// Incoming links
		[SerializeField] private List<NLink> outLinks = new List<NLink>();					// Outgoing links
		#endregion

		#region Functions

		/// <summary>
		/// This function attempts to convert a given node into a sensory input node. Returns True if successful.
		/// </summary>
		public bool LoadSensor(float val) 
		{
			// Only sensor nodes accept a value. The current activation moves into the history and
			// the count rises, so GetActivation returns val from then on. For any other type
			// nothing changes and the method returns false.
			if (type == NodeType.Sensor) {
				lastActivation2 = lastActivation1;
				lastActivation1 = activation;
				
				activationCount++;
				activation = val;
				
				return true;
			} 
			else {
				return false;
			}
		}
		
		/// <summary>
		/// Adds a new connection to this node.
		/// </summary>
		public void AddIncoming(NNode _feedNode, float _weight, bool _recurrent = false) 
		{
			// Create a new link, link them up.
			NLink newLink = new NLink(_feedNode, this, _weight, _recurrent);
			// A new link is registered on both ends, so the target lists it as incoming and
			// _feedNode lists it as outgoing.
			inLinks.Add(newLink);						// Receptor end
			_feedNode.OutLinks.Add(newLink);				// Origin/ output end


		}
		
		/// <summary>
		/// Adds a new connection to this node.
		/// </summary>
		public void AddIncoming(NLink _link, NNode _feedNode) 
		{
			// The link is added as given. Its InNode and OutNode are not checked against this node
			// or _feedNode.
			inLinks.Add(_link);						// Receptor end
			_feedNode.OutLinks.Add(_link);			// Origin/ output end
		}

		/// <summary>
		/// Gives this node new parameters when being rendered into a network (copied as well.)
		/// </summary>
		public void DeriveTrait(Trait _trait) 
		{
			if (_trait != null) {
				for (int i = 0; i < Global.TraitParamsNum; i++) {
					parameters[i] = _trait.Params[i];
				}
				
				traitId = _trait.id;
			} 
			else {
				for (int i = 0; i < Global.TraitParamsNum; i++) {
					parameters[i] = 0.0f;
				}
				
				traitId = 1;
			}
		}

		/// <summary>
		/// Propagates inactive values throughout the permutable network in order to flush it out when it becomes permanently inactive. This process is key to preventing errors with dormant
		/// neurons that have no incoming links from influencing in real time the status of a neural networks output. In nature, our biological networks always have some activation potential
		/// but this system blanks out completely on every activation cycle by default.
		/// </summary>
		public void Flushback () 
		{
			// Sensors are zeroed and the walk stops there. Other nodes are zeroed if they have
			// ever activated, and then the walk continues up their incoming links.
			if (type != NodeType.Sensor) {
				if (this.activationCount > 0) {
					FlushActivationValues();
				}
				
				foreach (NLink l in inLinks) {
					l.WeightAdjustment = 0;
					
					// Only sources that still have a nonzero count are followed. A node sets its
					// own count to 0 before walking its links, so a cycle that leads back to it
					// ends the recursion.
					if (l.InNode.activationCount > 0) {
						l.InNode.Flushback();
					}
				}		
			}
			else {
				FlushActivationValues();
				return;
			}
		}
		
		/// <summary>
		/// Flushes out all activation values in the network and resets them to 0. This procedure can be called in traversal or by itself.
		/// </summary>
		private void FlushActivationValues() {			
			// Only the count and the activation history are cleared. activeSum, Active and any
			// pending override are left unchanged.
			activationCount = 0;
			activation = 0;
			lastActivation1 = 0;
			lastActivation2 = 0;
		}

		/// <summary>
		/// A function used to enable output override for this node. Use this in place of activation values.
		/// </summary>
		public void OverrideOutput(float _override) 
		{
			// Arms a one-shot override. The next Activate pass uses this value in place of the
			// sigmoid.
			overrideVal = _override;
			overrideNode = true;
		}

		/// <summary>
		/// A function used internally to call the override command.
		/// </summary>
		public void ActivateOverride() 
		{
			// Clearing the flag makes the override last for exactly one activation pass. After
			// that, the node goes back to sigmoid output.
			activation = overrideVal;
			overrideNode = false;
		}
		
		/// <summary>
		/// Returns the maximum depth from this node back through its incoming links.
		/// </summary>
		public int GetDepth(int _depth, NNetwork _network) 
		{
			// Recursively takes the largest depth among the incoming sources, adding 1 per hop.
			// Example: sensor to hidden to output gives GetDepth(0) = 2 on the output.
			int maxDepth = _depth;			// Maximal depth starts with current (minimal possible) depth
			int thresh = 100;			// This is used to prevent infinite loops with bad recurrent links
			
			// Paths deeper than 100 hops, such as those going round a cycle, are cut off and
			// reported as depth 10.
			if (_depth > thresh) 	// Depth could not be determined (loop), return a fixed value.
				return 10;

			// Sensors end a path at the depth reached so far. A non-sensor with no in-links also
			// returns its own _depth.
			if (type == NodeType.Sensor) 
				return _depth;

			foreach (NLink l in InLinks) {
				int sourceDepth = l.InNode.GetDepth(_depth+1, _network);		// Hop up the link and retrieve its depth.
				
				if (sourceDepth > maxDepth) {		// Update max depth if this is greater than max depth
					maxDepth = sourceDepth;
				}
			}
			
			return maxDepth;
		}

		#endregion

		#region Properities

		// Accessors/ Mutators.
		public bool FrozenMut {
			get { return frozenMut; }
			set { frozenMut = value; }
		}
		public NodeType Type {
			get { return type; }
			set { type = value; }
		}
		public NodePlacement Placement {
			get { return placement; }
			set { placement = value; }
		}
		public bool Active {
			get { return active; }
			set { active = value; }
		}
		public float ActiveSum {
			get { return activeSum; }
			set { activeSum = value; }
		}

		public int ActivationCount {
			get { return activationCount; }
			set { activationCount = value; }
		}
		public float Activation {
			get { return activation; }
			set { activation = value; }
		}
		public float GetActivation {
			get { 
				// Returns 0 until the node has been loaded or activated at least once.
				if (activationCount > 0) {
					return activation;
				}
				else {
					return 0f;
				}
			}
			set { activation = value; }
		}

		public float LastActivation1 {
			get { return lastActivation1; }
			set { lastActivation1 = value; }
		}

		public float LastActivation2 {
			get { return lastActivation2; }
			set { lastActivation2 = value; }
		}

		public float GetLastActivation {
			get {
				// Returns 0 until the node has been activated at least once. Otherwise it returns
				// the activation from before the most recent update.
				if (activationCount > 0) {
					return lastActivation1;
				}
				else {
					return 0;
				}
			}
			set { lastActivation1 = value; }
		}

		public bool Overriden {
			get { return overrideNode; }
			set { overrideNode = value; }
		}
		public float OverrideVal {
			get { return overrideVal; }
			set { overrideVal = value; }
		}
		
		public float Output {
			get { return output; }
			set { output = value; }
		}
		
		public float[] Params {
			get { return parameters; }	
			set { parameters = value; }
		}
		public List<NLink> InLinks {
			get { return inLinks; }
			set { inLinks = value; }
		}
		public List<NLink> OutLinks {
			get { return outLinks; }
			set { outLinks = value; }
		}
		public Trait NodeTrait {
			get { return trait; }
			set { trait = value; }
		}
		public int TraitId {
			get { return traitId; }
			set { traitId = value; }
		}
		public NNode Duplicate {
			get { return duplicate; }
			set { duplicate = value; }
		}
		public NNode Analogue {
			get { return analogue; }
			set { analogue = value; }
		}
		public bool RemoveSensor {
			get { return removeSensor; }
			set { removeSensor = value; }
		}
		#endregion
	}
}
