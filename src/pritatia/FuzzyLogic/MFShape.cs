/*
 * Defines the membership-function shapes and the list type that groups them into one variable.
 * Triangle and Trapezoid store their defining x positions and copy the outer ones into the shared
 * LeftBorder and RightBorder, so callers can test a span without knowing the shape. The Shape tag
 * tells FuzzyRules which subclass to cast to. FuzzyVariable is an ordered list of these shapes
 * whose positions serve as set indices in the rules.
 */
using System.Collections.Generic;
using System.Linq;

namespace pritatia.FuzzyLogic
{
    /// <summary>
    /// Base for all MF shapes
    /// </summary>
    public class MFShape
    {
        protected float leftBorder;
        protected float rightBorder;
        /// <summary>
        /// For Triangle this holds the peak's x position; Trapezoid leaves it at 0.
        /// </summary>
        protected float topBorder;

        /// <summary>
        /// Checked by FuzzyRules before casting to Triangle or Trapezoid.
        /// </summary>
        protected Shape shape;

        public MFShape() { }

        /// <summary>
        /// Left Border
        /// </summary>
        public float LeftBorder { get { return leftBorder; } set { leftBorder = value; } }

        /// <summary>
        /// Right Border
        /// </summary>
        public float RightBorder { get { return rightBorder; } set { rightBorder = value; } }

        /// <summary>
        /// Top Border.
        /// </summary>
        public float TopBorder { get { return topBorder; } set { topBorder = value; } }

        /// <summary>
        /// Shape
        /// </summary>
        public Shape Shape { get { return shape; } set { shape = value; } }
    }

    /// <summary>
    /// Triangle shape membership function
    /// </summary>
    public sealed class Triangle : MFShape
    {
        private float left;
        private float middle;
        private float right;

        /// <summary>
        /// Constructor for the Triangle
        /// </summary>
        /// <param name="_left">Leftmost point of the MF</param>
        /// <param name="_middle">Top of the triangle</param>
        /// <param name="_right">Rightmost point of the MF</param>
        public Triangle(float _left, float _middle, float _right)
        {
            left = _left;
            middle = _middle;
            right = _right;

            // Borders are copied only here; later changes through Left, Middle or Right don't
            // update LeftBorder, RightBorder or TopBorder.
            leftBorder = left;
            rightBorder = right;
            topBorder = middle;

            shape = Shape.Triangle;
        }

        /// <summary>
        /// Left
        /// </summary>
        public float Left { get { return left; } set { left = value; } }

        /// <summary>
        /// Middle
        /// </summary>
        public float Middle { get { return middle; } set { middle = value; } }

        /// <summary>
        /// Right
        /// </summary>
        public float Right { get { return right; } set { right = value; } }
    }

    /// <summary>
    /// Trapezoid MF
    /// </summary>
    public sealed class Trapezoid : MFShape
    {
        /// <summary>
        /// Four x positions from left to right: the two feet and the two ends of the flat top, e.g.
        /// (0, 10, 20, 30).
        /// </summary>
        private float bottomLeft;
        private float topLeft;
        private float topRight;
        private float bottomRight;

        /// <summary>
        /// Constructor for the Trapezoid
        /// The caller has to know exactly what values to pass on.
        /// </summary>
        /// <param name="_bottomLeft">Bottom-left leftmost point of the MF</param>
        /// <param name="_topLeft">Top-left</param>
        /// <param name="_topRight">Top-right</param>
        /// <param name="_bottomRight">Bottom-right rightmost point of the MF</param>
        public Trapezoid(float _bottomLeft, float _topLeft, float _topRight, float _bottomRight)
        {
            bottomLeft = _bottomLeft;
            topLeft = _topLeft;
            topRight = _topRight;
            bottomRight = _bottomRight;

            // Only the feet become borders; TopBorder isn't set, and the setters below don't
            // update the borders.
            leftBorder = bottomLeft;
            rightBorder = bottomRight;

            shape = Shape.Trapezoid;
        }

        /// <summary>
        /// Bottom-left
        /// </summary>
        public float BottomLeft { get { return bottomLeft; } set { bottomLeft = value; } }

        /// <summary>
        /// Top-left
        /// </summary>
        public float TopLeft { get { return topLeft; } set { topLeft = value; } }

        /// <summary>
        /// Top-right
        /// </summary>
        public float TopRight { get { return topRight; } set { topRight = value; } }

        /// <summary>
        /// Bottom-right
        /// </summary>
        public float BottomRight { get { return bottomRight; } set { bottomRight = value; } }
    }

    /// <summary>
    /// A named list of MFShapes
    /// </summary>
    public class FuzzyVariable : List<MFShape> 
    {

        /// <summary>
        /// Lets variables be built with collection initializers, which call Add for each shape in
        /// written order.
        /// </summary>
        public FuzzyVariable() { }

        /// <summary>
        /// Construct this list from another.
        /// </summary>
        /// <param name="_membershipFunctions">The list this is constructed from.</param>
        public FuzzyVariable(List<MFShape> _membershipFunctions)
        {
            // Adds the same shape objects, so the new variable shares them with the source list.
            foreach(MFShape newShape in _membershipFunctions)
            {
                this.Add(newShape);
            }
        }
    }
}
