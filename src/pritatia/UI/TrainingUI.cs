/*
 * On-screen training read-outs: single training shows the generation, the organism being run and
 * its live score, and group training writes its summary into groupTrainingText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pritatia.UI
{
    public class TrainingUI : MonoBehaviour
    {
        public Text curOrganismText;
        public Text groupTrainingText;

        public void SetCurOrganismText(int generation, int orgIndex, int fitness)
        {
            curOrganismText.text = "Generation: " + generation + "\n" +
                "Organism: " + orgIndex + "\n" +
                "Fitness: " + fitness;
        }
    }
}
