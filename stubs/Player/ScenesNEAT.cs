/*
 * Part of the stand-in for Unity's player: the NEAT companion and its training scenes.
 */
using System.Collections.Generic;
using pritatia.game;
using pritatia.NEAT;
using pritatia.UI;
using UnityEngine;

namespace Player
{
    public static class ScenesNEAT
    {
        /// <summary> The shipped brain (Assets/StreamingAssets; README.md says how it was made). </summary>
        public const string Brain = "Organism(S28)";

        /// <summary> Training stages in group training, as its analytics header says. </summary>
        public const int Stages = 4;

        /// <summary> Slices of a group-trained companion: its seed genome's 13 inputs are 6 rays, 6 slices and the line-of-fire flag. </summary>
        private const int GroupSlices = 6;

        /// <summary> The NEAT companion, named "CompanionNEAT", playing a shipped brain; analytics on or off. </summary>
        public static void BrainCompanion(Canvas canvas, Vector3 position, bool writeAnalytics)
        {
            CompanionNEAT companion = Companion(null, position, Prefabs.HealthBar("CompanionNEATHealth", canvas.transform, 300), 0);
            companion.runNEAT = false;
            companion.useBrain = true;
            companion.brainName = Brain;
            companion.writeAnalytics = writeAnalytics;
            companion.saveOrganisms = false;
        }

        /// <summary>
        /// One companion tries the organisms in turn against the rounds (runNEAT, writeAnalytics and
        /// saveOrganisms on); a drill of two enemies stands ready for each companion reset.
        /// </summary>
        public static void SingleTraining()
        {
            Canvas canvas = Scenes.Fight(false);
            TrainingUI(canvas);
            TrainingDrill drill = Build.Obj("TrainingDrill").AddComponent<TrainingDrill>();
            drill.enemyBase = Prefabs.Enemy(EnemyTypes.Common, null);
            foreach (Vector3 position in new[] { new Vector3(-8, 0, 8), new Vector3(8, 0, 8) })
                drill.drillEnemies.Add((GameObject)Object.Instantiate(drill.enemyBase, position, Quaternion.identity));
            Companion(null, new Vector3(0, 1, 0), Prefabs.HealthBar("CompanionNEATHealth", canvas.transform, 300), 0);
        }

        /// <summary>
        /// TrainCompanionGroup first, then one banner for every round system, then the stages side
        /// by side, each with its own arena, companion, round system and spawner.
        /// </summary>
        public static void GroupTraining()
        {
            TrainCompanionGroup group = Build.Obj("TrainCompanionGroup").AddComponent<TrainCompanionGroup>();
            group.play = true;
            group.asyncTraining = true;
            group.saveOrganisms = true;
            Canvas canvas = Prefabs.GameMaster();
            group.UI = TrainingUI(canvas);
            Prefabs.RoundBanner(canvas);
            List<GameObject> enemies = Prefabs.EnemyPrefabs();
            List<GameObject> effects = Prefabs.SpawnEffects();
            for (int i = 0; i < Stages; i++)
            {
                TrainingStage stage = Build.Obj("TrainingStage" + i, null, new Vector3(i * 60, 0, 0)).AddComponent<TrainingStage>();
                stage.id = i + 1;
                Prefabs.Arena(stage.transform);
                CompanionNEAT companion = Companion(stage.transform, new Vector3(0, 1, 0), Prefabs.HealthBar("CompanionNEATHealth" + i, canvas.transform, 300), GroupSlices);
                RoundSystem rounds = Build.Obj("RoundSystem", stage.transform).AddComponent<RoundSystem>();
                // Each spawner keeps its own list: Start replaces the entries with its own instances.
                EnemySpawner spawner = Prefabs.Spawner("EnemySpawner", Vector3.zero, enemies, new List<GameObject>(effects));
                spawner.transform.SetParent(stage.transform, false);
                spawner.transform.localPosition = new Vector3(0, 0, 15);
                rounds.spawners.Add(spawner);
                rounds.companionNEAT = companion;
                companion.roundSystem = rounds;
            }
        }

        /// <summary> The training read-outs: the current organism (single) and the group summary. </summary>
        private static TrainingUI TrainingUI(Canvas canvas)
        {
            TrainingUI ui = Build.Obj("TrainingUI", canvas.transform).AddComponent<TrainingUI>();
            ui.curOrganismText = Build.Label("CurOrganismText", ui.transform);
            ui.groupTrainingText = Build.Label("GroupTrainingText", ui.transform);
            return ui;
        }

        /// <summary>
        /// The NEAT companion: the fighters' body with CompanionNEAT, a Targeting for its line of fire,
        /// and a CompanionSensory child (terrain rays, Global.SensorCount of them, and the given number
        /// of Slice triggers around it); the network's inputs are the bias, the rays, the slices, then
        /// the aim distance (single training and brains) and the line-of-fire flag.
        /// </summary>
        private static CompanionNEAT Companion(Transform parent, Vector3 position, HealthBar bar, int slices)
        {
            Gun gun;
            Sword sword;
            GameObject root = Prefabs.Fighter("CompanionNEAT", position, Prefabs.Bullet(true), out gun, out sword);
            if (parent != null) root.transform.SetParent(parent, false);
            root.AddComponent<Targeting>();
            CompanionNEAT companion = root.AddComponent<CompanionNEAT>();
            Prefabs.Wire(companion, bar);
            companion.head = root.transform.FindChild("Head").gameObject;

            GameObject senses = Build.Obj("Sensory", root.transform, Vector3.zero, "Sensor");
            CompanionSensory sensory = senses.AddComponent<CompanionSensory>();
            sensory.companion = companion;
            sensory.raysParent = Build.Obj("Rays", senses.transform);
            sensory.terrainMask = LayerMask.GetMask("Terrain");
            sensory.enemyMask = LayerMask.GetMask("Enemy_BASE");
            for (int i = 0; i < slices; i++)
            {
                GameObject sector = Build.Obj("Slice" + i, senses.transform, Quaternion.Euler(0, i * 360f / slices, 0) * new Vector3(0, 0, 5));
                Slice slice = sector.AddComponent<Slice>();
                slice.index = i;
                slice.companion = root.transform;
                Build.Box(sector, new Vector3(5, 3, 5), true);
            }
            return companion;
        }
    }
}
