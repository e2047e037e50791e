/*
 * Part of the stand-in for Unity's player: each scene's objects, built in code as Unity would load
 * them from the scene file (shared/SCENES.md says what each must hold).
 */
using System;
using pritatia.game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.SceneUtils;

namespace Player
{
    public static class Scenes
    {
        public static Action Builder(string name)
        {
            switch (name)
            {
                case "MenuScene": return MenuScene;
                case "gameSceneBP": return () => ScenesBP.Companion(Fight(true), new Vector3(3, 1, 0), false);
                case "gameSceneNEAT": return () => ScenesNEAT.BrainCompanion(Fight(true), new Vector3(-3, 1, 0), false);
                case "observeSceneBP": return () => ScenesBP.Companion(Fight(false), new Vector3(0, 1, 0), true);
                case "observeSceneNEAT": return () => ScenesNEAT.BrainCompanion(Fight(false), new Vector3(0, 1, 0), true);
                case "observeSceneBoth": return ObserveSceneBoth;
                case "trainingSceneNEAT(single)": return ScenesNEAT.SingleTraining;
                case "trainingSceneNEAT(group)(Async)": return ScenesNEAT.GroupTraining;
                case "hopfieldGrid": return HopfieldGrid;
                default: throw new ArgumentException("No scene named " + name);
            }
        }

        /// <summary>
        /// The rounds on the floor, with GameMaster, the canvas and the companions' on-screen
        /// controls, and the player when asked: the game, observation and single training scenes
        /// add their companions to it.
        /// </summary>
        public static Canvas Fight(bool player)
        {
            Prefabs.Arena();
            Canvas canvas = Prefabs.GameMaster();
            if (player) Prefabs.Player(new Vector3(0, 1, 0), canvas);
            Prefabs.Rounds(canvas, new Vector3(0, 0, 15));
            Prefabs.CompanionUI(canvas);
            return canvas;
        }

        /// <summary> Both companions against the rounds, with no player. </summary>
        private static void ObserveSceneBoth()
        {
            Canvas canvas = Fight(false);
            ScenesBP.Companion(canvas, new Vector3(3, 1, 0), false);
            ScenesNEAT.BrainCompanion(canvas, new Vector3(-3, 1, 0), false);
        }

        /// <summary>
        /// The menu (instantiated at run time from its prefab, one item per scene and a web link),
        /// the EventSystem check, and the sample controls: a level reset button, a camera switch
        /// and a target placed with the mouse on a floor.
        /// </summary>
        private static void MenuScene()
        {
            GameObject menuUI = Build.Obj("MenuUI");
            SceneAndURLLoader loader = menuUI.AddComponent<SceneAndURLLoader>();
            Build.Obj("PauseMenu", menuUI.transform).AddComponent<PauseMenu>();
            foreach (string scene in Project.SceneNames)
                if (scene != "MenuScene") Build.Button(scene, menuUI.transform, loader, "SceneLoad", scene);
            Build.Button("Website", menuUI.transform, loader, "LoadURL", "https://example.com/");
            Build.Obj("LevelReset", menuUI.transform).AddComponent<LevelReset>();
            Build.Obj("MenuLoader").AddComponent<MenuSceneLoader>().menuUI = Build.Prefab(menuUI);

            GameObject eventSystem = Build.Obj("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            Build.Obj("EventSystemChecker").AddComponent<EventSystemChecker>().eventSystem = Build.Prefab(eventSystem);

            Prefabs.Arena();
            Camera main = Build.Cam("MainCamera", null, new Vector3(0, 10, -10), new Vector3(45, 0, 0), "MainCamera");
            // All three are tagged MainCamera: the switch keeps one active, and Camera.main finds it.
            Camera top = Build.Cam("TopCamera", null, new Vector3(0, 20, 0), new Vector3(90, 0, 0), "MainCamera");
            Camera side = Build.Cam("SideCamera", null, new Vector3(-15, 3, 0), new Vector3(0, 90, 0), "MainCamera");
            top.gameObject.SetActive(false);
            side.gameObject.SetActive(false);
            CameraSwitch cameraSwitch = Build.Obj("CameraSwitch").AddComponent<CameraSwitch>();
            cameraSwitch.objects = new[] { main.gameObject, top.gameObject, side.gameObject };
            cameraSwitch.text = Build.Label("CameraName", cameraSwitch.transform);
            Build.Button("NextCamera", cameraSwitch.transform, cameraSwitch, "NextCamera");

            Build.Obj("Target", null, new Vector3(0, 1.5f, 0)).AddComponent<PlaceTargetWithMouse>();
        }

        /// <summary>
        /// The Hopfield network's grid: its first child is the cell that the rest are cloned from.
        /// GameMaster's keys work here too, so "." wraps round from this last scene to the first.
        /// </summary>
        private static void HopfieldGrid()
        {
            Prefabs.GameMaster();
            GameObject grid = Build.Obj("Grid");
            GameObject cell = Build.Obj("Cell", grid.transform, new Vector3(-4.375f, 4.375f, 0));
            cell.AddComponent<GridCell>();
            grid.AddComponent<Grid>().gridCell = cell;
        }
    }
}
