/*
 * Tests of the BP companion's jobs (issue 5): gameSceneBP, observeSceneBP, observeSceneBoth and the
 * README's example for the network and fuzzy-logic libraries. Each runs in a temporary working
 * folder holding a copy of the shipped Assets (TempCwd), so nothing is written into the checkout.
 */
using System;
using System.IO;
using pritatia;
using pritatia.BPNetwork;
using pritatia.FuzzyLogic;
using pritatia.game;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BPCompanionTests : TempCwd
    {
        private const string Network = "BPNetwork(2017-23-4_06-49-46).dat";

        [Fact]
        public void GameSceneBP_CompanionAimsFiresCountsRespawnsTestsAndSaves()
        {
            SceneRunner run = new SceneRunner("gameSceneBP").Play(300);
            Companion companion = SceneRunner.Find<Companion>("Companion");
            Assert.Contains("Network file loaded", run.Log);
            // It has turned from its start facing (yaw 0) to the enemy its view finds closest, now
            // ahead (bearing 0.5), and enemyDir reads that bearing; it moved and shot at enemies.
            Vector3 enemy = companion.GetComponentInChildren<CompanionView>().Closest.transform.parent.position;
            Vector3 local = Quaternion.Inverse(companion.transform.rotation) * (enemy - companion.transform.position);
            float bearing = Mathf.Atan2(local.z, local.x) * Mathf.Rad2Deg / 180f;
            Assert.InRange(bearing, 0.45f, 0.55f);
            Assert.InRange(companion.enemyDir, bearing - 0.05f, bearing + 0.05f);
            Assert.NotEqual(0f, companion.transform.eulerAngles.y);
            Assert.NotEqual(new Vector3(3, 1, 0), companion.transform.position);
            // Which enemies come, and so when the first falls, is random: fight on until one does.
            pritatia.NEAT.CompanionData data = companion.Data;
            while (data.CommonKilled + data.HeavyKilled + data.WizardKilled == 0 && Time.frameCount < 3000) run.Play(10);
            Assert.True(data.Hits > 0 && data.Misses > 0 && data.DamageDealt > 0 && data.CommonKilled + data.HeavyKilled + data.WizardKilled > 0);

            companion.health = 0;
            int next = Time.frameCount + 1;
            run.Play(1, next + ":T", next + ":LeftShift", next + ":S");
            Assert.Equal(300, companion.health);
            Assert.InRange(Vector3.Distance(new Vector3(3, 1, 0), companion.transform.position), 0f, 0.5f);
            Assert.Contains("Pattern with input -1 has yielded an activation of: 1 for output node: 1", run.Log);
            Assert.Contains("Network Saved", run.Log);
            Assert.Single(Directory.GetFiles(".", "BPNetwork(*).dat"));
        }

        [Fact]
        public void ObserveSceneBP_DeathWritesAnalyticsResetsAndAverages()
        {
            SceneRunner run = new SceneRunner("observeSceneBP").Play(100);
            Companion companion = SceneRunner.Find<Companion>("Companion");
            companion.maxResets = 1;
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Enemy>());
            companion.health = 0;
            run.Play(1);
            Assert.Equal(300, companion.health);
            Assert.Equal(new Vector3(0, 1, 0), companion.transform.position);
            Assert.Contains("[101] Time Alive: ", run.Log);
            run.Play(1);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Enemy>());

            companion.health = 0;
            run.Play(1);
            string file = File.ReadAllText(Directory.GetFiles("Assets/BPAnalytics", "BPCompanion(*).txt")[0]);
            Assert.StartsWith("BP companion playing BPNetwork(2017-23-4_06-49-46).dat" + Environment.NewLine + "Time Alive: ", file);
            Assert.Contains("Organism Averages over 1 iterations", file);
        }

        [Fact]
        public void ObserveSceneBoth_BothCompanionsFight()
        {
            SceneRunner run = new SceneRunner("observeSceneBoth");
            Companion bp = SceneRunner.Find<Companion>("Companion");
            pritatia.game.CompanionNEAT neat = SceneRunner.Find<pritatia.game.CompanionNEAT>("CompanionNEAT");
            for (int i = 0; i < 40 && (bp.Data == null || neat.Data == null || bp.Data.Hits == 0 || neat.Data.Hits == 0); i++) run.Play(50);
            Assert.Contains("Network file loaded", run.Log);
            Assert.True(bp.Data.Hits > 0 && neat.Data.Hits > 0);
        }

        [Fact]
        public void Example_SavedNetworkLoadsAndAnswersAndFuzzyAims()
        {
            // Training the network to completion takes minutes (README.md); this takes the
            // example's calls from the save on, on the shipped network that training saved.
            StringWriter log = new StringWriter();
            Engine.output = log;
            BPNetwork shipped = new BPNetwork(false);
            shipped.LoadNetworkFromFile("Assets/StreamingAssets/" + Network);
            shipped.SaveNetworkToFile();
            BPNetwork loaded = new BPNetwork(false);
            loaded.LoadNetworkFromFile(Path.GetFileName(Directory.GetFiles(".", "BPNetwork(*).dat")[0]));
            foreach (Pattern pattern in new PatternManager().FinalPatterns3)
                Assert.Equal(pattern.Outputs, loaded.PresentPattern(new Pattern(pattern.Input)));
            loaded.SpecificTest(1.5f);
            Assert.Contains("WARNING: Incorrect pattern with value: 1.5", log.ToString());

            FuzzyLogicSystem fuzzy = new FuzzyLogicSystem();
            Assert.Equal(0f, fuzzy.Output(0f, 0f));
            Assert.InRange(fuzzy.Output(-25f, -30f), -15f, -1f);
            Assert.InRange(fuzzy.Output(40f, 80f), 1f, 15f);
        }

        [Fact]
        public void RotationClamp_WrapsBelowMinusThresholdToo()
        {
            Assert.Equal(170f, Conversions.RotationClamp(-190f, 180));
        }
    }
}
