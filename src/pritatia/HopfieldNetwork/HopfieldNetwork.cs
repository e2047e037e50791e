/*
 * Holds a square weight matrix that learns bipolar patterns by adding their outer products, and
 * recalls a pattern by thresholding its product with each weight column.
 */
using System;

namespace pritatia.HopfieldNetwork
{
    public class HopfieldNetwork
    {
        Matrix weightMatrix;

        public HopfieldNetwork(){}
        /// <summary>
        /// The size fixes the pattern length that TrainNetwork accepts.
        /// </summary>
        public HopfieldNetwork(int _size)
        {
            weightMatrix = new Matrix(_size, _size);
        }

        /// <summary>
        /// One synchronous pass: output i is the dot product of the whole input row with column i,
        /// turned back into a bool by FloatToBool. The pass is not repeated to reach a stable
        /// state.
        /// </summary>
        public bool[] PresentPattern(bool[] _pattern)
        {
            bool[] output = new bool[_pattern.Length];

            Matrix inputMatrix = new Matrix();
            inputMatrix = Matrix.CreateRowMatrix(BipolarUtils.BipolarToFloat(_pattern));

            for(int i = 0; i < _pattern.Length; i++)
            {
                // The column is transposed into a row so both operands of DotProduct have the same
                // shape.
                Matrix column = weightMatrix.GetColoumAsMatrix(i);
                column = column.Transpose();

                float result = MatrixUtils.DotProduct(inputMatrix, column);

                output[i] = BipolarUtils.FloatToBool(result);
            }

            return output;

        }

        /// <summary>
        /// Hebbian step: the pattern as a 1×n row is multiplied by its transpose into an n×n outer
        /// product. The identity is subtracted and the result added to the existing weights, so
        /// patterns accumulate.
        /// </summary>
        public void TrainNetwork(bool[] _pattern)
        {
            if(_pattern.Length != weightMatrix.RowCount)
            {
                throw new Exception("A pattern of size " + _pattern.Length + " cannot be trained on a Hopfield Network of size "
                    + weightMatrix.RowCount);
            }
            Matrix _inTemp, _inTempTrans;

            Matrix _result = new Matrix();

            _inTemp = Matrix.CreateRowMatrix(BipolarUtils.BipolarToFloat(_pattern));

            _inTempTrans = _inTemp.Transpose();

            // Column times row, e.g. a 4-element pattern gives a 4×4 matrix.
            _result = _inTempTrans * _inTemp;

            if(!_result.isSquare())
            {
                throw new Exception("Matrix is not square");
            }
            
            // Have to subtract the identity matrix from result, otherwise if any IL are 0 (match) it'll break the training
            Matrix _identity = Matrix.CreateIdentityMatrix(_result.RowCount);

            // With entries of ±1, the outer product's diagonal is all 1, so this zeroes it and
            // leaves no self-connections.
            _result -= _identity;

            // Finally add the result to the network (additive learning)
            weightMatrix += _result;
        }

        public int Size() { return weightMatrix.RowCount; }
        public Matrix WeightMatrix { get { return weightMatrix; } }
    }
}
