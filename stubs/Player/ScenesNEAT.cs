/*
 * Part of the stand-in for Unity's player: the NEAT companion and its training and observation
 * scenes.
 */
using UnityEngine;

namespace Player
{
    public static class ScenesNEAT
    {
        /// <summary> The NEAT companion, named "CompanionNEAT", playing a shipped brain; analytics on or off. </summary>
        public static void BrainCompanion(Canvas canvas, Vector3 position, bool writeAnalytics)
        {
        }

        public static void ObserveScene()
        {
            Prefabs.Arena();
            Prefabs.GameMaster();
        }

        public static void SingleTraining()
        {
            Prefabs.Arena();
            Prefabs.GameMaster();
        }

        public static void GroupTraining()
        {
            Prefabs.Arena();
            Prefabs.GameMaster();
        }
    }
}
