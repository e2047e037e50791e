/*
 * The player program's scenes as the start command runs them: the menu, the Hopfield grid and the
 * sample controls.
 */
using pritatia.game;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class GameTests
    {
        [Fact]
        public void MenuCreatesItsUIAndEventSystemAndItsItemsLoadScenesAndLogAddresses()
        {
            SceneRunner run = new SceneRunner("MenuScene").Play(2);
            Assert.NotNull(GameObject.Find("MenuUI(Clone)"));
            Assert.Single(Object.FindObjectsOfType<EventSystem>());
            Time.timeScale = 0f;
            run.Play(3, "3:click=Website", "4:click=gameSceneNEAT");
            Assert.Contains("[3] OpenURL https://example.com/", run.Log);
            Assert.Contains("[5] Loading scene 2 gameSceneNEAT", run.Log);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void LevelResetReloadsAndCameraSwitchCyclesAndNamesTheActiveCamera()
        {
            SceneRunner run = new SceneRunner("MenuScene").Play(1);
            Assert.Equal("MainCamera", SceneRunner.Find<UnityEngine.UI.Text>("CameraName").text);
            run.Play(3, "2:click=NextCamera", "3:click=NextCamera", "4:click=NextCamera");
            Assert.Equal("MainCamera", SceneRunner.Find<UnityEngine.UI.Text>("CameraName").text);
            Assert.True(GameObject.Find("MainCamera").activeSelf);
            run.Play(1, "5:click=NextCamera");
            Assert.Equal("TopCamera", SceneRunner.Find<UnityEngine.UI.Text>("CameraName").text);
            Assert.Null(GameObject.Find("MainCamera"));
            run.Play(2, "6:click=LevelReset");
            Assert.Contains("[7] Loading scene 0 MenuScene", run.Log);
        }

        [Fact]
        public void PlaceTargetWithMouseMovesTheTargetOntoTheClickedFloor()
        {
            // The main camera stands at (0, 10, -10), pitched 45 degrees down with a 60 degree field of view.
            new SceneRunner("MenuScene").Play(2, "2:mouse=960,300", "2:Mouse0");
            Vector3 target = GameObject.Find("Target").transform.position;
            Assert.Equal(1.5f, target.y, 3);
            Assert.Equal(0f, target.x, 3);
            Assert.InRange(target.z, -4.2f, -4.0f);
        }

        [Fact]
        public void HopfieldGridLaysOut64CellsAndRecallsTheFirstPattern()
        {
            new SceneRunner("hopfieldGrid").Play(1);
            Grid grid = GameObject.Find("Grid").GetComponent<Grid>();
            Assert.Equal(64, grid.transform.childCount);
            Assert.Equal(new float[] { -1, 1, -1, 1 }, grid.test2);
            Assert.Equal(new float[] { -1, 1, -1, 1 }, grid.test3);
            Vector3 last = grid.transform.GetChild(63).position;
            Assert.Equal(-4.375f + 7 * 1.25f, last.x, 3);
            Assert.Equal(4.375f - 7 * 1.25f, last.y, 3);
        }
    }
}
