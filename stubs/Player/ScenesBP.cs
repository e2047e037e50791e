/*
 * Part of the stand-in for Unity's player: the BP companion, which the game and observation scenes
 * (Scenes.cs) add.
 */
using pritatia.game;
using UnityEngine;

namespace Player
{
    public static class ScenesBP
    {
        /// <summary>
        /// The BP companion, named "Companion", at a position; analytics on or off. Its gun aims
        /// through a Targeting and fires companion bullets; the CompanionView that finds its enemies
        /// sits with its camera on a direct child at head height.
        /// </summary>
        public static void Companion(Canvas canvas, Vector3 position, bool gatheringAnalytics)
        {
            Gun gun;
            Sword sword;
            GameObject root = Prefabs.Fighter("Companion", position, Prefabs.Bullet(true), out gun, out sword);
            gun.gameObject.AddComponent<Targeting>();
            Build.Cam("View", root.transform, new Vector3(0, 0.7f, 0), Vector3.zero).gameObject.AddComponent<CompanionView>();
            pritatia.game.Companion companion = root.AddComponent<pritatia.game.Companion>();
            Prefabs.Wire(companion, Prefabs.HealthBar("CompanionHealth", canvas.transform, 300));
            companion.head = root.transform.FindChild("Head").gameObject;
            companion.gatheringAnalytics = gatheringAnalytics;
            companion.analyticsFileHeader = "BP companion playing BPNetwork(2017-23-4_06-49-46).dat" + System.Environment.NewLine;
        }
    }
}
