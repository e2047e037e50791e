/*
 * Tests of the NEAT companion's jobs through the scenes as the player program builds them: single
 * training, group training (also when Epoch resizes the population) and a shipped brain played in
 * observeSceneNEAT, with its round statistics; then the weight mutation that every offspring rests
 * on. Files are written under a fresh temporary folder (TempCwd).
 */
using System;
using System.IO;
using System.Linq;
using pritatia.game;
using pritatia.NEAT;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor below runs before every test.
    /// </summary>
    public class NEATCompanionTests : TempCwd
    {
        public NEATCompanionTests()
        {
            // organismName is a static field, so a value left by one test would reach the next; it
            // is cleared before each.
            ProjectGlobals.organismName = null;
        }

        private string[] Files(string folder, string pattern)
        {
            // An absent folder gives an empty array, so Single fails on the count instead of
            // throwing DirectoryNotFoundException.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern) : new string[0];
        }

        [Fact]
        public void SingleTrainingScoresEachOrganismThenBreedsAndSaves()
        {
            // N is pressed at frame 10, the last of the ten frames.
            SceneRunner run = new SceneRunner("trainingSceneNEAT(single)").Play(10, "10:N");
            Assert.Contains("Species org count: 20", run.Log);
            Assert.Contains("Overall Fitness of Organism: 0 is", run.Log);
            Assert.Equal(2, SceneRunner.Find<TrainingDrill>("TrainingDrill").GetComponentsInChildren<Enemy>().Count(e => e.health == 25));

            run.Play(5);
            // Five frames after the N, the display shows organism 1, so N moved on from organism
            // 0.
            Assert.StartsWith("Generation: 0\nOrganism: 1\nFitness: ", SceneRunner.Find<UnityEngine.UI.Text>("CurOrganismText").text);
            // Each of the 19 presses is set from Time.frameCount so that it lands in the Play call
            // that plays it, taking organisms 1 to 19 through and finishing the 20-organism
            // generation.
            for (int i = 0; i < 19; i++) run.Play(2, (Time.frameCount + 2) + ":N");
            Assert.Contains("GEN: 0 Highest Fit: ", run.Log);
            Assert.Contains("Generation: 1New population size: 20", run.Log);

            // Single fails if the session wrote no analytics file or more than one.
            string analytics = File.ReadAllText(Files("Assets/NEATAnalytics", "Session 28_3 Analytics*.txt").Single());
            Assert.Contains("Generation: 0 Organism: 19 ---", analytics);
            Assert.Contains("Generation: 0 over.", analytics);
            // Generation 0 leaves exactly one organism file and one population file.
            Assert.Single(Files("Assets/StreamingAssets", "Gen 0*.organism"));
            Assert.Single(Files("Assets/StreamingAssets", "Gen 0*.population"));
        }

        [Fact]
        public void LeavingGroupTrainingLeavesTheNextGameSceneItsRounds()
        {
            SceneRunner run = new SceneRunner("trainingSceneNEAT(group)(Async)").Play(2, "2:Escape");
            // Still set, it would keep the next RoundSystem from finding its spawners for ever.
            Assert.False(Global.GroupTraining);
            // The menu item is clicked at frame 4; 150 frames give the new RoundSystem time to
            // start its first wave.
            run.Play(150, "4:click=gameSceneNEAT");
            Assert.Equal("ROUND 1 - WAVE 1", SceneRunner.Find<UnityEngine.UI.Text>("RoundText").text);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Enemy>());
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void GroupTrainingHandsOutOrganismsAsCompanionsDie()
        {
            SceneRunner run = new SceneRunner("trainingSceneNEAT(group)(Async)").Play(5);
            CompanionNEAT[] companions = UnityEngine.Object.FindObjectsOfType<CompanionNEAT>();
            Assert.Equal(4, companions.Length);

            // Killing all four companions frees them, and the next four organisms take their
            // places.
            foreach (CompanionNEAT companion in companions) companion.health = 0;
            run.Play(2);
            Assert.Contains("Organisms Evaluated: 4/20", SceneRunner.Find<UnityEngine.UI.Text>("GroupTrainingText").text);
            // Twenty organisms across four companions take five batches, so four more are needed
            // after the first; 10 rounds is only a cap.
            for (int i = 0; i < 10 && !run.Log.Contains("GEN: 0"); i++)
            {
                foreach (CompanionNEAT companion in companions) companion.health = 0;
                run.Play(2);
            }
            Assert.Contains("Overall Fitness of Organism: 19 is", run.Log);
            Assert.Contains("GEN: 0 Highest Fitness: ", run.Log);
            run.Play(1);
            // One further frame is enough for the display to move on to generation 1.
            Assert.StartsWith("Generation: 1\n", SceneRunner.Find<UnityEngine.UI.Text>("GroupTrainingText").text);
            Assert.Single(Files("Assets/StreamingAssets", "Gen 0*.organism"));
            Assert.Single(Files("Assets/StreamingAssets", "Gen 0*.population"));

            // The training time is written to the log and to the session's analytics file only on
            // quitting.
            Engine.Quit();
            Assert.Contains("Group Training time: ", run.Log);
            Assert.Contains("Group Training time: ", File.ReadAllText(Files("Assets/NEATAnalytics", "Session 34 Analytics*.txt").Single()));
        }

        [Fact]
        public void ObservedBrainFightsAndIsScoredAtEachDeath()
        {
            SceneRunner run = new SceneRunner("observeSceneNEAT");
            CompanionNEAT companion = SceneRunner.Find<CompanionNEAT>("CompanionNEAT");
            // Data can be null in the first frames, so it is checked before Hits; the loop waits
            // up to 1500 frames for four hits.
            for (int i = 0; i < 1500 && (companion.Data == null || companion.Data.Hits < 4); i++) run.Play(1);
            Assert.True(companion.Data.DamageDealt > 0);
            // Its shots hit, so it fired in its line of fire: some frames of that, 0.02 s each.
            Assert.True(companion.LOFtime >= 0.1f, "LOF time " + companion.LOFtime);
            // Alpha1 logs the current fitness without ending the run.
            run.Play(2, (Time.frameCount + 1) + ":Alpha1");
            Assert.Contains("Current Fitness: ", run.Log);

            // A death scores organism 0 and resets timeAlive to 0 within one frame.
            companion.health = 0;
            run.Play(1);
            Assert.Contains("Overall Fitness of Organism: 0 is", run.Log);
            Assert.Equal(0f, companion.timeAlive);
            // Quitting writes the organism analysis file, named after the brain.
            Engine.Quit();
            string analytics = File.ReadAllText(Files("Assets/NEATAnalytics/Organism Analysis", Player.ScenesNEAT.Brain + "_Analytics*.txt").Single());
            Assert.Contains("Generation: 0 Organism: 0 ---", analytics);
            Assert.Contains("Organism Averages over 1 iterations", analytics);
        }

        [Fact]
        public void RoundStatisticsTakeOnlyClearedWavesAndFinishedRounds()
        {
            SceneRunner run = new SceneRunner("observeSceneNEAT").Play(60);
            RoundSystem.Wave first = UnityEngine.Object.FindObjectOfType<RoundSystem>().CurrentRound.CurrentWave;
            // Every enemy of the first wave is marked as slain without any fight, so the wave
            // clears on the next frames.
            for (int i = 0; i < first.Slain.Length; i++) first.Slain[i] = true;
            run.Play(2);

            CompanionData data = SceneRunner.Find<CompanionNEAT>("CompanionNEAT").Data;
            // Waves counts only the cleared first wave, and Rounds stays 0 while round 1 goes on.
            data.Evaluate();
            Assert.Equal(1, data.Waves);
            Assert.Equal(0, data.Rounds);
            // Neither the later waves, not yet reached, nor round 1, still going, have a time yet.
            Assert.Equal(first.Timer, data.BestWaveTime);
            Assert.Equal(0f, data.BestRoundTime);
        }

        [Fact]
        public void GroupTrainingGoesOnWhenEpochResizesThePopulation()
        {
            // Four organisms breed 2 (fewer than the companions) or 4 (one each, not
            // Global.PopulationSize) in async mode, and 5 in lockstep mode; with DropOffAge -5
            // Epoch takes the population as stagnant and breeds Global.PopulationSize.
            try
            {
                // Each row holds the async flag, the value given to Global.PopulationSize, and the
                // expected evaluated and total counts of generation 1.
                foreach (int[] c in new[] { new[] { 1, 2, 0, 2 }, new[] { 1, 20, 0, 4 }, new[] { 0, 5, 1, 5 } })
                {
                    SceneRunner run = new SceneRunner("trainingSceneNEAT(group)(Async)");
                    TrainCompanionGroup group = UnityEngine.Object.FindObjectOfType<TrainCompanionGroup>();
                    group.asyncTraining = c[0] == 1;
                    // overridePopCount is set before the first frame, so the first generation has
                    // four organisms.
                    group.overridePopCount = 4;
                    run.Play(1);
                    // These are set after the first frame, so they reach only Epoch's breeding and
                    // not the first population.
                    Global.PopulationSize = c[1];
                    Global.DropOffAge = c[1] == 20 ? 2 : -5;
                    foreach (CompanionNEAT companion in UnityEngine.Object.FindObjectsOfType<CompanionNEAT>()) companion.health = 0;
                    run.Play(4);
                    Assert.DoesNotContain("Exception", run.Log);
                    // New organisms play from the first frame; in lockstep the fifth, with no
                    // companion, is passed over.
                    Assert.StartsWith("Generation: 1\n", SceneRunner.Find<UnityEngine.UI.Text>("GroupTrainingText").text);
                    Assert.Contains("Organisms Evaluated: " + c[2] + "/" + c[3], SceneRunner.Find<UnityEngine.UI.Text>("GroupTrainingText").text);
                }
            }
            finally
            {
                // PopulationSize and DropOffAge are statics, so they are reset even when an
                // assertion fails.
                Global.Initialise();
            }
        }

        [Fact]
        public void SlainEnemiesLeaveTheCompanionsSensoryListAsTheyDie()
        {
            SceneRunner run = new SceneRunner("observeSceneNEAT");
            CompanionSensory sensory = UnityEngine.Object.FindObjectOfType<CompanionSensory>();
            // Up to 200 frames, in steps of 10, are played until the sensory tracks an enemy.
            for (int i = 0; i < 20 && sensory.EnemyTransforms.Count == 0; i++) run.Play(10);
            Transform tracked = sensory.EnemyTransforms[0];
            tracked.GetComponentInChildren<Enemy>().health = 0;
            run.Play(3);
            // Unity's null check shows the dying enemy still exists, so the list must drop it
            // before it is destroyed.
            Assert.True(tracked != null, "still in the scene, dying");
            Assert.DoesNotContain(tracked, sensory.EnemyTransforms);
        }

        [Fact]
        public void GaussianMutationChangesOffspringWeights()
        {
            // Global is reset because other tests change its statics, and the mutation power below
            // is read from it.
            Global.Initialise();
            Genome genome = new Genome(3, 2, 0, GenomeType.NoHidden);
            // ToArray copies the weights now, so the mutation cannot alter this record.
            float[] before = genome.Genes.Select(g => g.GeneLink.Weight).ToArray();
            // One call may keep every weight when its draws land below both thresholds.
            for (int i = 0; i < 5; i++)
                genome.MutateWeights(Global.WeightMutationPower, 1f, Mutator.Gaussian);
            // xUnit compares the arrays element by element, so a single changed weight is enough
            // to pass.
            Assert.NotEqual(before, genome.Genes.Select(g => g.GeneLink.Weight).ToArray());
        }
    }
}
