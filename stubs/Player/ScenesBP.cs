/*
 * Part of the stand-in for Unity's player: the BP companion and the scenes it plays alone.
 */
using UnityEngine;

namespace Player
{
    public static class ScenesBP
    {
        /// <summary> The BP companion, named "Companion", at a position; analytics on or off. </summary>
        public static void Companion(Canvas canvas, Vector3 position, bool gatheringAnalytics)
        {
        }

        public static void ObserveScene()
        {
            Prefabs.Arena();
            Prefabs.GameMaster();
        }
    }
}
