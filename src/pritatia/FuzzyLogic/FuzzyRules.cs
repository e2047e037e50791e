/*
 * Holds a 5×5 rule table that maps each pairing of a line-distance set and a delta set to an
 * output Volumes value, and evaluates that table for a pair of inputs. DetermineRuleValidity
 * rebuilds two lists parallel to the table: whether each rule fires, and its strength, which is
 * the smaller of the two membership values. FuzzyLogicSystem reads Rules, ValidRules and
 * MembershipValues by one index right after evaluation, so the three lists must keep the same
 * length and order.
 */
using System.Collections.Generic;

namespace pritatia.FuzzyLogic
{
    /// <summary>
    /// This class is used to handle all the fuzzy rules.
    /// 
    /// </summary>
    public class FuzzyRules
    {
        private List<Volumes> rules;
        private List<bool> validRules;
        private List<float> membershipValues;
        public FuzzyRules()
        {
            List<Volumes> newRules = new List<Volumes>();

            #region NFMDC

            // Row-major table: each group of five is one distance set, most negative first, with
            // one entry per delta set, so rule t pairs distance set t/5 with delta set t%5; e.g. t
            // = 7 is distance set 1 with delta set 2 and gives Middle.
            newRules.Add(Volumes.FarLeft);
            newRules.Add(Volumes.FarLeft);
            newRules.Add(Volumes.Left);
            newRules.Add(Volumes.Middle);
            newRules.Add(Volumes.Middle);

            newRules.Add(Volumes.FarLeft);
            newRules.Add(Volumes.Left);
            newRules.Add(Volumes.Middle);
            newRules.Add(Volumes.Middle);
            newRules.Add(Volumes.Right);

            newRules.Add(Volumes.Left);
            newRules.Add(Volumes.Left);
            newRules.Add(Volumes.Middle);
            newRules.Add(Volumes.Right);
            newRules.Add(Volumes.Right);

            newRules.Add(Volumes.Left);
            newRules.Add(Volumes.Middle);
            newRules.Add(Volumes.Middle);
            newRules.Add(Volumes.Right);
            newRules.Add(Volumes.FarRight);

            newRules.Add(Volumes.Middle);
            newRules.Add(Volumes.Middle);
            newRules.Add(Volumes.Right);
            newRules.Add(Volumes.FarRight);
            newRules.Add(Volumes.FarRight);

            #endregion

            rules = newRules;

            validRules = new List<bool>();
            membershipValues = new List<float>();

            validRules = new List<bool>(rules.Count);
            membershipValues = new List<float>(rules.Count);

            // Pre-filled with one false and one 0 per rule, so the lists line up with rules before
            // the first evaluation.
            for (int t = 0; t < rules.Count; t++)
            {
                validRules.Add(false);
                membershipValues.Add(0f);
            }
        }

        /// <summary>
        /// Determines the rule validities.
        /// </summary>
        /// <param name="input1">First input value to firing algorithm.</param>
        /// <param name="input2">Second input value to firing algorithm.</param>
        /// <param name="lineDistance">First FuzzyVariable. Used to get first MF.</param>
        /// <param name="distance">Second FuzzyVariable. Used to get second MF.</param>
        public void DetermineRuleValidity(float input1, float input2, FuzzyVariable lineDistance, FuzzyVariable distance)
        {
            // Cleared and refilled on every call, so both lists describe only the latest inputs.
            validRules.Clear();
            membershipValues.Clear();

            // Entries are appended in row-major order: entry i*5 + j pairs lineDistance[i] with
            // distance[j], matching the rule table, which gives 25 entries when each variable has
            // five sets.
            for (int i = 0; i < lineDistance.Count; i++)
            {
                for (int j = 0; j < distance.Count; j++)
                {
                    // A rule fires only if each input lies in its set; a rule that doesn't fire
                    // still appends false and 0 so the indices stay aligned.
                    if (MFManager.PointInMF(input2, distance[j]))
                    {
                        if (MFManager.PointInMF(input1, lineDistance[i]))
                        {
                            validRules.Add(true);
                            membershipValues.Add(HandleMembershipValues(input1, input2, lineDistance[i], distance[j]));
                        }
                        else
                        {
                            validRules.Add(false);
                            membershipValues.Add(0f);
                        }
                    }
                    else
                    {
                        validRules.Add(false);
                        membershipValues.Add(0f);
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the lower mf membership value, which corresponds the AND fuzzy operator
        /// </summary>
        /// <param name="input1">First input value to firing algorithm.</param>
        /// <param name="input2">Second input value to firing algorithm.</param>
        /// <param name="lineDistMF">First mf of a rule.</param>
        /// <param name="distMF">Second mf of a rule.</param>
        /// <returns></returns>
        private float HandleMembershipValues(float input1, float input2, MFShape lineDistMF, MFShape distMF)
        {
            // Fuzzy AND as a minimum: 0.7 and 0.4 give 0.4, and equal values return lmd.
            float lmd = 0f;
            float md = 0f;

            lmd = GetMembershipValue(input1, lineDistMF);
            md = GetMembershipValue(input2, distMF);

            float returnValue = lmd;
            if (lmd < md)
            {
                returnValue = lmd;
            }
            else if (lmd > md)
            {
                returnValue = md;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the correct membership value from the membership functions.
        /// </summary>
        /// <param name="input">Input value</param>
        /// <param name="shape">Membership function to use</param>
        /// <returns>Membership value</returns>
        private float GetMembershipValue(float input, MFShape shape)
        {
            // Any shape not tagged Triangle is cast to Trapezoid.
            if (shape.Shape == Shape.Triangle)
            {
                return MFManager.MembershipValueTri(input, (Triangle) shape);
            }
            else
            {
                return MFManager.MembershipValueTrap(input, (Trapezoid) shape);
            }
        }

        /// <summary>
        /// Rules list
        /// </summary>
        public List<Volumes> Rules
        {
            get { return rules; }
        }

        /// <summary>
        /// ValidRules list
        /// </summary>
        public List<bool> ValidRules
        {
            // Returns the live list that DetermineRuleValidity refills, so read it before the next
            // evaluation clears it.
            get { return validRules; }
        }

        /// <summary>
        /// MembershipValues list
        /// </summary>
        public List<float> MembershipValues
        {
            get { return membershipValues; }
        }

    }
}
