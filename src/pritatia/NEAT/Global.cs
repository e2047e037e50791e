/*
 * Holds the process-wide evolution settings as static fields, along with helper math that the
 * networks call while they run. Initialise loads the working defaults and PrintParameters turns
 * them into text. All random helpers draw from the single RAND generator; RandFloat feeds
 * GaussRand and RandInt feeds RandNeg. FSigmoid is the activation function that NNetwork.Activate
 * applies to each node. Hebbian gives the per-link weight update that adaptive networks apply
 * after activation.
 */
using UnityEngine;
using System;

namespace pritatia.NEAT {
	/// <summary>
	/// The Global class is used to store, edit and otherwise manipulate the core parameters of the NEAT algorithm application. These can be seen as the 'master' settings. A variety of static functions and variables are
	/// included to enable this level of control. Randomization functions are also included, since it is used constantly throughout the system.
	/// </summary>
	public class Global {

		#region Master Parameter Settings.
		// Master parameter initialization/ configuration
		public static int TraitParamsNum = 6;
		/// <summary>
		/// Every member is static, so an instance carries no state of its own.
		/// </summary>
		public Global()
		{

		}

		// Mutation Parameters
		public static float TraitMutationProb = 0;				// Probability that a trait gets mutated.
		public static float TraitMutationPower = 0;				// The amount trait parameter changes.
		public static float WeightMutationPower = 0;				// The amount weight parameter changes.
		public static float MutateAddLinkProb = 0;				// Probability that a new link gene is added (with a new_link mutation)
		public static float MutateAddNodeProb = 0;				// Probability that a new node gene is added t an existing link (with a new_node mutation)
		public static float MutateOnlyProb = 0;					// Probability that mutation happens *without* mating
		public static float MutateRandTraitProb = 0;				// Probability that a randomly selected trait gets mutated.
		public static float MutateLinkTraitProb = 0;				// Probability that traits are assigned to random existing links after mutation.
		public static float MutateNodeTraitProb = 0;				// Probability that traits are assigned to random existing nodes after mutation.
		public static float MutateLinkWeightsProb = 0;			// Probability that link weights are mutated.
		public static float MutateToggleEnableProb = 0;			// Probability that a node is toggled (disabled/enabled).
		public static float MutateGeneReenableProb = 0;			// Probability that a node is re-enabled.
		public static int NewLinkTries = 0;						// Number of attempts to choose a valid new link (with the new_link mutation operator).	

		// Mating Parameter
		public static float InterspiecesMateRate = 0;            // The probability for a mating between species
		public static float MateMultiPointProb = 0;              // Probability of mutation being multipoint
		public static float MateMultiPointAvgProb = 0;           // Probability of mutation being multipoint average
		public static float MateSinglePointProb = 0;             // Probability of single point mating
		public static float MateOnlyProb = 0;                    // Probability of mating without mutation 
		public static int RandMax = 32767;                     // Used for (Float) random number generation

		// (formally 'Recurrent')
		// Given that there is a link with a different trait between two
		// parents prob of forcing the link
		public static readonly System.Random RAND = new System.Random();
		/// <summary>
		/// The static RAND generator above is built with the parameterless System.Random
		/// constructor, which seeds it from the clock, so each run draws a different sequence.
		/// </summary>
		public static float RecurrOnlyProb = 0;
		
		// Speciation Parameters
		public static float DisJointCoeff = 0;                     // Weight multipliers in compatibility
		public static float ExcessCoeff = 0;                       // Weight multipliers in compatibility
		public static float MutDiffCoeff = 0;                      // Weight multipliers in compatibility
		public static int MaturityMinimum = 0;                   // MaturityMinimum - the minimum age of a mature species
		public static int DropOffAge = 0;                        // DropOffAge - the age at which a species's fitness boost is reduced to 0
		public static float AgeSignificance = 1;             // Percentage (between 0.0 and 1.0) of advantage to a young species over older
		public static float SurvivalThreshold = 0;               // Percentage (between 0.0 and 1.0) of species that survive
		public static float CompatThreshold = 0;                 // The minimum threshold for a species
		public static int PopulationSize = 0;					// The population size (number of organisms.)

