/*
 * Whether a Matrix is a full matrix, a single row or a single column.
 */
namespace pritatia
{
    public enum MatrixType { Normal, SingleRow, SingleColoum }
}
