using System;

namespace GarneBex {
  /// <summary>
  /// A class with static methods for implementing multi linear interpolation
  /// </summary>
  public static class MultiLinear {
    /// <summary>
    /// Returns the index of the grid cell whose lower bound is at or below x, searching only
    /// indices 1 to Length-2. The result therefore lies between 0 and Length-2, so index+1 is
    /// always a valid upper bound. Values below the grid use cell 0 and values above it use the
    /// last cell, which makes interpolation extrapolate linearly there. The grid is assumed to be
    /// ascending.
    /// </summary>
    private static int LowGridIndex(double x, double[] aGrid) {
      var lResult = 0;
      int count;
      if (aGrid  != null) {
          count = aGrid.Length;
      }
      else {
          count = 0;
      }
      // The loop stops below count-1, so the last grid point is never chosen as the lower
      // bound. For a grid {0, 1, 2} and x = 5 the result is 1, the cell from 1 to 2.
      for (int i = 1; i < count - 1; i++) {
        if (x >= aGrid[i])
          lResult = i;
        else
          break;
      }
      return lResult;
    }

    /// <summary>
    /// Multi-linear interpolation function
    /// </summary>
    /// <param name="aArgs">Arguments on which the values need to be interpolated</param>
    /// <param name="aValues">Values of the function on the grid points, where the grid points are given by "aGrid"</param>
    /// <param name="aGrid">An array with grid points for each of the arguments in aArgs</param>
    public static double MultilinearInterpolation(double[] aArgs, double[] aValues, double[][] aGrid) {
      int lCount;
      if (aArgs  != null) {
          lCount = aArgs.Length;
      }
      else {
          lCount = 0;
      }
      var lDiff1 = Utils.NewFltArray(lCount, 0d);
      var lIdxSizeV = Utils.NewIntArray(lCount, 0);
      var lIdxLower = Utils.NewIntArray(lCount, 0);
      var lIdxUpper = Utils.NewIntArray(lCount, 0);
      var lIdxSB = Utils.NewIntArray(lCount, 0);
      int count;
      if (lDiff1  != null) {
          count = lDiff1.Length;
      }
      else {
          count = 0;
      }
      for (int i = 0; i < count; i++) {
        var lIdxLow = LowGridIndex(aArgs[i], aGrid[i]);
        lIdxLower[i] = lIdxLow;
        lIdxUpper[i] = lIdxLow + 1;
        // Gives the fractional position inside the cell. It is 0 at the lower point and 1 at the
        // upper point, and it falls outside 0 to 1 when extrapolating. For a cell from 2 to 4 and
        // an argument of 3 the result is 0.5. Equal neighbouring grid points make the denominator
        // zero.
        lDiff1[i] = (aArgs[i] - aGrid[i][lIdxLow]) / (aGrid[i][lIdxLow + 1] - aGrid[i][lIdxLow]);
        var lGridSize = 0;
        if (aGrid[i]  != null) {
            lGridSize = aGrid[i].Length;
        }
        else {
            lGridSize = 0;
        }
        // Stores the highest valid index per dimension, which lIter uses to turn an index vector
        // into a flat position in aValues.
        lIdxSizeV[i] = lGridSize - 1;
      }

      double lDenom = 0;
      var lAccu = 0d;
      var lIter = new Vectors(lIdxSB, lIdxSizeV);
      var lIterUpper = new Vectors(lIdxLower, lIdxUpper);
      // Visits each of the 2^n corners of the cell, one choice of lower or upper index per
      // dimension. Each corner is weighted by the product of (1-d) or d for each dimension.
      do {
        var curd = 1d;
        for (int i = 0; i < lCount; i++) {
          // A corner on the lower index of a dimension takes weight 1-d, and one on the upper
          // index takes weight d. In one dimension with d = 0.25 the result is 0.75*v0 + 0.25*v1.
          if (lIterUpper.Vector[i] == lIdxLower[i])
            curd *= 1d - lDiff1[i];
          else
            curd *= lDiff1[i];
        }
        // The weights sum to 1 in exact arithmetic. Dividing by their sum still normalises the
        // result against rounding.
        lDenom += curd;
        lAccu += curd * aValues[lIter.IndexOf(lIterUpper.Vector)];
      } while (lIterUpper.Next());
      return lAccu / lDenom;
    }

    /// <summary>
    /// Derivative for a particular argument
    /// </summary>
    /// <param name="aArgs">Arguments on which the values need to be interpolated</param>
    /// <param name="aValues">Values of the function on the grid points, where the grid points are given by "aGrid"</param>
    /// <param name="aGrid">An array with grid points for each of the arguments in aArgs</param>
    /// <param name="aArg">Index for which argument the derivative needs to be calculated</param>
    public static double MultilinearDerivative(double[] aArgs, double[] aValues, double[][] aGrid, int aArg) {
      // A central difference with a step of 1e-12 times the argument's magnitude (at least 1), so
      // the shifted arguments stay apart after rounding. Because the interpolant is piecewise
      // linear, this yields the slope of the cell that contains the point. At a grid point the two
      // sides fall in different cells, so the result is their average slope.
      var lStepSize = 1e-12 * Math.Max(1.0, Math.Abs(aArgs[aArg]));
      // The copy keeps aArgs itself unchanged while one argument is shifted.
      var lArgsCopy = Utils.CopyFltArray(aArgs, 0, -1);
      lArgsCopy[aArg] = aArgs[aArg] - lStepSize;
      var lLeft = MultilinearInterpolation(lArgsCopy, aValues, aGrid);
      lArgsCopy[aArg] = aArgs[aArg] + lStepSize;
      var lRight = MultilinearInterpolation(lArgsCopy, aValues, aGrid);
      return (lRight - lLeft) / (2 * lStepSize);
    }

    /// <summary>
    /// Derivatives for all arguments
    /// </summary>
    /// <param name="aArgs">Arguments on which the values need to be interpolated</param>
    /// <param name="aValues">Values of the function on the grid points, where the grid points are given by "aGrid"</param>
    /// <param name="aGrid">An array with grid points for each of the arguments in aArgs</param>
    public static double[] MultilinearDerivatives(double[] aArgs, double[] aValues, double[][] aGrid) {
      // Uses the same central difference as MultilinearDerivative, applied to every argument in
      // turn.
      var lStepSize = 1e-12;
      int count;
      if (aArgs  != null) {
          count = aArgs.Length;
      }
      else {
          count = 0;
      }
      var lResult = Utils.NewFltArray(count, 0d);
      var lArgsCopy = Utils.CopyFltArray(aArgs, 0, -1);
      for (int i = 0; i < count; i++) {
        // The shifted argument stays at aArgs[i] + step after each pass. Later arguments are
        // therefore evaluated with earlier ones offset by one step, which has no effect unless a
        // grid cell boundary lies within that step.
        var lStep = lStepSize * Math.Max(1.0, Math.Abs(aArgs[i]));
        lArgsCopy[i] = aArgs[i] - lStep;
        var lLeft = MultilinearInterpolation(lArgsCopy, aValues, aGrid);
        lArgsCopy[i] = aArgs[i] + lStep;
        var lRight = MultilinearInterpolation(lArgsCopy, aValues, aGrid);
        lResult[i] = (lRight - lLeft) / (2 * lStep);
      }
      return lResult;
    }
  }
}
