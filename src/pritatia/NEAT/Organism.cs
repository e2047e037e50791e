/*
 * Pairs a genome with the network built from it, plus the fitness, offspring and champion
 * bookkeeping that evolution uses. The main constructor builds the network by calling the genome's
 * Genesis3 with the genome's id. UpdatePhenotype rebuilds it the same way after the genome
 * changes. The copy constructor copies the genome with Genome's own copy constructor and the
 * network with NNetwork's copy constructor, but it shares the species reference with the source.
 */
using UnityEngine;
using System;

namespace pritatia.NEAT {
	/// <summary>
	/// An Organism is an individual specimen that will reside within the population. An organism consists of a Genotype and a Phenotype. The genotype is the DNA or genome of the 
	/// individual, and the Phenotype is the resulting Neural Network. An organism also encapsulates properities/ functionalities that make it capable of evolving (relative to its
	/// :Species and Population.)
	/// </summary>
	[Serializable]
	internal class Organism 
	{
		/// <summary>
		/// Constructor which creates a blank organism.
		/// </summary>
		public Organism()
		{

		}

		/// <summary>
		/// Constructor which fills in the parameters of the organsism, and makes the Neural Network from the supplied Genotype Genome.
		/// </summary>
		public Organism(Genome _g, float _fitness, int _gen) 
		{
			// A null genome throws NullReferenceException on the next line.
			genotype = _g;
			// The network is built only here and in UpdatePhenotype. Later changes to the genotype
			// do not reach the phenotype until UpdatePhenotype is called.
			phenotype = genotype.Genesis3(genotype.id);			// Creates a Neural Network from the genome and stores it.
			species = null;										// Everyone starts out null until they are actually placed in a species for search.
			
			// originalFitness keeps the starting value so it remains available after fitness
			// itself is changed.
			fitness = _fitness;
			originalFitness = fitness;
			
			expectedOffspring = 0;
			
			winner = false;
			eliminate = false;
			champion = false;
			
			error = 0f;
			
			championOffspring = 0;
			maturity = 0;
			popChampion = false;
			popChampionChild = false;
			modified = true;			
		}
		
		/// <summary>
		/// Organism copy constructor. This is used to create and initiate a copy of the supplied Organism.
		/// </summary>
		public Organism(Organism _org) 
		{
			// Fill the organism accordingly.
			genotype = new Genome(_org.genotype);
			// This goes through NNetwork's copy constructor, so the copied phenotype holds clones
			// of all the source's nodes and links.
			phenotype = new NNetwork(_org.phenotype);
			// The species is shared, not copied, so the copy and the source point at the same
			// Species object.
			species = _org.species;
			
			fitness = _org.fitness;
			originalFitness = _org.originalFitness;
			expectedOffspring = _org.expectedOffspring;
			winner = _org.winner;
			eliminate = _org.eliminate;
			champion = _org.champion;
			error = _org.error;
			
			championOffspring = _org.championOffspring;
			maturity = _org.maturity;
			
			popChampion = _org.popChampion;
			popChampionChild = _org.popChampionChild;
			
			// A copy starts unmodified. highFit, generation, mutStructChild and mateChild are not
			// carried over and keep their defaults.
			modified = false;
		}
		
		/// <summary>
		/// Updates the Organism's Phenotype.
		/// </summary>
		public void  UpdatePhenotype () 
		{
			// Reform the phenotype data to reflect current information in the genotype.
			this.phenotype = null;
			// Replaces the network with a new one built from the current genotype and marks the
			// organism as modified. Any activation state in the old network is discarded.
			this.phenotype = this.genotype.Genesis3 (this.genotype.id);
			modified = true; 
		}

		#region Properities
		// Accessors/ Mutators.
		public float Fitness { 
			get {return fitness;}
			set { fitness = value; }
		}
		public float OriginalFitness { 
			get {return originalFitness;}
			set { originalFitness = value; }
		}
		public float ExpectedOffspring { 
			get {return expectedOffspring;}
			set { expectedOffspring = value; }
		}
		public int Maturity { 
			get {return maturity;}
			set { maturity = value; }
		}
		public bool Champion {
			get {return champion;}
			set { champion = value; }
		}
		public bool PopChampion {
			get {return popChampion;}
			set { popChampion = value; }
		}
		public bool PopChampionChild {
			get { return popChampionChild; }
			set { popChampionChild = value; }
		}
		public int ChampionOffspring { 
			get {return championOffspring;}
			set { championOffspring = value; }
		}		
		public bool Eliminate { 
			get {return eliminate;}
			set { eliminate = value; }
		}
		public bool MutStructChild {
			get {return mutStructChild;}
			set { mutStructChild = value; }
		}
		public bool MateChild { 
			get {return mateChild;}
			set { mateChild = value; }
		}

		public Species Species { 
			get {return species;}
			set { species = value; }
		}
		public Genome Genotype { 
			get {return genotype;}
			set { genotype = value; }
		}
		public NNetwork Phenotype { 
			get {return phenotype;}
			set { phenotype = value; }
		}
		#endregion
		#region Fields
		// Fitness parameters.
		private float fitness;			// Calculated outcome based on evaluation function values.
		private float originalFitness;	// Copy of the original calculated fitness.
		
		private float error;			// Holder value for non-fitness - 1.0 = perfect score
		public float highFit;		// Used for displaying champions.
		
		// Flags
		private bool winner;			// Flag for successfully completing an experiment.
		private bool eliminate;			// Flag to elminate species.
		private bool champion;			// Flag for list champion.
		
		private bool popChampion;		// Flag for population champion.
		private bool popChampionChild;	// Flag for a population champions child offspring.
		
		/// <summary>
		/// Set to true by the main constructor and UpdatePhenotype, and false by the copy
		/// constructor.
		/// </summary>
		private bool modified;			// Modified flag (not used in all experiments, but useful for programmatic loading, saving, copying and updating.
		
		private bool mutStructChild;	// Flag for champion structural mutated child (copy of champion forced to .mutate_steady.)
		private bool mateChild;			// Flag for a child creature.
		
		// Properities.
		[SerializeField] private NNetwork phenotype;				// This a creatures Neural Network (mind.)
		[SerializeField] private Genome genotype;			// This is a Genome (DNA if you will, chromosomal data.)
		[SerializeField] private Species species;			// A species with closely related Genomes (like families, but they can mate.)
		private float expectedOffspring;	// How many offspring will this creature generate.
		
		private int championOffspring;		// A reference to the champion species offspring.
		private int generation;				// An equalization between species - step.
		private int maturity;				// A maturity value to control fitness penalty for large populations.
		#endregion
	}
}
