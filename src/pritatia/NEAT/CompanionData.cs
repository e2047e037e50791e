/*
 * Collects one companion's statistics for a run and turns them into an integer fitness score, with
 * text reports for an NEATanalytics store. Evaluate reads time values from the companion and
 * derives round, wave, accuracy and health figures. CalculateFitness then scores them and can also
 * log and snapshot the result. PrintAverages averages those snapshots, and Reset zeroes every
 * statistic and resets the shared RoundSystem before the next run. Subclasses reuse the protected
 * fields and the round and accuracy helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using pritatia.game;

namespace pritatia.NEAT
{
    public class CompanionData
    {
        protected float timeAlive;
        protected float LOFtime;
        protected float deadlockedTime;

        protected float averageWaveTime;
        protected float averageRoundTime;
        protected float bestWaveTime;
        protected float bestRoundTime;

        /// <summary>
        /// Shot counts set from outside through Hits and Misses; CalculateAccuracyData turns them
        /// into accuracy.
        /// </summary>
        protected int misses;
        protected int hits;
        /// <summary>
        /// Whole-number percentage from 0 to 100, truncated by integer division.
        /// </summary>
        protected int accuracy;
        protected int damageDealt;
        protected int damageTaken;
        /// <summary>
        /// Like approval and disapproval below, this is zeroed by Reset and exposed by a property
        /// but never enters the fitness.
        /// </summary>
        protected int damageToPlayer;

        /// <summary>
        /// Completed rounds (one fewer than the round system's list holds) and waves passed, both
        /// filled by CalculateRoundSystemData.
        /// </summary>
        protected int rounds;
        protected int waves;

        protected int approval;
        protected int disapproval;

        protected bool died;
        protected int commonKilled;
        protected int heavyKilled;
        protected int wizardKilled;

        /// <summary>
        /// Private, so subclasses keep their own companion reference. Only the constructor taking a
        /// CompanionNEAT sets it, and Evaluate and CalculateHealthData read it.
        /// </summary>
        private CompanionNEAT companion;
        /// <summary>
        /// Shared with subclasses; Reset and CalculateRoundSystemData both need it to be non-null.
        /// </summary>
        protected RoundSystem system;

        /// <summary>
        /// Filled by CalculateFitness only when printAverages is true and an analytics store was
        /// passed; PrintAverages reads it.
        /// </summary>
        private List<CompanionData> previousData = new List<CompanionData>();
        public bool printAverages;

        public CompanionData() { }

        public CompanionData(CompanionNEAT _companion, RoundSystem _system, bool _printAverages = false)
        {
            companion = _companion;
            system = _system;
            printAverages = _printAverages;
            // Stores the start time in seconds since the game began, but Reset zeroes it and
            // Evaluate replaces it with the companion's value.
            timeAlive = Time.time;
        }

        /// <summary>
        /// Copy Constructor - used for averages.
        /// </summary>
        /// <param name="_data"></param>
        public CompanionData(CompanionData _data)
        {
            // Copies only the fifteen statistics PrintAverages reads. The snapshot keeps null
            // companion and system references, so it serves only as a stored record, not as
            // something to Evaluate or Reset.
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

        public void PrintAverages(NEATanalytics _analytics)
        {
            // Without snapshots every average would divide by zero, so the method logs and returns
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
            int updatedCountWave = 0;
            int updatedCountRound = 0;

            foreach (CompanionData data in previousData)
            {
                avgTimeAlive += data.timeAlive;
                avgLOFTime += data.LOFtime;
                avgDeadLockedTime += data.deadlockedTime;
                avgWaveTime += data.averageWaveTime;
                avgBestWaveTime += data.bestWaveTime;
                avgAccuracy += data.accuracy;
                avgDamageDealt += data.damageDealt;
                avgDamageTaken += data.damageTaken;
                avgCommonKills += data.commonKilled;
                avgHeavyKills += data.heavyKilled;
                avgWizardKills += data.wizardKilled;
                avgRounds += data.rounds;
                avgWaves += data.waves;

                // Counts the runs with at least one round or wave; the time averages below divide
                // by these counts rather than by the number of runs, so round times are summed
                // only for the runs counted.
                if(data.rounds > 0)
                {
                    avgRoundTime += data.averageRoundTime;
                    avgBestRoundTime += data.bestRoundTime;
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

            // For example, best wave times of 8, 0 and 12, where the 0 comes from a run with no
            // waves, average to 20 / 2 = 10.
            if(updatedCountWave > 0) // dont want to divide by zero //
            {
                avgWaveTime /= updatedCountWave;
                avgBestWaveTime /= updatedCountWave;
            }
            else
            {
                avgWaveTime = 0;
                avgBestWaveTime = 0;
            }

            if (updatedCountRound > 0) // dont want to divide by zero //
            {
                avgRoundTime /= updatedCountRound;
                avgBestRoundTime /= updatedCountRound;
            }
            else
            {
                avgRoundTime = 0;
                avgBestRoundTime = 0;
            }

            // Sum of the per-type averages, equal to the average of each run's total kills.
            float totalKills = avgCommonKills + avgHeavyKills + avgWizardKills;

            _analytics.Add("Organism Averages over " + previousData.Count + " iterations: "  + System.Environment.NewLine + 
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

        /// <summary>
        /// Requires system to be set; the parameterless and copy constructors leave it null. This
        /// zeroes every statistic, so callers that want the values must read or snapshot them
        /// first, as CompanionDataBP.Reset does.
        /// </summary>
        public virtual void Reset(bool disableRoundSystem = false)
        { 
            timeAlive = 0f;
            LOFtime = 0;
            deadlockedTime = 0f;
            averageWaveTime = 0f;
            averageRoundTime = 0f;
            bestWaveTime = 0f;
            bestRoundTime = 0f;
            misses = 0;
            hits = 0;
            accuracy = 0;
            damageDealt = 0;
            damageTaken = 0;
            damageToPlayer = 0;
            rounds = 0;
            waves = 0;
            approval = 0;
            disapproval = 0;
            died = false;
            commonKilled = 0;
            heavyKilled = 0;
            wizardKilled = 0;

            // Restarts the round system after the counters are cleared; the play flag is turned
            // off only when disableRoundSystem is true.
            system.ResetSystem();

            if (disableRoundSystem) { system.play = false; }
        }

        /// <summary>
        /// The deadlock flag is logged here and passed on for the fitness penalty; debugStatistics,
        /// orgNum and generation only shape the log lines.
        /// </summary>
        public int Evaluate(bool debugStatistics = false, int orgNum = 0, int generation = 0, bool deadlock = false, NEATanalytics analytics = null)
        {
            if (deadlock) { Debug.Log("D"); }
            // Time values come straight from the companion; deadlockedTime isn't refreshed here
            // and keeps whatever was assigned through DeadlockedTime.
            timeAlive = companion.timeAlive;
            LOFtime = companion.LOFtime;

            // These must run before CalculateFitness, which reads rounds, waves, accuracy and
            // damageTaken. damageDealt and the kill counts come in from outside through their
            // properties.
            CalculateRoundSystemData();
            CalculateAccuracyData();
            CalculateHealthData();      // need health data //
          
            return CalculateFitness(debugStatistics, orgNum,generation,deadlock,analytics);
        }

        public void PrintCurrentFitness()
        {
            // Calls Evaluate with its defaults, so no analytics line is written and no snapshot is
            // added to previousData.
            Debug.Log("Current Fitness: " + Evaluate());
        }

        private int CalculateFitness(bool debugStatistics = false, int orgNum = 0, int generation = 0, bool deadlock = false, NEATanalytics analytics = null)
        {
            // Worked example: 30.7 s alive, 150 damage dealt, 3 waves, 1 round, 40% accuracy, 60
            // damage taken and 2.5 s deadlocked give 600 + 150 + 1500 + 1000 + 400 - 60 - 42 =
            // 3548.
            int fitness = 0;

            // The cast binds to timeAlive before the multiply, so the fraction is dropped first:
            // 30.7 s scores 30 * 20 = 600.
            fitness += (int)timeAlive * 20;
            fitness += damageDealt;
            fitness += waves * 500;
            fitness += rounds * 1000;
            fitness += accuracy * 10; // kind of meh...

            // Damage taken is spread over completed rounds with integer division, so 65 over 2
            // rounds costs 32. With no rounds the full amount is subtracted.
            if (rounds > 0) 
            { 
                fitness -= damageTaken / rounds; 
            }
            else 
            { 
                fitness -= damageTaken; 
            }

            // Together these take 21 points per whole deadlocked second: 2.5 s costs 40 + 2 = 42.
            fitness -= (int)deadlockedTime * 20;
            fitness -= (int)deadlockedTime;

            string deadlockedMsg = string.Empty;

            // The penalty depends on the score so far. Under 500 it drops by 500 and can turn
            // negative (300 becomes -200). Under 1000 it is halved (800 becomes 400). Otherwise it
            // keeps 75% (3548 becomes 2661).
            if (deadlock)
            {
                Debug.Log("DEAD LOCKED");
                float fitnessTemp = fitness;

                if (fitness < 500)
                {
                    fitnessTemp -= 500;

                }
                else if (fitnessTemp < 1000f)
                {
                    fitnessTemp *= 0.5f;
                }
                else
                {
                    fitnessTemp *= 0.75f;
                }

                // Casting back truncates toward zero, so 0.75 of 1001 (750.75) becomes 750.
                fitness = (int)fitnessTemp;
                deadlockedMsg = "  *RECEIVED A DEADLOCK PENALTY*";
            }

            if (debugStatistics) { Debug.Log("Time: " + (int)timeAlive + " LOF Time: " + (int)LOFtime + " Deadlocked Time: " + (int)deadlockedTime +
                " Damage: " + damageDealt + " Waves: " + waves + " Rounds: " + rounds
                + " Accuracy: " + accuracy + "% DamageTaken: " + damageTaken
                + " Overall Fitness of Organism: " + orgNum + " is " + fitness + " at Generation: " + generation + deadlockedMsg); }

            // Snapshots are taken only inside this block, so PrintAverages has data only when
            // Evaluate receives an analytics store and printAverages is true.
            if (analytics != null) 
            { 
                analytics.Add("Generation: " + generation + " Organism: " + orgNum + " --- Time alive: " + (int)timeAlive
                + "s,  LOF Time: " + (int)LOFtime + "s,  Deadlocked Time: " + (int)deadlockedTime + "s,  Common Kills: " + commonKilled + " Heavy Kills: " 
                + heavyKilled + " Wizard Kills: " + wizardKilled + ", Acurracy: " + accuracy + "%" + System.Environment.NewLine +
                "Completed Waves: " + waves + ", Completed Rounds: " + rounds + ", Achieved Fitness Rating: " + fitness 
                + deadlockedMsg + System.Environment.NewLine); 
            
                // this is to average //
                if (printAverages) { previousData.Add(new CompanionData(this)); }
            }

            return fitness;
        }

        private void CalculateHealthData()
        {
           
            // Damage taken is maximum minus current health, so 100 and 35 give 65; died is true
            // once health reaches 0 or below.
            damageTaken = companion.MaxHealth - companion.Health;
            died = companion.Health <= 0;
        }

        protected void CalculateAccuracyData()
        {
            int totalShots = misses + hits;

            if(totalShots == 0)
            {
                accuracy = 0;
            }
            else
            {
                // Multiplying before dividing keeps integer precision: 2 hits and 1 miss give 200
                // / 3 = 66, where hits / totalShots * 100 would give 0.
                accuracy = (100 * hits) / totalShots;
            }
        }

        protected void CalculateRoundSystemData()
        {
            // This local list shadows the rounds field, hence this.rounds on the next line.
            List<RoundSystem.Round> rounds = system.rounds;
            // Counts one fewer than the list holds, so 3 entries give 2 completed rounds.
            this.rounds = system.rounds.Count - 1;
            waves = system.WavesPassed;

            // Timers are gathered only once a wave has passed; otherwise all four time statistics
            // are zeroed.
            if (waves > 0)
            {
                List<float> waveTimes = new List<float>();
                List<float> roundTimes = new List<float>();

                // Only finished rounds and defeated waves contribute their timers: the round in
                // progress holds a partial timer, and its waves not yet reached hold 0.
                foreach (RoundSystem.Round round in rounds)
                {
                    if (round.Finished) { roundTimes.Add(round.Timer); }

                    foreach (RoundSystem.Wave wave in round)
                    {
                        if (wave.Defeated()) { waveTimes.Add(wave.Timer); }
                    }
                }

                FindAverageAndBest(waveTimes, ref averageWaveTime, ref bestWaveTime);
                // With no round finished yet the round statistics are zeroed, as with no wave.
                if (roundTimes.Count > 0) { FindAverageAndBest(roundTimes, ref averageRoundTime, ref bestRoundTime); }
                else { averageRoundTime = 0f; bestRoundTime = 0f; }
            }
            else
            {
                averageRoundTime = 0f;
                averageWaveTime = 0f;
                bestRoundTime = 0f;
                bestWaveTime = 0f;
            }
        }

        private void FindAverageAndBest(List<float> times, ref float average, ref float best)
        {
            // Times of 12, 8 and 10 give an average of 10 and a best of 8. 10000 is the starting
            // best, so a list whose times are all 10000 or more reports 10000. An empty list
            // leaves best at 10000 and makes the average 0 / 0, which is NaN for floats.
            best = 10000f;
            float temp = 0f;

            foreach (float time in times)
            {
                temp += time;

                if (time < best)
                {
                    best = time;
                }
            }

            average = temp / times.Count;
        }

        /// <summary>
        /// Within this code, hits, misses, damageDealt and the kill counts change only through
        /// these setters or Reset, so callers must fill them before Evaluate.
        /// </summary>
        public float TimeAlive
        {
            get { return timeAlive; }
            set { timeAlive = value;  }
        }

        public float DeadlockedTime
        {
            get { return deadlockedTime; }
            set { deadlockedTime = value; }
        }

        public float AverageWaveTime
        {
            get { return averageWaveTime; }
            set { averageWaveTime = value; }
        }

        public float AverageRoundTime
        {
            get { return averageRoundTime; }
            set { averageRoundTime = value; }
        }

        public float BestWaveTime
        {
            get { return bestWaveTime; }
            set { bestWaveTime = value; }
        }

        public float BestRoundTime
        {
            get { return bestRoundTime; }
            set { bestRoundTime = value;  }
        }

        public int Misses
        {
            get { return misses; }
            set { misses = value; }
        }

        public int Hits
        {
            get { return hits; }
            set { hits = value;  }
        }

        public int Accuracy
        {
            get { return accuracy; }
            set { accuracy = value; }
        }

        public int DamageDealt
        {
            get { return damageDealt; }
            set { damageDealt = value; }
        }

        public int DamageTaken
        {
            get { return damageTaken; }
            set { damageTaken = value; }
        }

        public int DamageToPlayer
        {
            get { return damageToPlayer; }
            set { damageToPlayer = value; }
        }

        public int Rounds
        {
            get { return rounds;  }
            set { rounds = value;  }
        }

        public int Waves
        {
            get { return waves; }
            set { waves = value; }
        }

        public int Approval
        {
            get { return approval; }
            set { approval = value; }
        }

        public int Disapproval
        {
            get { return disapproval; }
            set { disapproval = value; }
        }

        public bool Died
        {
            get { return died; }
            set { died = value; }
        }

        public int CommonKilled
        {
            get { return commonKilled; }
            set { commonKilled = value; }
        }

        public int HeavyKilled
        {
            get { return heavyKilled; }
            set { heavyKilled = value; }
        }

        public int WizardKilled
        {
            get { return wizardKilled; }
            set { wizardKilled = value; }
        }
    }
}
