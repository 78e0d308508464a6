using System;

namespace GarneBex
{
    public static partial class DualQP
    {
        /// <summary>
        /// Throws EQPError unless aMatrix has aRows rows and aCols usable columns (see MatrixDim2).
        /// </summary>
        private static void ValidateMatrix(double[][] aMatrix, int aRows, int aCols, string aName)
        {
            var lRows = (aMatrix != null) ? aMatrix.Length : 0;
            var lCols = MatrixDim2(aMatrix);
            if ((lRows != aRows) || (lCols != aCols))
                throw new EQPError(String.Format(SQPMatrixDim, aName, lRows, lCols, aRows, aCols));
        }
    }
}
