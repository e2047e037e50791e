/*
 * Holds every organism of one generation and the species that partition them, and drives each
 * generation through Epoch. A population is built from one genome (Spawn or Clone) or from a list
 * of genomes, then Speciate groups the organisms by comparing each genome with the first member of
 * each species. Epoch adjusts fitness per species and turns it into offspring counts. It saves
 * record champions and moves offspring around on stagnation or by stealing from weak species. It
 * then culls, asks every species to Reproduce, and rebuilds the organism list from the species
 * lists. The node id counter, the innovation counter and the innovation list live here, and the
 * mutations run inside Species read and write them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pritatia.NEAT
{
    [System.Serializable]
    class Population
    {
        /// <summary>
        /// Every organism of the current generation. Each one is also held in its own species'
        /// list, so the two must be kept in step.
        /// </summary>
        [SerializeField]
        List<Organism> organisms = new List<Organism>();
        [SerializeField]
        List<Species> species = new List<Species>();
        /// <summary>
        /// Counters handed to structural mutations and written back after each one. Each
        /// constructor seeds them from the last genome it builds.
        /// </summary>
        int curNodeId;
        float curInnovNum;
        /// <summary>
        /// Id of the most recently created species; each new species takes the next value.
        /// </summary>
        int lastSpecies;
        float meanFitness;
        float standardDeviation;
        float variance;
        /// <summary>
        /// Structural innovations recorded during the current generation. The list is passed to
        /// MutateAddNode and MutateAddLink and emptied at the end of every Epoch.
        /// </summary>
        [SerializeField]
        List<Innovation> innovations = new List<Innovation>();
        int winnerGen;
        /// <summary>
        /// Best top-of-species original fitness seen by Epoch; beating it counts as a new record
        /// and triggers a save.
        /// </summary>
        float highestFitness;
        /// <summary>
        /// Generations since highestFitness last rose. Reaching DropOffAge + 5 triggers the
        /// stagnation branch in Epoch, which resets it.
        /// </summary>
        int highestLastChange;

        public Population()
        {
        }
        /// <summary>
        /// Spawn new population with random traits
        /// </summary>
        /// <param name="_g">mom genome</param>
        /// <param name="_size">Population size</param>
        public Population(Genome _g, int _size)
        {
            // Record tracking starts at zero, so the first Epoch whose best species has any
            // positive original fitness counts as a record.
            winnerGen = 0;
            highestFitness = 0;
            highestLastChange = 0;
            Spawn(_g, _size);
        }
        /// <summary>
        /// Spawn new population through cloning the Genome using a Gaussian spread (power) 
        /// </summary>
        /// <param name="_g">mom genome</param>
        /// <param name="_size">Population size</param>
        /// <param name="_power">Mutation rate</param>
        public Population(Genome _g, int _size, float _power)
        {
            winnerGen = 0;
            highestFitness = 0;
            highestLastChange = 0;
            Clone(_g, _size, _power);

        }

        /// <summary>
        /// Wraps each listed genome in an organism. The genomes are used as given, without
        /// Duplicate, so the caller's own objects receive the trait randomization, plus the
        /// Gaussian weight mutation when _power is above zero. The counters come from the last
        /// genome in the list.
        /// </summary>
        public Population(List<Genome> _genomeList, float _power)
        {
            winnerGen = 0;
            highestFitness = 0;
            highestLastChange = 0;

            Genome g = null;
            foreach (Genome temp in _genomeList)
            {
                g = temp;
                if (_power > 0)
                {
                    g.MutateWeights(_power, 1, Mutator.Gaussian);
                }
                g.RandomizeTraits();

                Organism o = new Organism(g, 0, 1);
                this.organisms.Add(o);
            }

            this.curNodeId = g.LastNodeId;
            this.curInnovNum = g.LastInnov;
            Speciate();
        }
        /// <summary>
        /// Runs Verify on every organism's genome in turn; an empty population returns false.
        /// </summary>
        public bool Verify()
        {
            bool returns = false;
            foreach (Organism o in this.organisms)
            {
                returns = o.Genotype.Verify();
            }

            return returns;
        }
        /// <summary>
        /// Spawn new population through cloning the Genome using a Gaussian spread (power) 
        /// </summary>
        /// <param name="_g">mom genome</param>
        /// <param name="_size">Population size</param>
        /// <param name="_power">Mutation rate</param>
        public bool Clone(Genome _g, int _size, float _power)
        {
            // The first organism is an exact copy with id 1 and no mutation, so the template
            // itself survives into the population. Copies 2 to _size are perturbed. With a _size
            // of 1 or less, only that single unmutated copy is made.
            Genome g = _g.Duplicate(1);
            Organism o = new Organism(g, 0, 1);

            this.organisms.Add(o);

            for (int counter = 2; counter <= _size; counter++)
            {
                g = _g.Duplicate(counter);

                if (_power > 0)
                {
                    g.MutateWeights(_power, 1, Mutator.Gaussian);
                }
                g.RandomizeTraits();

                Organism org = new Organism(g, 0, 1);
                this.organisms.Add(org);
            }


            // The counters are read from the last copy made, so later structural mutations carry
            // on from its node and innovation numbers.
            this.curNodeId = g.LastNodeId;
            this.curInnovNum = g.LastInnov;

            this.Speciate();
            return true;
        }

        /// <summary>
        /// Spawn new population with random traits
        /// </summary>
        /// <param name="_g">mom genome</param>
        /// <param name="_size">Population size</param>
        public bool Spawn(Genome _g, int _size)
        {
            Genome g = null;
            // Every copy, with ids 1 to _size, gets a ColdGaussian weight mutation at power 1.0
            // and rate 1.0 plus random traits. Unlike Clone, no copy is left unmutated.
            for (int counter = 1; counter <= _size; counter++)
            {
                g = _g.Duplicate(counter);
                g.MutateWeights(1.0f, 1.0f, Mutator.ColdGaussian);
                g.RandomizeTraits();

                Organism o = new Organism(g, 0, 1);
                this.organisms.Add(o);
            }


            this.curNodeId = g.LastNodeId;
            this.curInnovNum = g.LastInnov;

            Speciate();
            return true;
        }



        /// <summary>
        /// Finds the species with the compatiability of the current Organism
        /// </summary>
        public bool Speciate()
        {
            // speciesCounter counts the species created by this call and provides their ids,
            // starting at 1. Its final value is stored in lastSpecies.
            int speciesCounter = 0;
            int currSpeciesId = 0;


            Organism firstOrg = null;
            Organism currOrg;
            foreach (Organism temp in this.organisms)
            {
                currOrg = temp;
                // Each organism restarts the scan at the first species. It therefore joins the
                // earliest species whose first member is compatible (distance below
                // CompatThreshold), not the closest one.
                currSpeciesId = 0;
                //Check empty species
                if (currSpeciesId == this.species.Count)
                {
                    Species temp2 = new Species(++speciesCounter, false);
                    this.species.Add(temp2);
                    temp2.AddOrganism(currOrg);
                    currOrg.Species = temp2;
                }
                else
                {
                    firstOrg = species[currSpeciesId].First();
                    while (firstOrg != null && currSpeciesId != this.species.Count)
                    {

                        if (currOrg.Genotype.Compatibility(firstOrg.Genotype) < Global.CompatThreshold)
                        {
                            species[currSpeciesId].AddOrganism(currOrg);
                            currOrg.Species = species[currSpeciesId];
                            firstOrg = null;
                        }
                        else
                        {
                            currSpeciesId++;
                            if (currSpeciesId != this.species.Count)
                            {
                                firstOrg = species[currSpeciesId].First();
                            }
                        }
                    }
                    //Check if any match found!
                    if (firstOrg != null)
                    {
                        // firstOrg is set to null only on a match, so a non-null value here means
                        // every species was tried. The new species is appended at index
                        // currSpeciesId, which now equals the old count.
                        Species temp2 = new Species(++speciesCounter, false);
                        temp2.AddOrganism(currOrg);
                        this.species.Add(temp2);
                        currOrg.Species = this.species[currSpeciesId];
                    }
                }
            }

            this.lastSpecies = speciesCounter;
            return true;
        }

        /// <summary>
        /// Advances one generation, and the order of its steps matters. Fitness is adjusted before
        /// offspring are counted. Organisms marked in AdjustFitness are removed before Reproduce.
        /// Parents are dropped only after every species has reproduced, because babies are matched
        /// against each species' first member, which is still a parent. The organism list is then
        /// rebuilt from the species lists. _gen is the generation being bred, so logs and saves
        /// report _gen - 1.
        /// </summary>
        public bool Epoch(int _gen, int saveEvery)
        {

            float totalFitness = 0;
            float overallAverage = 0;
            int expectedOffspring = 0;
            float skim = 0;
            int totalExpectedOffspring = 0;
            int organismCount = this.organisms.Count;

            int newSize = 0;
            int oldSize = 0;

            Species oldSpecies = null;

            int numStolen = Global.StolenChildren;

            int fifthStolen = 0;
            int tenthStolen = 0;
            int tempStolen = 0;

            int eliteCounter = 0;
            int topBound = 4;
            int numSpecies = this.species.Count;
            float elitism_dispersal = 0.3f;

            List<Species> sortedSpecies = new List<Species>();
            foreach (Species s in this.species)
            {
                sortedSpecies.Add(s);
            }

            // Orders species best first by their first organism's OriginalFitness. This first sort
            // runs before this epoch's AdjustFitness has refreshed OriginalFitness.
            sortedSpecies.Sort(delegate (Species x, Species y)
            {
                return x.Organisms[0].OriginalFitness.CompareTo(y.Organisms[0].OriginalFitness);
            });

            sortedSpecies.Reverse();

            int spnSize = sortedSpecies.Count - 1;

            // Walks up from the weakest species to the first one aged 20 or more. If none
            // qualifies, it stops at index 0, the best species.
            while ((spnSize != 0) && (sortedSpecies[spnSize].age < 20))
            {
                spnSize--;
            }

            // Every 30th generation that species is flagged, and the AdjustFitness pass just below
            // then cuts all its members' fitness to 1%.
            if (_gen % 30 == 0) {
                sortedSpecies[spnSize].Obliterate = true;
            }

            //Adjust the fitness for offspring allocation
            foreach (Species s in this.species)
            {
                s.AdjustFitness();
            }

            //Sum of original fitness values to find the average fitness of the population
            foreach (Organism o in this.organisms)
            {
                totalFitness += o.Fitness;
            }

            //Find the average of the orginal fitness values
            overallAverage = totalFitness / organismCount;

            UnityEngine.Debug.Log("Generation: " + (_gen - 1) + " has an overall average fitness of: " + overallAverage);


            // The average is taken over the adjusted Fitness values, so the expectations below sum
            // to the organism count. Example: adjusted fitness values of 1, 2 and 3 give an
            // average of 2 and expectations of 0.5, 1 and 1.5. When every value is 0, each
            // organism expects 1.
            foreach (Organism o in this.organisms)
            {
                o.ExpectedOffspring = overallAverage == 0 ? 1 : o.Fitness / overallAverage;
            }

            // skim carries the fractional leftovers from one species into the next, so rounding is
            // shared across the whole population instead of being lost per species.
            foreach (Species s in this.species)
            {
                skim = s.CountOffspring(skim);
                totalExpectedOffspring += s.ExpectedOffspring;
            }

            UnityEngine.Debug.Log("Total expected offspring: " + totalExpectedOffspring);

            // Flooring can still leave the total short. The species with the largest count gets
            // one more, and the later species wins a tie. If the total is still short after that,
            // every other species gets none and that species takes the whole population.
            if (totalExpectedOffspring < organismCount)
            {
                int best_species_num = 0;
                int thresh = 0;

                Species bestSpecies = null;

                best_species_num = 0;
                thresh = 0;
                foreach (Species s in this.species)
                {
                    if (s.ExpectedOffspring >= best_species_num)
                    {
                        best_species_num = s.ExpectedOffspring;
                        bestSpecies = s;
                    }
                    thresh += s.ExpectedOffspring;
                }

                bestSpecies.ExpectedOffspring++;
                thresh++;

                if (thresh < organismCount)
                {
                    foreach (Species s in this.species)
                    {
                        s.ExpectedOffspring = 0;
                    }

                    bestSpecies.ExpectedOffspring = organismCount;
                }
            }

            // Re-sorts using the OriginalFitness values that AdjustFitness has just refreshed.
            // Index 0 is now the species whose first-ranked member has this generation's highest
            // original fitness.
            sortedSpecies.Sort(delegate (Species x, Species y)
            {
                return x.Organisms[0].OriginalFitness.CompareTo(y.Organisms[0].OriginalFitness);
            });
            sortedSpecies.Reverse();

            int best_id = sortedSpecies[0].id;
            // This flag lets Reproduce tag the last champion copy it makes as PopChampionChild.
            sortedSpecies[0].Organisms[0].PopChampion = true;
            // A new record resets the stagnation counter. When saving is on, it stores both the
            // champion and the whole population under names that carry the generation and the
            // fitness.
            if (sortedSpecies[0].Organisms[0].OriginalFitness > highestFitness)
            {
                highestFitness = sortedSpecies[0].Organisms[0].OriginalFitness;
                highestLastChange = 0;

                if (Global.SaveEnabled)
                {
                    NEATDATABASE.Save<Organism>(sortedSpecies[0].First(), "Gen " + (_gen - 1) + " - HighFit " + highestFitness);
                    NEATDATABASE.Save<Population>(this, "Gen " + (_gen - 1) + " - HighFit " + highestFitness);
                    UnityEngine.Debug.Log("New Population record fitness of: " + highestFitness);
                }
            }
            else
            {
                // Without a record, the population is saved every saveEvery generations and the
                // best organism every generation, and the stagnation counter grows by one.
                if (Global.SaveEnabled)
                {
                    if ((_gen - 1) % saveEvery == 0)
                    {
                        NEATDATABASE.Save<Population>(this, "Gen " + (_gen - 1));
                    }

                    NEATDATABASE.Save<Organism>(sortedSpecies[0].First(), "Gen " + (_gen - 1) + " Champion with Fitness - " + sortedSpecies[0].First().OriginalFitness);
                }

                highestLastChange++;
                UnityEngine.Debug.Log(highestLastChange + " Generations since last fitness record at Generation: " + (_gen - 1));
            }

            //Population stagnated: give the offspring to the two best species only
            if (highestLastChange >= Global.DropOffAge + 5)
            {
                // eliteCounter is half the configured PopulationSize. The best species gets that
                // many offspring, the runner-up gets the rest, and all others get zero. Both
                // receivers have LastImprovement set to their age, so their age penalty starts
                // over. Example: a PopulationSize of 150 gives 75 and 75.
                highestLastChange = 0;
                eliteCounter = Global.PopulationSize / 2;

                int speciesIndex = 0;
                sortedSpecies[speciesIndex].Organisms[0].ChampionOffspring = eliteCounter;
                sortedSpecies[speciesIndex].ExpectedOffspring = eliteCounter;
                sortedSpecies[speciesIndex].LastImprovement = sortedSpecies[speciesIndex].age;
                speciesIndex++;

                if (speciesIndex != sortedSpecies.Count)
                {
                    sortedSpecies[speciesIndex].Organisms[0].ChampionOffspring = Global.PopulationSize - eliteCounter;
                    sortedSpecies[speciesIndex].ExpectedOffspring = Global.PopulationSize - eliteCounter;
                    sortedSpecies[speciesIndex].LastImprovement = sortedSpecies[speciesIndex].age;
                    speciesIndex++;

                    for (; speciesIndex != sortedSpecies.Count; speciesIndex++)
                    {
                        sortedSpecies[speciesIndex].ExpectedOffspring = 0;
                    }
                }
                else
                {
                    // With a single species, its champion's quota also takes the second half.
                    sortedSpecies[0].Organisms[0].ChampionOffspring += Global.PopulationSize - eliteCounter;
                    sortedSpecies[0].ExpectedOffspring += Global.PopulationSize - eliteCounter;
                }
            }
            else if (Global.StolenChildren > 0)
            {
                //Steal children from the weakest old species
                tempStolen = 0;
                // Walks from the weakest species toward the front and never reaches index 0, the
                // best species. Only species older than 5 with more than 2 expected offspring give
                // children, and each keeps at least 1. Example: wanting 10 from a species that
                // expects 4 takes 3 and leaves 1.
                int speciesIndex = sortedSpecies.Count - 1;
                while (tempStolen < numStolen && speciesIndex != 0)
                {
                    Species current = sortedSpecies[speciesIndex];
                    if (current.age > 5 && current.ExpectedOffspring > 2)
                    {
                        if (current.ExpectedOffspring - 1 >= numStolen - tempStolen)
                        {
                            current.ExpectedOffspring -= numStolen - tempStolen;
                            tempStolen = numStolen;
                        }
                        else
                        {
                            tempStolen += current.ExpectedOffspring - 1;
                            current.ExpectedOffspring = 1;
                        }
                    }

                    speciesIndex--;
                    if (tempStolen > 0)
                    {
                        UnityEngine.Debug.Log("Gen: " + _gen + " Stolen children: " + tempStolen + " so far");
                    }
                }

                // Example: 20 stolen children give fifthStolen 4 and tenthStolen 2. The first three species,
                // best first, whose LastImproved is within DropOffAge get 4, 4 and 2. Each share
                // also becomes that species' champion quota, and a share is skipped if too few
                // children remain.
                fifthStolen = tempStolen / 5;
                tenthStolen = tempStolen / 10;
                speciesIndex = 0;

                //Give the stolen children to the best improving species
                for (int i = 0; i < 3; i++)
                {
                    while (speciesIndex != sortedSpecies.Count && sortedSpecies[speciesIndex].LastImproved > Global.DropOffAge)
                    {
                        speciesIndex++;
                    }

                    int stolenShare = fifthStolen;
                    if (i == 2)
                    {
                        stolenShare = tenthStolen;
                    }

                    if (tempStolen >= stolenShare && speciesIndex != sortedSpecies.Count)
                    {
                        sortedSpecies[speciesIndex].Organisms[0].ChampionOffspring = stolenShare;
                        sortedSpecies[speciesIndex].ExpectedOffspring += stolenShare;
                        tempStolen -= stolenShare;
                        speciesIndex++;
                    }
                }

                while (speciesIndex != sortedSpecies.Count && sortedSpecies[speciesIndex].LastImproved > Global.DropOffAge)
                {
                    speciesIndex++;
                }

                // The rest goes out in lots of up to 3 to further improving species. A species
                // takes its lot on a 90% draw; a missed draw retries the same species on the next
                // pass.
                while (tempStolen > 0 && speciesIndex != sortedSpecies.Count)
                {
                    if (Global.RandFloat(0, 1f) > 0.1f)
                    {
                        if (tempStolen > 3)
                        {
                            sortedSpecies[speciesIndex].Organisms[0].ChampionOffspring = 3;
                            sortedSpecies[speciesIndex].ExpectedOffspring += 3;
                            tempStolen -= 3;
                        }
                        else
                        {
                            sortedSpecies[speciesIndex].Organisms[0].ChampionOffspring = tempStolen;
                            sortedSpecies[speciesIndex].ExpectedOffspring += tempStolen;
                            tempStolen = 0;
                        }

                        speciesIndex++;
                    }

                    while (speciesIndex != sortedSpecies.Count && sortedSpecies[speciesIndex].LastImproved > Global.DropOffAge)
                    {
                        speciesIndex++;
                    }
                }

                //Leftovers go to the best species
                if (tempStolen > 0)
                {
                    sortedSpecies[0].Organisms[0].ChampionOffspring += tempStolen;
                    sortedSpecies[0].ExpectedOffspring += tempStolen;
                    tempStolen = 0;
                }
            }

            // Drops the organisms that AdjustFitness marked for elimination from both their
            // species and the population list, so only survivors can become parents.
            foreach (Organism o in this.organisms) {
                if (o.Eliminate)
                {
                    UnityEngine.Debug.Log("ELIMINATE");
                    o.Species.RemoveOrganism(o);
                }
            }
            this.organisms.RemoveAll(o => o.Eliminate == true);

            // Reproduce can append species to this same list, so after each call the current
            // species is found again by its id. Species appended during breeding are visited too,
            // but they start with zero expected offspring and breed nothing.
            int curSpeciesNum = 0;
            int curSpeciesId = species[curSpeciesNum].id;
            while (curSpeciesNum != species.Count)
            {
                species[curSpeciesNum].Reproduce(this, sortedSpecies, _gen);
                for (int k = 0; k != this.species.Count; k++)
                {
                    if (this.species[k].id == curSpeciesId)
                    {
                        curSpeciesNum = k;
                    }
                }
                curSpeciesNum++;

                if (curSpeciesNum != species.Count)
                {
                    curSpeciesId = species[curSpeciesNum].id;
                }
            }

            //Thanos snap all organisms from species
            this.organisms.RemoveAll(o =>
            {
                // Every parent is removed from its species and from this list. Only the babies,
                // already filed into species by Reproduce, remain in the species lists.
                o.Species.RemoveOrganism(o);
                o = null;
                return true;
            });

            // Rebuilds the population from the species lists. Empty species are dropped. Species
            // created this generation lose their Novel flag instead of aging, and older ones age
            // by one. Every organism gets a fresh sequential genome id starting from 0.
            int orgCount = 0;
            this.species.RemoveAll(s =>
            {
                bool returns = s.Organisms.Count == 0;
                if (!returns)
                {
                    if (s.Novel)
                    {
                        s.Novel = false;
                    }
                    else
                    {
                        s.age += 1;
                    }
                    foreach (Organism o in s.Organisms)
                    {
                        o.Genotype.id = orgCount++;
                        this.organisms.Add(o);
                    }
                }
                else
                {
                    s = null;
                }
                
                return returns;
            });

            // The innovation list is emptied, so MutateAddNode and MutateAddLink start the next
            // generation with no recorded innovations.
            this.innovations.RemoveAll(i =>
            {
                i = null;
                return true;
            });

            //Check poulation champion was not 'disbanded' in reproduction due to children being distanced 
            bool found = false;
            foreach (Species s in this.species)
            {
                if (s.id == best_id)
                {
                    found = true;
                }
            }
            if (!found)
            {
                UnityEngine.Debug.Log("BEST SPIECES WAS DELETED!?!?!");
            }

            //Report Champion child / clones
            foreach (Organism o in this.organisms)
            {
                if (o.PopChampionChild)
                {
                    UnityEngine.Debug.Log("The Clone / Child of the Population champion made it to the next generation! (" + _gen + ")");
                }
            }

            UnityEngine.Debug.Log("Stolen children: " + tempStolen + "( " + _gen + ")");

            return true;
        }

        /// <summary>
        /// Ranks the Organisms in each species based on fitness value
        /// </summary>
        public bool RankSpecies()
        {
            // Each species sorts its members by Fitness, highest first, so its First() returns its
            // best member. ChampionOrganism relies on this order.
            foreach (Species s in this.species)
            {
                s.RankOrganisms();
            }
            return true;
        }

        /// <summary>
        /// Estimate averages for all species
        /// </summary>
        public void EstimateAverages()
        {
            foreach (Species s in this.species)
            {
                s.EstimateAverage();
            }
        }

        /// <summary>
        /// Selects a parent species based upon estimated average fitness, preferably a fitter one.
        /// </summary>
        public Species SelectParentSpecies()
        {
            // Roulette-wheel choice weighted by each species' stored EstimatedAverage, which must
            // be current (see EstimateAverages). Example: averages of 1 and 3 give a total of 4. A
            // draw of 0.5 puts the spot at 2; the first species covers only 1, so the second is
            // returned.
            float total = 0;
            float randomSpot = 0;
            float count = 0;

            foreach (Species s in this.species)
            {
                total += s.EstimatedAverage;
            }
            int speciesIndex = 0;

            randomSpot = Global.RandFloat(0, 1) * total;
            count = this.species[speciesIndex].EstimatedAverage;
            while (count < randomSpot)
            {
                speciesIndex++;
                count += this.species[speciesIndex].EstimatedAverage;
            }
            return this.species[speciesIndex];
        }

        /// <summary>
        /// Removes species that has been disposed of
        /// </summary>
        /// <param name="_species">Species to eliminate</param>
        public bool RemoveSpecies(Species _species)
        {
            // Returns false, leaving the list unchanged, when no species with that id is listed.
            if (this.species.Exists(s => s.id == _species.id))
            {
                this.species.Remove(_species);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cull the worst performing Organism from a species
        /// </summary>
        /// <returns>Worst organisms</returns>
        public Organism RemoveWorst()
        {
            // The score is fitness divided by species size, so members of large species score
            // lower and are culled first. Only organisms at MaturityMinimum or above are
            // considered, and a score must be below 1000000 to be picked.
            float score = 0;
            float lowestScore = 1000000;
            Organism worstOrganism = null;
            Species s = null;

            foreach (Organism o in this.organisms)
            {
                score = o.Fitness / o.Species.Organisms.Count;
                if (score < lowestScore && o.Maturity >= Global.MaturityMinimum)
                {
                    lowestScore = score;
                    worstOrganism = o;
                    s = o.Species;
                }
            }

            if (worstOrganism != null)
            {
                s.RemoveOrganism(worstOrganism);
                this.organisms.Remove(worstOrganism);

                // An emptied species is dropped from the list. Otherwise its estimated average is
                // recomputed without the removed member.
                if (s.Organisms.Count == 0)
                {
                    RemoveSpecies(s);
                    s = null;
                }
                else
                {
                    s.EstimateAverage();
                }
            }

            return worstOrganism;
        }

        /// <summary>
        /// Champion of the population is reproduced and mutated, which is placed into another Species, or a new one if it does not fit into an existing one
        /// </summary>
        /// <param name="_gen">Current generation</param>
        public Organism ReproduceChampion(int _gen)
        {
            // Only mature organisms with fitness above 0 can be picked. The copy gets a Gaussian
            // weight mutation half the time.
            float maxFitness = 0;
            Organism championOrganism = null;


            foreach (Organism o in this.organisms)
            {
                if (o.Fitness > maxFitness && o.Maturity >= Global.MaturityMinimum)
                {
                    championOrganism = o;
                    maxFitness = o.Fitness;
                }
            }

            Genome newGenome = new Genome(championOrganism.Genotype.Duplicate(_gen));
            float mutatePower = Global.WeightMutationPower;

            if (Global.RandFloat(0, 1) < 0.5)
            {
                newGenome.MutateWeights(mutatePower, 1.0f, Mutator.Gaussian);
            }


            Organism newOrganism = new Organism(newGenome, 0, _gen);

            // The copy joins the first species whose first member is compatible. Otherwise it goes
            // into a new species marked Novel with the next lastSpecies id. Either way, it is also
            // added to the organism list.
            if (this.species.Count == 0)
            {
                Species tempSpecies = new Species(++this.lastSpecies, true);
                tempSpecies.AddOrganism(newOrganism);
                newOrganism.Species = tempSpecies;
                species.Add(tempSpecies);
            }
            else
            {
                int speciesIndex = 0;
                Organism comparedOrganism = this.species[speciesIndex].First();
                bool found = false;
                while ((speciesIndex != this.species.Count) && !found)
                {
                    if (comparedOrganism == null)
                    {
                        speciesIndex++;
                        if (speciesIndex != this.species.Count)
                        {
                            comparedOrganism = this.species[speciesIndex].First();
                        }
                    }
                    else  {
                        if (newOrganism.Genotype.Compatibility(comparedOrganism.Genotype) < Global.CompatThreshold)
                        {
                            newOrganism.Species = this.species[speciesIndex];
                            this.species[speciesIndex].AddOrganism(newOrganism);
                            found = true;
                        }
                        else
                        {
                            
                            speciesIndex++;
                            if (speciesIndex != this.species.Count)
                            {
                                comparedOrganism = this.species[speciesIndex].First();
                            }
                        }
                    }
                }
                //If not place in new one
                if (!found)
                {
                    Species tempSpecies = new Species(++this.lastSpecies, true);
                    tempSpecies.AddOrganism(newOrganism);
                    newOrganism.Species = tempSpecies;
                    species.Add(tempSpecies);
                }
            }

            this.organisms.Add(newOrganism);
            return newOrganism;
        }

        /// <summary>
        /// Re-speciates a single Organism to another Species, or a new one if it does not fit into an existing one
        /// </summary>
        /// <param name="org">Organism to be respeciated</param>
        public void ReassignSpecies(Organism org)
        {
            // Scans species in order and stops at the first compatible one. If that is the
            // organism's own species nothing changes; otherwise the organism moves there. With no
            // compatible species, it moves into a new Novel species, which is appended after the
            // move.
            Organism temp = species[0].First();
            bool found = false;
            for (int s = 0; s < species.Count; s++)
            {
                temp = species[s].First();
                if (temp == null)
                {
                    continue;
                }
                if (org.Genotype.Compatibility(temp.Genotype) < Global.CompatThreshold)
                {
                    if (org.Species == temp.Species)
                    {
                        found = true;
                        break;
                    } else {
                        SwitchSpecies(ref org, temp.Species);
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                Species newSpecies = new Species(++lastSpecies, true);
                SwitchSpecies(ref org, newSpecies);
                species.Add(newSpecies);
            }
        }

        /// <summary>
        /// Switches the species a Organism is in?
        /// </summary>
        /// <param name="org">Organism that has been switched</param>
        /// <param name="newSpecies">The species with the new Organism</param>
        public void SwitchSpecies(ref Organism org, Species newSpecies)
        {
            // Keeps the organism's Species field and both member lists in step and drops the old
            // species once it is empty. It also refreshes the estimated averages, so
            // SelectParentSpecies sees the change.
            Species oldSpecies = org.Species;

            org.Species.RemoveOrganism(org);

            org.Species = newSpecies;
            newSpecies.AddOrganism(org);

            if (oldSpecies.Organisms.Count == 0)
            {
                RemoveSpecies(oldSpecies);
                oldSpecies = null;
                newSpecies.EstimateAverage();
            }
            else
            {
                oldSpecies.EstimateAverage();
                newSpecies.EstimateAverage();
            }
        }


        public Organism ChampionOrganism
        {
            get {
                // Ranking first makes each species' First() its best member by Fitness, and among
                // those the highest OriginalFitness wins. If none is above 0, a new empty Organism
                // is returned rather than null.
                Organism currentChampion = new Organism();
                RankSpecies();

                float maxFitness = 0;
                for (int s = 0; s < species.Count; s++)
                {
                    if (species[s].First().OriginalFitness > maxFitness)
                    {
                        maxFitness = species[s].First().OriginalFitness;
                        currentChampion = species[s].First();
                    }
                }
                return currentChampion;
            }
        }

        public List<Innovation> Innovations
        {
            get
            {
                return this.innovations;
            }
            set =>
                this.innovations = value;
        }
        public List<Species> SpeciesList
        {
            get => this.species;
            set => this.species = value;
        }
        public List<Organism> Organisms
        {
            get => this.organisms;
            set => this.organisms = value;
        }
        public float CurInnovNum { get => this.curInnovNum; set => this.curInnovNum = value; }
        public int CurNodeId { get => this.curNodeId; set => this.curNodeId = value; }
        public int LastSpecies { get => this.lastSpecies; set => this.lastSpecies = value; }
        public float HighestFitness { get => this.highestFitness; set => this.highestFitness = value; }
    }
}
