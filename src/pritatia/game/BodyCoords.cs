/*
 * Maps each EnemyParts value to a Transform in the bodyParts array assigned in the editor, and
 * returns that part's current world position, which is read fresh on each access.
 */
using UnityEngine;

namespace pritatia.game
{
    /// <summary>
    /// Script to manage world coordinates of military bearer body parts
    /// </summary>
    public class BodyCoords : MonoBehaviour
    {
        /// <summary>
        /// The array order must follow the EnemyParts values, because the indexer casts the enum to
        /// an int index; a value past the end of the array throws.
        /// </summary>
        [SerializeField]
        private Transform[] bodyParts;

        /// <summary>
        /// Commits instruction on how applicable one or more member variables using a given index   
        /// </summary>
        /// <param name="part"> Body part to retrieve position of a given body part</param>
        public Vector3 this[EnemyParts part] { get { return bodyParts[(int)part].position; } }
        
        /// <summary>
        /// Retrieves an array of body transforms
        /// </summary>
        public Transform[] BodyParts
        {
            get
            {
                return bodyParts;
            }
        }
    }
}
