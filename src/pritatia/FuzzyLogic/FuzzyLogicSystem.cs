/*
 * Turns a distance from a line and that distance's rate of change into one crisp aiming value.
 * Output first has FuzzyRules mark which of the 25 input pairings fire and how strongly, using the
 * LineDistanceX and LineDelta sets from MembershipFunctions. CreateFinalShape then cuts the
 * AimingX set named by each firing rule to that strength, and MFManager reduces the shapes to one
 * number. The private DefuzzifyCentroid and HandleIntersections compute a weighted mean through
 * two scratch lists that DefuzzifyCentroid empties at the end of each run.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace pritatia.FuzzyLogic
{

    public class FuzzyLogicSystem
    {

        /// <summary>
        /// Source of the input and output fuzzy sets; Output reads LineDistanceX, LineDelta and
        /// AimingX.
        /// </summary>
        private MembershipFunctions mfs;

        //This contains the rules for the fuzzy logic, 
        //all the rule checks are handled here.
        public FuzzyRules rulesManager;

        //These two lists are used to calculate the correct centroid calculation to correspond with the actual shape.
        private List<float> intersectionPoints = new List<float>();
        /// <summary>
        /// Each point HandleIntersections returns is already multiplied by the weight it appends
        /// here, so the sum of this list is the centroid's denominator.
        /// </summary>
        private List<float> multipliers = new List<float>();

        public List<float> debugList = new List<float>();

        /// <summary>
        /// Each instance builds its own sets and rule table.
        /// </summary>
        public FuzzyLogicSystem()
        {
            mfs = new MembershipFunctions();
            rulesManager = new FuzzyRules();
        }

        /// <summary>
        /// The rule flags must be refreshed from these inputs before CreateFinalShape reads them;
        /// otherwise the shape reflects the previous call's inputs.
        /// </summary>
        public float Output(float distanceFromLine, float lineDeltaDistance)
        {
            rulesManager.DetermineRuleValidity(distanceFromLine, lineDeltaDistance, mfs.LineDistanceX, mfs.LineDelta);
            FuzzyOutput finalShape = CreateFinalShape();

            // Uses MFManager's centroid, not this class's private DefuzzifyCentroid.
            float output = MFManager.DefuzzifyCentroid(finalShape);

            return output;
        }

        /// <summary>
        /// method for testing purposes
        /// </summary>
        /// <param name="distanceFromLine"></param>
        /// <param name="lineDeltaDistance"></param>
        public void TestOutput(float distanceFromLine, float lineDeltaDistance)
        {
            // Same path as Output, but logs the result instead of returning it.
            rulesManager.DetermineRuleValidity(distanceFromLine, lineDeltaDistance, mfs.LineDistanceX, mfs.LineDelta);
            FuzzyOutput finalShape = CreateFinalShape();

            float output = MFManager.DefuzzifyCentroid(finalShape);

            Debug.Log("Distance: " + distanceFromLine + " and Delta: " + lineDeltaDistance + ", Produced Mouse speed x: " + output);
        }

        /// <summary>
        /// Creates the fuzzy output
        /// </summary>
        /// <returns>Fuzzy output</returns>
        private FuzzyOutput CreateFinalShape()
        {
            // Rules, ValidRules and MembershipValues are parallel lists read by the same index t,
            // so ValidRules needs at least Rules.Count entries; evaluation supplies 5 × 5 = 25.
            FuzzyOutput finalShape = new FuzzyOutput();
            //Cut the shapes according to membershipvalues
            for (int t = 0; t < rulesManager.Rules.Count; t++)
            {
                // Rules that didn't fire add nothing, so inputs that fire no rule give an empty
                // FuzzyOutput.
                if (rulesManager.ValidRules[t])
                {
                    // The rule's Volumes value cast to int picks which AimingX set is cut to the
                    // rule's strength; e.g. t = 12 (middle distance set, middle delta set) maps to
                    // Volumes.Middle.
                    MFOutputShape newShape = MFManager.CreateShape(rulesManager.MembershipValues[t], mfs.AimingX[(int)rulesManager.Rules[t]]);
                    finalShape.Add(newShape);
                }
            }
            return finalShape;
        }

        /// <summary>
        /// Defuzzification method
        /// </summary>
        /// <param name="finalshape">Fuzzy output</param>
        /// <returns>Output float value</returns>
        private float DefuzzifyCentroid(List<MFOutputShape> finalshape)
        {
            // Numerator: three sample points per shape (left border, middle, right border), each
            // returned already weighted.
            float divider = 0f;

            if (finalshape.Count != 0)
            {
                // Handle Sum
                for (int i = 0; i < finalshape.Count; i++)
                {
                    //LEFT BORDER
                    divider += HandleIntersections(finalshape[i].leftBorder.x, finalshape, i);

                    //MIDDLE
                    divider += HandleIntersections(finalshape[i].Middle.x, finalshape, i);

                    //RIGHT BORDER
                    divider += HandleIntersections(finalshape[i].rightBorder.x, finalshape, i);
                }
            }

            // Counting each distinct weight and summing value × count equals the plain sum of
            // multipliers; e.g. weights 0.3, 0.3, 0.6 give 0.3×2 + 0.6×1 = 1.2.
            List<float> differentValues = multipliers.Distinct().ToList();
            List<int> valueCount = new List<int>();


            foreach (float f in differentValues)
            {
                valueCount.Add(0);
            }

            for (int i = 0; i < differentValues.Count; i++)
            {
                for (int c = 0; c < multipliers.Count; c++)
                {
                    if (multipliers[c] == differentValues[i])
                    {
                        valueCount[i] = valueCount[i] + 1;
                    }
                }
            }

            float newDivider = 0f;
            for (int i = 0; i < differentValues.Count; i++)
            {
                newDivider = newDivider + (valueCount[i]*differentValues[i]);
            }

            // An empty list leaves both sums at 0, logs a warning and returns 0. One triangle at
            // 0.5/4.5/8.5 with top 0.6 and no overlaps gives (0.3 + 2.7 + 5.1) / 1.8 = 4.5.
            if (newDivider != 0)
            {
                divider = divider/(newDivider);
            }
            else
            {
                Debug.LogWarning("Divider is 0, do not divide");
            }

            // Both lists are per-call scratch shared with HandleIntersections; clearing them stops
            // the next call from counting this call's weights.
            intersectionPoints.Clear();
            multipliers.Clear();
            Debug.Log("Output: " + divider);
            return divider;
        }



        /// <summary>
        /// Check if the given point in shape has other shapes intersecting at same area.
        /// If there are, take average point between those created lines, which mimics
        /// the OR fuzzy operator.
        /// </summary>
        /// <param name="point">The point to check for intersections</param>
        /// <param name="finalshape">The final shape list with all shapes</param>
        /// <param name="currentIndex">Current index to finalshape list</param>
        /// <returns>The created point (which will be used to calculate the centroid)</returns>        
        private float HandleIntersections(float point, List<MFOutputShape> finalshape, int currentIndex)
        {
            // The weight starts as the shape's own ShapeTop. Any other shape whose border interval
            // contains the point replaces it with that shape's ShapeTop, and when several do, the
            // last in list order wins.
            float correspondingHighestY = finalshape[currentIndex].ShapeTop;
            float correspondingHighestYIntersect = 1f;
            // Stays 0 when no other shape contains the point.
            float point2 = 0f;
            bool intersects = false;

            for (int f = 0; f < finalshape.Count; f++)
            {
                if (currentIndex == f)
                {
                    continue;
                }

                // Strict comparisons: a point lying exactly on another shape's border does not
                // count as inside it.
                if ((point > finalshape[f].leftBorder.x && point < finalshape[f]
                    .rightBorder.x))
                {
                    intersects = true;
                    correspondingHighestY = finalshape[f].ShapeTop;



                    // Keeps the larger of the two tops for the extra midpoint sample.
                    if (finalshape[f].ShapeTop > finalshape[currentIndex].ShapeTop)
                    {
                        correspondingHighestYIntersect = finalshape[f].ShapeTop;
                    }
                    else
                    {
                        correspondingHighestYIntersect = finalshape[currentIndex].ShapeTop;
                    }


                    // The extra sample lies halfway toward the overlapping shape's border on the
                    // point's side of its middle; e.g. 4.5 inside a shape spanning -10..10 with
                    // middle 0 gives (4.5 + 10) / 2 = 7.25.
                    if (point < finalshape[f].Middle.x)
                    {
                        point2 = (point + finalshape[f].leftBorder.x)/2;
                    }
                    else
                    {
                        point2 = (point + finalshape[f].rightBorder.x)/2;
                    }
                }
            }

            // Multiply the original, so that we have correct correspoding Y value.
            point = point*correspondingHighestY;
            // Add the intersection point's corresponding Y value to our list, so that the centroid is calculated correctly
            multipliers.Add(correspondingHighestY);

            bool alreadyHandled = false;
            foreach (float fl in intersectionPoints)
            {
                if (fl == point2)
                {
                    alreadyHandled = true;
                    break;
                }
            }

            // The intersection point, added once and only where another shape contains the point
            if (!alreadyHandled && intersects)
            {
                intersectionPoints.Add(point2);
                point2 = point2*correspondingHighestYIntersect;
                multipliers.Add(correspondingHighestYIntersect);

                point = point + point2;
            }

            // E.g. point 4.5 of a shape with top 0.6, inside a shape -10..10 with middle 0 and top
            // 0.3, returns 4.5 * 0.3 + 7.25 * 0.6 = 5.7, and 0.3 and 0.6 are appended to multipliers.
            return point;
        }

        /// <summary>
        /// Builds every fuzzy set once; each variable lists its sets from most negative to most
        /// positive, and a set's position is the index the rules use.
        /// </summary>
        class MembershipFunctions
        {
            FuzzyVariable lineDistanceX;
            FuzzyVariable lineDistanceY;
            FuzzyVariable lineDelta;
            FuzzyVariable enemyDelta;

            public FuzzyVariable dist;
            public FuzzyVariable delta;

            FuzzyVariable aimingX;
            FuzzyVariable aimingY;

            public FuzzyVariable carSteer;

            public MembershipFunctions()
            {

                #region NFMDC

                delta = new FuzzyVariable()
                {
                    new Trapezoid(-1.2f, -1f, -0.8f, -0.6f),
                    new Trapezoid(-0.8f, -0.6f, -0.4f, -0.2f),
                    new Triangle(-0.8f, 0f, 0.8f),
                    new Trapezoid(0.2f, 0.4f, 0.6f, 0.8f),
                    new Trapezoid(0.6f, 0.8f, 1f, 1.2f)
                    
                };

                dist = new FuzzyVariable()
                {
                    new Trapezoid(-10, -5, -0.9f, -0.6f),
                    new Trapezoid(-0.8f, -0.5f, -0.3f, 0f),
                    new Triangle(-0.1f,0,0.1f),
                    new Trapezoid(0, 0.3f, 0.5f, 0.8f),
                    new Trapezoid(0.6f, 0.9f, 5f, 10f)
                };




                carSteer = new FuzzyVariable()
                {
                    new Triangle(-8, -5.5f, -3),
                    new Triangle(-3.5f,-3, -2.5f),
                    new Triangle(-2.75f, 0f, 2.75f),
                    new Triangle(2.5f, 3f, 3.5f),
                    new Triangle(3, 5.5f, 8)

                };




                /// <summary>
                /// LINE DISTANCES
                /// </summary>
                lineDistanceX = new FuzzyVariable()
                {
                    new Trapezoid(-60f, -50f, -30f, -20f),
                    new Trapezoid(-30f, -20f, -10f, 0),
                    new Triangle(-4f, 0, 4f),
                    new Trapezoid(0, 10f, 20f, 30f),
                    new Trapezoid(20f, 30f, 50f, 60f)
                };

                lineDistanceY = new FuzzyVariable()
                {
                    new Trapezoid(-8f, -6f, -4f, -2f),
                    new Triangle(-3f, 0f, 3f),
                    new Trapezoid(2f, 4f, 6f, 8f)
                };

                // The outer sets reach ±1000, so large rates still land in an end set. The central
                // triangle (-45..45) covers both inner trapezoids, so a small delta can belong to
                // several sets at once.
                lineDelta = new FuzzyVariable()
                {
                    new Trapezoid(-1000, -100f, -60, -40),
                    new Trapezoid(-45, -35f, -25f, -15f),
                    new Triangle(-45, 0, 45),
                    new Trapezoid(15f, 25f, 35f, 45),
                    new Trapezoid(40f, 60f, 100f, 1000f)
                         
                };




                /// <summary>
                /// Aiming
                /// </summary>
                aimingX = new FuzzyVariable()
                {
                    new Triangle(-15, -11.25f, -7.5f),
                    new Triangle(-8.5f, -4.5f, -0.5f),
                    new Triangle(-10, 0, 10),
                    new Triangle(0.5f, 4.5f, 8.5f),
                    new Triangle(7.5f, 11.5f, 15)
                };

                aimingY = new FuzzyVariable()
                {
                    new Trapezoid(-6f, -3f, -1.5f, -0.75f),
                    new Trapezoid(-2f, -1f, -0.5f, -0.25f),
                    new Triangle(-0.3f, 0, 0.3f),
                    new Trapezoid(0.25f, 0.5f, 1f, 2f),
                    new Trapezoid(0.75f, 1.5f, 3f, 6f)
                };

                #endregion
            }

            /// <summary>
            /// Spans -60..60 in five sets; the central triangle -4..4 overlaps both inner
            /// trapezoids, which meet at 0.
            /// </summary>
            public FuzzyVariable LineDistanceX
            {
                get { return lineDistanceX; }
            }

            public FuzzyVariable LineDistanceY
            {
                get { return lineDistanceY; }
            }

            public FuzzyVariable LineDelta
            {
                get { return lineDelta; }
            }

            /// <summary>
            /// CreateFinalShape indexes these sets by a rule's Volumes value, so reordering them
            /// changes what each rule outputs.
            /// </summary>
            public FuzzyVariable AimingX
            {
                get { return aimingX; }
            }

            public FuzzyVariable AimingY
            {
                get { return aimingY; }
            }
        }
    }
}
