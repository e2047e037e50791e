/*
 * Wraps a two-dimensional float array together with its row and column counts. It offers factory
 * methods for identity, row and column matrices, copies of single rows or columns, transposition,
 * shape queries such as isVector and isSquare, and element-wise and matrix-product operators.
 * Every arithmetic operator builds a fresh Matrix through the (rows, columns) constructor, so
 * results start zero-filled, are typed Normal and leave the operands unchanged. Equality compares
 * dimensions first and then every element exactly. The single-index indexer reads a separate
 * vector array that no constructor fills, while the two-index indexer reads the 2D data.
 */
using System;
using System.Linq;

namespace pritatia
{
    public class Matrix
    {
        /// <summary>
        /// Holds the values as [row, column]; every loop in the class walks it row by row using
        /// rowCount and coloumCount rather than the array's own lengths.
        /// </summary>
        private float[,] innerMatrix;
        /// <summary>
        /// Backs only the single-index indexer and the VectorInnerMatrix property; it is
        /// independent of innerMatrix, so writing one never changes the other.
        /// </summary>
        private float[] vectorInnerMatrix;

        private int rowCount;
        private int coloumCount;
        /// <summary>
        /// Product of the two counts, set by the sizing constructors; for example, 2 rows and 3
        /// columns give 6.
        /// </summary>
        private int size;

        private MatrixType type;

        #region Initialisation

        /// <summary>
        /// Leaves both counts at zero and innerMatrix null; loops driven by the counts run zero
        /// times, but the 2D indexer, ToArray and Sum have no data to read.
        /// </summary>
        public Matrix()
        {

        }

        public Matrix(int _rowCount, int _coloumCount)
        {
            rowCount = _rowCount;
            coloumCount = _coloumCount;
            size = rowCount * coloumCount;

            // A new float array is zero-filled, and both the identity factory and the matrix
            // product depend on that.
            innerMatrix = new float[_rowCount, _coloumCount];

            type = MatrixType.Normal;
        }

        public Matrix(float[,] matrixData)
        {
            rowCount = matrixData.GetLength(0);
            coloumCount = matrixData.GetLength(1);
            size = rowCount * coloumCount;

            // The caller's array is kept by reference, not copied, so later writes through either
            // the Matrix or the original array are seen by both.
            innerMatrix = matrixData;

            type = MatrixType.Normal;
        }

        #endregion

        #region Constructors

        public static Matrix CreateIdentityMatrix(int _size)
        {
            // Sizes below one are rejected before any allocation.
            if(_size < 1)
            {
                throw new System.Exception("Identity matrix must atleast have a size of 1");
            }

            Matrix identity = new Matrix(_size, _size);
            // Only the diagonal is written and the rest stays zero from the constructor; for
            // example, size 3 gives ones at [0,0], [1,1] and [2,2].
            for(int i = 0; i < _size; i++)
            {
                identity[i, i] = 1;
            }

            return identity;
        }

        public static Matrix CreateRowMatrix(float[] input)
        {
            float[,] matrix = new float[1, input.Length];
            for(int i = 0; i < input.Length; i++)
            {
                matrix[0, i] = input[i];
            }

            // The object initialiser runs after the constructor, replacing its Normal type with
            // SingleRow; for {1, 2, 3} the result is 1 by 3.
            Matrix rowMatrix = new Matrix(matrix) { type = MatrixType.SingleRow };

            return rowMatrix;
        }

        public static Matrix CreateColoumMatrix(float[] input)
        {
            float[,] matrix = new float[input.Length, 1];
            for(int i = 0; i < input.Length; i++)
            {
                matrix[i, 0] = input[i];
            }

            // Same as the row factory, but the values run down a single column, so {1, 2, 3}
            // becomes a 3 by 1 matrix typed SingleColoum.
            Matrix coloumMatrix = new Matrix(matrix) { type = MatrixType.SingleColoum };

            return coloumMatrix;
        }

        public Matrix GetRowAsMatrix(int rowIndex)
        {
            // Values are copied into a fresh array, so the returned row matrix does not share
            // storage with this one; rowIndex must be below rowCount.
            float[] row = new float[coloumCount];
            for(int i = 0; i < coloumCount; i++)
            {
                row[i] = this[rowIndex, i];
            }

            return CreateRowMatrix(row);
        }

