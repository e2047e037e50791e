/*
 * The kinds that the NEAT genome, its nodes and innovations, and weight mutation are tagged with.
 */
namespace pritatia.NEAT
{
    public enum NodeType { Neuron, Sensor }

    public enum NodePlacement { Input, Hidden, Output, Bias }

    public enum InnovationType { NewNode, NewLink }

    public enum GenomeType { NoHidden, OneHidden, Connected }

    public enum Mutator { Gaussian, ColdGaussian, LinkWeight }
}