		public static int StolenChildren = 0;					// The number of offspring that will compete with mated children and mutated children born from the previous generation's champion.

		// Saved/ Loaded parameters.
		public static bool SaveEnabled = false;					// Saves the player and all critter data.
		public static int SensorCount = 0;						// How many sensors the system will scan for.
		public static int SliceCount = 0;						// How many slices the vision organs will scan for.
		public static bool AverageSliceDistance = false;			// Sets vision organ slice strategy (True for average distance, False for closest distance, Default.)

		public static bool GroupTraining = false;				// Determine whether groups of Neural Networks have a collective pool of Fitness when used. Useful for
																// training swarming behavior without specifcally coding it.
		#endregion
		
		public static void Initialise() 
		{
			// Sets every tunable to its working value. Until this runs, the fields keep their
			// declared initial values, and those are 0 for nearly all of them (AgeSignificance
			// starts at 1). Evolution code reading them earlier therefore sees zero probabilities
			// and an empty population size.
			TraitMutationProb = 0.5f;
			TraitMutationPower = 1.0f;
			WeightMutationPower = 2.5f;

			// Mutation Parameters
			MutateAddLinkProb = 0.05f;
			MutateAddNodeProb = 0.03f;
			MutateOnlyProb = 1.2f;
			MutateRandTraitProb = 0.1f;
			MutateLinkTraitProb = 0.1f;
			MutateNodeTraitProb = 0.1f;
			MutateLinkWeightsProb = 0.9f;
			MutateToggleEnableProb = 0.0f;
			MutateGeneReenableProb = 0.0f;
			NewLinkTries = 20;
			
			// Mating Parameters
			InterspiecesMateRate = 0.001f;
			MateMultiPointProb = 0.6f;
			MateMultiPointAvgProb= 0.4f;
			MateSinglePointProb = 0.0f;
			MateOnlyProb = 0.2f;
			RecurrOnlyProb = 0.0f;

			// Speciation Parameters
			DisJointCoeff = 1.0f;
			ExcessCoeff = 1.0f;
			MutDiffCoeff = 0.4f;
			MaturityMinimum = 0;
			DropOffAge = 2;
			AgeSignificance = 1f;
			SurvivalThreshold = 0.2f;
			CompatThreshold = 0.75f ;
			PopulationSize = 20;

			StolenChildren = 3;

			SaveEnabled = false;
			SensorCount = 6;
			SliceCount = 6;
			AverageSliceDistance = true;
		}

		/// <summary>
		/// Prints out the list of NEAT parameters.
		/// </summary>
		public static string PrintParameters() {
			// Emits one "name = value" line per setting, separated by Environment.NewLine, under
			// two section headers. TraitParamsNum, RandMax, SaveEnabled and GroupTraining are not
			// included.
			return "Mutation Parameters-----------------------------" + Environment.NewLine +
				"TraitMutationProb       = " + TraitMutationProb + Environment.NewLine +
				"TraitMutationPower      = " + TraitMutationPower + Environment.NewLine +
				"WeightMutationPower     = " + WeightMutationPower + Environment.NewLine +
				"MutateAddLinkProb       = " + MutateAddLinkProb + Environment.NewLine +
				"MutateAddNodeProb       = " + MutateAddNodeProb + Environment.NewLine +
				"MutateOnlyProb          = " + MutateOnlyProb + Environment.NewLine +
				"MutateRandTraitProb     = " + MutateRandTraitProb + Environment.NewLine +
				"MutateLinkTraitProb     = " + MutateLinkTraitProb + Environment.NewLine +
				"MutateNodeTraitProb     = " + MutateNodeTraitProb + Environment.NewLine +
				"MutateLinkWeightsProb   = " + MutateLinkWeightsProb + Environment.NewLine +
				"MutateToggleEnableProb  = " + MutateToggleEnableProb + Environment.NewLine +
				"MutateGeneReenableProb  = " + MutateGeneReenableProb + Environment.NewLine +
				"NewLinkTries            = " + NewLinkTries + Environment.NewLine +
				"Mating Parameters-----------------------------" + Environment.NewLine +
				"InterspiecesMateRate    = " + InterspiecesMateRate + Environment.NewLine +
				"MateMultiPointProb      = " + MateMultiPointProb + Environment.NewLine +
				"MateMultiPointAvgProb   = " + MateMultiPointAvgProb + Environment.NewLine +
				"MateSinglePointProb     = " + MateSinglePointProb + Environment.NewLine +
				"MateOnlyProb            = " + MateOnlyProb + Environment.NewLine +
				"RecurrOnlyProb          = " + RecurrOnlyProb + Environment.NewLine +
				"DisJointCoeff           = " + DisJointCoeff + Environment.NewLine +
				"ExcessCoeff             = " + ExcessCoeff + Environment.NewLine +
				"MutDiffCoeff            = " + MutDiffCoeff + Environment.NewLine +
				"MaturityMinimum         = " + MaturityMinimum + Environment.NewLine +
				"DropOffAge              = " + DropOffAge + Environment.NewLine +
				"AgeSignificance         = " + AgeSignificance + Environment.NewLine +
				"SurvivalThreshold       = " + SurvivalThreshold + Environment.NewLine +
				"CompatThreshold         = " + CompatThreshold + Environment.NewLine +
				"PopulationSize          = " + PopulationSize + Environment.NewLine +
				"StolenChildren          = " + StolenChildren + Environment.NewLine +
				"SensorCount             = " + SensorCount + Environment.NewLine +
				"SliceCount              = " + SliceCount + Environment.NewLine +
				"AverageSliceDistance    = " + AverageSliceDistance + Environment.NewLine;
		}