        public Matrix GetColoumAsMatrix(int coloumIndex)
        {
            float[] coloum = new float[rowCount];
            for(int i = 0; i < rowCount; i++)
            {
                coloum[i] = this[i, coloumIndex];
            }

            return CreateColoumMatrix(coloum);
        }


        /// <summary>
        /// Delegates to ==; an argument that is null or not a Matrix becomes null through the as
        /// cast and so compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this == (obj as Matrix);
        }

        public override int GetHashCode()
        {
            // Uses only the dimensions, which equal matrices always share, so Equals and
            // GetHashCode stay consistent; a 2 by 3 matrix hashes to 65 whatever its contents.
            return rowCount * 31 + coloumCount;
        }

        #endregion

        #region Utilites

        public float[] ToArray()
        {
            // Cast on a 2D array enumerates in row-major order, so [[1, 2], [3, 4]] flattens to
            // {1, 2, 3, 4}.
            return innerMatrix.Cast<float>().ToArray();
        }

        public void Clear()
        {
            for(int i = 0; i < rowCount; i++)
            {
                for(int j = 0; j < coloumCount; j++)
                {
                    this[i, j] = 0f;
                }
            }
        }

        public Matrix Transpose()
        {
            // The result swaps the counts, so a 2 by 3 source gives a 3 by 2 matrix, typed Normal
            // even when the source was a row or a column.
            Matrix newMatrix = new Matrix(coloumCount, rowCount);

            for(int i = 0;i< rowCount; i++)
            {
                for(int j = 0; j < coloumCount; j++)
                {
                    newMatrix[j,i] = this[i, j];
                }
            }

            return newMatrix;
        }

        public bool isVector()
        {
            // A 1 by 1 matrix counts as a vector too.
            if(rowCount == 1 || coloumCount == 1)
            {
                return true;
            }

            return false;
        }

