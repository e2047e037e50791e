/*
 * Builds fuzzy membership output shapes and turns a set of them into one crisp value. MFManager
 * gives a point's membership in a triangle or trapezoid, which is zero outside the borders.
 * CreateShape turns that value into a TriangleOutput or into a TrapezoidOutput cut at that height,
 * and these shapes are collected in a FuzzyOutput list. DefuzzifyCentroid walks the list and calls
 * HandleIntersections on each shape's left border, middle and right border; each call weights its
 * x value and records the weight in the static multipliers list, and the weighted sum is then
 * divided by the sum of the weights. The two static lists are shared by every caller and are
 * cleared only at the end of DefuzzifyCentroid, so calls must not interleave.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pritatia.FuzzyLogic;

namespace pritatia.FuzzyLogic
{
    #region MFOutputShape
    /// <summary>
    /// Used to create the output shape of a membership function
    /// </summary>
    public class MFOutputShape
    {
        /// <summary>
        /// The left point of the highest peak of the shape
        /// </summary>
        protected Vector2 left;

        /// <summary>
        /// The middle point of the highest peak of the shape, used for triangles
        /// </summary>
        protected Vector2 middle;

        /// <summary>
        /// The right point of the highest peak of the shape
        /// </summary>
        protected Vector2 right;

        // Used in Trapezoidal shape
        protected Vector2 bottomLeft;
        /// <summary>
        /// Used in Trapezoidal shape
        /// </summary>
        public Vector2 BottomLeft
        {
            get { return bottomLeft; }
            set { bottomLeft = value; }
        }

        protected Vector2 topLeft;
        /// <summary>
        /// Used in Trapezoidal shape
        /// </summary>
        public Vector2 TopLeft
        {
            get { return topLeft; }
            set { topLeft = value; }
        }

        protected Vector2 topRight;
        /// <summary>
        /// Used in Trapezoidal shape
        /// </summary>
        public Vector2 TopRight
        {
            get { return topRight; }
            set { topRight = value; }
        }

        protected Vector2 bottomRight;
        /// <summary>
        /// Used in Trapezoidal shape
        /// </summary>
        public Vector2 BottomRight
        {
            get { return bottomRight; }
            set { bottomRight = value; }
        }

        /// <summary>
        /// The value of the left intersection of the membership function's outer border
        /// </summary>
        public Vector2 leftBorder;

        /// <summary>
        /// the value of the right intersectin of the membership fiunction
        /// </summary>
        public Vector2 rightBorder;

        /// <summary>
        /// The highest point of the shape
        /// </summary>
        protected float shapeTop;

        /// <summary>
        /// default constructor
        /// </summary>
        public MFOutputShape()
        {
        }

        //////////////////////////////////////////////////////////////////////
        #region Constructors

        // Used for Trapezoids
        /// <summary>
        /// Constructor of trapezoidal shape
        /// </summary>
        /// <param name="_bottomLeft"></param>
        /// <param name="_topLeft"></param>
        /// <param name="_topRight"></param>
        /// <param name="_bottomRight"></param>
        public MFOutputShape(Vector2 _bottomLeft, Vector2 _topLeft, Vector2 _topRight, Vector2 _bottomRight)
        {
            // The lower corners become leftBorder and rightBorder, so defuzzification reads the
            // same border fields for both kinds of shape.
            bottomLeft = _bottomLeft;
            topLeft = _topLeft;
            topRight = _topRight;
            bottomRight = _bottomRight;

            // The height comes from topRight alone, so the top edge is taken as level; CreateShape
            // always builds it that way, with both top corners at fuzzyInput.
            shapeTop = topRight.y;

            // middle is the midpoint of the top edge, and DefuzzifyCentroid samples Middle.x; a
            // top edge from (2, 0.5) to (7, 0.5) gives x = 4.5.
            middle = (topRight + topLeft) / 2;

            leftBorder = bottomLeft;
            rightBorder = bottomRight;

        }

        /// <summary>
        /// Constructor for traingular shape
        /// </summary>
        /// <param name="_left">lower left point</param>
        /// <param name="_middle">shape peak</param>
        /// <param name="_right">lower right point</param>
        public MFOutputShape(Vector2 _left, Vector2 _middle, Vector2 _right)
        {
            // For a triangle the left and right points double as the outer borders, and the height
            // of the peak becomes ShapeTop.
            left = _left;
            middle = _middle;
            right = _right;

            shapeTop = middle.y;

            leftBorder = left;
            rightBorder = right;
        }

        #endregion
        //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// used for triangle output
        /// </summary>
        public Vector2 Left
        {
            get { return left; }
            set { left = value; }
        }
        /// <summary>
        /// used for triangle output
        /// </summary>
        public Vector2 Middle
        {
            get { return middle; }
            set { middle = value; }
        }

        /// <summary>
        /// used for triangle output
        /// </summary>
        public Vector2 Right
        {
            get { return right; }
            set { right = value; }
        }

        /// <summary>
        /// used for shapeTop access
        /// </summary>
        public float ShapeTop
        {
            get { return shapeTop; }
            set { shapeTop = value; }
        }


    }
    #endregion

    #region output classes

    /// <summary>
    /// TriangleOutput inherits from MFOutputShape class
    /// </summary>
    public class TriangleOutput : MFOutputShape
    {
        /// <summary>
        /// Constructor of triangle shape
        /// </summary>
        /// <param name="_left">Left point shape</param>
        /// <param name="_middle">Peak of shape</param>
        /// <param name="_right">Right point of shape </param>
        public TriangleOutput(Vector2 _left, Vector2 _middle, Vector2 _right)
        {
            // Only the parameterless base constructor runs here, so the triangle fields are set
            // again directly through the protected members.
            left = _left;
            middle = _middle;
            right = _right;

            shapeTop = middle.y;

            leftBorder = left;
            rightBorder = right;
        }
    }

    /// <summary>
    /// TrapezoidOutput inherits from MFOutputShape class
    /// </summary>
    public class TrapezoidOutput : MFOutputShape
    {
        /// <summary>
        /// constructor for trapezoid shape
        /// </summary>
        /// <param name="_bottomLeft">bottom left point</param>
        /// <param name="_topLeft">top left point</param>
        /// <param name="_topRight">top right point</param>
        /// <param name="_bottomRight">bottom right point</param>
        public TrapezoidOutput(Vector2 _bottomLeft, Vector2 _topLeft, Vector2 _topRight, Vector2 _bottomRight)
        {
            // Repeats the base trapezoid setup through the protected fields, because only the
            // parameterless base constructor runs.
            bottomLeft = _bottomLeft;
            topLeft = _topLeft;
            topRight = _topRight;
            bottomRight = _bottomRight;

            shapeTop = topRight.y;

            middle = (topRight + topLeft) / 2;

            leftBorder = bottomLeft;
            rightBorder = bottomRight;
        }
    }
    #endregion
    #region FuzzyOutput
    /// <summary>
    /// Manages a collection of MFOutputShape objects
    /// </summary>
    public class FuzzyOutput : List<MFOutputShape>
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public FuzzyOutput()
        {
        }
    }
    #endregion
    #region MFManager
    /// <summary>
    /// Primary management class for execution of fuzzy logic system.
    /// controls execution of fuzzy logic system by managing functions
    /// used in the execution cycle of a fuzzy logic controller
    /// </summary>
    public sealed class MFManager
    {
        /// <summary>
        /// Shared scratch state for DefuzzifyCentroid. HandleIntersections appends to both lists
        /// and DefuzzifyCentroid clears them once it has divided, so every call starts from empty
        /// lists only if no other call is in progress.
        /// </summary>
        private static List<float> intersectionPoints = new List<float>();
        /// <summary>
        /// Every weight applied to a sampled x value; their total becomes the denominator of the
        /// centroid.
        /// </summary>
        private static List<float> multipliers = new List<float>();

        /// <summary>
        /// Checks whether the passed point is withing the bounds of the passed Membership function
        /// </summary>
        /// <param name="point">value of point</param>
        /// <param name="mfShape">MembershipFunction being tested</param>
        /// <returns></returns>
        public static bool PointInMF(float point, pritatia.FuzzyLogic.MFShape mfShape)
        {
            // Both borders are inclusive, so a point that lies exactly on LeftBorder or
            // RightBorder counts as inside.
            if (point >= mfShape.LeftBorder && point <= mfShape.RightBorder)
                return true;
            return false;
        }

        /// <summary>
        /// Calculates the membership value of a given point within the bounds of the passed triangle
        /// </summary>
        /// <param name="point">point to calculate</param>
        /// <param name="mfTriangle">MembershipFunction to use</param>
        /// <returns></returns>
        public static float MembershipValueTri(float point, Triangle mfTriangle)
        {
            if (PointInMF(point, mfTriangle))
            {
                // The peak returns full membership directly, without using either slope formula.
                if (point == mfTriangle.Middle)
                {
                    return 1;
                }

                float membershipValue = 0.0f;

                if (point < mfTriangle.Middle)
                {
                    // Rising edge, linear from Left up to Middle: with Left 0, Middle 5 and point
                    // 2.5 the value is 2.5 / 5 = 0.5.
                    membershipValue = (point - mfTriangle.Left) / (mfTriangle.Middle - mfTriangle.Left);
                }
                else if (point > mfTriangle.Middle)
                {
                    // Falling edge: with Middle 5, Right 10 and point 7.5 the value is (10 - 7.5)
                    // / 5 = 0.5.
                    membershipValue = (mfTriangle.Right - point) / (mfTriangle.Right - mfTriangle.Middle);
                }

                return membershipValue;
            }

            // A point outside the borders has no membership.
            return 0;
        }

        /// <summary>
        /// Calculates the membership value of a given point within the bounds of the passed trapezoid
        /// </summary>
        /// <param name="point">point to test</param>
        /// <param name="mfTrapezoid">MembershipFunction to Use</param>
        /// <returns></returns>
        public static float MembershipValueTrap(float point, Trapezoid mfTrapezoid)
        {
            if (PointInMF(point, mfTrapezoid))
            {
                // The whole flat top, including both of its ends, has membership 1.
                if (point >= mfTrapezoid.TopLeft && point <= mfTrapezoid.TopRight)
                {
                    return 1;
                }

                float membershipValue = 0.0f;

                if (point < mfTrapezoid.TopLeft)
                {
                    // Rising side: with BottomLeft 0, TopLeft 2 and point 1 the value is 1 / 2 =
                    // 0.5.
                    membershipValue = (point - mfTrapezoid.BottomLeft) / (mfTrapezoid.TopLeft - mfTrapezoid.BottomLeft);
                }
                else if (point > mfTrapezoid.TopRight)
                {
                    // Falling side: with TopRight 6, BottomRight 10 and point 8 the value is (10 -
                    // 8) / 4 = 0.5.
                    membershipValue = (mfTrapezoid.BottomRight - point) / (mfTrapezoid.BottomRight - mfTrapezoid.TopRight);
                }

                return membershipValue;
            }

            return 0;
        }

        /// <summary>
        /// Creates the shape of the membership function based on the fuzzified input
        /// </summary>
        /// <param name="fuzzyInput">Membership value of given point</param>
        /// <param name="mf">MembershipFunction to use</param>
        /// <returns>A MFOutputShape Object</returns>
        public static MFOutputShape CreateShape(float fuzzyInput, pritatia.FuzzyLogic.MFShape mf)
        {
            // An input of exactly 1, compared as a float, keeps the full triangle from LeftBorder
            // to RightBorder with its peak at TopBorder and height 1.
            if (fuzzyInput == 1)
            {
                Debug.Log("F1");
                return new TriangleOutput(
                            new Vector2(mf.LeftBorder, 0),
                            new Vector2(mf.TopBorder, 1),
                            new Vector2(mf.RightBorder, 0)
                            );
            }

            // Determine the length from the left/right points to their respectiver tops
            float leftHyp = mf.TopBorder - mf.LeftBorder;
            // These are the horizontal runs of the two sloped sides: TopBorder minus LeftBorder on
            // the left, and RightBorder minus TopBorder on the right.
            float rightHyp = mf.RightBorder - mf.TopBorder;

            // Determine the position of the shape based on fuzzy result
            float topLeft = mf.LeftBorder + (fuzzyInput * (leftHyp));
            // Cuts the shape at height fuzzyInput by moving each top corner inward by that
            // fraction of its side's run. With LeftBorder 0, TopBorder 4, RightBorder 10 and input
            // 0.5, topLeft = 0 + 0.5 * 4 = 2 and topRight = 10 - 0.5 * 6 = 7.
            float topRight = mf.RightBorder - (fuzzyInput * (rightHyp));

            // Create a trapezoidal shape
            Vector2 bottomLeft = new Vector2(mf.LeftBorder, 0);
            Vector2 bottomRight = new Vector2(mf.RightBorder, 0);
            // Both top corners sit at height fuzzyInput, which TrapezoidOutput reads back as
            // ShapeTop. An input of 0 gives a flat shape of height 0 whose top corners lie on the
            // borders.
            Vector2 tl = new Vector2(topLeft, fuzzyInput);
            Vector2 tr = new Vector2(topRight, fuzzyInput);

            return new TrapezoidOutput(bottomLeft, tl, tr, bottomRight);
        }

        /// <summary>
        /// Defuzzifies the output of the fuzzy system using the centroid method
        /// </summary>
        /// <param name="_finalShape">Collection of Shapes for defuzzification</param>
        /// <returns></returns>
        public static float DefuzzifyCentroid(FuzzyOutput _finalShape)
        {
            // Running weighted sum of the sampled x values; it stays 0 for an empty list.
            float xCentroid = 0;


            if (_finalShape.Count != 0)
            {
                // Each shape gives three samples, its left border, middle and right border x
                // values, and each sample is weighted by HandleIntersections.
                for (int i = 0; i < _finalShape.Count; i++)
                {
                    xCentroid += HandleIntersections(_finalShape[i].leftBorder.x, _finalShape, i);
                    xCentroid += HandleIntersections(_finalShape[i].Middle.x, _finalShape, i);
                    xCentroid += HandleIntersections(_finalShape[i].rightBorder.x, _finalShape, i);
                }
            }

            // The counting below rebuilds the total of all recorded weights as each distinct
            // weight times the number of times it occurs. A lone triangle with borders 0 and 10,
            // peak 5 and height 1 gives a sum of 0 + 5 + 10 = 15 and three weights of 1, so the
            // result is 15 / 3 = 5.
            List<float> distinctList = multipliers.Distinct().ToList();

            List<int> occurences = new List<int>();

            foreach (float m in distinctList)
            {
                occurences.Add(0);
            }

            for (int i = 0; i < distinctList.Count; i++)
            {
                for (int j = 0; j < multipliers.Count; j++)
                {
                    if (multipliers[j] == distinctList[i])
                    {
                        occurences[i]++;
                    }

                }
            }

            float denominator = 0;

            for (int i = 0; i < distinctList.Count; i++)
            {
                denominator += occurences[i] * distinctList[i];
            }

            // An empty list, or weights that are all zero, leave the denominator at 0; the method
            // then logs a warning and returns the undivided sum, which is 0 for an empty list.
            if (denominator != 0)
                xCentroid = xCentroid / denominator;
            else
                Debug.LogWarning("Divider is 0, do not divide");


            // Clearing here readies the shared lists for the next call, and it runs on every path,
            // including the zero-denominator one.
            intersectionPoints.Clear();
            multipliers.Clear();

            return xCentroid;
        }

        /// <summary>
        /// Used  for centroid method. Multiples values resulting from intersections
        /// across two or more shapes by the respective membership value and adds to the final calculation.
        /// </summary>
        /// <param name="_point">Point to calculate</param>
        /// <param name="finalshape">The total output shape</param>
        /// <param name="currentIndex">Shape being tested against</param>
        /// <returns></returns>
        private static float HandleIntersections(float _point, FuzzyOutput finalshape, int currentIndex)
        {

            float point = _point;

            // The default weight is this shape's own height, and it is replaced whenever the point
            // lies inside another shape.
            float mv = finalshape[currentIndex].ShapeTop;
            // maxIntercept starts at 1 and becomes the taller of the two heights once an overlap
            // is found.
            float maxIntercept = 1;

            float interceptPoint = 0;
            // Set when another shape contains the point; only then is there an intercept to add.
            bool overlap = false;

            // Every other shape is checked. If several contain the point, the last one in list
            // order wins and overwrites mv, maxIntercept and interceptPoint.
            for (int i = 0; i < finalshape.Count; i++)
            {
                if (currentIndex == i)
                    continue;

                // The comparisons are strict, so a point that lies exactly on another shape's
                // border does not count as overlapping it.
                if (point > finalshape[i].leftBorder.x && point < finalshape[i].rightBorder.x)
                {
                    overlap = true;
                    mv = finalshape[i].ShapeTop;

                    if (finalshape[i].ShapeTop > finalshape[currentIndex].ShapeTop)
                    {
                        maxIntercept = finalshape[i].ShapeTop;
                    }
                    else
                        maxIntercept = finalshape[currentIndex].ShapeTop;

                    // The intercept is the midpoint between the point and the other shape's nearer
                    // border, chosen by which side of that shape's Middle.x the point is on. Point
                    // 6 in a shape with borders 4 and 12 and middle 8 gives (6 + 4) / 2 = 5.
                    if (point < finalshape[i].Middle.x)
                        interceptPoint = (point + finalshape[i].leftBorder.x) / 2;
                    else
                        interceptPoint = (point + finalshape[i].rightBorder.x) / 2;
                }
            }

            // The sample contributes its x value times the weight, and the weight is recorded so
            // DefuzzifyCentroid can divide by the total.
            point = point * mv;

            multipliers.Add(mv);

            bool found = false;

            // Looks for this intercept among the stored ones; the weighted intercept term below is
            // added, and the intercept stored, only for an overlap whose intercept is not found.
            foreach (float f in intersectionPoints)
            {
                if (f == interceptPoint)
                {
                    found = true;
                    break;
                }
            }

            if (!found && overlap)
            {
                intersectionPoints.Add(interceptPoint);
                interceptPoint = interceptPoint * maxIntercept;
                multipliers.Add(maxIntercept);

                point += interceptPoint;
            }

            return point;
        }
    }
    #endregion
}
