/*
 * Models one weighted connection from a source node to a target node. Its flags decide how the
 * network reads the source during activation. It also holds the trait-derived parameter array that
 * NNetwork passes to Hebbian as the learning rates.
 */
using UnityEngine;
using System;

namespace pritatia.NEAT {
	/// <summary>
	/// Used to define connections between NeuroNodes. Serializable because they are an integral componentn in forming networks and genomes.
	/// </summary>
	[Serializable()]
	public class NLink {
		/// <summary>
		/// Constructor for creating a blank Link, sets weight to 0.
		/// </summary>
		public NLink()
		{
			 
		}
		
		/// <summary>
		/// Constructor for creating a link with values.
		/// </summary>
		public NLink(NNode _input, NNode _output, float _weight, bool _recurrent) 
		{
			// Stores both endpoint references but does not register the link in either node's
			// lists; NNode.AddIncoming does that. traitId keeps its default of 1.
			inNode = _input;
			outNode = _output;
			weight = _weight;	
			recurrent = _recurrent;
		}

		/// <summary>
		/// Constructor for creating a Link with a Trait.
		/// </summary>
		public NLink(Trait _trait, NNode _input, NNode _output, float _weight, bool _recurrent) 
		{
			inNode = _input;
			outNode = _output;
			weight = _weight;	
			recurrent = _recurrent;
			trait = _trait;
			
			// With a null trait, traitId keeps its field default of 1.
			if (trait != null) {
				traitId = trait.id;
			}
		}
		
		/// <summary>
		/// Constructor for creating a blank Link with a weight, recurrence guard.
		/// </summary>
		public NLink(float _weight) 
		{
			// Both endpoints stay null, so the link cannot be used in activation until InNode and
			// OutNode are assigned.
			inNode = null;
			outNode = null;
			weight = _weight;
			recurrent = false;
		}
		
		
		/// <summary>
		/// Copy constructor that completely clones another link.
		/// </summary>
		public NLink(NLink _link) 
		{
			// Endpoints and trait are copied as references, so the clone points at the same node
			// and trait objects as the source. The parameters array is not copied, so the clone
			// starts with its own zeroed array.
			this.inNode = _link.inNode;
			this.outNode = _link.outNode;
			this.weight = _link.weight;
			this.weightAdjustment = _link.weightAdjustment;
			this.recurrent = _link.recurrent;
			this.delay = _link.delay;
			this.trait = _link.trait;					// Influences this links specific parameters.
			this.traitId = _link.traitId;
		}

		#region OutOfScope Functions

		public void DeriveTrait(Trait _trait) 
		{
			// Copies the first TraitParamsNum values of the trait's Params into this link. A null
			// trait zeroes the parameters and resets traitId to 1. The trait object is not stored;
			// only its values and id are.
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

		#endregion

		#region Public Properities

		// Accessors/ Mutators
		public float Weight {
			get { return weight; }
			set { weight = value; }
		}
		public float WeightAdjustment {
			get { return weightAdjustment; }
			set { weightAdjustment = value; }
		}
		public NNode InNode {
			get { return inNode; }
			set { inNode = value; }
		}
		public NNode OutNode {
			get { return outNode; }
			set { outNode = value; }
		}
		public Trait LinkTrait {
			get { return trait; }
			set { trait = value; }
		}
		public int TraitId {
			get { return traitId; }
			set { traitId = value; }
		}
		public float[] Params {
			get { return parameters; }
		}
		public bool Recurrent {
			get { return recurrent; }
			set { recurrent = value; }
		}
		public bool Delay {
			get { return delay; }
			set { delay = value; }
		}

		#endregion


		#region Fields

		// Link Properties.
		private float weight;					// Synaptic weight of the connection.
		[SerializeField] private NNode inNode;				// Origin and Receptor for the connection (if output is a node acting as input.)
		[SerializeField] private NNode outNode;				// Same as with inNode
		private bool recurrent;					// A boolean which indicates whether or not the link is recurrent or not.
		private bool delay;						// A boolean indicating a delay for the echoing of information (links that are recurrent will tend toward this as true.) 
		[SerializeField] private Trait trait;					// The trait object used to contain link traits.
		private float weightAdjustment;			// Used in the flushback process when deactivating links.

		/// <summary>
		/// NNetwork.Activate feeds a link's parameters into Hebbian learning only when this id is
		/// between 2 and 4.
		/// </summary>
		private int traitId = 1;				// Id of the trait this link is using
		/// <summary>
		/// Sized from Global.TraitParamsNum when the link is constructed, so changing that setting
		/// later does not resize existing links. Activate reads indices 0, 1 and 2 as the Hebbian
		/// rates.
		/// </summary>
		private float[] parameters = new float[Global.TraitParamsNum];			// Used to store trait parameters (inheritance to links if not manifested inside traits)
		#endregion


	}
}
