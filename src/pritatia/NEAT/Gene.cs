/*
 * Wraps one NLink with the bookkeeping values NEAT keeps per connection, so that genomes can copy,
 * rewire and toggle connections. Every constructor except the empty one builds a fresh NLink,
 * either from its endpoints and weight or through NLink's own copying constructor. The four status
 * fields are then set from arguments, copied from a source gene, or given defaults. Callers read
 * and change the status values through the properties, and reach the connection only through
 * GeneLink.
 */
using UnityEngine;

namespace pritatia.NEAT
{
    [System.Serializable]
    public class Gene
    {
        private float innovationDegree;
        private float mutationValue;
        private bool enabled; // Whether or not we want this connection to be enabled.  Part of the NEAT algorithm.
        private bool frozenMut;
        /// <summary>
        /// Only this field carries SerializeField, so Unity's serializer stores the link but not
        /// the other private fields.
        /// </summary>
        [SerializeField]
        private NLink link;

        /* Constructors */
        public Gene()
        { }

        // Construct a Gene by specifying the two Nodes that it connects, as well as its weight
        public Gene(NNode _inNode, NNode _outNode, float _weight, bool _recurrent,
                    float _innovation, float _mutVal)
        {
            link = new NLink(_inNode, _outNode, _weight, _recurrent);

            innovationDegree = _innovation;
            mutationValue = _mutVal;

            // Newly built genes always start enabled and not frozen.
            enabled = true;
            frozenMut = false;
        }

        // Construct a Gene by specifying the two Nodes that it connects, as well as its weight
        public Gene(Trait _trait, NNode _inNode, NNode _outNode, float _weight, bool _recurrent,
                    float _innovation, float _mutVal)
        {
            link = new NLink(_trait, _inNode, _outNode, _weight, _recurrent);

            innovationDegree = _innovation;
            mutationValue = _mutVal;

            enabled = true;
            frozenMut = false;
        }

        // Construct a Gene by copying another Gene
        public Gene(Gene _gene, Trait _trait, NNode _inNode, NNode _outNode)
        {
            // Weight and recurrent flag come from the source gene's link, but the trait and both
            // endpoints come from the arguments, so a copy can be attached to another genome's
            // nodes.
            link = new NLink(_trait, _inNode, _outNode, _gene.link.Weight, _gene.link.Recurrent);

            innovationDegree = _gene.innovationDegree;
            mutationValue = _gene.mutationValue;
            enabled = _gene.enabled;
            frozenMut = _gene.frozenMut;
        }

        // Construct a Gene by copying a NLink
        public Gene(NLink _link)
        {
            link = new NLink(_link);

            // A gene made from a bare link gets innovation 1 and mutation value 0, whatever the
            // link held.
            innovationDegree = 1;
            mutationValue = 0;
            enabled = true;
            frozenMut = false;
        }

        // Construct a Gene by copying another Gene
        public Gene(Gene _gene)
        {
            link = new NLink(_gene.link);

            innovationDegree = _gene.innovationDegree;
            mutationValue = _gene.mutationValue;
            enabled = _gene.enabled;
            frozenMut = _gene.frozenMut;
        }

        /* Accessors */
        public float InnovationDegree
        {
            get { return innovationDegree; }
            set { innovationDegree = value; }
        }

        public float MutationValue
        {
            get { return mutationValue; }
            set { mutationValue = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool FrozenMut
        {
            get { return frozenMut; }
            set { frozenMut = value; }
        }

        /// <summary>
        /// There is no setter, and only constructors assign the link, so callers change the
        /// connection through the returned NLink.
        /// </summary>
        public NLink GeneLink
        {
            get { return link; }
        }
    }
}
