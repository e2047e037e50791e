/*
 * Drives the wave-based combat loop. Each frame the round system makes a new Round when none
 * exists or the last one has finished; otherwise the current Round spawns enemies and watches for
 * its wave being cleared. A Round is a list of Wave objects, each a list of enemy types rolled
 * from round-dependent odds, and it deals the current wave's enemies out to the spawners as
 * EnemyData. After a countdown coroutine it steps to the next wave. Between rounds the system
 * heals the player and companions, and the transitioning and transition flags pause round creation
 * and spawning while these coroutines run. Both levels write the shared RoundSystemUI text, and an
 * empty string means the round and wave banner may be redrawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pritatia.NEAT;
using pritatia.UI;
using System.Linq;

namespace pritatia.game
{
    public class RoundSystem : MonoBehaviour
    {
        /// <summary>
        /// Waves per round start from this and gain one every five rounds: round 1 gets 3 waves,
        /// round 5 gets 4, round 10 gets 5.
        /// </summary>
        private int baseWaveNumber = 3;

        /// <summary>
        /// While false, Update does nothing at all, including serving a pending reset.
        /// </summary>
        public bool play = true;
        public bool advanceDifficulty = true;

        /// <summary>
        /// Number of the latest round made. Update increments it before building each round, so a
        /// value set in the inspector makes the first round one higher.
        /// </summary>
        public int roundNumber;
        /// <summary>
        /// The round number that starts without a between-round transition. It is set one above
        /// roundNumber at start and after each reset.
        /// </summary>
        private int firstRound;
        /// <summary>
        /// True while RoundTransition runs. While it is set, Update neither makes rounds nor
        /// updates the current one.
        /// </summary>
        private bool transitioning;
        /// <summary>
        /// Count of cleared waves across all rounds, passed by reference into Round.Update, which
        /// increments it.
        /// </summary>
        private int wavesPassed;

        /// <summary>
        /// When set, every wave is built only of Common enemies.
        /// </summary>
        public bool onlyCommon;
        /// <summary>
        /// Reset request set by ResetSystem and served on the next Update, so the teardown happens
        /// inside the frame loop rather than in the caller.
        /// </summary>
        private bool reset;

        public List<Round> rounds = new List<Round>();
        public List<EnemySpawner> spawners = new List<EnemySpawner>();
        private Round currentRound;
        public RoundSystemUI UI;
        public PlayerController player;
        public Companion companion;
        public CompanionNEAT companionNEAT;

        // Use this for initialization
        void Start()
        {
            // Enemy definitions are initialised before the first round asks EnemyDatabase to
            // advance them.
            EnemyDatabase.Init();
            // Outside group training the scene references are found automatically. In group
            // training they come from the inspector, and each spawner is told which companion it
            // serves.
            if (!Global.GroupTraining)
            {
                spawners = FindObjectsOfType<EnemySpawner>().ToList();
                player = FindObjectOfType<PlayerController>();
                companion = FindObjectOfType<Companion>();
                companionNEAT = FindObjectOfType<CompanionNEAT>();
            }
            else
            {
                foreach (EnemySpawner spawner in spawners)
                {
                    spawner.StageCompanion = companionNEAT;
                }
            }
            UI = FindObjectOfType<RoundSystemUI>();
            UI.SetRoundText(string.Empty);
            // Because Update increments roundNumber before comparing, this makes the first round
            // Update builds skip the between-round transition.
            firstRound = roundNumber + 1;
        }

        /// <summary>
        /// Only flags the request; the actual teardown runs in ResetRoundSystem on the next Update
        /// while play is set.
        /// </summary>
        public void ResetSystem()
        {
            reset = true;
        }

        /// <summary>
        /// Returns the system to its state before round 1. Coroutines stop, rounds and counters
        /// clear, and spawners lose their queued enemy data; outside group training, every Enemy's
        /// parent object and every Fireball in the scene is destroyed. The next Update then builds
        /// round 1 with no transition.
        /// </summary>
        private void ResetRoundSystem()
        {
            // Stops RoundTransition as well as the NextWave coroutines, since Round.Update starts
            // those through this same component.
            StopAllCoroutines();

            EnemyDatabase.Init();
            rounds.Clear();
            roundNumber = 0;
            wavesPassed = 0;
            currentRound = null;
            firstRound = roundNumber + 1;
            transitioning = false;

            UI.roundText.text = string.Empty;
            UI.roundTextPulse.isEnabled = true;
            List<Enemy> temp = new List<Enemy>();
            foreach (EnemySpawner spawner in spawners)
            {
                spawner.enemyData.Clear();
                temp.AddRange(spawner.SpawnedEnemies);
            }

            if (!Global.GroupTraining)
            {
                Enemy[] existing = FindObjectsOfType<Enemy>();
                foreach (Enemy enemy in existing)
                {
                    // Destroys the parent object of each Enemy component rather than the
                    // component's own object.
                    Destroy(enemy.transform.parent.gameObject);
                }
                Fireball[] existingFireballs = FindObjectsOfType<Fireball>();
                foreach (Fireball fireball in existingFireballs)
                {
                    Destroy(fireball.gameObject);
                }
            }
            
            reset = false;
        }

        // Update is called once per frame
        void Update()
        {
            if (play)
            {
                // A pending reset takes the whole frame; round logic resumes on the following
                // frame.
                if (reset)
                {
                    ResetRoundSystem();
                }
                else
                {
                    if (!transitioning)
                    {
                        // A new round is needed at start when none exists yet, after a reset has
                        // cleared the list, or once the current round reports Finished.
                        if (currentRound == null || rounds.Count == 0 || currentRound.Finished)
                        {
                            roundNumber++;
                            // The difficulty step handed to EnemyDatabase shrinks every ten rounds
                            // and never drops below 2: rounds 1-9 give 5, 10-19 give 4, 20-29 give
                            // 3, and from 30 onward it is 2.
                            int advance = 5 - roundNumber / 10;
                            if (advance < 2)
                                advance = 2;
                            EnemyDatabase.Advance(roundNumber, advance);

                            Round round = new Round(baseWaveNumber + roundNumber / 5, spawners, roundNumber, onlyCommon);
                            rounds.Add(round);
                            currentRound = round;
                            // Every round except the first after start or reset opens with the
                            // heal-and-countdown transition. That coroutine sets transitioning
                            // before its first yield, so the wave update below is also skipped
                            // this frame.
                            if (roundNumber != firstRound)
                                StartCoroutine(RoundTransition());
                        }

                        if (currentRound != null && !transitioning)
                        {
                            // Flags the NEAT companion as stagnating when a wave drags on. The
                            // limit uses integer division: 65 seconds in round 1, 62 in round 2,
                            // 61 in rounds 3-5 and 60 from round 6.
                            if (companionNEAT != null && currentRound.CurrentWave.Timer > 60f + 5 / roundNumber)
                                companionNEAT.Stagnation = true;
                            // Spawning, wave completion and the wavesPassed count all happen
                            // inside Round.Update.
                            currentRound.Update(this, UI, ref wavesPassed);
                        }
                    }
                    // Runs even during transitions, but it only writes when the text is empty, and
                    // the transition coroutines keep it non-empty until they end.
                    UpdateUI();
                }
                
            }
        }

        /// <summary>
        /// Redraws the round and wave banner only when the text is empty, so the countdown messages
        /// of RoundTransition and NextWave are not overwritten. Wave indices are zero-based, hence
        /// the +1.
        /// </summary>
        void UpdateUI()
        {
            if (UI.roundText.text == string.Empty && currentRound != null)
            {
                UI.SetRoundText("ROUND " + roundNumber + " - WAVE " + (currentRound.CurrentWave.Index + 1));
            }
        }

        /// <summary>
        /// Between-round sequence: heals each fighter that is present by 50 and holds the
        /// completion message for 2 seconds. It then counts down 3 seconds before clearing the text
        /// and letting Update resume.
        /// </summary>
        IEnumerator RoundTransition()
        {
            transitioning = true;

            UI.roundTextPulse.isEnabled = false;
            // roundNumber has already been advanced to the new round, so the round just completed
            // is roundNumber - 1.
            UI.SetRoundText("ROUND - " + (roundNumber - 1) + "COMPLETED!");

            if (player != null)
                player.HealthGain(50);
            if (companionNEAT != null)
                companionNEAT.HealthGain(50);
            if (companion != null)
                companion.HealthGain(50);

            yield return new WaitForSeconds(2);

            float elapsed = 0;
            float seconds = 3;

            while (elapsed < seconds)
            {
                // CeilToInt shows 3, then 2, then 1 as elapsed moves from 0 toward 3 seconds.
                UI.SetRoundText("NEXT ROUND IN: " + Mathf.CeilToInt(seconds - elapsed));
                elapsed += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            UI.roundTextPulse.isEnabled = true;
            UI.SetRoundText(string.Empty);

            transitioning = false;
        }
        #region Properties
        public Round CurrentRound
        {
            get
            {
                return currentRound;
            }
        }
        public int WavesPassed
        {
            get
            {
                return wavesPassed;
            }
        }
        #endregion
        #region Nested Classes
        /// <summary>
        /// A wave is the list of enemy types to spawn, with one Slain flag per enemy and a timer
        /// for the time spent on it.
        /// </summary>
        public class Wave : List<EnemyTypes>
        {
            int index;
            bool[] slain;
            float timer;

            public Wave(int roundNum, int waveIndex, int spawnersCount, bool lastWave)
            {
                // Enemy count bounds grow with the number of spawners, every five rounds and with
                // wave position. With 2 spawners in round 7 at wave index 1, min is 2+4+1+1 = 8
                // and max is 10.
                int min = 2 + (spawnersCount*2) + (roundNum / 5) + (waveIndex);
				int max = 4 + (spawnersCount*2) + (roundNum / 5) + (waveIndex);
                int enemyCount = Global.RandInt(min, max);
                // Slain is sized to the rolled count so Defeated can test each enemy.
                slain = new bool[enemyCount];
                GenerateWaveEnemies(roundNum, enemyCount, lastWave);
                index = waveIndex;
            }
            
            /// <summary>
            /// Builds a single-type wave, used for onlyCommon rounds; a zero count means the size
            /// is rolled with the same bounds as a mixed wave.
            /// </summary>
            public Wave(EnemyTypes type, int roundNum, int waveIndex, int spawnersCount, int _enemyCount = 0)
            {
                if (_enemyCount == 0)
                {
                    int min = 2 + (spawnersCount * 2) + (roundNum / 5) + (waveIndex);
                    int max = 4 + (spawnersCount * 2) + (roundNum / 5) + (waveIndex);
                    _enemyCount = Global.RandInt(min, max);
                }
                slain = new bool[_enemyCount];
                for (int i = 0; i < _enemyCount; i++)
                    Add(type);
                index = waveIndex;
            }

            /// <summary>
            /// Rolls each enemy on 0..randMax: below commonChance is Common, below wizChance is
            /// Wizard, below heavyChance is Heavy, and anything above is Common. Round 1 outside
            /// the last wave gives thresholds 70, 90 and 100, so the bands are 70, 20 and 10 wide.
            /// The last wave shifts odds toward special enemies: in round 10 the thresholds become
            /// 55, 96 and 106.
            /// </summary>
            void GenerateWaveEnemies(int roundNum, int enemyCount, bool lastWave)
            {
                // Common Enemy Chance
                int bEnemChance = (lastWave == true) ? 6 + ((roundNum / 5) * 2) : 0;
                int commonChance = (70 - bEnemChance) - roundNum / 2;
                int wizChance = 90 + bEnemChance / 2 + roundNum / 6;
                int heavyChance = 100 + bEnemChance / 2 + roundNum / 6;
                int randMax = heavyChance;

                for (int i = 0; i < enemyCount; ++i)
                {
                    int rand = Global.RandInt(0, randMax);
                    EnemyTypes newType = EnemyTypes.NULL;

                    if (rand < commonChance)
                    {
                        Add(EnemyTypes.Common);
                        newType = EnemyTypes.Common;
                    }
                    else if (rand < wizChance)
                    {
                        Add(EnemyTypes.Wizard);
                        newType = EnemyTypes.Wizard;
                        // Below round 2 the wizard band closes after the first wizard, so its
                        // rolls fall into the heavy band; together with the heavy rule below, such
                        // waves hold at most one Wizard and one Heavy.
                        if (roundNum < 2)
                        {
                            wizChance = 0;
                            randMax = 100;
                        }
                        else if (roundNum < 10)
                        {
                            // In rounds 2-9 each Wizard raises the Common and Heavy thresholds by
                            // 2 and extends randMax, making another Wizard less likely. From round
                            // 10 the odds stay fixed.
                            commonChance += 2;
                            heavyChance += 2;
                            randMax = heavyChance;
                        }
                    }
                    else if (rand < heavyChance)
                    {
                        Add(EnemyTypes.Heavy);
                        newType = EnemyTypes.Heavy;
                        if (roundNum < 2)
                        {
                            heavyChance = 0;
                            randMax = 100;
                        }
                        else if (roundNum < 10)
                        {
                            // Likewise each Heavy here raises the Common and Wizard thresholds by
                            // 2 while randMax stays put, which shrinks the Heavy band.
                            commonChance += 2;
                            wizChance += 2;
                            randMax = heavyChance;
                        }
                    }
                    else
                    {
                        Add(EnemyTypes.Common);
                        newType = EnemyTypes.Common;
                    }
                }
            }

            /// <summary>
            /// True once every Slain flag is set; a wave with no enemies counts as defeated at
            /// once.
            /// </summary>
            public bool Defeated()
            {
                bool result = true;
                foreach (bool slain in Slain)
                {
                    if (!slain)
                    {
                        result = false;
                        break;
                    }
                }
                return result;
            }
            #region Properties
            public int Index
            {
                get
                {
                    return index;
                }
                set
                {
                    index = value;
                }
            }

            public bool[] Slain
            {
                get
                {
                    return slain;
                }
                set
                {
                    slain = value;
                }
            }

            /// <summary>
            /// Seconds spent on this wave, advanced by Round.Update while the wave is not yet
            /// defeated.
            /// </summary>
            public float Timer
            {
                get
                {
                    return timer;
                }
                set
                {
                    timer = value;
                }
            }
            #endregion
        }

        /// <summary>
        /// A round is its ordered waves plus the progress through them. Only the current wave's
        /// enemies are handed to the spawners at any one time.
        /// </summary>
        public class Round : List<Wave>
        {
            int roundNumber;
            int wavesNumber;
            bool finished;

            Wave current;
            int currentIndex;
            /// <summary>
            /// True while the NextWave countdown runs. It blocks spawning and stops a second
            /// NextWave from starting.
            /// </summary>
            bool transition;
            /// <summary>
            /// Seconds spent on the whole round, counted while it is unfinished.
            /// </summary>
            float timer;

            List<EnemySpawner> spawners = new List<EnemySpawner>();

            /// <summary>
            /// Builds a round from ready-made waves and deals the first wave to the spawners at
            /// once.
            /// </summary>
            public Round(List<Wave> waves, List<EnemySpawner> _spawners, int roundNum)
            {
                foreach (Wave wave in waves)
                    Add(wave);

                roundNumber = roundNum;
                wavesNumber = waves.Count;
                finished = false;
                current = this[0];
                spawners = _spawners;

                AssignEnemiesToSpawners();
            }

            /// <summary>
            /// Builds _waveNumber generated waves; only the final one gets the last-wave odds that
            /// favour stronger enemies.
            /// </summary>
            public Round(int _waveNumber, List<EnemySpawner> _spawners, int roundNum, bool onlyCommon)
            {
                for (int i = 0; i < _waveNumber; ++i)
                { 
                    if (onlyCommon)
                        Add(new Wave(EnemyTypes.Common, roundNum, i, _spawners.Count));
                    else
                        Add(new Wave(roundNum, i, _spawners.Count, (i == _waveNumber - 1) ? true : false));
                }
                roundNumber = roundNum;
                wavesNumber = Count;
                finished = false;
                current = this[0];
                spawners = _spawners;

                AssignEnemiesToSpawners();
            }

            /// <summary>
            /// Called each frame by RoundSystem. A defeated last wave finishes the round, and a
            /// defeated earlier wave starts NextWave on the given MonoBehaviour. Otherwise the wave
            /// timer runs and every spawner off cooldown is asked to spawn.
            /// </summary>
            public void Update(MonoBehaviour mb, RoundSystemUI UI, ref int wavesPassed)
            {
                // Checked first so the final wave ends the round instead of starting a NextWave
                // that would index past the last wave.
                if (current == this[Count - 1] && current.Defeated())
                {
                    ++wavesPassed;
                    finished = true;
                }
                if (!Finished)
                {
                    timer += Time.deltaTime;

                    if (current.Defeated() && !transition)
                    {
                        transition = true;
                        // Each cleared wave adds one to wavesPassed, whether it ends the round
                        // above or leads to the next wave here.
                        ++wavesPassed;
                        mb.StartCoroutine(NextWave(UI));
                    }
                    else if (!transition)
                        current.Timer += Time.deltaTime;

                    if (!transition)
                    {
                        foreach (EnemySpawner spawner in spawners)
                        {
                            if (!spawner.OnCooldown)
                                spawner.SpawnEnemyWrapper(roundNumber);
                        }
                    }
                }

            }
            #region Methods
            /// <summary>
            /// Deals the current wave's enemies round-robin. With 3 spawners and 7 enemies, spawner
            /// 0 gets enemies 0, 3 and 6, spawner 1 gets 1 and 4, and spawner 2 gets 2 and 5.
            /// </summary>
            void AssignEnemiesToSpawners()
            {
                int enemyCounter = 0;
                while (enemyCounter < current.Count)
                {
                    foreach (EnemySpawner spawner in spawners)
                    {
                        spawner.EnemyData.Add(GenerateEnemyData(enemyCounter));
                        ++enemyCounter;
                        if (enemyCounter == current.Count)
                            break;
                    }
                }
            }

            /// <summary>
            /// The argument is the enemy's position in the current wave. Its type picks which
            /// advanced EnemyDatabase template the data is built from; any other type yields a
            /// default EnemyData.
            /// </summary>
            EnemyData GenerateEnemyData(int waveIndex)
            {
                EnemyData newData = new EnemyData();
                switch (current[waveIndex])
                {
                    case EnemyTypes.Common:
                        newData = new EnemyData(EnemyDatabase.AdvancedCommon, current, waveIndex);
                        break;

                    case EnemyTypes.Heavy:
                        newData = new EnemyData(EnemyDatabase.AdvancedHeavy, current, waveIndex);
                        break;

                    case EnemyTypes.Wizard:
                        newData = new EnemyData(EnemyDatabase.AdvancedWizard, current, waveIndex);
                        break;
                }
                return newData;
            }
            #endregion
            #region Coroutines
            /// <summary>
            /// Shows the completion text for 2 seconds and counts down 3 seconds. It then moves to
            /// the next wave and deals its enemies before clearing transition so spawning resumes.
            /// </summary>
            IEnumerator NextWave(RoundSystemUI UI)
            {
                UI.SetRoundText("WAVE COMPLETED!");
                yield return new WaitForSeconds(2);

                UI.roundTextPulse.isEnabled = false;

                float elapsed = 0;
                float seconds = 3;

                while (elapsed < seconds)
                {
                    UI.SetRoundText("NEXT WAVE IN: " + Mathf.CeilToInt(seconds - elapsed));
                    elapsed += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

                UI.roundTextPulse.isEnabled = true;
                UI.SetRoundText(string.Empty);

                ++currentIndex;
                current = this[currentIndex];
                // Enemies are dealt before transition is cleared, so spawners already hold the new
                // wave when spawning restarts.
                AssignEnemiesToSpawners();
                transition = false;
            }
            #endregion
            #region Properties
            public bool Finished
            {
                get
                {
                    return finished;
                }
            }

            public Wave CurrentWave
            {
                get
                {
                    return current;
                }
            }

            public int RoundNumber
            {
                get
                {
                    return roundNumber;
                }
            }

            public float Timer
            {
                get
                {
                    return timer;
                }
                set
                {
                    timer = value;
                }
            }
            #endregion
        }
        #endregion
    }
}
