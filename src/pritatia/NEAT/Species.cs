/*
 * Keeps one species, meaning the organisms judged compatible with its first member, along with age
 * and improvement bookkeeping. In each Epoch, AdjustFitness penalizes stagnant or flagged species,
 * shares fitness among members, ranks them and marks all but the top survivors for elimination.
 * CountOffspring then turns per-member expectations into a whole-number quota. Reproduce fills
 * that quota with clones, mutants and crossovers and files every baby into a compatible species of
 * the population or a new one. Species are compared and ordered through First(), so the member
 * list must stay ranked between AdjustFitness and Reproduce.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pritatia.NEAT
{
    [System.Serializable]
    class Species
    {
        public int id;
        /// <summary>
        /// Generations lived, starting at 1. Epoch adds one each generation, except that a Novel
        /// species has its flag cleared instead.
        /// </summary>
        public int age;
        float avgFitness;
        float maxFitness;
        /// <summary>
        /// Best original fitness of the top member so far. Raising it sets lastImprovement to the
        /// current age.
        /// </summary>
        float maxFitnessEver;
        int expectedOffspring;
        /// <summary>
        /// Set on species created during breeding; it spares them one round of aging in Epoch.
        /// </summary>
        bool novel;
        bool beenChecked;
        /// <summary>
        /// While set, AdjustFitness cuts every member's fitness to 1%.
        /// </summary>
        bool obliterate;
        int lastImprovement;
        /// <summary>
        /// Cached by EstimateAverage and read through EstimatedAverage when a parent species is
        /// selected.
        /// </summary>
        float avgEstimatedFit;
        [SerializeField]
        List<Organism> organisms = new List<Organism>();

        public Species()
        {
        }

        /// <summary>
        /// Create a new Species
        /// </summary>
        /// <param name="_id">The Serpies's ID</param>
        /// <param name="_novelty">Whether the species is newly created</param>
        public Species(int _id, bool _novelty = false)
        {
            // A new species starts at age 1 with no record, so its first AdjustFitness with any
            // positive top score sets lastImprovement.
            id = _id;
            age = 1;
            avgFitness = 0;
            avgEstimatedFit = 0;
            expectedOffspring = 0;
            lastImprovement = 0;
            maxFitness = 0;
            maxFitnessEver = 0;
            obliterate = false;
            novel = _novelty;
        }

        /// <summary>
        /// Ranks the Organisms in the Species
        /// </summary>
        public bool RankOrganisms()
        {
            // Sorts ascending by the current Fitness and then reverses, leaving the highest first.
            this.organisms.Sort(delegate (Organism x, Organism y)
            {
                return x.Fitness.CompareTo(y.Fitness);
            });
            this.organisms.Reverse();
            return true;
        }

        /// <summary>
        /// Estimates the average fitness of all Organisms with enough maturity
        /// </summary>
        /// <returns>The average fitness of the species</returns>
        public float EstimateAverage()
        {
            // Averages only members at MaturityMinimum or above; when there are none, it stores 0.
            float currAverage = 0;
            float organismCount = 0;
            foreach (Organism o in this.organisms)
            {
                if (o.Maturity >= Global.MaturityMinimum)
                {
                    currAverage += o.Fitness;
                    organismCount++;
                }
            }
            if (organismCount > 0)
            {
                this.avgEstimatedFit = currAverage / organismCount;
            }
            else
            {
                this.avgEstimatedFit = 0;
            }
            return this.avgEstimatedFit;
        }

        /// <summary>
        /// Allows for multiple stagnant lines to compete and perhaps create the new best one
        /// </summary>
        public void AdjustFitness()
        {
            // A positive age_debt means the species has gone about DropOffAge generations without
            // improving, and a result of 0 is raised to 1. Example with DropOffAge 15 and
            // lastImprovement 5: age 18 gives -1 and no penalty; age 19 gives 0, which is raised
            // to 1 and penalized.
            int age_debt = (age - lastImprovement + 1) - Global.DropOffAge;
            
            if (age_debt == 0) {
                age_debt = 1;
            }

            foreach (Organism o in this.organisms)
            {
                //Remember the original fitness before we do any adjustments
                o.OriginalFitness = o.Fitness;

                if (age_debt >= 1 || obliterate)
                {
                    o.Fitness *= 0.01f;
                }

                // Species aged 10 or less have their fitness scaled by AgeSignificance.
                if (this.age <= 10)
                {
                    o.Fitness *= Global.AgeSignificance;
                }
                // Negative fitness becomes 0.001 before sharing, so every share stays positive.
                if (o.Fitness < 0)
                {
                    o.Fitness = 0.001f;
                }
                // Fitness sharing: dividing by the member count stops a large species from taking
                // the whole population. Example: a fitness of 10 in a species of 4, with no other
                // factor, becomes 2.5.
                o.Fitness = o.Fitness / this.organisms.Count;
            }

            RankOrganisms();

            // A new record makes lastImprovement the current age, which brings age_debt back down
            // in the next epoch.
            if (this.organisms[0].OriginalFitness > this.maxFitnessEver)
            {
                this.lastImprovement = this.age;
                this.maxFitnessEver = this.organisms[0].OriginalFitness;
            }

            // numSurvive is floor(SurvivalThreshold × count + 1), capped at the count, and members
            // at that index and beyond are marked Eliminate. Example: a threshold of 0.2 with 10
            // members keeps the top 3. For a non-negative threshold, the top member always
            // survives.
            int numSurvive = Mathf.FloorToInt(Global.SurvivalThreshold * this.organisms.Count + 1.0f);
            int organismCount = 0;

            this.organisms[organismCount].Champion = true;

            for (int counter = 1; counter <= numSurvive; counter++)
            {
                if (organismCount != organisms.Count)
                {
                    organismCount++;
                }
            }

            for (; organismCount != organisms.Count; organismCount++)
            {
                this.organisms[organismCount].Eliminate = true;
            }
        }
        
        /// <summary>
        /// Fills this species' expectedOffspring quota for the current epoch. It needs the members
        /// ranked best first and the eliminated ones already removed. Parents stay in the lists
        /// while breeding, so babies are matched against the previous generation's first members.
        /// Each baby is added only to a species in _pop.SpeciesList; Epoch collects the babies into
        /// the organism list afterwards.
        /// </summary>
        public bool Reproduce(Population _pop, List<Species> _sortedSpecies, int _gen)
        {
            
            Organism mom = null;
            Organism dad = null;
            Organism baby = null;
            Organism bestOrganism = null;
            Organism comparedOrganism = null;
            Genome newGenome = null;
            Species newSpecies = null;
            Species prevSpecies = null;
            NNetwork neuralNet = null;

            float mutatePower = Global.WeightMutationPower;
            // Index of the last surviving member; it is the upper end for random parent picks.
            int lastIndex = organisms.Count - 1;

            int randomSpotMom = 0;
            int randomSpotDad = 0;
            int randomSpot = 0;


            bool mutStructChild = false;
            bool mateChild = false;
            bool interspeciesFlag = false;
            bool popChampFlag = false;

            // An empty species produces nothing, whatever its quota.
            if ((expectedOffspring > 0) && (organisms.Count == 0))
            {
                return false;
            }

            if (this.organisms.Count == 0)
            {
                Debug.Log("Gen: " + _gen + " Species Empty");
                return false;
            }

            // Members were ranked in AdjustFitness, so index 0 is the species champion.
            bestOrganism = organisms[0];

            
            for (int counter = 0; counter < expectedOffspring; counter++)
            {
                mutStructChild = false;
                mateChild = false;
                interspeciesFlag = false;
                if (expectedOffspring > Global.PopulationSize)
                {
                    Debug.LogWarning("Expecting more offspring than the population size allows");
                }

                Debug.Log("Champ Offspring: " + bestOrganism.ChampionOffspring);
                
                // The champion quota set by Epoch is filled first, and each unit is a copy of the
                // best member. While more than one unit remains, the copy is changed: 80% of the
                // time by weight mutation (always when MutateAddLinkProb is 0), otherwise by
                // adding a link. The last unit is an unmutated copy.
                if (bestOrganism.ChampionOffspring > 0)
                {
                    mom = bestOrganism;
                    newGenome = mom.Genotype.Duplicate(counter);

                    //Significant mutations on species champ
                    if (bestOrganism.ChampionOffspring > 1)
                    {
                        if ((Global.RandFloat(0, 1) < 0.8f) || (Global.MutateAddLinkProb == 0))
                        {
                            newGenome.MutateWeights(mutatePower, 1.0f, Mutator.Gaussian);
                        }
                        else {
                            neuralNet = newGenome.Genesis3(_gen);
                            float tempInnov = _pop.CurInnovNum;
                            newGenome.MutateAddLink(_pop.Innovations, ref tempInnov, Global.NewLinkTries);
                            _pop.CurInnovNum = tempInnov;
                            neuralNet = null;
                            mutStructChild = true;
                        }
                    }

                    baby = new Organism(newGenome, 0, _gen);

                    //If species champion, spread to whole population
                    if ((bestOrganism.ChampionOffspring == 1) && bestOrganism.PopChampion)
                    {
                        baby.PopChampionChild = true;
                        baby.highFit = mom.OriginalFitness;
                    }

                    bestOrganism.ChampionOffspring--;
                }

                //Clone the species champion once in larger species
                else if (!popChampFlag && expectedOffspring > 5)
                {
                    mom = bestOrganism;

                    newGenome = mom.Genotype.Duplicate(counter);
                    baby = new Organism(newGenome, 0, _gen);
                    popChampFlag = true;
                }
                //If we don't mate
                else if ((Global.RandFloat(0, 1) < Global.MutateOnlyProb) || (lastIndex == 0))
                {
                    randomSpot = Global.RandInt(0, lastIndex, false);
                    mom = organisms[randomSpot];

                    newGenome = mom.Genotype.Duplicate(counter);
                    PerformMutations(ref newGenome, ref _pop, ref mutStructChild, mutatePower, _gen);

                    baby = new Organism(newGenome, 0, _gen);
                }
                //If organism with a mate (not above champion unless no mating chance is granted)
                else
                {
                    randomSpotMom = Global.RandInt(0, lastIndex, false);
                    mom = organisms[randomSpotMom];

                    // Interspecies mating happens with probability InterspiecesMateRate. Otherwise
                    // the father is a random member of this species, drawn from the same range as
                    // the mother.
                    if (Global.RandFloat(0, 1) > Global.InterspiecesMateRate)
                    {
                        randomSpotDad = Global.RandInt(0, lastIndex, false);
                        dad = organisms[randomSpotDad];
                    }
                    else
                    {
                        prevSpecies = this;

                        // Up to 5 draws try to land on another species. A Gaussian value's
                        // magnitude is divided by 4, capped at 1, scaled over the best-first
                        // sorted list and rounded, so low indexes (the fitter species) come up
                        // most. Example: 5 species and a value of 0.3 give floor(0.3 × 4 + 0.5) =
                        // 1. The father is the first member of the chosen species.
                        for (int count = 0; (prevSpecies == this) && (count < 5); count++) {
                            float sp = Mathf.Abs(Global.GaussRand()) / 4;
                            if (sp > 1)
                            {
                                sp = 1;
                            }

                            int tempSpp = Mathf.FloorToInt((sp * (_sortedSpecies.Count - 1)) + 0.5f);

                            if (tempSpp < _sortedSpecies.Count)
                            {

                                if (_sortedSpecies[tempSpp] != null) {
                                    prevSpecies = _sortedSpecies[tempSpp];
                                } else {
                                    Debug.Log("Invalid random species number: " + tempSpp + " at gen: " + _gen);
                                    tempSpp = Global.RandInt(0, _sortedSpecies.Count, true);
                                    prevSpecies = _sortedSpecies[tempSpp];
                                }
                            } else {
                                Debug.Log("Invalid random species number: " + tempSpp + " at gen: " + _gen);
                                tempSpp = Global.RandInt(0, _sortedSpecies.Count, true);
                                prevSpecies = _sortedSpecies[tempSpp];
                            }
                            prevSpecies = _sortedSpecies[tempSpp];

                        }
                        dad = prevSpecies.Organisms[0];
                        interspeciesFlag = true;
                    }

                    PerformMating(ref newGenome, mom, dad, ref baby, ref _pop, ref mateChild, ref mutStructChild, interspeciesFlag, mutatePower, _gen, counter);
                }

                //Baby stats
                baby.MutStructChild = mutStructChild;
                baby.MateChild = mateChild;

                // Files the baby in the first species of the population whose first member is
                // compatible, or else in a new Novel species with the next LastSpecies id. The
                // first branch applies only when the population has no species at all.
                int speciesCounter = 0;
                int newSpeciesId;
                if (speciesCounter == _pop.SpeciesList.Count)
                {
                    _pop.LastSpecies = newSpeciesId = _pop.LastSpecies + 1;
                    newSpecies = new Species(newSpeciesId, true);
                    newSpecies.AddOrganism(baby);
                    baby.Species = newSpecies;
                    _pop.SpeciesList.Add(newSpecies);
                }
                else
                {
                    Organism curOrg = _pop.SpeciesList[speciesCounter].First();
                    bool found = false;
                    while ((speciesCounter != _pop.SpeciesList.Count) && !found) {
                        if (curOrg == null) {
                            speciesCounter++;
                            if (speciesCounter != _pop.SpeciesList.Count)
                            {
                                curOrg = _pop.SpeciesList[speciesCounter].First();
                            }
                        } else if (baby.Genotype.Compatibility(curOrg.Genotype) < Global.CompatThreshold) {
                            _pop.SpeciesList[speciesCounter].AddOrganism(baby);
                            baby.Species = _pop.SpeciesList[speciesCounter];
                            found = true;
                        }
                        else
                        {
                            speciesCounter++;
                            if (speciesCounter != _pop.SpeciesList.Count)
                            {
                                curOrg = _pop.SpeciesList[speciesCounter].First();
                            }
                        }
                    }
                    if (!found) {
                        _pop.LastSpecies = newSpeciesId = _pop.LastSpecies + 1;
                        newSpecies = new Species(newSpeciesId, true);
                        newSpecies.AddOrganism(baby);
                        baby.Species = newSpecies;
                        _pop.SpeciesList.Add(newSpecies);
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Return mutated child
        /// </summary>
        /// <param name="_mutatee">Genotype for baby</param>
        /// <param name="_pop">The population</param>
        /// <param name="_mutStructChild">Mutation structure child</param>
        /// <param name="_mutPower">The power of mutation</param>
        /// <param name="_gen">The current generation</param>
        private void PerformMutations(ref Genome _mutatee, ref Population _pop, ref bool _mutStructChild, float _mutPower, int _gen)
        {
            // Structural mutations exclude the rest: add-node with MutateAddNodeProb, else
            // add-link with MutateAddLinkProb. Only when neither fires are the trait, weight,
            // toggle and re-enable mutations each tried independently. The counters are copied
            // into locals and written back because properties cannot be passed as ref arguments.
            NNetwork newNet = null;
            int currNode = 0;

            float currInnov = 0;

            if (Global.RandFloat(0, 1) < Global.MutateAddNodeProb)
            {
                currNode = _pop.CurNodeId;
                currInnov = _pop.CurInnovNum;
                _mutatee.MutateAddNode(_pop.Innovations, ref currNode, ref currInnov);
                _mutStructChild = true;
                _pop.CurNodeId = currNode;
                _pop.CurInnovNum = currInnov;
            }
            else if (Global.RandFloat(0, 1) < Global.MutateAddLinkProb)
            {
                newNet = _mutatee.Genesis3(_gen);
                currInnov = _pop.CurInnovNum;
                _mutatee.MutateAddLink(_pop.Innovations, ref currInnov, Global.NewLinkTries);
                _pop.CurInnovNum = currInnov;
                newNet = null;
                _mutStructChild = true;
            }
            else
            {
                //Other mutations
                if (Global.RandFloat(0, 1) < Global.MutateRandTraitProb) {
                    _mutatee.MutateRandomTrait();
                }

                if (Global.RandFloat(0, 1) < Global.MutateLinkTraitProb) {
                    _mutatee.MutateLinkTrait(1);
                }

                if (Global.RandFloat(0, 1) < Global.MutateNodeTraitProb) {
                    _mutatee.MutateNodeTrait(1);
                }

                if (Global.RandFloat(0, 1) < Global.MutateLinkWeightsProb)
                {
                    _mutatee.MutateWeights(_mutPower, 1, Mutator.Gaussian);
                }
                if (Global.RandFloat(0, 1) < Global.MutateToggleEnableProb)
                {
                    _mutatee.MutateEnableToggle(1);
                }
                if (Global.RandFloat(0, 1) < Global.MutateGeneReenableProb)
                {
                    _mutatee.MutateReEnable();
                }
            }
        }

        /// <summary>
        /// Mixes traits to create a child
        /// </summary>
        /// <param name="_childGenome">Genome of the child</param>
        /// <param name="_mother">First parent</param>
        /// <param name="_father">Second parent</param>
        /// <param name="_child">Reference to the child</param>
        private void PerformMating(ref Genome _childGenome, Organism _mother, Organism _father, ref Organism _child, ref Population _pop, ref bool _mateChild, ref bool _mutStructChild, bool _outside, float _mutPower, int _gen, int _index)
        {
            // Picks the crossover: multipoint with MateMultiPointProb, otherwise averaged
            // multipoint with probability Avg / (Avg + Single), else single point. Example: with
            // Avg 0.4 and Single 0, the averaged form is certain once the first draw fails.
            if (Global.RandFloat(0, 1) < Global.MateMultiPointProb)
            {
                _childGenome = _mother.Genotype.MateMultipoint(_father.Genotype, _index, _mother.OriginalFitness, _father.OriginalFitness, _outside);
            }
            else if (Global.RandFloat(0, 1) < (Global.MateMultiPointAvgProb / (Global.MateMultiPointAvgProb + Global.MateSinglePointProb)))
            {
                _childGenome = _mother.Genotype.MateMultipointAvg(_father.Genotype, _index, _mother.OriginalFitness, _father.OriginalFitness, _outside);
            }
            else
            {
                _childGenome = _mother.Genotype.MateSinglePoint(_father.Genotype, _index);
            }


            _mateChild = true;

            // The child is also mutated unless MateOnlyProb wins the draw. It is always mutated
            // when both parents share a genome id or their genomes have a compatibility of 0.
            if (Global.RandFloat(0, 1) > Global.MateOnlyProb || (_father.Genotype.id == _mother.Genotype.id) || (_father.Genotype.Compatibility(_mother.Genotype) == 0))
            {
                PerformMutations(ref _childGenome, ref _pop, ref _mutStructChild, _mutPower, _gen);
                _child = new Organism(_childGenome, 0, _gen);
            }
            else
            {
                _child = new Organism(_childGenome, 0, _gen);
            }
        }

        /// <summary>
        /// Counts the expected offspring of the species, carrying fractional parts over in the skim
        /// </summary>
        /// <param name="_skim">Fractional offspring carried over from previous species</param>
        /// <returns>The remaining fractional offspring</returns>
        public float CountOffspring(float _skim)
        {
            // Floors each member's expected offspring into the species quota and adds the
            // fractions to _skim. Once _skim exceeds 1, its whole part is added to the quota too.
            // Example starting from _skim 0 with expectations of 1.4, 0.9 and 1.8: the quota is 1,
            // gains 1 when skim reaches 1.3, then gains 1 plus 1 more at 1.1, for a total of 4,
            // and 0.1 is returned. A skim of exactly 1 waits for the next member.
            int expectedOs = 0;
            float fractionalExpOS = 0;
            int integerExpOS = 0;

            this.expectedOffspring = 0;

            foreach (Organism o in this.organisms)
            {
                expectedOs = Mathf.FloorToInt(o.ExpectedOffspring);
                fractionalExpOS = o.ExpectedOffspring - expectedOs;
                this.expectedOffspring += expectedOs;
                _skim += fractionalExpOS;
                if (_skim > 1)
                {
                    integerExpOS =  Mathf.FloorToInt(_skim);
                    this.expectedOffspring += integerExpOS;
                    _skim -= integerExpOS;
                }
            }

            return _skim;
        }

        /// <summary>
        /// Add Organsim to list of organisms
        /// </summary>
        public bool AddOrganism(Organism _org)
        {
            this.organisms.Add(_org);
            return true;
        }

        /// <summary>
        /// Remove Organism from species
        /// </summary>
        /// <param name="_org">The 'undesired' Organism</param>
        public bool RemoveOrganism(Organism _org)
        {
            // When the organism is not a member, it logs a warning and returns false, and the list
            // is left unchanged.
            if (this.organisms.Contains(_org))
            {
                this.organisms.Remove(_org);
                return true;
            }

            Debug.LogWarning("Attempted to remove an Organism that is not in the Species!");
            return false;
        }


        /// <summary>
        /// Returns the first Organism in the species
        /// </summary>
        public Organism First()
        {
            // Indexing an empty list throws, so callers need a non-empty species. After ranking,
            // this is the best member.
            return this.organisms[0];
        }

        public List<Organism> Organisms
        {
            get => this.organisms;
            set => this.organisms = value;
        }
        public bool Obliterate
        {
            get => this.obliterate;
            set => this.obliterate = value;
        }
        public bool Novel
        {
            get => this.novel;
            set => this.novel = value;
        }
        public int ExpectedOffspring
        {
            get => this.expectedOffspring;
            set => this.expectedOffspring = value;
        }
        public int LastImprovement
        {
            get => this.lastImprovement;
            set => this.lastImprovement = value;
        }

        /// <summary>
        /// Generations since the top score last rose. Epoch gives stolen children only to species
        /// where this is at most DropOffAge.
        /// </summary>
        public int LastImproved {
           get {
                return this.age - this.lastImprovement;
            }
         }

        public float EstimatedAverage
        {
            get => this.avgEstimatedFit;
            set => this.avgEstimatedFit = value;
        }
    }
}
