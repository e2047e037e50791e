/*
 * Runs scene-wide controls. On Awake it flags whether the loaded scene is one of the two game
 * scenes. On Start it prepares the death cloud prefab and gathers the canvas's images and texts.
 * Every frame it handles keyboard shortcuts and optional scene looping, and LateUpdate applies the
 * UI toggle by enabling or disabling every gathered element.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using pritatia.NEAT;

namespace pritatia.game
{
    public class GameMaster : MonoBehaviour
    {
        [SerializeField]
        public EnemySpawner[] spawners;
        private bool toggleUI = true;
        public Canvas canvas;
        private List<Image> UIimages;
        private List<Text> UItexts;
        private float time = 0.0f;

        private void Awake()
        {
            if(Application.loadedLevelName == "gameSceneBP" || Application.loadedLevelName == "gameSceneNEAT")
            {
                ProjectGlobals.playGame = true;
            }
            else
            {
                ProjectGlobals.playGame = false;
            }
        }

        // Use this for initialization
        void Start()
        {
            // Must run before any enemy dies, because the death cloud spawner uses the prefab
            // loaded here.
            EnemyDeathManager.Init();
            UIimages = canvas.GetComponentsInChildren<Image>().ToList();
            UItexts = canvas.GetComponentsInChildren<Text>().ToList();
            // Images already disabled at start are dropped so the UI toggle never turns them on;
            // texts are not filtered this way.
            UIimages.RemoveAll(img => img.enabled == false);
        }

        // Update is called once per frame
        void Update()
        {
            Shortcuts();

            if (ProjectGlobals.loopScenes)
            {
                time += Time.deltaTime;
                // After 15 seconds in a scene, loads the next entry of sceneOrder, wrapping to the
                // first; for example, with three scenes index 2 goes to 0.
                if (time > 15)
                {
                    ProjectGlobals.loopIndex++;
                    if (ProjectGlobals.loopIndex >= ProjectGlobals.sceneOrder.Length)
                    {
                        ProjectGlobals.loopIndex = 0;
                    }
                    Application.LoadLevel(ProjectGlobals.sceneOrder[ProjectGlobals.loopIndex]); 
                }
            }
        }

        void LateUpdate()
        {
            foreach(Image img in UIimages)
            {
                img.enabled = toggleUI;
            }
            foreach (Text txt in UItexts)
            {
                txt.enabled = toggleUI;
            }
        }

        void Shortcuts()
        {
            if (Input.GetKeyDown(KeyCode.P))
            {
                // Any positive time scale counts as running, so P always resumes at a time scale
                // of 1.
                if (Time.timeScale > 0.0f)
                {
                    Time.timeScale = 0.0f;
                }
                else
                {
                    Time.timeScale = 1.0f;
                }
            }

            // R only reloads the current level while Shift is held.
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.R))
            {
                Application.LoadLevel(Application.loadedLevel);
            }

            if (Input.GetKeyDown(KeyCode.Period))
            {
                int level;
                // Period steps forward through build order with wrap-around, so with 5 levels,
                // level 4 goes to 0. Comma below steps back, so level 0 goes to 4.
                if (Application.loadedLevel + 1 >= Application.levelCount)
                {
                    level = 0;
                }
                else
                {
                    level = Application.loadedLevel + 1;
                }
                Application.LoadLevel(level);
            }

            if(Input.GetKeyDown(KeyCode.Comma))
            {
                int level;
                if(Application.loadedLevel - 1 < 0)
                {
                    level = Application.levelCount - 1;
                }
                else
                {
                    level = Application.loadedLevel - 1;
                }
                Application.LoadLevel(level);
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.LoadLevel("MenuScene");
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                if (toggleUI == true)
                {
                    toggleUI = false;
                }
                else
                {
                    toggleUI = true;
                }
            }
        }

        void NEATdebugs()
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                Debug.Log("Rand Float: " + Global.RandFloat(0.0f, 1.0f));
                Debug.Log("Rand Integer: " + Global.RandInt(0, 1, false));
                Debug.Log("Rand Sign: " + Global.RandNeg());
                Debug.Log("Rand Gauss: " + Global.GaussRand());
            }
        }
    }

}
