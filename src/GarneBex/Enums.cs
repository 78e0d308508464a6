using System;

namespace GarneBex
{
  /// <summary>Outcome of comparing two values by preference.</summary>
  public enum PrefCompare { Equal, Lower, Greater, No, Incomparable, prefDifferent }

  /// <summary>How a distribution is normalized; normProb, as probabilities, sums to 1 like normSum.</summary>
  public enum Normalization { normNone, normSum, normMax, normSet, normFuzzy, normProb = normSum }

  /// <summary>Which side an exact .5 offset goes to when it is split into an integer and an offset.</summary>
  public enum OffsetRounding { Down, Up }

  public enum RptDirection { Horizontal, Vertical }

  public enum RptAlign { First, Middle, Last, Fill }

  public enum RptUnit { Measure, Pixel, Inch, Millimeter, Point, Native }

  public enum FmtState { Idle, Making, Formatting, Paginating, Rendering }

  public enum FmtFillStyle { LeftToRight, Alternate }

  public enum TreeDrawMethod { Walker, BottomUp, QP }

  public enum TreeOrientation { TopDown }

  public enum TreeAlignParents { Subtree, Descendants }

  /// <summary>Maps a report macro key to the text that replaces it.</summary>
  public delegate string RptMacroMapper(string aKey);

  /// <summary>Reports the formatter's progress.</summary>
  public delegate void FmtNotify(FmtState aState, FmtBox aBox, int aProcessed, int aCount, int aPage);

  /// <summary>Impurity of a probability distribution, such as entropy or Gini.</summary>
  public delegate double ImpurityFunction(double[] aProbabilities);

  /// <summary>Called by DualQP to trace the solver.</summary>
  public delegate void QPDebug();

  /// <summary>An image that a report can hold; drawing it is left to the renderer.</summary>
  public interface IRptImage
  {
  }
}
