/*
 * Part of the stand-in for Unity's player: the project settings the scripts rely on (layers and
 * their collision matrix, input axes, Resources assets) and the scenes in build order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    public static class Project
    {
        public static readonly string[] Layers =
        {
            "Terrain", "Terrain_FLOOR", "Player", "Sensor", "Lines", "Enemy_BASE", "Enemy_ATTACK",
            "Enemy_RANGED_ATTACK", "Enemy_SENSOR", "Enemy_DEAD"
        };

        public static readonly string[] Axes = { "Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel" };

        /// <summary> Build order: GameMaster's . and , keys step through it. </summary>
        public static readonly string[] SceneNames =
        {
            "MenuScene", "gameSceneBP", "gameSceneNEAT", "observeSceneBP", "observeSceneNEAT", "observeSceneBoth",
            "trainingSceneNEAT(single)", "trainingSceneNEAT(group)(Async)", "hopfieldGrid"
        };

        /// <summary> Starts the player afresh: settings, Resources and the scene list. </summary>
        public static void Setup(int seed)
        {
            Engine.Reset();
            Random.InitState(seed);
            for (int i = 0; i < Layers.Length; i++) LayerMask.SetLayerName(8 + i, Layers[i]);
            foreach (string axis in Axes) Input.RegisterAxis(axis);
            SetCollisionMatrix();
            Resources.Register("Prefabs/ParticleSystems/DeathCloud", Prefabs.DeathCloud());
            foreach (string name in SceneNames) Engine.RegisterScene(name, Scenes.Builder(name));
        }

        /// <summary>
        /// Each layer meets only what its scripts expect to meet: enemy detectors (Ignore Raycast)
        /// only fighters, sensor slices only enemy sensors, fireballs neither their caster nor
        /// sensors, and dead enemies only the floor.
        /// </summary>
        private static void SetCollisionMatrix()
        {
            for (int a = 0; a < 32; a++)
                for (int b = 0; b < 32; b++)
                    Physics.IgnoreLayerCollision(a, b, false);
            int detector = LayerMask.NameToLayer("Ignore Raycast");
            Only(detector, "Player");
            Only(LayerMask.NameToLayer("Sensor"), "Enemy_SENSOR");
            Only(LayerMask.NameToLayer("Enemy_SENSOR"), "Sensor");
            Only(LayerMask.NameToLayer("Enemy_DEAD"), "Terrain_FLOOR");
            Only(LayerMask.NameToLayer("Enemy_RANGED_ATTACK"), "Default", "Terrain", "Terrain_FLOOR", "Player");
        }

        private static void Only(int layer, params string[] others)
        {
            for (int b = 0; b < 32; b++) Physics.IgnoreLayerCollision(layer, b, true);
            foreach (string other in others) Physics.IgnoreLayerCollision(layer, LayerMask.NameToLayer(other), false);
        }

        /// <summary> A scene object by name, active or not. </summary>
        public static GameObject FindAny(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name) return go;
            return null;
        }
    }
}