		/// <summary>
		/// Gets a random float value between minimum and maximum, using the shared random generator.
		/// </summary>
		public static float RandFloat(float min = 0, float max = 1) 
		{
			// When the range straddles zero it is shifted so that it starts at 0, and the shift is
			// subtracted again afterwards. For example, min -1 and max 1 gives negation 1, so the
			// draw is taken over [0, 2) and then moved back to [-1, 1). The resulting range is the
			// same as drawing directly over [min, max).
			float negation = 0;
			if (min < 0 && max >= 0) {
				negation = Mathf.Abs(min);
				max += negation; // max+= (0-min), so max+=0-min;
				min = 0; // min+= (0-min), so min = 0;
			}

			
			// NextDouble lies in [0, 1), so the result lies in [min, max). If min is greater than
			// max the span is negative, and the result falls in (max, min] instead.
			float rand = (float)RAND.NextDouble() * (max - min) + min;
			rand = rand - negation;
			return rand;
		}

		/// <summary>
		/// Gets a random integer between minimum and max using the shared random generator.
		/// If exclude max is true, it will not include the maximum in the random selection from minimum to max. 
		/// </summary>
		public static int RandInt(int min = 0, int max = 1, bool excludeMax = false) 
		{
			// i turns the exclusive upper bound of Random.Next into an inclusive one. RandInt(0,
			// 5) yields 0 through 5, while RandInt(0, 5, true) yields 0 through 4. Random.Next
			// throws ArgumentOutOfRangeException when min exceeds the computed upper bound.
			int i = 0;
			if (!excludeMax) {
				i = 1;
			}
			return RAND.Next(min, max + i);
		}

		/// <summary>
		/// Outputs -1 or 1 at random.
		/// </summary>
		public static int RandNeg() 
		{
			// RandInt(0, 1) calls Next(0, 2), so choice is always 0 or 1; 0 maps to 1 and 1 maps
			// to -1.
			int choice = RandInt(0, 1);
			
			if (choice == 0) {
				return 1;
			} else if (choice == 1) {
				return -1;
			}
			
			Debug.LogWarning("Randomizer is wrong!");
			return 0;
		}

