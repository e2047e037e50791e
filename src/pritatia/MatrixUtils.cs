/*
 * Computes the dot product of two vector matrices and the Euclidean length of one, flattening each
 * through ToArray.
 */
using System;
using UnityEngine;

namespace pritatia
{
    public class MatrixUtils
    {
        public MatrixUtils()
        {

        }

        public static float DotProduct(Matrix matrixA, Matrix matrixB)
        {
            // Both inputs must be vectors, but a row and a column may be mixed, since only their
            // flattened values are used.
            if(matrixA.isVector() == false || matrixB.isVector() == false)
            {
                throw new System.Exception("To take the dot product, one or both matrices must be Vectors");
            }

            float[] vecA = matrixA.ToArray();
            float[] vecB = matrixB.ToArray();

            if(vecA.Length != vecB.Length)
            {
                throw new System.Exception("To take the dot product, one or both matrices must be of the same length");
            }

            float value = 0f;
            for(int i = 0; i < vecA.Length; i ++)
            {
                // For example, {1, 2, 3} with {4, 5, 6} gives 4 + 10 + 18 = 32.
                value += vecA[i] * vecB[i];
            }

            return value;
        }

        public static float VectorLength(Matrix matrix)
        {
            if(matrix.isVector() == false)
            {
                throw new System.Exception("Can only take the vector length from a vector matrix");
            }

            float[] vector = matrix.ToArray();
            float value = 0f;

            for(int i = 0; i < vector.Length; i++)
            {
                value += Mathf.Pow(vector[i], 2);
            }

            // Takes the square root of the summed squares, so {3, 4} gives 5.
            value = Mathf.Sqrt(value);

            return value;
        }

    }
}
