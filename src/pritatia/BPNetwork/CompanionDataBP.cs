/*
 * Gathers per-run statistics for a Companion and turns them into log reports. Each Reset reads the
 * companion and round system into the inherited fields, logs and stores a one-line summary, and
 * snapshots the values into previousData. It then lets the base class zero everything and restart
 * the round system. PrintBPAverages averages those snapshots into one report, so it has nothing to
 * show until Reset has run at least once.
 */
using System.Collections.Generic;
using UnityEngine;
using pritatia.game;
using pritatia.NEAT;

namespace pritatia.BPNetwork
{
    public class CompanionDataBP : CompanionData
    {
        /// <summary>
        /// Separate from the base class's private companion field, which these constructors never
        /// set; GatherAnalytics and CalculateHealthData read this one.
        /// </summary>
        private Companion companion;
        BPAnalytics analytics;
        /// <summary>
        /// Running sum of timeAlive across every Reset; no code here or in the base Reset clears
        /// it.
        /// </summary>
        float totalTime;
        /// <summary>
        /// Snapshots taken at each Reset. This list is separate from the base class's private list
        /// of the same name, and PrintBPAverages reads only this one.
        /// </summary>
        private List<CompanionDataBP> previousData = new List<CompanionDataBP>();

        public CompanionDataBP()
        {

        }

        public CompanionDataBP(Companion _companion, RoundSystem _system, BPAnalytics _analytics)
        {
            companion = _companion;
            system = _system;
            analytics = _analytics;
            printAverages = true;
        }

        /// <summary>
        /// Copy Constructor - used for averages.
        /// </summary>
        /// <param name="_data"></param>
        public CompanionDataBP(CompanionDataBP _data)
        {
            // Copies only the fifteen statistics PrintBPAverages reads. The snapshot's companion
            // and analytics stay null, and its hit, miss and died values stay at their defaults.
            timeAlive = _data.timeAlive;
            LOFtime = _data.LOFtime;
            deadlockedTime = _data.deadlockedTime;
            averageWaveTime = _data.averageWaveTime;
            averageRoundTime = _data.averageRoundTime;
            bestWaveTime = _data.bestWaveTime;
            bestRoundTime = _data.bestRoundTime;
            accuracy = _data.accuracy;
            damageDealt = _data.damageDealt;
            damageTaken = _data.damageTaken;
            rounds = _data.rounds;
            waves = _data.waves;
            commonKilled = _data.commonKilled;
            heavyKilled = _data.heavyKilled;
            wizardKilled = _data.wizardKilled;
        }

        public override void Reset(bool disableRS = false)
        {
            // Must run before the snapshot and before base.Reset, which zeroes every statistic; in
            // any other order zeros would be stored and averaged.
            GatherAnalytics();

            // this is to average
            previousData.Add(new CompanionDataBP(this));

            // Always passes false, so the disableRS argument has no effect and the base never sets
            // system.play to false from this call.
            base.Reset(false); // normal stuff //
        }

        private void GatherAnalytics()
        {         
            // The three steps fill separate fields, so their order is free. CalculateHealthData
            // here is this class's own version, which sets damageTaken but not died.
            CalculateRoundSystemData();
            CalculateAccuracyData();
            CalculateHealthData();
            // LOFtime is never set in this class, so its snapshots hold 0; deadlockedTime holds
            // only what callers assign through DeadlockedTime.
            timeAlive = companion.TimeAlive;

            totalTime += timeAlive;

            // This local string shadows the analytics field, which is why the store below uses
            // this.analytics.
            string analytics = "Time Alive: " + timeAlive + " Damage Dealt: " + damageDealt +
            " Enemies Killed: " + "Common: " + commonKilled + " Heavy: " + heavyKilled +
             " Wizard:  " + wizardKilled + " Acurracy: " + accuracy + "% Waves: "
            + waves + " Rounds: " + rounds + System.Environment.NewLine;

            if(waves > 0)
            {
                // Divides total time alive, not the per-wave timers, by the wave count: 120 s over
                // 4 waves prints 30. The guard keeps the divisor non-zero, and a round does the
                // same, so 120 s over 2 rounds prints 60.
                analytics += " Average Wave Time: " + timeAlive / waves + " Best Wave Time: " + bestWaveTime;
            }

            if (rounds > 0)
            {
                analytics += " Average Round Time: " + timeAlive / rounds + "Best Round Time: " + bestRoundTime;
            }

            analytics += System.Environment.NewLine;

            Debug.Log(analytics);
            if (this.analytics != null) { this.analytics.Add(analytics); }
        }