		/// <summary>
		/// Gets a random number from a gaussian distribution
		/// </summary>
		public static float GaussRand() {
			// Uses the polar form of the Box-Muller method to turn two uniform draws into one
			// sample from a normal distribution with mean 0 and variance 1.
			int iset = 0;
			float gset = 0;
			float fac, rsq, v1, v2;
			
			if  (iset == 0) {
				// Picks a point uniformly in the square [-1, 1) x [-1, 1) and retries until it
				// falls strictly inside the unit circle and is not the origin. The formula below
				// needs rsq to be below 1, and Log(0) has no finite value.
				do {
					v1=  2.0f * RandFloat(0, 1.0f) - 1.0f;
					v2 = 2.0f * RandFloat(0, 1.0f) - 1.0f;
					rsq= v1*v1+v2*v2;
				} 
				while (rsq >= 1.0f || rsq == 0);
				
				// fac = sqrt(-2 ln rsq / rsq). Multiplying either coordinate by fac gives a
				// normally distributed value; only v2 * fac is returned.
				fac=  Mathf.Sqrt(-2.0f * Mathf.Log(rsq)/rsq);
				gset= v1 * fac;
				iset= 1;			// Note setting
				
				return v2 * fac;			// Two floats
			}
			
			// Over another branch, reset note, return the second number
			else {
				iset = 0;
				return gset;
			}
		}

		/// <summary>
		/// Return value of Sigmoidal activation function with arguments.
		/// Note: increased steepness from original Stanley's sigmoid function (4.0f factor). Initial factor to 4.924273f.
		/// </summary>
		public static float FSigmoid(float _activeSum, float _slope = 4.924273f, float _constant = 2.4621365f) {
			// This is a logistic curve with steepness _slope. An activeSum of 0 gives 0.5, an
			// activeSum of 1 gives about 0.9928, and large negative sums approach 0.
			return (1.0f / (1.0f + Mathf.Exp(-_slope * _activeSum)));
		}

		/// <summary>
		/// This static function is used to subtly modify weights via learning and return them to the default weight. This is used for experimental purposes and mostly as an
		/// additional option for future work on this algorithm.
		/// </summary>
		public static float Hebbian(float _weight, float _weightMax, float _activeIn, float _activeOut, float _hebbRate, float _preRate, float _postRate) 
		{
			// Clamps the ceiling and the weight, works on the weight's magnitude, applies a
			// Hebb-style update, and restores the sign at the end. defaultCourse is both the hard
			// cap on _weightMax and the base of the dePrime offset.
			float defaultCourse = 5.0f;
			bool sign = false;						// Remove sign to make scaling easier (reapplied at end).
			float deltaWeight = 0.0f;
			float dePrime = 0.0f;
								
			// No weight can ever leave [-5, 5], whatever ceiling the caller passes in.
			if (_weightMax > defaultCourse) {
				_weightMax = defaultCourse;
			}
								
			if (_weight > _weightMax) {
				_weight = _weightMax;
			}
								
			if (_weight < -_weightMax) {
				_weight = -_weightMax;
			}
								
			// Negative weights are flipped to their magnitude here, so both branches below compute
			// with a non-negative _weight.
			if (_weight < 0) {
				sign = true;
				_weight *= -1;
			}
								
			// dePrime is the magnitude plus 2 (0.4 * 5), capped at _weightMax.
			dePrime = _weight + (defaultCourse * 0.4f);
								
			if (dePrime > _weightMax) {
				dePrime = _weightMax;
			}
								
			// Hebb Rule.
			if (!sign) {
				// Worked example: weight 1, weightMax 3, in 1, out 1, hebbRate 0.1, preRate 0.1.
				// Then dePrime is 3, and delta = 0.1*2*1*1 + 0.1*3*1*0 = 0.2, so the result is
				// 1.2. When out is 0, the second term shrinks the weight instead.
				deltaWeight = (_hebbRate * (_weightMax - _weight) * _activeIn * _activeOut) + (_preRate * dePrime * _activeIn * (_activeOut - 1));
				return (_weight + deltaWeight);
			}
			
			// Anti-Hebb Rule for negative weights.
			else {
				// Example: weight -1, weightMax 3, in 1, out 0, both rates 0.1. The magnitude is 1
				// and dePrime is 3, so delta = 0.1*2*1*1 - 0.1*5*1*0 = 0.2 and the result is -1.2.
				// The magnitude grows and the sign is kept.
				deltaWeight = (_preRate* (_weightMax - _weight) * _activeIn * (1.0f-_activeOut)) - (_hebbRate* (dePrime + (defaultCourse * 0.4f)) * _activeIn * _activeOut);
				return -(_weight + deltaWeight);
			}
		}
	}
}
