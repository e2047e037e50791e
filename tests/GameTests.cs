/*
 * The player program's scenes as the start command runs them, from a copy of the project's
 * Assets (TempCwd): the player, the enemies, the rounds, GameMaster's keys, the menu, the sample
 * controls, the NEAT companion's sensory rays and the Hopfield grid.
 */
using pritatia.game;
using pritatia.NEAT;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so deriving from TempCwd gives every
    /// test here its own TempCwd, as BPNetworkTests gets from a using block. Statics a test
    /// changes, such as Time.timeScale, are not restored by the class itself.
    /// </summary>
    public class GameTests : TempCwd
    {
        /// <summary>
        /// gameSceneBP with the rounds held and the companion idle, so the player is alone with the
        /// enemies a test places.
        /// </summary>
        private static SceneRunner PlayerAlone()
        {
            // The RoundSystem and the Companion are switched off after the runner has loaded the
            // scene and before any frame is played, so neither of them acts even in the first
            // frame.
            SceneRunner run = new SceneRunner("gameSceneBP");
            SceneRunner.Find<RoundSystem>("RoundSystem").play = false;
            SceneRunner.Find<Companion>("Companion").enabled = false;
            // Play returns a SceneRunner, so a single frame is played and the helper can hand that
            // result straight back.
            return run.Play(1);
        }

        /// <summary>
        /// One of the scene's enemy prefabs, standing still at a position. Given a target, it is
        /// started as in group training, where Enemy leaves the choice of target to its spawner.
        /// </summary>
        private static Enemy PlaceEnemy(SceneRunner run, EnemyTypes type, Vector3 position, Transform target = null, int damage = 0, Vector2 knockback = default(Vector2))
        {
            // The enum's integer value indexes enemyPrefabs, so the array's order has to follow
            // EnemyTypes.
            GameObject prefab = Object.FindObjectOfType<EnemySpawner>().enemyPrefabs[(int)type];
            // Instantiate returns Object, hence the cast. The Enemy component is looked up below
            // the spawned root, and the tests later destroy enemy.transform.parent.gameObject to
            // remove the whole enemy.
            Enemy enemy = ((GameObject)Object.Instantiate(prefab, position, Quaternion.identity)).GetComponentInChildren<Enemy>();
            // The enemy stays put so positions and distances stay as placed; one test sets canMove
            // back to true to let an enemy walk up.
            enemy.canMove = false;
            // The damage and the knockback are each passed twice, so both slots given to each hold
            // the same value.
            enemy.Initialise(new EnemyData(type, 100, 25, 2f, 0, 0, false, damage, damage, knockback, knockback, 5f));
            // Without a target the enemy is returned before any frame is played.
            if (target == null) return enemy;
            enemy.Target = target;
            // GroupTraining is held for exactly one played frame and cleared at once, because a
            // flag left set would reach later frames and scene loads.
            Global.GroupTraining = true;
            run.Play(1);
            Global.GroupTraining = false;
            return enemy;
        }

        [Fact]
        public void PlayerMovesJumpsFromTheFloorSwapsWeaponsAndShootsEnemies()
        {
            SceneRunner run = PlayerAlone();
            PlayerController player = SceneRunner.Find<PlayerController>("Player");
            Enemy enemy = PlaceEnemy(run, EnemyTypes.Common, new Vector3(-4, 0, 8));
            // Horizontal is held at -1 from frame 2 to frame 26, which should leave the player at
            // the enemy's x of -4.
            run.Play(25, "2-26:Horizontal=-1");
            Assert.InRange(player.transform.position.x, -4.2f, -3.8f);

            // 0.1 s after a jump at 6 m/s; a second jump in the air would lift it 0.24 higher.
            run.Play(10, "31:Space", "34:Space");
            // The window is narrower than the 0.24 a second jump would add, so the Space at frame
            // 34 must change nothing.
            Assert.InRange(player.transform.position.y, 1.45f, 1.65f);

            Gun gun = player.GetComponentInChildren<Gun>();
            Sword sword = player.GetComponentInChildren<Sword>();
            // Each Tab switches the armed weapon; the second press brings back the gun that the
            // shooting below needs.
            run.Play(3, "37:Tab");
            Assert.True(sword.Armed && !gun.Armed);
            run.Play(3, "40:Tab");
            Assert.True(gun.Armed && !sword.Armed);

            // Mouse0 is held from frame 101 to frame 111, and the remaining frames give the shots
            // time to arrive.
            run.Play(80, "101-111:Mouse0");
            Assert.True(enemy.health < 100, "enemy health " + enemy.health);
            // Health may fall only in whole steps of 25, so a partial hit fails the test.
            Assert.Equal(0, (100 - enemy.health) % 25);
        }

        [Fact]
        public void BulletsThroughAnEnemysDetectorAreNotTakenForAFighter()
        {
            SceneRunner run = PlayerAlone();
            Transform player = SceneRunner.Find<Transform>("Player");
            // Faces the player, so the shots pass through the detector in front of it to its body.
            Enemy enemy = PlaceEnemy(run, EnemyTypes.Common, new Vector3(0.4f, 0, 8), player);
            run.Play(40, "3-13:Mouse0");
            Assert.True(enemy.health < 100, "enemy health " + enemy.health);
            // The shots hurt the body, yet detectedFlag stays false, so the bullets crossing the
            // detector were not counted as a fighter.
            Assert.False(enemy.GetComponentInChildren<Detector>().detectedFlag);
        }

        [Fact]
        public void SlashKnocksAnEnemyBackOncePerSlash()
        {
            SceneRunner run = PlayerAlone();
            // At z 2.2 the enemy stands close in front of the player, within the sword's reach.
            Enemy enemy = PlaceEnemy(run, EnemyTypes.Common, new Vector3(0, 0, 2.2f));
            // The player starts with the gun, so one Tab at frame 2 arms the sword before the
            // slash.
            run.Play(5, "2:Tab");
            float before = enemy.transform.position.z;
            run.Play(30, "7:Mouse0");
            // Exactly 75 means a single hit, even though the slash plays out over several frames.
            Assert.Equal(75, enemy.health);
            // The z rises by more than 0.3, so the knockback pushed the enemy away from the player
            // along +z.
            Assert.True(enemy.transform.position.z > before + 0.3f, "knocked from " + before + " to " + enemy.transform.position.z);
        }

        [Fact]
        public void MeleeBlowsAndFireballsCostHealthWithKnockbackAndStunAndTheBarFollows()
        {
            SceneRunner run = PlayerAlone();
            PlayerController player = SceneRunner.Find<PlayerController>("Player");
            // At z 2.6 the heavy stands beyond its own hurt box, so over 60 frames it must neither
            // hit nor swing.
            Enemy heavy = PlaceEnemy(run, EnemyTypes.Heavy, new Vector3(0, 0, 2.6f), player.transform, 60, new Vector2(3, 6));
            run.Play(60);
            Assert.Equal(300, player.health);
            Assert.False(heavy.melee.GetHurtBox.attack, "no swing at a player beyond the hurt box");
            // The parent root is destroyed so that the heavy cannot take part in what follows.
            Object.Destroy(heavy.transform.parent.gameObject);

            // An enemy that walks up to the still player stops where its blow lands.
            Enemy brute = PlaceEnemy(run, EnemyTypes.Common, new Vector3(0, 0, 6), player.transform, 20, new Vector2(2, 2));
            // Movement is turned back on only after PlaceEnemy's single started frame.
            brute.canMove = true;
            // The loop stops in the first frame that health changes, so the next check sees only
            // one blow; 200 frames is the cap.
            for (int i = 0; i < 200 && player.health == 300; i++) run.Play(1);
            Assert.Equal(280, player.health);
            Assert.True(GameObject.Find("Stunned") != null, "stunned while the blow lasts");
            run.Play(10);
            // The player ends behind its start at z < -0.3, pushed away from the enemy that came
            // from +z.
            Assert.True(player.transform.position.z < -0.3f, "knocked back to " + player.transform.position.z);
            Object.Destroy(brute.transform.parent.gameObject);
            run.Play(60);
            // After 60 more frames with the brute gone, the slider shows the 280 left after the
            // blow, and the stun is over.
            Assert.Equal(280, (int)SceneRunner.Find<Slider>("PlayerHealth").value);
            Assert.Null(GameObject.Find("Stunned"));

            // The wizard stands 6 ahead of the player and 1 below it, wherever the knockback has
            // left the player.
            PlaceEnemy(run, EnemyTypes.Wizard, player.transform.position + new Vector3(0, -1, 6), player.transform, 15, new Vector2(1, 1));
            run.Play(150);
            // 265 is 280 less exactly one 15-point hit over the 150 frames.
            Assert.Equal(265, player.health);
        }

        [Fact]
        public void PlayerDeathReloadsTheGameScene()
        {
            SceneRunner run = PlayerAlone();
            SceneRunner.Find<PlayerController>("Player").health = 0;
            run.Play(2);
            // The bracketed number is the frame in which the load is logged, as in the GameMaster
            // key test.
            Assert.Contains("[2] Loading scene 1 gameSceneBP", run.Log);
        }

        [Fact]
        public void RoundsSpawnEnemiesAdvanceWavesAndRoundsAndHealBetweenRounds()
        {
            SceneRunner run = new SceneRunner("gameSceneBP");
            SceneRunner.Find<Companion>("Companion").enabled = false;
            PlayerController player = SceneRunner.Find<PlayerController>("Player");
            Text banner = SceneRunner.Find<Text>("RoundText");
            run.Play(2);
            Assert.Equal("ROUND 1 - WAVE 1", banner.text);
            System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();
            int frames = 0, healedTo = 0;
            // The 6000-frame cap makes a stuck round end the loop, so the assertions fail instead
            // of the test hanging.
            while (banner.text != "ROUND 2 - WAVE 1" && frames < 6000)
            {
                foreach (Enemy enemy in Object.FindObjectsOfType<Enemy>())
                {
                    // Each enemy's parent must be named after its type.
                    Assert.Equal(enemy.EnemyType.ToString(), enemy.transform.parent.name);
                    // Only enemies still alive are set to 0, so those already dying are left to
                    // finish.
                    if (enemy.health > 0) enemy.health = 0;
                }
                // seen.Add is true only the first time a text appears. Health is 100 before every
                // frame, so the 150 read here was reached in the frame that raised the
                // round-complete banner.
                if (seen.Add(banner.text) && banner.text == "ROUND - 1COMPLETED!") healedTo = player.health;
                // Health is set back to 100 each frame, so the heal between rounds shows up as a
                // rise from a known value.
                player.health = 100;
                run.Play(1);
                frames++;
            }
            Assert.Contains("ROUND 1 - WAVE 3", seen);
            Assert.Contains("WAVE COMPLETED!", seen);
            Assert.Contains("NEXT WAVE IN: 3", seen);
            Assert.Contains("ROUND - 1COMPLETED!", seen);
            Assert.Contains("NEXT ROUND IN: 1", seen);
            Assert.Equal("ROUND 2 - WAVE 1", banner.text);
            Assert.Equal(150, healedTo);
        }

        [Fact]
        public void SlainEnemiesTurnDeadLeaveACloudAndAreDestroyed()
        {
            SceneRunner run = PlayerAlone();
            CompanionView view = SceneRunner.Find<Companion>("Companion").GetComponentInChildren<CompanionView>();
            Enemy enemy = PlaceEnemy(run, EnemyTypes.Heavy, new Vector3(0, 0, 10));
            // One more lives behind the companion's view, so the view's lists are not simply cleared.
            PlaceEnemy(run, EnemyTypes.Common, new Vector3(0, 0, -10));
            run.Play(1);
            // The enemy ahead is picked as Closest, not the one behind, after one frame.
            Assert.Same(enemy, view.Closest);
            enemy.health = 0;
            run.Play(2);
            // Two frames after its health reaches 0, the enemy is on the dead layer and is no
            // longer Closest.
            Assert.Equal(LayerMask.NameToLayer("Enemy_DEAD"), enemy.gameObject.layer);
            Assert.Null(view.Closest);
            int clouds = 0;
            // Clouds are counted in every frame they exist, so any cloud at any point makes the
            // sum positive.
            for (int i = 0; i < 160 && enemy != null; i++)
            {
                run.Play(1);
                clouds += Object.FindObjectsOfType<DeathCloud>().Length;
            }
            // Unity's == reports a destroyed object as null, which is how this check sees the
            // destruction.
            Assert.True(enemy == null, "destroyed three seconds after death");
            Assert.True(clouds > 0, "a death cloud was left");
        }

        [Fact]
        public void SpeedBoostKeysStartAndEndABoost()
        {
            SceneRunner run = PlayerAlone();
            // The SpeedBoost is found on the placed enemy's hierarchy; the keys act on it.
            SpeedBoost boost = PlaceEnemy(run, EnemyTypes.Common, new Vector3(0, 0, 10)).GetComponentInChildren<SpeedBoost>();
            run.Play(3, "2:Alpha6");
            // Alpha6 starts a boost, and two frames later Boost is between 9 and 10.
            Assert.InRange(boost.Boost, 9f, 10f);
            run.Play(2, "5:Alpha5");
            // Alpha5 ends the boost, and Boost is back at exactly 0.
            Assert.Equal(0f, boost.Boost);
            // A boost started while the last one's trail fades keeps its trail whole.
            TrailRenderer trail = boost.GetComponentInChildren<TrailRenderer>();
            // This starts the next boost while the trail of the last one may still be fading.
            run.Play(70, "10:Alpha6");
            Assert.True(trail.enabled);
            Assert.Equal(1f, trail.startWidth);
        }

        [Fact]
        public void EnemiesTargetThePlayerWhenNoCompanionIsInTheScene()
        {
            SceneRunner run = PlayerAlone();
            // Once renamed, GameObject.Find("Companion") no longer finds the companion, although
            // it stays in the scene.
            GameObject.Find("Companion").name = "Away";
            // The enemies stand 3 apart at x 0, 3, 6 and 9, none of them given a target, so each
            // has to pick one itself.
            for (int i = 0; i < 4; i++) PlaceEnemy(run, EnemyTypes.Common, new Vector3(3 * i, 0, 10));
            run.Play(2);
            foreach (Enemy enemy in Object.FindObjectsOfType<Enemy>())
                Assert.Equal(GameObject.Find("Player").transform, enemy.Target);
        }

        [Fact]
        public void NEATSensoryRaysRunFromTheCompanionFarFromTheOrigin()
        {
            SceneRunner run = new SceneRunner("observeSceneNEAT").Play(2);
            pritatia.game.CompanionNEAT neat = SceneRunner.Find<pritatia.game.CompanionNEAT>("CompanionNEAT");
            // Beside its own sweep, a divided one over an odd count of sensors.
            CompanionSensory divided = new GameObject("Divided").AddComponent<CompanionSensory>();
            // The extra sensory is tied to the scene's own CompanionNEAT, so both sensories cast
            // their rays from the same body.
            divided.companion = neat;
            divided.raysParent = new GameObject("DividedRays");
            divided.Initialise(7, true);
            // The move comes after Initialise, so the rays must follow the companion rather than
            // stay where they were set up.
            neat.transform.position = new Vector3(5000, 1, 5000);
            run.Play(2);
            Assert.DoesNotContain("Exception", run.Log);
            LineRenderer[] lines = System.Array.FindAll(Object.FindObjectsOfType<LineRenderer>(), line => line.name.Contains("SensorLine_"));
            Assert.Equal(12, lines.Length);
            // Every ray keeps its full length of 1000 (to one decimal place) even though the
            // companion is 5000 away from the origin on two axes.
            foreach (LineRenderer line in lines) Assert.Equal(1000f, Vector3.Distance(line.positions[0], line.positions[1]), 1);
        }

        [Fact]
        public void GameMasterKeysPauseReloadStepThroughScenesOpenTheMenuAndHideTheUI()
        {
            SceneRunner run = new SceneRunner("gameSceneBP");
            SceneRunner.Find<RoundSystem>("RoundSystem").play = false;
            run.Play(2, "2:P");
            // P toggles Time.timeScale, from 1 to 0 and back with the second press.
            Assert.Equal(0f, Time.timeScale);
            run.Play(2, "4:P");
            Assert.Equal(1f, Time.timeScale);
            run.Play(1, "5:Z");
            // Z toggles the round banner's Text component off and on.
            Assert.False(SceneRunner.Find<Text>("RoundText").enabled);
            run.Play(2, "7:Z");
            Assert.True(SceneRunner.Find<Text>("RoundText").enabled);
            run.Play(2, "8:LeftShift", "8:R");
            // The shifted R reloads the current scene, index 1.
            Assert.Contains("[8] Loading scene 1 gameSceneBP", run.Log);
            run.Play(2, "10:Period");
            // Period steps forward to scene 2 and Comma steps back to scene 1, and Escape leaves
            // for the menu.
            Assert.Contains("[10] Loading scene 2 gameSceneNEAT", run.Log);
            run.Play(2, "12:Comma");
            Assert.Contains("[12] Loading scene 1 gameSceneBP", run.Log);
            run.Play(2, "14:Escape");
            Assert.Contains("[14] Loading scene 0 MenuScene", run.Log);

            // A new SceneRunner replaces run, so its Log holds only the hopfieldGrid run and its
            // frame numbering starts again.
            run = new SceneRunner("hopfieldGrid").Play(2, "2:Period");
            Assert.Contains("[2] Loading scene 0 MenuScene", run.Log);
        }

        [Fact]
        public void MenuCreatesItsUIAndEventSystemAndItsItemsLoadScenesAndLogAddresses()
        {
            SceneRunner run = new SceneRunner("MenuScene").Play(2);
            // The UI is instantiated from a prefab, hence Unity's "(Clone)" suffix.
            Assert.NotNull(GameObject.Find("MenuUI(Clone)"));
            Assert.Single(Object.FindObjectsOfType<EventSystem>());
            // Time is stopped first, so the 1 asserted below can only have come from the menu
            // item's load.
            Time.timeScale = 0f;
            run.Play(3, "3:click=Website", "4:click=gameSceneNEAT");
            Assert.Contains("[3] OpenURL https://example.com/", run.Log);
            // The item clicked at frame 4 is logged as a load at frame 5, while the website's
            // OpenURL is logged in the frame of its click.
            Assert.Contains("[5] Loading scene 2 gameSceneNEAT", run.Log);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void LevelResetReloadsAndCameraSwitchCyclesAndNamesTheActiveCamera()
        {
            SceneRunner run = new SceneRunner("MenuScene").Play(1);
            Assert.Equal("MainCamera", SceneRunner.Find<Text>("CameraName").text);
            // Three NextCamera clicks come back to MainCamera, so the cycle runs through three
            // cameras.
            run.Play(3, "2:click=NextCamera", "3:click=NextCamera", "4:click=NextCamera");
            Assert.Equal("MainCamera", SceneRunner.Find<Text>("CameraName").text);
            Assert.True(GameObject.Find("MainCamera").activeSelf);
            run.Play(1, "5:click=NextCamera");
            Assert.Equal("TopCamera", SceneRunner.Find<Text>("CameraName").text);
            // GameObject.Find does not return inactive objects, so null here means the main camera
            // was deactivated.
            Assert.Null(GameObject.Find("MainCamera"));
            run.Play(2, "6:click=LevelReset");
            // The reset clicked at frame 6 logs the reload at frame 7.
            Assert.Contains("[7] Loading scene 0 MenuScene", run.Log);
        }

        [Fact]
        public void PlaceTargetWithMousePutsTheTargetOnTheFloorClickedThroughEachCamera()
        {
            // 60 degree fields of view: the main camera at (0, 10, -10) pitched 45 degrees down,
            // the top one 20 above the floor's centre, the side one at (-15, 3, 0) facing +x.
            SceneRunner run = new SceneRunner("MenuScene").Play(2, "2:mouse=960,300", "2:Mouse0");
            Vector3 main = GameObject.Find("Target").transform.position;
            // No later step moves the mouse, so each camera's click goes through the same screen
            // point, (960, 300).
            run.Play(2, "3:click=NextCamera", "4:Mouse0");
            Vector3 top = GameObject.Find("Target").transform.position;
            run.Play(2, "5:click=NextCamera", "6:Mouse0");
            Vector3 side = GameObject.Find("Target").transform.position;
            Assert.DoesNotContain("Exception", run.Log);
            // The target lands at the same height, 1.5, through all three cameras.
            foreach (Vector3 target in new[] { main, top, side }) Assert.Equal(1.5f, target.y, 3);
            Assert.Equal(0f, main.x, 3);
            Assert.InRange(main.z, -4.2f, -4.0f);
            Assert.Equal(0f, top.x, 3);
            Assert.Equal(-5.132f, top.z, 3);
            Assert.Equal(-3.309f, side.x, 3);
            Assert.Equal(0f, side.z, 3);
        }

        [Fact]
        public void HopfieldGridLaysOut64CellsAndRecallsTheFirstPattern()
        {
            new SceneRunner("hopfieldGrid").Play(1);
            Grid grid = GameObject.Find("Grid").GetComponent<Grid>();
            // The 64 children form an 8 by 8 grid.
            Assert.Equal(64, grid.transform.childCount);
            // Both test arrays equal b1 of HopfieldTests as -1, 1, -1, 1.
            Assert.Equal(new float[] { -1, 1, -1, 1 }, grid.test2);
            Assert.Equal(new float[] { -1, 1, -1, 1 }, grid.test3);
            Vector3 last = grid.transform.GetChild(63).position;
            // The last cell is 7 steps of 1.25 from the first: -4.375 + 8.75 gives x 4.375, and
            // 4.375 - 8.75 gives y -4.375, so the grid is centred on the origin.
            Assert.Equal(-4.375f + 7 * 1.25f, last.x, 3);
            Assert.Equal(4.375f - 7 * 1.25f, last.y, 3);
        }
    }
}