        public void PrintBPAverages()
        {
            // With no snapshots every average would divide by zero, so the method logs and returns
            // without adding a report.
            if (previousData.Count == 0)
            {
                Debug.Log("No previous Data to average...");
                return;
            }

            float avgTimeAlive = 0f;
            float avgLOFTime = 0f;
            float avgDeadLockedTime = 0f;
            float avgWaveTime = 0f;
            float avgRoundTime = 0f;
            float avgBestWaveTime = 0f;
            float avgBestRoundTime = 0f;
            float avgAccuracy = 0f;
            float avgDamageDealt = 0f;
            float avgDamageTaken = 0f;
            float avgCommonKills = 0f;
            float avgHeavyKills = 0f;
            float avgWizardKills = 0f;
            float avgRounds = 0f;
            float avgWaves = 0f;
            int updatedCountRound = 0;
            int updatedCountWave = 0;

            foreach (CompanionDataBP data in previousData)
            {
                avgTimeAlive += data.timeAlive;
                avgLOFTime += data.LOFtime;
                avgDeadLockedTime += data.deadlockedTime;
                avgWaveTime += data.averageWaveTime;
                avgRoundTime += data.averageRoundTime;
                avgBestWaveTime += data.bestWaveTime;
                avgBestRoundTime += data.bestRoundTime;
                avgAccuracy += data.accuracy;
                avgDamageDealt += data.damageDealt;
                avgDamageTaken += data.damageTaken;
                avgCommonKills += data.commonKilled;
                avgHeavyKills += data.heavyKilled;
                avgWizardKills += data.wizardKilled;
                avgRounds += data.rounds;
                avgWaves += data.waves;

                // Counts the snapshots that had any rounds or waves; the wave and round time
                // averages divide by these counts rather than by the snapshot total.
                if(data.rounds > 0)
                {
                    updatedCountRound++;
                }

                if (data.waves > 0)
                {
                    updatedCountWave++;
                }
            }

            int count = previousData.Count;

            avgTimeAlive /= previousData.Count;
            avgLOFTime /= previousData.Count;
            avgDeadLockedTime /= previousData.Count;
            avgAccuracy /= previousData.Count;
            avgDamageDealt /= previousData.Count;
            avgDamageTaken /= previousData.Count;
            avgCommonKills /= previousData.Count;
            avgHeavyKills /= previousData.Count;
            avgWizardKills /= previousData.Count;
            avgRounds /= previousData.Count;
            avgWaves /= previousData.Count;

            // Runs with no waves store 0 wave times, so they add nothing to the sum and are also
            // left out of the divisor. For example, wave averages of 10, 0 and 20 give 30 / 2 =
            // 15, not 10.
            if(updatedCountWave > 0) // dont want to divide by zero, why I do it this way //
            {
                avgWaveTime /= updatedCountWave;
                avgBestWaveTime /= updatedCountWave;
            }
            else
            {
                avgWaveTime = 0;
                avgBestWaveTime = 0;
            }

            if (updatedCountRound > 0) // dont want to divide by zero, why I do it this way //
            {
                avgRoundTime /= updatedCountRound;
                avgBestRoundTime /= updatedCountRound;
            }
            else
            {
                avgRoundTime = 0;
                avgBestRoundTime = 0;
            }

            // Sum of the per-type averages, which equals the average of each run's total kills.
            float totalKills = avgCommonKills + avgHeavyKills + avgWizardKills;

            analytics.Add("Organism Averages over " + previousData.Count + " iterations: " + System.Environment.NewLine +
            "Average Time Alive: " + avgTimeAlive + System.Environment.NewLine +
            "Average LOF Time: " + avgLOFTime + System.Environment.NewLine +
            "Average Deadlocked Time: " + avgDeadLockedTime + System.Environment.NewLine +
            "Average Wave Time: " + avgWaveTime + System.Environment.NewLine +
            "Average Round Time: " + avgRoundTime + System.Environment.NewLine +
            "Average Best Wave Time: " + avgBestWaveTime + System.Environment.NewLine +
            "Average Best Round Time: " + avgBestRoundTime + System.Environment.NewLine +
            "Average Accuracy: " + avgAccuracy + System.Environment.NewLine +
            "Average Damage Dealt: " + avgDamageDealt + System.Environment.NewLine +
            "Average Damage Taken: " + avgDamageTaken + System.Environment.NewLine +
            "Average Common Kills: " + avgCommonKills + System.Environment.NewLine +
            "Average Heavy  Kills: " + avgHeavyKills + System.Environment.NewLine +
            "Average Wizard Kills: " + avgWizardKills + System.Environment.NewLine +
            "Average Total Kills: " + totalKills + System.Environment.NewLine +
            "Average Rounds Completed: " + avgRounds + System.Environment.NewLine +
            "Average Waves Completed: " + avgWaves + System.Environment.NewLine
            );
        }

        private void CalculateHealthData()
        {
            // Sets only damageTaken, as maximum minus current health: 100 max with 35 left gives
            // 65.
            damageTaken = companion.MaxHealth - companion.Health;
        }
    }

}
