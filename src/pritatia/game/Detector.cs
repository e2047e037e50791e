/*
 * Tracks whether an object on the Player layer is inside this object's trigger, holding the state
 * in both detectedFlag and a DetectionData struct. Enter and stay events set it, and exit clears
 * it.
 */
using UnityEngine;

namespace pritatia.game
{
    /// <summary>
    /// Flags whether a player is inside the detection trigger of an enemy unit.
    /// </summary>
    public class Detector : MonoBehaviour
    {
        BoxCollider detectionBox;
        DetectionData detect;
        public bool detectedFlag = false;
        private void Start()
        {
            this.detect = new DetectionData();
            detectionBox = GetComponent<BoxCollider>();
        }
        private void OnTriggerStay(Collider other)
        {
            // Runs every physics step while a player stays inside, so the flags are set again
            // right after any change.
            if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                detectedFlag = true;
                detect.playerDetected = true;
            }

        }
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                detectedFlag = true;
                detect.playerDetected = true;
            }
        }
        private void OnTriggerExit(Collider other)
        {
            // If another Player-layer collider is still inside, OnTriggerStay sets the flags again
            // on the next physics step.
            if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                detectedFlag = false;
                detect.playerDetected = false;
            }
        }

        #region Properties
        /// <summary>
        /// DetectionData is a struct, so this returns a copy; changing the returned value does not
        /// affect this detector.
        /// </summary>
        public DetectionData Detect
        {
            get
            {
                return this.detect;
            }
        }
        #endregion
        public struct DetectionData
        {
            public bool playerDetected;
            public bool companionDetected;
        }
    }
}
