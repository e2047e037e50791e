/*
 * A numbered set of Global.TraitParamsNum extra parameters that nodes and links point to. Genomes
 * keep a pool of traits, and NNode.DeriveTrait and NLink.DeriveTrait copy the values out when a
 * network is built; NNetwork.Activate then uses a link's first three values as its Hebbian rates.
 * Mating pairs the two parents' traits by position and averages them into a new trait, and
 * Mutate nudges each value at random within [0, 1]. Ids start at 1 and run on consecutively
 * through a genome's pool, because mating turns an id into a list index by subtracting the first
 * trait's id.
 */
using System;
using UnityEngine;

namespace pritatia.NEAT
{
    /// <summary>
    /// A trait is a group of parameters that can be shared by the nodes and links of a genome.
    /// Serializable because every saved Organism carries its genome's traits.
    /// </summary>
    [Serializable]
    public class Trait
    {
        /// <summary>
        /// Id of this trait within its genome's pool. Trait ids run from 1 upward, and the id of
        /// a node or link trait minus the pool's first id gives its index in the pool.
        /// </summary>
        public int id;

        /// <summary>
        /// Always Global.TraitParamsNum long, so DeriveTrait can copy that many values.
        /// </summary>
        [SerializeField]
        private float[] parameters;

        /* Constructors */

        /// <summary>
        /// A blank trait: id 1, the first id, with every parameter at 0. Taking id 1 lets a node
        /// that holds a blank trait still map onto index 0 of a pool that starts at id 1.
        /// </summary>
        public Trait()
        {
            id = 1;
            parameters = new float[Global.TraitParamsNum];
        }

        /// <summary>
        /// A trait with the given values (copied, so the caller's array can be reused) and id.
        /// </summary>
        public Trait(float[] _params, int _id)
        {
            id = _id;
            parameters = (float[])_params.Clone();
        }

        /// <summary>
        /// Copy constructor: same id and its own copy of the values (used by Genome.Duplicate).
        /// </summary>
        public Trait(Trait _trait)
            : this(_trait.parameters, _trait.id)
        {
        }

        /// <summary>
        /// Crossover constructor used by mating: each parameter is the average of the two
        /// parents' values, and the child keeps the first parent's id so the child pool keeps
        /// that parent's numbering.
        /// </summary>
        public Trait(Trait _t1, Trait _t2)
        {
            id = _t1.id;
            parameters = new float[Global.TraitParamsNum];

            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = (_t1.parameters[i] + _t2.parameters[i]) / 2.0f;
            }
        }

        /// <summary>
        /// The placeholder trait a generated genome shares between all its nodes and genes: id 1
        /// with every parameter at 0.
        /// </summary>
        public static Trait DummyTrait()
        {
            return new Trait(new float[Global.TraitParamsNum], 1);
        }

        /* Functions */

        /// <summary>
        /// Each parameter is perturbed with probability Global.TraitMutationProb by a random step
        /// of up to ±Global.TraitMutationPower (the same RandNeg * RandFloat step that
        /// Genome.MutateWeights uses), and then kept within [0, 1] since the values serve as
        /// learning rates.
        /// </summary>
        public void Mutate()
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (Global.RandFloat(0, 1) < Global.TraitMutationProb)
                {
                    parameters[i] += Global.RandNeg() * Global.RandFloat(0, 1) * Global.TraitMutationPower;

                    if (parameters[i] < 0f)
                        parameters[i] = 0f;
                    if (parameters[i] > 1f)
                        parameters[i] = 1f;
                }
            }
        }

        /* Accessors */

        /// <summary>
        /// The parameter values. NNode and NLink copy the first Global.TraitParamsNum of them,
        /// and Genome.CompareTraits compares the first three.
        /// </summary>
        public float[] Params
        {
            get { return parameters; }
        }
    }
}
