using System;

namespace GarneBex
{
  /// <summary>
  /// Iterates over all integer vectors between LowVector and HighVector, element by element, in
  /// lexicographic order: the first element is the most significant and the last changes fastest,
  /// for example 00, 01, 02, 10, 11, 12 for the bounds 00 and 12. IndexOf gives a vector's
  /// position in that order.
  /// </summary>
  public class Vectors
  {
    private Int32[] fLow;
    private Int32[] fHigh;
    private Int32[] fVector;

    /// <summary>
    /// The bounds are copied, and Vector starts at the first vector.
    /// </summary>
    public Vectors(Int32[] aLow, Int32[] aHigh)
    {
      fLow = Utils.CopyIntArray(aLow, 0);
      fHigh = Utils.CopyIntArray(aHigh, 0);
      First();
    }

    /// <summary>
    /// The current vector, as a copy.
    /// </summary>
    public Int32[] Vector { get { return Utils.CopyIntArray(fVector, 0); } }
    public Int32[] LowVector { get { return fLow; } }
    public Int32[] HighVector { get { return fHigh; } }

    /// <summary>
    /// Number of vectors; 0 when some High is below its Low.
    /// </summary>
    public Int32 Count
    {
      get
      {
        var Result = 1;
        for (Int32 i = 0; i < fLow.Length; i++)
          Result = Result * Math.Max(0, fHigh[i] - fLow[i] + 1);
        return Result;
      }
    }

    public void First()
    {
      fVector = Utils.CopyIntArray(fLow, 0);
    }

    /// <summary>
    /// Steps to the next vector; false, with Vector back at the first one, after the last.
    /// </summary>
    public Boolean Next()
    {
      for (Int32 i = fVector.Length - 1; i >= 0; i--)
      {
        if (fVector[i] < fHigh[i])
        {
          fVector[i] = fVector[i] + 1;
          return true;
        }
        fVector[i] = fLow[i];
      }
      return false;
    }

    public Boolean ValidVector(Int32[] aVector)
    {
      if ((aVector != null ? aVector.Length : 0) != fLow.Length)
        return false;
      for (Int32 i = 0; i < fLow.Length; i++)
        if ((aVector[i] < fLow[i]) || (aVector[i] > fHigh[i]))
          return false;
      return true;
    }

    /// <summary>
    /// Position of aVector in the order of First and Next; aVector must be valid.
    /// </summary>
    public Int32 IndexOf(Int32[] aVector)
    {
      var Result = 0;
      for (Int32 i = 0; i < fLow.Length; i++)
        Result = Result * (fHigh[i] - fLow[i] + 1) + aVector[i] - fLow[i];
      return Result;
    }
  }
}