        public bool isZero()
        {
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < coloumCount; j++)
                {
                    // Uses exact comparison, so tiny nonzero rounding leftovers make the matrix
                    // count as non-zero.
                    if(this[i, j] != 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public float Sum()
        {
            return innerMatrix.Cast<float>().Sum();
        }

        public bool isSquare()
        {
            // Whichever branch is taken, the result equals rowCount == coloumCount; a 1 by 1
            // matrix is both a vector and square.
            if (isVector() == true && rowCount != coloumCount)
            {
                return false;
            }
            else if (rowCount == coloumCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Public Arguments

        /// <summary>
        /// Setting these changes only the counts that loops use; innerMatrix and size keep their
        /// old values, so new counts must not exceed the stored array's dimensions.
        /// </summary>
        public int RowCount { get { return rowCount; } set { rowCount = value; } }
        public int ColoumCount { get { return coloumCount; } set { coloumCount = value; } }
        public int Size { get { return size; } set { size = value; } }

        public float this[int rowNumber, int coloumNumber]
        {
            get 
            {
                return innerMatrix[rowNumber, coloumNumber];
            }
            set
            {
                innerMatrix[rowNumber, coloumNumber] = value;
            }
        }

        public float[] VectorInnerMatrix { get { return vectorInnerMatrix; } set { vectorInnerMatrix = value; } }

        public float this[int number]
        {
            get
            {
                return vectorInnerMatrix[number];
            }
            set
            {
                vectorInnerMatrix[number] = value;
            }
        }

        public MatrixType Type { get { return type; } set { type = value; } }

        #endregion

        #region Operators

        public static bool operator ==(Matrix matrixA, Matrix matrixB)
        {
            // Two null references are equal and exactly one null makes them unequal;
            // ReferenceEquals is used so this check does not recurse into the operator.
            if(ReferenceEquals(matrixA, null) || ReferenceEquals(matrixB, null))
            {
                return ReferenceEquals(matrixA, matrixB);
            }

            // Differing shapes are unequal before any element is compared.
            if(matrixA.RowCount != matrixB.RowCount || matrixA.ColoumCount != matrixB.ColoumCount)
            {
                return false;
            }

            for(int i = 0; i < matrixA.RowCount; i++)
            {
                for(int j = 0;  j < matrixA.ColoumCount; j++)
                {
                    // Elements are compared with exact float equality.
                    if (matrixA[i, j] != matrixB[i, j])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static bool operator !=(Matrix matrixA, Matrix matrixB)
        {
            // Negates ==, so null handling and shape rules match it exactly.
            if (matrixA == matrixB)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static Matrix operator +(Matrix matrix, float f)
        {
            // Builds a new matrix rather than modifying the operand; adding 1 to [[0, 2]] gives
            // [[1, 3]].
            Matrix sum = new Matrix(matrix.RowCount, matrix.ColoumCount);

            for (int i = 0; i < matrix.RowCount; i++)
            {
                for(int j = 0; j < matrix.ColoumCount; j ++)
                {
                    sum[i, j] = matrix[i, j] + f;
                }
            }

            return sum;
        }

        public static Matrix operator -(Matrix matrix, float f)
        {
            // Reuses scalar addition with the sign flipped; the assignment changes only the local
            // parameter, not the caller's matrix.
            return matrix = matrix + -f;
        }

        public static Matrix operator *(Matrix matrix, float f)
        {
            Matrix product = new Matrix(matrix.RowCount, matrix.ColoumCount);

            for(int i = 0; i < matrix.RowCount; i++)
            {
                for(int j = 0; j < matrix.ColoumCount; j++)
                {
                    product[i, j] = matrix[i, j] * f;
                }
            }

            return product;
        }

        public static Matrix operator /(Matrix matrix, float f)
        {
            Matrix quotient = new Matrix(matrix.RowCount, matrix.ColoumCount);

            for(int i = 0; i < matrix.RowCount; i++)
            {
                for(int j = 0; j < matrix.ColoumCount; j ++)
                {
                    // Division by zero follows float rules and gives infinity or NaN instead of
                    // throwing.
                    quotient[i, j] = matrix[i, j] / f;
                }
            }

            return quotient;
        }

        public static Matrix operator -(Matrix matrix)
        {
            return matrix * -1;
        }

        public static Matrix operator +(Matrix matrixA, Matrix matrixB)
        {
            if(matrixA.RowCount != matrixB.RowCount || matrixA.ColoumCount != matrixB.ColoumCount)
            {
                // Shapes must match exactly; a mismatch throws before any result is allocated.
                throw new System.Exception("exception");
            }

            Matrix sum = new Matrix(matrixA.RowCount, matrixA.ColoumCount);

            for(int i = 0; i < matrixA.RowCount; i ++)
            {
                for(int j = 0; j < matrixA.ColoumCount; j++)
                {
                    sum[i, j] = matrixA[i, j] + matrixB[i, j];
                }
            }

            return sum;
        }

        public static Matrix operator -(Matrix matrixA, Matrix matrixB)
        {
            // Negates matrixB into a temporary matrix and then adds, so the shape check happens in
            // the + operator.
            return matrixA = matrixA + -matrixB;
        }

        public static Matrix operator *(Matrix matrixA, Matrix matrixB)
        {
            // Inner dimensions must agree; for example, 2 by 3 times 3 by 4 is allowed and yields
            // 2 by 4.
            if(matrixA.ColoumCount != matrixB.RowCount)
            {
                throw new System.Exception("The two matrices are not compatible for multiplication");
            }

            Matrix product = new Matrix(matrixA.RowCount, matrixB.ColoumCount);

            for(int i = 0; i < product.RowCount; i++)
            {
                for(int j = 0; j < product.ColoumCount; j++)
                {
                    for(int k = 0; k < matrixA.ColoumCount; k++)
                    {
                        // Accumulates into the zero-filled product, so each entry sums
                        // matrixA.ColoumCount products of row i with column j; for example, [1, 2]
                        // times [[3], [4]] gives 11.
                        product[i, j] += matrixA[i, k] * matrixB[k,j];
                    }
                }
            }

            return product;
        }

        #endregion
    }
}
