/*
 * Records one structural change so that the same change can be recognised when other networks make
 * it. One constructor describes a node inserted into an existing link, and the other describes a
 * new link between two nodes. Type says which case applies, and that decides which fields hold
 * meaningful values. Every field is also exposed through a read/write property.
 */
using UnityEngine;
using System;

namespace pritatia.NEAT {
	/// <summary>
	/// The innovation class is an essential piece of the NEAT algorithm (which this system "primarily" emulates.) An simplified description is that it essentially provides structural information
	/// about mutation events to networks that haven't mutated yet so they can properly mutate. This is highly complicated procedurally, but the end result is that Neural Networks operate,
	/// learn and evolve effectively, thanks to this information for mutating new structural components (Node, Link addition mutation.)
	/// </summary>
	[Serializable()]
	public class Innovation {
		private InnovationType type;
		private int inNodeId;
		private int outNodeId;
		private float innovValue1;
		private float innovValue2;
		private float oldInnovVal;
		private float newWeight;
		private int newTraitNum;
		private int newNodeId;
		private bool recurrent;

		// This constructor fills the Innovation as a new Node innovation
		public Innovation(int _in, int _out, float _inn1, float _inn2, float _oldInn, int _id) {
			// NewNode form. It stores the endpoints of the split link, two innovation values, the
			// previous innovation value and the new node's id. NewWeight, NewTraitNum and
			// Recurrent keep their defaults of 0, 0 and false.
			type = InnovationType.NewNode;
			inNodeId = _in;
			outNodeId = _out;
			innovValue1 = _inn1;
			innovValue2 = _inn2;
			oldInnovVal = _oldInn;
			newNodeId = _id;
		}
		
		// This constructor fills the Innovation as a new Link innovation
		public Innovation(int _in, int _out, float _inn1, float _weight, int _traitNum, bool _recurrent = false) {
			// NewLink form. It stores the endpoints, one innovation value, the weight, the trait
			// number and the recurrence flag. InnovVal2, OldInnovVal and NewNodeId stay 0.
			type = InnovationType.NewLink;
			inNodeId = _in;
			outNodeId = _out;
			innovValue1 = _inn1;
			newWeight= _weight;
			newTraitNum = _traitNum;
			recurrent = _recurrent;
		}

		public InnovationType Type {
			get { return type; }
			set { type = value; }
		}
		public int InNodeId {
			get { return inNodeId; }
			set { inNodeId = value; }
		}
		public int OutNodeId {
			get { return outNodeId; }
			set { outNodeId = value; }
		}
		public float InnovVal1 {
			get { return innovValue1; }
			set { innovValue1 = value; }
		}
		public float InnovVal2 {
			get { return innovValue2; }
			set { innovValue2 = value; }
		}
		public float OldInnovVal {
			get { return oldInnovVal; }
			set { oldInnovVal = value; }
		}
		public float NewWeight {
			get { return newWeight; }
			set { newWeight = value; }
		}
		public int NewTraitNum {
			get { return newTraitNum; }
			set { newTraitNum = value; }
		}
		public int NewNodeId {
			get { return newNodeId; }
			set { newNodeId = value; }
		}
		public bool Recurrent {
			get { return recurrent; }
			set { recurrent = value; }
		}
	}
}
