/*
 * Tags a scene object with an integer id.
 */
using UnityEngine;

namespace pritatia.NEAT {
    public class TrainingStage : MonoBehaviour {

        public int id;

    }
}
