/*
 * Helpers for a handful of value kinds: PrefCompare results, integer and float intervals, an
 * integer with a fractional offset, integer sets held as Int32 arrays, and distributions made of a
 * Base index plus a weight array. Sets are kept strictly ascending by NormIntSet, and IntSetFind,
 * IntSetEq, IntSetLow and IntSetHigh all rely on that order. A distribution maps index i to
 * Distr[i - Base]. GetDistribution reads 0 outside that range, and SetDistribution drops writes
 * outside it unless asked to expand, so most distribution code walks the index range through these
 * two. The Insert, Delete and Duplicate operations shift indexes as if a position were added to or
 * removed from a list. The Compare methods return PrefCompare values, and PrefCompareUpdate folds
 * them together.
 */
using System;
using Consts = RemObjects.Elements.RTL.Consts;
using RtlMath = RemObjects.Elements.RTL.Math;

namespace GarneBex
{
public static class Values
{
  /// <summary>
  /// Format text for the EConvertError that IntSetLow, IntSetMedium and IntSetHigh throw on an
  /// empty set; {0} receives the method's name.
  /// </summary>
  private const String SCvtEmptySet = "Illegal operation \"{0}\" on an empty set";

//  Preference Comparison

  public static PrefCompare IntToPrefCompare(Int32 aCompare)
  {
    // Only the sign matters, so -3 gives Lower and 7 gives Greater.
    if (aCompare < 0) return PrefCompare.Lower;
    else if (aCompare == 0) return PrefCompare.Equal;
    else return PrefCompare.Greater;
  }

  /// <summary>
  /// Swaps Lower and Greater; Equal and No, and any other value, come back unchanged.
  /// </summary>
  public static PrefCompare ReversePrefCompare(PrefCompare aCompare)
  {
    switch(aCompare)
    {
      case PrefCompare.Lower:
          return PrefCompare.Greater;
      case PrefCompare.Greater:
          return PrefCompare.Lower;
      default:
          return aCompare;
    }
  }

  /// <summary>
  /// Folds a new comparison into a running one. No absorbs everything, Equal adopts the new result,
  /// and a direction survives unless the opposite direction arrives. For example, Lower then Equal
  /// stays Lower, but Lower then Greater becomes No. An old value of No matches no case and so
  /// stays No.
  /// </summary>
  public static PrefCompare PrefCompareUpdate(PrefCompare aOldCompare, PrefCompare aNewCompare)
  {
    if (aNewCompare == PrefCompare.No)
    {
      return PrefCompare.No;
    }
    else
    {
      // Holding the old value means that an agreeing or Equal new result leaves the running
      // direction as it was.
      PrefCompare localPrefCompare = aOldCompare;
      switch(aOldCompare)
      {
        case PrefCompare.Equal:
          return aNewCompare;
        case PrefCompare.Lower:
          if (aNewCompare == PrefCompare.Greater)
            return PrefCompare.No;
          break;
        case PrefCompare.Greater:
          if (aNewCompare == PrefCompare.Lower)
            return PrefCompare.No;
          break;
      }
      return localPrefCompare;
    }
  }

  /// <summary>
  /// The raw Int32 is mapped to a PrefCompare by sign before it is folded in.
  /// </summary>
  public static PrefCompare PrefCompareUpdate(PrefCompare aOldCompare, Int32 aNewCompare)
  {
    return PrefCompareUpdate(aOldCompare, IntToPrefCompare(aNewCompare));
  }

//  Array of Numbers & Distribution

  public static Int32 Sum(Int32[] aArr)
  {
    // A null or empty array sums to 0; no overflow check is made.
    Int32 result = 0;
    for (Int32 i = 0; i < (aArr != null ? aArr.Length : 0); i++)
      result += aArr[i];
    return result;
  }

  public static Double Sum(Double[] aArr)
  {
    Double result = 0;
    for (Int32 i = 0; i < (aArr != null ? aArr.Length : 0); i++)
      result += aArr[i];
    return result;
  }

  public static Double MinValue(Double[] aArr)
  {
    // Starts at positive infinity, so a null or empty array returns positive infinity.
    Double result = Consts.PositiveInfinity;
    for (Int32 i = 0; i < (aArr != null ? aArr.Length : 0); i++)
      result = Math.Min(result, aArr[i]);
    return result;
  }

  public static Int32 MinValue(Int32[] aArr)
  {
    // A null or empty array returns Int32.MaxValue, which makes IntInt of an empty set come out
    // with Low above High.
    Int32 result = Int32.MaxValue;
    for (Int32 i = 0; i < (aArr != null ? aArr.Length : 0); i++)
      result = Math.Min(result, aArr[i]);
    return result;
  }

  public static Double MaxValue(Double[] aArr)
  {
    // A null or empty array returns negative infinity.
    Double result = Consts.NegativeInfinity;
    for (Int32 i = 0; i < (aArr != null ? aArr.Length : 0); i++)
      result = Math.Max(result, aArr[i]);
    return result;
  }

  public static Int32 MaxValue(Int32[] aArr)
  {
    // A null or empty array returns Int32.MinValue.
    Int32 result = Int32.MinValue;
    for (Int32 i = 0; i < (aArr != null ? aArr.Length : 0); i++)
      result = Math.Max(result, aArr[i]);
    return result;
  }

  /// <summary>
  /// Scales the array in place so that its sum becomes aNorm; for example, [1, 3] with 100 becomes
  /// [25, 75]. When the sum is zero within Utils.FloatEq, the array is left untouched.
  /// </summary>
  public static void NormSum(ref Double[] aArr, Double aNorm = 100)
  {
    var lSum = Sum(aArr);
    if (!(Utils.FloatEq(lSum, 0)))
      for (Int32 i = 0; i < (aArr != null ? aArr.Length : 0); i++)
        aArr[i] = aArr[i] * aNorm / lSum;
  }

  public static Double[] NormSum(Double[] aArr, Double aNorm = 100)
  {
    // The scaling works on a copy, so the caller's array keeps its values.
    Double[] result = Utils.CopyFltArray(aArr, 0);
    NormSum(ref result, aNorm);
    return result;
  }

  /// <summary>
  /// Scales the array in place so that its largest element becomes aNorm; for example, [2, 4] with
  /// 100 becomes [50, 100]. A maximum of zero leaves the array unchanged.
  /// </summary>
  public static void NormMax(ref Double[] aArr, Double aNorm = 100)
  {
    var lMax = MaxValue(aArr);
    if (!(Utils.FloatEq(lMax, 0)))
      for (Int32 i = 0; i < (aArr != null ? aArr.Length : 0); i++)
        aArr[i] = aArr[i] * aNorm / lMax;
  }

  public static Double[] NormMax(Double[] aArr, Double aNorm = 100)
  {
    Double[] result = Utils.CopyFltArray(aArr, 0);
    NormMax(ref result, aNorm);
    return result;
  }

  public static Int32 IntSingle(Double aFlt)
  {
    return (Int32)(RtlMath.Round(aFlt));
  }

  public static Int32 IntSingle(IntInterval aIntInt)
  {
    // Integer midpoint with truncating division: (1, 4) gives 2, and (-3, 0) gives -1.
    return (aIntInt.Low + aIntInt.High) / 2;
  }

  public static Int32 IntSingle(FltInterval aFltInt)
  {
    // The float midpoint is rounded through IntSingle(Double).
    return IntSingle((aFltInt.Low + aFltInt.High) / 2);
  }

  public static Int32 IntSingle(Int32[] aSet)
  {
    // Rounds the median of the set; an empty set throws EConvertError from IntSetMedium.
    return (Int32)(RtlMath.Round(IntSetMedium(aSet)));
  }

  public static Int32 IntSingle(Distribution aDistr)
  {
    // DistrMedium is the index-weighted sum, so this is a rounded mean only when the weights add
    // up to 1. For example, base 2 with [0.5, 0.5] gives 2.5 before rounding.
    return (Int32)(RtlMath.Round(DistrMedium(aDistr)));
  }

//  Bounds Delimitation

  public static Int32 IntoBounds(Int32 aInt, Int32 aLow, Int32 aHigh)
  {
    // The bounds are swapped first when given reversed, so IntoBounds(7, 5, 1) clamps into 1..5
    // and returns 5.
    IntInterval lIntInt = IntInt(aLow, aHigh);
    Values.NormIntInt(ref lIntInt);
    if (aInt < lIntInt.Low) return lIntInt.Low;
    else if (aInt > lIntInt.High) return lIntInt.High;
    else return aInt;
  }

  public static IntInterval IntoBounds(IntInterval aIntInt, Int32 aLow, Int32 aHigh)
  {
    IntInterval lIntInt = IntInt(aLow, aHigh);
    Values.NormIntInt(ref lIntInt);
    // Each end is clamped on its own; (0, 9) bounded to 2..5 gives (2, 5).
    Int32 lLow = IntoBounds(aIntInt.Low, aLow, aHigh);
    Int32 lHigh = IntoBounds(aIntInt.High, aLow, aHigh);
    return IntInt(lLow, lHigh);
  }

  public static Double IntoBounds(Double aFlt, Double aLow, Double aHigh)
  {
    // Same clamping as the Int32 overload, with reversed bounds swapped first.
    FltInterval lFltInt = FltInt(aLow, aHigh);
    Values.NormFltInt(ref lFltInt);
    if (aFlt < lFltInt.Low) return lFltInt.Low;
    else if (aFlt > lFltInt.High) return lFltInt.High;
    else return aFlt;
  }

  public static FltInterval IntoBounds(FltInterval aFltInt, Double aLow, Double aHigh)
  {
    FltInterval lFltInt = FltInt(aLow, aHigh);
    Values.NormFltInt(ref lFltInt);
    Double lLow = IntoBounds(aFltInt.Low, aLow, aHigh);
    Double lHigh = IntoBounds(aFltInt.High, aLow, aHigh);
    return FltInt(lLow, lHigh);
  }

  /// <summary>
  /// Filters the set rather than clamping it. Members outside the bounds are dropped, so {1, 4, 8}
  /// with 3..6 gives {4}.
  /// </summary>
  public static Int32[] IntoBounds(Int32[] aSet, Int32 aLow, Int32 aHigh)
  {
    IntInterval lIntInt = IntInt(aLow, aHigh);
    NormIntInt(ref lIntInt);
    var Result = new Int32[0];
    for (Int32 i = 0; i < (aSet != null ? aSet.Length : 0); i++)
    {
      var lVal = aSet[i];
      if ((lIntInt.Low <= lVal) && (lVal <= lIntInt.High))
        Values.IntSetInclude(ref Result, aSet[i]);
    }
    return Result;
  }

  /// <summary>
  /// Works on a copy with the same Base and length, zeroing weights whose index falls outside the
  /// bounds. For example, base 0 [1, 1, 1, 1] with 1..2 gives [0, 1, 1, 0].
  /// </summary>
  public static Distribution IntoBounds(Distribution aDistr, Int32 aLow, Int32 aHigh)
  {
    IntInterval lIntInt = IntInt(aLow, aHigh);
    NormIntInt(ref lIntInt);
    Distribution Result = Values.Distr(aDistr);
    for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
      if ((i < lIntInt.Low) || (i > lIntInt.High))
        Values.SetDistribution(ref Result, i, 0);
    return Result;
  }

// IntInterval

  public static IntInterval IntInt(Int32 aLow, Int32 aHigh)
  {
    IntInterval Result = new IntInterval();
    Result.Low = aLow;
    Result.High = aHigh;
    return Result;
  }

  public static IntInterval IntInt(Int32 aLH)
  {
    return IntInt(aLH, aLH);
  }

  public static IntInterval IntInt(Int32[] aSet)
  {
    // Takes the smallest and largest members, so the input need not be sorted.
    return IntInt(MinValue(aSet), MaxValue(aSet));
  }

  public static IntInterval IntInt(Distribution aDistr)
  {
    // Spans the lowest and highest index with a nonzero weight. An all-zero distribution gives Low
    // = HighIndex + 1 and High = LowIndex - 1.
    return IntInt(DistrLow(aDistr), DistrHigh(aDistr));
  }

  public static IntInterval IntInt(FltInterval aFltInt)
  {
    IntInterval Result = new IntInterval();
    // Each end is rounded separately.
    Result.Low = (Int32)(RtlMath.Round(aFltInt.Low));
    Result.High = (Int32)(RtlMath.Round(aFltInt.High));
    return Result;
  }

  public static Boolean IntIntEq(IntInterval aIntInt1, IntInterval aIntInt2)
  {
    // Intervals also count as equal when one has its ends swapped, so (1, 3) equals (3, 1).
    return ((aIntInt1.Low == aIntInt2.Low) && (aIntInt1.High == aIntInt2.High)) || ((aIntInt1.Low == aIntInt2.High) && (aIntInt1.High == aIntInt2.Low));
  }

  /// <summary>
  /// Models inserting a new position at aVal: each end at or above aVal moves up one. (2, 5) with 3
  /// gives (2, 6), and with 2 gives (3, 6).
  /// </summary>
  public static IntInterval IntIntInsertValue(IntInterval aIntInt, Int32 aVal)
  {
    var lLow = aIntInt.Low;
    if (lLow >= aVal) lLow += 1;
    var lHigh = aIntInt.High;
    if (lHigh >= aVal) lHigh += 1;
    return IntInt(lLow, lHigh);
  }

  /// <summary>
  /// Models removing position aVal: each end at or above aVal moves down one, so (2, 5) with 2
  /// gives (1, 4).
  /// </summary>
  public static IntInterval IntIntDeleteValue(IntInterval aIntInt, Int32 aVal)
  {
    var lLow = aIntInt.Low;
    if (lLow >= aVal) lLow -= 1;
    var lHigh = aIntInt.High;
    if (lHigh >= aVal) lHigh -= 1;
    return IntInt(lLow, lHigh);
  }

  public static IntInterval IntIntDuplicateValue(IntInterval aIntInt, Int32 aVal)
  {
    // A slot is inserted right after aVal, and an interval whose High was aVal is widened to cover
    // the copy. (3, 5) with aVal 5 gives (3, 6), and with aVal 3 the insert alone also gives (3,
    // 6).
    var lNewInt = IntIntInsertValue(aIntInt, aVal + 1);
    if (lNewInt.Low == aVal + 1) lNewInt.Low = aVal;
    if (lNewInt.High == aVal) lNewInt.High = aVal + 1;
    return lNewInt;
  }

  /// <summary>
  /// Low and High separated by ':', for example "1:3"; the form StrToIntInt reads.
  /// </summary>
  public static String IntIntToStr(IntInterval aIntInt)
  {
    return Utils.IntToStr(aIntInt.Low) + ":" + Utils.IntToStr(aIntInt.High);
  }

  public static IntInterval StrToIntInt(String s)
  {
    IntInterval Result = new IntInterval();
    // Text before and after ':' is parsed as the two ends, which are not reordered.
    Result.Low = Utils.StrToInt(Utils.LeftOf(s, ":"));
    Result.High = Utils.StrToInt(Utils.RightOf(s, ":"));
    return Result;
  }

// IntOffset

  public static IntOffset IntOff(Int32 aInt, Double aOff)
  {
    IntOffset Result = new IntOffset();
    Result.Int = aInt;
    Result.Off = aOff;
    return Result;
  }

  public static IntOffset IntOff(Int32 aInt)
  {
    return IntOff(aInt, 0);
  }

  public static IntOffset IntOff(Double aFlt)
  {
    // Normalizing moves the whole part of aFlt into Int; 2.7 becomes Int 3 with Off -0.3.
    IntOffset Result = IntOff(0, aFlt);
    Values.NormIntOff(ref Result);
    return Result;
  }

  public static IntOffset IntOff(Double aFlt, OffsetRounding aRound)
  {
    // The value is rounded after nudging it 1e-12 down and 1e-12 up. The two results differ only
    // when aFlt lies on a half, and only then does aRound choose: 2.5 with Down gives Int 2 and
    // Off 0.5, while any other rounding gives Int 3 and Off -0.5. Otherwise 2.3 gives Int 2 and
    // Off 0.3.
    var lRound = RtlMath.Round(aFlt);
    Int64 lFloor = RtlMath.Round(aFlt - 1.0E-12);
    Int64 lCeil = RtlMath.Round(aFlt + 1.0E-12);
    if (lFloor != lCeil)
      lRound = aRound == OffsetRounding.Down ? lFloor : lCeil;
    return IntOff((Int32)(lRound), aFlt - lRound);
  }

  public static Boolean IntOffEq(IntOffset aOff1, IntOffset aOff2)
  {
    // Both sides are normalized before comparing, so Int 1 with Off 0.7 equals Int 2 with Off
    // -0.3.
    NormIntOff(ref aOff1);
    NormIntOff(ref aOff2);
    return (aOff1.@Int == aOff2.@Int) && Utils.FloatEq(aOff1.Off, aOff2.Off);
  }

//  FltInterval

  public static Double FltSingle(FltInterval aFltInt)
  {
    return (aFltInt.Low + aFltInt.High) / 2;
  }

  public static Double FltSingle(IntOffset aOff)
  {
    // The plain float value an offset stands for.
    return aOff.@Int + aOff.Off;
  }

  public static FltInterval FltInt(Double aLow, Double aHigh)
  {
    FltInterval Result = new FltInterval();
    Result.Low = aLow;
    Result.High = aHigh;
    return Result;
  }

  public static FltInterval FltInt(Double aLH)
  {
    return FltInt(aLH, aLH);
  }

  public static FltInterval FltInt(IntInterval aIntInt)
  {
    FltInterval Result = new FltInterval();
    Result.Low = aIntInt.Low;
    Result.High = aIntInt.High;
    return Result;
  }

  public static Boolean FltIntEq(FltInterval aFltInt1, FltInterval aFltInt2)
  {
    // Same swapped-ends rule as IntIntEq, with each end compared within Utils.FloatEq tolerance.
    return (Utils.FloatEq(aFltInt1.Low, aFltInt2.Low) && Utils.FloatEq(aFltInt1.High, aFltInt2.High)) || (Utils.FloatEq(aFltInt1.Low, aFltInt2.High) && Utils.FloatEq(aFltInt1.High, aFltInt2.Low));
  }
 
  public static String FltIntToStr(FltInterval aFltInt, Boolean aInvariant, Int32 aDecimals)
  {
    // Writes "Low:High", with aDecimals and aInvariant passed through to Utils.FltToStr for both
    // ends.
    return Utils.FltToStr(aFltInt.Low, aDecimals, aInvariant) + ":" + Utils.FltToStr(aFltInt.High, aDecimals, aInvariant);
  }

  public static FltInterval StrToFltInt(String s, Boolean aInvariant = true)
  {
    FltInterval Result = new FltInterval();
    // Text before and after ':' is parsed as the two ends; the parse is culture invariant unless
    // aInvariant is false.
    Result.Low = Utils.StrToFlt(Utils.LeftOf(s, ":"), aInvariant);
    Result.High = Utils.StrToFlt(Utils.RightOf(s, ":"), aInvariant);
    return Result;
  }

// Set of Integer

  public static Int32[] EmptySet()
  {
    return new Int32[0];
  }

  public static Int32[] IntSet(Int32 aInt)
  {
    return Utils.NewIntArray(1, aInt);
  }

  public static Int32[] IntSet(Int32 aFrom, Int32 aTo)
  {
    // When aTo < aFrom the length is clamped to 0 and the loop does not run, giving an empty set;
    // 3..5 gives [3, 4, 5].
    var Result = Utils.NewIntArray(Math.Max(0, aTo - aFrom + 1), 0);
    for (Int32 i = aFrom; i <= aTo; i++)
      Result[i - aFrom] = i;
    return Result;
  }

  public static Int32[] IntSet(IntInterval aIntInt)
  {
    return IntSet(aIntInt.Low, aIntInt.High);
  }

  public static Int32[] IntSet(Int32[] aSet)
  {
    // Copies the array, so sorting and removing duplicates never touch the caller's array.
    var Result = Utils.CopyIntArray(aSet, 0);
    NormIntSet(ref Result);
    return Result;
  }

  public static Int32[] IntSet(Distribution aDistr)
  {
    var Result = Utils.NewIntArray(0, 0);
    // Collects indexes with a strictly positive weight; they ascend, so the result is already
    // ordered.
    for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
    {
      var lVal = GetDistribution(aDistr, i);
      if (lVal > 0)
        IntSetInclude(ref Result, i);
    }
    return Result;
  }

  public static Int32[] IntSetArray(Int32[] aArray)
  {
    return Normed(aArray);
  }

  /// <summary>
  /// Returns the positive weights themselves, not their indexes, in index order; base 0 [0, 0.4,
  /// 0.6] gives [0.4, 0.6]. A first pass counts them to size the array.
  /// </summary>
  public static Double[] IntSetMembers(Distribution aDistr)
  {
    var Count = 0;
    for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
      if (GetDistribution(aDistr, i) > 0)
        Count += 1;
    var Result = Utils.NewFltArray(Count, 0);
    var j = 0;
    for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
    {
      var lVal = GetDistribution(aDistr, i);
      if (lVal > 0)
      {
        Result[j] = lVal;
        j += 1;
      }
    }
    return Result;
  }

  public static Boolean IntSetEmpty(Int32[] aSet)
  {
    // Null counts as empty.
    return (aSet != null ? aSet.Length : 0) == 0;
  }

  /// <summary>
  /// True when strictly ascending, which rules out duplicates; null, empty and one-element arrays
  /// count as normalized.
  /// </summary>
  public static Boolean IntSetNormalized(Int32[] aSet)
  {
    Boolean Result = false;
    for (Int32 i = 1; i < (aSet != null ? aSet.Length : 0); i++)
      if (aSet[i - 1] >= aSet[i])
        return Result;
    Result = true;
    return Result;
  }

  public static Boolean IntSetEq(Int32[] aSet1, Int32[] aSet2)
  {
    Boolean Result = false;
    // Sets of different sizes differ; null and empty are equal.
    if ((aSet1 != null ? aSet1.Length : 0) != (aSet2 != null ? aSet2.Length : 0))
      return Result;
    // Compares position by position, so both sets must be normalized: {1, 2} and {2, 1} compare
    // unequal.
    for (Int32 i = 0; i < (aSet1 != null ? aSet1.Length : 0); i++)
      if (aSet1[i] != aSet2[i])
        return Result;
    Result = true;
    return Result;
  }

  /// <summary>
  /// Binary search that needs ascending order; it returns the member's index, or -1 when absent or
  /// when the set is null or empty.
  /// </summary>
  public static Int32 IntSetFind(Int32[] aSet, Int32 aMember)
  {
    Int32 l, h, IntSetFind;
    IntSetFind = -1;
    l = 0;
    h = (aSet != null ? aSet.Length : 0) - 1;
    while (l <= h)
    {
      var m = (l + h) / 2;
      if (aSet[m] < aMember) l = m + 1;
      else if (aSet[m] > aMember) h = m - 1;
      else 
      {
        IntSetFind = m; 
        return IntSetFind;
      }
    }
    return IntSetFind;
  }

  public static Boolean IntSetMember(Int32[] aSet, Int32 aMember)
  {
    return IntSetFind(aSet, aMember) >= 0;
  }

  public static void IntSetInclude(ref Int32[] aSet, Int32 aInt)
  {
    // A null or empty set is replaced by a one-element set.
    if ((aSet != null ? aSet.Length : 0) == 0)
      aSet = IntSet(aInt);
    else {
      // A value already present leaves the array as it is; otherwise it is appended and the copy
      // is re-sorted by Normed.
      if (!(IntSetMember(aSet, aInt)))
      {
        var lCopy = Utils.CopyIntArray(aSet, 0, aSet.Length + 1);
        lCopy[lCopy.Length - 1] = aInt;
        aSet = Normed(lCopy);
      }
    }
  }

  public static void IntSetInclude(ref Int32[] aSet, Int32[] aIncl)
  {
    // An empty target becomes a normalized copy of aIncl.
    if ((aSet != null ? aSet.Length : 0) == 0)
      aSet = IntSet(aIncl);
    else
      {
        var lTemp = Utils.CopyIntArray(aSet, 0, aSet.Length + (aIncl != null ? aIncl.Length : 0));
        // idx starts on aSet's last slot, so the first copied member lands at aSet.Length; Normed
        // then sorts the result and drops duplicates.
        var idx = aSet.Length - 1;
        for (Int32 i = 0; i < (aIncl != null ? aIncl.Length : 0); i++)
        {
          idx += 1;
          lTemp[idx] = aIncl[i];
        }
        aSet = Normed(lTemp);
      } 
  }

  public static void IntSetExclude(ref Int32[] aSet, Int32 aInt)
  {
    var lIdx = IntSetFind(aSet, aInt);
    if (lIdx < 0)
      return;
    // The shift is done inside the passed array before the ref is replaced by a shorter copy, so
    // any other reference to that array sees the members moved left.
    for (Int32 i = lIdx + 1; i < aSet.Length; i++)
      aSet[i - 1] = aSet[i];
    aSet = Utils.CopyIntArray(aSet, 0, aSet.Length - 1);
  }

  public static void IntSetExclude(ref Int32[] aSet, Int32[] aExcl)
  {
    // Removes one member at a time, each with its own binary search and copy.
    for (Int32 i = 0; i < (aExcl != null ? aExcl.Length : 0); i++)
      Values.IntSetExclude(ref aSet, aExcl[i]);
  }

  public static Int32[] IntSetIntersection(Int32[] aSet1, Int32[] aSet2)
  {
    var Result = Values.EmptySet();
    if ((Values.IntSetEmpty(aSet1)) || (Values.IntSetEmpty(aSet2)))
      return Result;
    // Pairwise scan costing size1 × size2; IntSetInclude keeps the result sorted and unique.
    for (Int32 i = 0; i < aSet1.Length; i++)
      for (Int32 j = 0; j < aSet2.Length; j++)
        if (aSet1[i] == aSet2[j])
          Values.IntSetInclude(ref Result, aSet1[i]);
    Values.NormIntSet(ref Result);
    return Result;
  }

  public static Int32[] IntSetUnion(Int32[] aSet1, Int32[] aSet2)
  {
    // Concatenation followed by normalization merges the sets and drops the shared members.
    var Result = Utils.ConcatenateIntArrays(aSet1, aSet2);
    Values.NormIntSet(ref Result);
    return Result;
  }

  public static Int32 IntSetLow(Int32[] aSet)
  {
    if (Values.IntSetEmpty(aSet))
      throw new EConvertError(RemObjects.Elements.RTL.String.Format(SCvtEmptySet, "IntSetLow"));
    // The first element is the minimum only because normalized sets ascend.
    return aSet[0];
  }

  public static Double IntSetMedium(Int32[] aSet)
  {
    if (Values.IntSetEmpty(aSet))
      throw new EConvertError(RemObjects.Elements.RTL.String.Format(SCvtEmptySet, "IntSetMedium"));
    var lCount = aSet.Length;
    var lIdx = lCount / 2;
    // Median: for an odd count, the middle member; for an even count, the mean of the two middle
    // ones. {1, 3, 8, 10} gives (3 + 8) / 2 = 5.5, and {1, 3, 8} gives 3.
    Double Result = lCount % 2 != 1 ? (aSet[lIdx - 1] + aSet[lIdx]) / 2.0 : aSet[lIdx];
    return Result;
  }

  public static Int32 IntSetHigh(Int32[] aSet)
  {
    if (Values.IntSetEmpty(aSet))
      throw new EConvertError(RemObjects.Elements.RTL.String.Format(SCvtEmptySet, "IntSetHigh"));
    // The last element is the maximum of a normalized set.
    var Result = aSet[aSet.Length - 1];
    return Result;
  }

  public static Int32[] IntSetInsertValue(Int32[] aSet, Int32 aVal)
  {
    // Works on a normalized copy; members at or above aVal move up one, so {1, 3, 5} with 3 gives
    // {1, 4, 6}.
    var Result = Values.IntSet(aSet);
    for (Int32 i = 0; i < (Result != null ? Result.Length : 0); i++)
      if (Result[i] >= aVal)
        Result[i] = Result[i] + 1;
    return Result;
  }

  public static Int32[] IntSetDeleteValue(Int32[] aSet, Int32 aVal)
  {
    var Result = Values.IntSet(aSet);
    // aVal is removed and higher members move down one, so {1, 3, 5} with 3 gives {1, 4}.
    Values.IntSetExclude(ref Result, aVal);
    for (Int32 i = 0; i < (Result != null ? Result.Length : 0); i++)
      if (Result[i] > aVal)
        Result[i] = Result[i] - 1;
    return Result;
  }

  public static Int32[] IntSetDuplicateValue(Int32[] aSet, Int32 aVal)
  {
    // Opens a slot at aVal + 1 and fills it only if aVal was a member; {2, 4} with 2 becomes {2,
    // 5} and then {2, 3, 5}.
    var Result = Values.IntSetInsertValue(aSet, aVal + 1);
    if (Values.IntSetMember(aSet, aVal))
      Values.IntSetInclude(ref Result, aVal + 1);
    return Result;
  }

  public static void IntSetMoveValue(ref Int32[] aSet, Int32 aFrom, Int32 aTo)
  {
    for (Int32 i = 0; i < (aSet != null ? aSet.Length : 0); i++)
      aSet[i] = Utils.MoveIndex(aSet[i], aFrom, aTo);
    Values.NormIntSet(ref aSet);
  }

  public static void IntSetExchangeValues(ref Int32[] aSet, Int32 aIdx1, Int32 aIdx2)
  {
    // Members equal to either index trade places with the other, so {1, 5} exchanging 1 and 3
    // gives {3, 5}; the set is re-sorted afterwards.
    for (Int32 i = 0; i < (aSet != null ? aSet.Length : 0); i++)
      if (aSet[i] == aIdx1)
        aSet[i] = aIdx2;
      else if (aSet[i] == aIdx2)
        aSet[i] = aIdx1;
    Values.NormIntSet(ref aSet);
  }

  public static String IntSetToStr(Int32[] aSet)
  {
    return Utils.IntArrayToStr(aSet);
  }

  public static Int32[] StrToIntSet(String s)
  {
    // Parsed members are sorted and deduplicated, so the text may be in any order.
    var Result = Utils.StrToIntArray(s);
    Values.NormIntSet(ref Result);
    return Result;
  }

// Distribution

  /// <summary>
  /// Base, then ':' and the weights separated by ';', for example "1:0.5;0;1".
  /// </summary>
  public static String DistrToStr(Distribution aDistr, Boolean aInvariant, Int32 aDecimals)
  {
    return Utils.IntToStr(aDistr.Base) + ":" + Utils.FltArrayToStr(aDistr.Distr, aDecimals, aInvariant);
  }

  public static Distribution StrToDistr(String s, Boolean aInvariant)
  {
    // Weights are the ';'-separated text after ':' and the Base is the text before it; "1:0.5;0;1"
    // gives base 1 with [0.5, 0, 1]. Empty weight text gives a zero-length array.
    var lStr = Utils.RightOf(s, ":");
    var lStrs = String.IsNullOrEmpty(lStr) ? new String[0] : lStr.Split(';');
    var lDistr = Utils.NewFltArray(lStrs.Length, 0);
    for (Int32 i = 0; i < lStrs.Length; i++)
      lDistr[i] = Utils.StrToFlt(lStrs[i], aInvariant);
    return Distr(Utils.StrToInt(Utils.LeftOf(s, ":")), lDistr);
  }

  public static Distribution EmptyDistr()
  {
    Distribution Result = new Distribution();
    Result.Base = 0;
    // A null weight array has length 0, so LowIndex is 0 and HighIndex is -1.
    Result.Distr = null;
    return Result;
  }

  public static Distribution Distr(Int32 aBase, Double[] aDistr)
  {
    Distribution Result = new Distribution();
    Result.Base = aBase;
    // The weights are copied, so the caller's array stays separate.
    Result.Distr = Utils.CopyFltArray(aDistr, 0);
    return Result;
  }

  public static Distribution Distr(Int32 aBase, Int32 aLen)
  {
    Distribution Result = new Distribution();
    Result.Base = aBase;
    // A negative length is clamped to 0.
    Result.Distr = Utils.NewFltArray(Math.Max(0, aLen), 0);
    Values.DistrClear(ref Result);
    return Result;
  }

  public static Distribution Distr(Int32 aInt)
  {
    // A one-slot distribution at aInt with weight 1.
    return Distr(aInt, 1, aInt);
  }

  public static Distribution Distr(IntInterval aIntInt)
  {
    return DistrFromTo(aIntInt.Low, aIntInt.High);
  }

  public static Distribution Distr(Int32[] aSet)
  {
    // An empty set gives a zero-length distribution at base 0.
    if ((aSet != null ? aSet.Length : 0) == 0)
      return Distr(0, 0);
    else {
      var lLow = MinValue(aSet);
      var lHigh = MaxValue(aSet);
      // Spans min..max with weight 1 on each member, so {2, 5} gives base 2 [1, 0, 0, 1].
      return Distr(lLow, lHigh - lLow + 1, aSet);
    }
  }

  public static Distribution Distr(Distribution aDistr)
  {
    Distribution Result = new Distribution();
    Result.Base = aDistr.Base;
    Result.Distr = Utils.CopyFltArray(aDistr.Distr, 0);
    return Result;
  }

  public static Distribution Distr(Int32 aBase, Int32 aLen, Int32 aInt)
  {
    var Result = Distr(aBase, aLen);
    // SetDistribution ignores indexes outside the new window, so an aInt outside aBase..aBase +
    // aLen - 1 leaves all weights at 0.
    Values.SetDistribution(ref Result, aInt, 1);
    return Result;
  }

  public static Distribution Distr(Int32 aBase, Int32 aLen, Int32 aFrom, Int32 aTo)
  {
    var Result = Distr(aBase, aLen);
    for (Int32 i = aFrom; i <= aTo; i++)
      Values.SetDistribution(ref Result, i, 1);
    return Result;
  }

  public static Distribution Distr(Int32 aBase, Int32 aLen, Int32[] aSet)
  {
    var Result = Distr(aBase, aLen);
    for (Int32 i = 0; i < (aSet != null ? aSet.Length : 0); i++)
      Values.SetDistribution(ref Result, aSet[i], 1);
    return Result;
  }

  public static Distribution Distr(Int32 aBase, Int32 aLen, Distribution aDistr)
  {
    var Result = Distr(aBase, aLen);
    // Re-windows aDistr: weights outside the new range are lost, and new positions read 0.
    for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
      Values.SetDistribution(ref Result, i, GetDistribution(aDistr, i));
    return Result;
  }

  public static Distribution DistrFromTo(Int32 aFrom, Int32 aTo)
  {
    // aTo < aFrom gives a zero-length distribution because Distr clamps the length.
    return Distr(aFrom, aTo - aFrom + 1, aFrom, aTo);
  }

  public static Distribution DistrFromIntInt(Int32 aBase, Int32 aLen, IntInterval aIntInt)
  {
    return Distr(aBase, aLen, aIntInt.Low, aIntInt.High);
  }

  public static Boolean DistrEmpty(Distribution aDistr)
  {
    // All weights zero within Utils.FloatZero, or no array at all, counts as empty.
    if (aDistr.Distr != null)
      for (Int32 i = 0; i < aDistr.Distr.Length; i++)
        if (!(Utils.FloatZero(aDistr.Distr[i])))
          return false;
    return true;
  }

  public static Boolean DistrEq(Distribution aDistr1, Distribution aDistr2)
  {
    Boolean Result = false;
    // Compares over the union of both index ranges, reading 0 outside each one, so base 0 [0, 1]
    // equals base 1 [1].
    var lHigh = Math.Max(DistrHighIndex(aDistr1), DistrHighIndex(aDistr2));
    var lLow = Math.Min(DistrLowIndex(aDistr1), DistrLowIndex(aDistr2));
    for (Int32 i = lLow; i <= lHigh; i++)
      if (!(Utils.FloatEq(GetDistribution(aDistr1, i), GetDistribution(aDistr2, i))))
        return false;
    Result = true;
    return Result;
  }

  public static Boolean DistrEq(Distribution aDistr1, Distribution aDistr2, Double eps)
  {
    Boolean Result = false;
    // Same as DistrEq, but each weight must match within eps.
    var lHigh = Math.Max(DistrHighIndex(aDistr1), DistrHighIndex(aDistr2));
    var lLow = Math.Min(DistrLowIndex(aDistr1), DistrLowIndex(aDistr2));
    for (Int32 i = lLow; i <= lHigh; i++)
      if (!(Utils.FloatEq(GetDistribution(aDistr1, i), GetDistribution(aDistr2, i), eps)))
        return false;
    Result = true;
    return Result;
  }

  public static Distribution DistrCopy(Distribution aDistr)
  {
    Distribution Result = new Distribution();
    Result.Base = aDistr.Base;
    Result.Distr = Utils.CopyFltArray(aDistr.Distr, 0);
    return Result;
  }

  public static void DistrClear(ref Distribution aDistr)
  {
    for (Int32 i = 0; i < DistrLength(aDistr); i++)
      aDistr.Distr[i] = 0;
  }

  public static void DistrClean(ref Distribution aDistr)
  {
    // Weights below 1e-12, negatives included, become 0, and weights equal to 1 within
    // Utils.FloatEq snap to exactly 1.
    for (Int32 i = 0; i < DistrLength(aDistr); i++)
      if (aDistr.Distr[i] < 1.0E-12)
        aDistr.Distr[i] = 0;
      else if (Utils.FloatEq(aDistr.Distr[i], 1))
        aDistr.Distr[i] = 1;
  }

  /// <summary>
  /// Trims zero weights at both ends, so base 0 [0, 1, 2, 0] becomes base 1 [1, 2]. An all-zero
  /// distribution makes DistrLow exceed DistrHigh and yields Distr(0, 0).
  /// </summary>
  public static Distribution DistrCompact(Distribution aDistr)
  {
    if (DistrLength(aDistr) == 0)
      return Distr(0, 0);
    else {
      var lLow = DistrLow(aDistr);
      var lHigh = DistrHigh(aDistr);
      if (lLow <= lHigh)
        return Distr(lLow, lHigh - lLow + 1, aDistr);
      else return Distr(0, 0);
    }
  }

  public static Int32 DistrLength(Distribution aDistr)
  {
    return aDistr.Distr != null ? aDistr.Distr.Length : 0;
  }

  public static Int32 DistrCount(Distribution aDistr)
  {
    Int32 Result = 0;
    for (Int32 i = 0; i < DistrLength(aDistr); i++)
      if (!(Utils.FloatEq(aDistr.Distr[i], 0)))
        Result += 1;
    return Result;
  }

  public static Int32 DistrLowIndex(Distribution aDistr)
  {
    return aDistr.Base;
  }

  public static Int32 DistrHighIndex(Distribution aDistr)
  {
    // The last valid index; it is Base - 1 when there are no weights.
    return aDistr.Base + (aDistr.Distr != null ? aDistr.Distr.Length : 0) - 1;
  }

  public static void DistrExpand(ref Distribution aDistr, Int32 aNewIdx)
  {
    // Grows the range just enough to reach aNewIdx and replaces aDistr with the new object. For
    // example, 3..4 reaching 1 becomes 1..4, and reaching 7 becomes 3..7.
    if (aNewIdx < DistrLowIndex(aDistr))
      aDistr = Distr(aNewIdx, DistrLength(aDistr) + DistrLowIndex(aDistr) - aNewIdx, aDistr);
    else if (aNewIdx > DistrHighIndex(aDistr))
      aDistr = Distr(aDistr.Base, DistrLength(aDistr) + aNewIdx - DistrHighIndex(aDistr), aDistr);
  }

  public static void SetDistribution(ref Distribution aDistr, Int32 aIdx, Double aValue, Boolean aExpand = false)
  {
    // Expanding may replace aDistr with a new object before the write; without it, an out-of-range
    // write does nothing.
    if (aExpand)
      DistrExpand(ref aDistr, aIdx);
    if ((aIdx >= DistrLowIndex(aDistr)) && (aIdx <= DistrHighIndex(aDistr)))
      aDistr.Distr[aIdx - aDistr.Base] = aValue;
  }

  public static Double GetDistribution(Distribution aDistr, Int32 aIdx)
  {
    // Indexes outside the stored range read as 0, which lets callers loop over any span.
    if ((aIdx < DistrLowIndex(aDistr)) || (aIdx > DistrHighIndex(aDistr)))
      return 0;
    else
      return aDistr.Distr[aIdx - aDistr.Base];
  }

  public static Double DistrMin(Distribution aDistr)
  {
    // Considers only stored weights, zeros included; a zero-length distribution gives 0.
    if (DistrLength(aDistr)== 0)
      return 0;
    else {
      Double Result = aDistr.Distr[0];
      for (Int32 i = 1; i < aDistr.Distr.Length; i++)
        if (aDistr.Distr[i] < Result)
          Result = aDistr.Distr[i];
      return Result;
    }
  }

  public static Double DistrMax(Distribution aDistr)
  {
    // A zero-length distribution gives 0.
    if (DistrLength(aDistr) == 0)
      return 0;
    else {
      Double Result = aDistr.Distr[0];
      for (Int32 i = 1; i < aDistr.Distr.Length; i++)
        if (aDistr.Distr[i] > Result)
          Result = aDistr.Distr[i];
      return Result;
    }
  }

  public static Double DistrSum(Distribution aDistr)
  {
    Double Result = 0;
    for (Int32 i = 0; i < DistrLength(aDistr); i++)
      Result += aDistr.Distr[i];
    return Result;
  }

  public static Int32 DistrLow(Distribution aDistr)
  {
    Int32 lHigh, lLow;
    lLow = DistrLowIndex(aDistr);
    lHigh = DistrHighIndex(aDistr);
    // Finds the first index with a weight exactly nonzero; if every weight is 0 the result is
    // HighIndex + 1.
    while ((lLow <= lHigh) && (GetDistribution(aDistr, lLow) == 0))
      lLow += 1;
    return lLow;
  }

  public static Double DistrMedium(Distribution aDistr)
  {
    Double Result = 0;
    // Sum of index × weight; this is the mean only for weights that add up to 1.
    for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
      Result += i * GetDistribution(aDistr, i);
    return Result;
  }

  public static Int32 DistrHigh(Distribution aDistr)
  {
    Int32 lHigh, lLow;
    lHigh = DistrHighIndex(aDistr);
    lLow = DistrLowIndex(aDistr);
    // If every weight is 0 the result is LowIndex - 1.
    while ((lHigh >= lLow) && (GetDistribution(aDistr, lHigh) == 0))
      lHigh -= 1;
    return lHigh;
  }

  public static void DistrMul(ref Distribution aDistr, Double aMul)
  {
    for (Int32 i = 0; i < DistrLength(aDistr); i++)
      aDistr.Distr[i] = aMul * aDistr.Distr[i];
  }

  public static void DistrDiv(ref Distribution aDistr, Double aDiv)
  {
    // Dividing by 0 or 1 leaves the weights as they are, which keeps NormDistr from failing on an
    // all-zero distribution.
    if ((aDiv == 0) || (aDiv == 1))
      return;
    for (Int32 i = 0; i < DistrLength(aDistr); i++)
      aDistr.Distr[i] = aDistr.Distr[i] / aDiv;
  }

  public static Distribution DistrInsertValue(Distribution aDistr, Int32 aVal)
  {
    // An empty distribution becomes a single zero weight at aVal.
    if (DistrLength(aDistr) == 0)
      return Distr(aVal, new Double[] { 0.0 });
    else if (aVal < DistrLowIndex(aDistr)) {
      var Result = Distr(aDistr);
      DistrExpand(ref Result, aVal);
      return Result;
    }
    else {
      var lHighIdx = DistrHighIndex(aDistr);
      // The new length must reach both aVal and the old high index shifted by one. Base 0 [a, b,
      // c] with 1 becomes [a, 0, b, c], and with 5 becomes [a, b, c, 0, 0, 0].
      var lLen = Math.Max(aVal, lHighIdx + 1) - aDistr.Base + 1;
      var Result = Distr(aDistr.Base, lLen);
      for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
      {
        Int32 lIdx = i < aVal ? i : i + 1;
        Values.SetDistribution(ref Result, lIdx, GetDistribution(aDistr, i), false);
      }
      return Result;
    }
  }

  public static Distribution DistrDeleteValue(Distribution aDistr, Int32 aVal)
  {
    // Keeps the original length; the weight at aVal is dropped and higher weights move down, so
    // base 0 [a, b, c] with 1 gives [a, c, 0].
    var Result = Distr(aDistr.Base, DistrLength(aDistr));
    for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
      if (i != aVal)
      {
        Int32 lIdx = i < aVal ? i : i - 1;
        Values.SetDistribution(ref Result, lIdx, GetDistribution(aDistr, i), false);
      }
    return Result;
  }

  public static Distribution DistrDuplicateValue(Distribution aDistr, Int32 aVal)
  {
    // An empty slot is opened at aVal + 1 and filled with aVal's weight, so [a, b, c] with 1 gives
    // [a, b, b, c].
    var Result = DistrInsertValue(aDistr, aVal + 1);
    Values.SetDistribution(ref Result, aVal + 1, GetDistribution(aDistr, aVal), false);
    return Result;
  }

  public static Distribution DistrMergeValue(Distribution aDistr, Int32 aFrom, Int32 aTo, Normalization aNorm = Normalization.normNone)
  {
    // Equal indexes return the same object rather than a copy.
    if (aFrom == aTo)
      return aDistr;
    else {
      var lValF = GetDistribution(aDistr, aFrom);
      var lValT = GetDistribution(aDistr, aTo);
      // The target index is computed before aFrom is deleted, via Utils.MergeIndex.
      var lIdx = Utils.MergeIndex(aTo, aFrom, aTo);
      var Result = DistrDeleteValue(aDistr, aFrom);
      Double lVal;
      switch (aNorm)
      {
        case Normalization.normSet:   
          // normSet gives 1 when either weight is nonzero, normFuzzy keeps the larger weight, and
          // every other choice adds the two.
          lVal = ((lValF == 0) && (lValT == 0)) ? 0.0 : 1.0;
          break;
        case Normalization.normFuzzy: 
          lVal = Math.Max(lValF, lValT);
          break;
        default:                      
          lVal = lValF + lValT;
          break;
      }
      Values.SetDistribution(ref Result, lIdx, lVal, false);
      return Result;
    }
  }

  public static Distribution DistrMoveValue(Distribution aDistr, Int32 aFrom, Int32 aTo)
  {
    // Equal indexes return the same object rather than a copy.
    if (aFrom == aTo)
      return aDistr;
    else {
      var Result = Distr(aDistr.Base, DistrLength(aDistr));
      for (Int32 i = DistrLowIndex(aDistr); i <= DistrHighIndex(aDistr); i++)
        Values.SetDistribution(ref Result, Utils.MoveIndex(i, aFrom, aTo), GetDistribution(aDistr, i), true);
      return Result;
    }
  }

  public static Distribution DistrReverse(Distribution aDistr, Int32 aLow, Int32 aHigh)
  {
    Int32 lLow, lHigh, lLow1, lHigh1;
    var Result = Values.EmptyDistr();
    // All-zero input gives the empty distribution.
    if (Values.DistrEmpty(aDistr))
      return Result;
    lLow = Values.DistrLowIndex(aDistr); 
    lHigh = Values.DistrHighIndex(aDistr);
    // The stored ends are mirrored across aLow..aHigh with Utils.ReverseIndex and then put back in
    // order, so the result window covers the mirrored range before the weights are written.
    lLow1 = Utils.ReverseIndex(lLow, aLow, aHigh);
    lHigh1 = Utils.ReverseIndex(lHigh, aLow, aHigh);
    Values.NormIntInt(ref lLow1, ref lHigh1);
    Result = Values.Distr(lLow1, lHigh1 - lLow1 + 1);
    for (Int32 i = lLow; i <= lHigh; i++)
      Values.SetDistribution(ref Result, Utils.ReverseIndex(i, aLow, aHigh), GetDistribution(aDistr, i), true);
    return Result;
  }

  public static void NormIntInt(ref Int32 aLow, ref Int32 aHigh)
  {
    if (aLow > aHigh) Utils.SwapInt(ref aLow, ref aHigh);
  }

  public static void NormIntInt(ref IntInterval aIntInt)
  {
    if (aIntInt.Low > aIntInt.High)
      Utils.SwapInt(ref aIntInt.Low, ref aIntInt.High);
  }

  public static void NormIntOff(ref IntOffset aOff)
  {
    // The whole part of Off moves into Int, then one more unit is carried when the remainder
    // passes ±0.5. For example, Off 2.7 becomes Int + 3 with Off -0.3, and -2.7 becomes Int - 3
    // with Off 0.3. An exact ±0.5 stays.
    var lTruncF = Math.Truncate(aOff.Off);
    aOff.@Int = aOff.@Int + (Int32)(lTruncF);
    aOff.Off = aOff.Off - lTruncF;
    if (aOff.Off > 0.5)
    {
      aOff.@Int = aOff.@Int + 1;
      aOff.Off = aOff.Off - 1.0;
    }
    else if (aOff.Off < -0.5)
    {
      aOff.@Int = aOff.@Int - 1;
      aOff.Off = aOff.Off + 1.0;
    }
  }

  public static void NormFltInt(ref FltInterval aFltInt)
  {
    if (aFltInt.Low > aFltInt.High)
      Utils.SwapFlt(ref aFltInt.Low, ref aFltInt.High);
  }

  public static void NormIntSet(ref Int32[] aSet)
  {
    // The early return also covers null and empty sets.
    if (Values.IntSetNormalized(aSet))
      return;
    // The in-place exchange sort alters the passed array before any copy is made.
    for (Int32 i = 0; i < aSet.Length - 1; i++)
      for (Int32 k = i + 1; k < aSet.Length; k++)
        if (aSet[k] < aSet[i])
          Utils.SwapInt(ref aSet[i], ref aSet[k]);
    // Compacts the sorted array by keeping one copy of each value; [3, 1, 3, 2] sorts to [1, 2, 3,
    // 3] and is then trimmed to [1, 2, 3].
    var lIdx = 0;
    for (Int32 i = 1; i < aSet.Length; i++)
      if (aSet[lIdx] != aSet[i])
      {
        lIdx += 1;
        aSet[lIdx] = aSet[i];
      }
    if (lIdx != aSet.Length - 1)
      aSet = Utils.CopyIntArray(aSet, 0, lIdx + 1);
  }

  public static void NormDistr(ref Distribution aDistr, Normalization aNorm = Normalization.normNone)
  {
    // Tiny and negative weights are cleaned to 0 before any scaling, which then divides by the sum
    // or the maximum. normSet turns positive weights into 1, while normNone and unlisted choices,
    // normFuzzy among them, only clean.
    DistrClean(ref aDistr);
    switch(aNorm)
    {
      case Normalization.normNone:
          break;
      case Normalization.normSum:
          DistrDiv(ref aDistr, DistrSum(aDistr));
          break;
      case Normalization.normMax:
          DistrDiv(ref aDistr, DistrMax(aDistr));
          break;
      case Normalization.normSet:
          for (Int32 i = 0; i < DistrLength(aDistr); i++)
            if (aDistr.Distr[i] > 0)
              aDistr.Distr[i] = 1;
          break;
    }
  }

  public static IntInterval Normed(IntInterval aIntInt)
  {
    IntInterval Result = aIntInt;
    Values.NormIntInt(ref Result);
    return Result;
  }

  public static FltInterval Normed(FltInterval aFltInt)
  {
    FltInterval Result = aFltInt;
    Values.NormFltInt(ref Result);
    return Result;
  }

  public static IntOffset Normed(IntOffset aOff)
  {
    IntOffset Result = aOff;
    Values.NormIntOff(ref Result);
    return Result;
  }

  public static Int32[] Normed(Int32[] aSet)
  {
    var Result = Values.IntSet(aSet);
    Values.NormIntSet(ref Result);
    return Result;
  }

  public static Distribution Normed(Distribution aDistr, Normalization aNorm = Normalization.normNone)
  {
    // Normalizes a copy and leaves the input unchanged.
    var Result = Values.Distr(aDistr);
    Values.NormDistr(ref Result, aNorm);
    return Result;
  }

//  is

  public static Boolean IsIntSingle(IntInterval aIntInt)
  {
    return aIntInt.Low == aIntInt.High;
  }

  public static Boolean IsIntSingle(Int32[] aSet)
  {
    return (aSet != null ? aSet.Length : 0) == 1;
  }

  public static Boolean IsIntSingle(Distribution aDistr)
  {
    // Low and high nonzero indexes coincide only when exactly one weight is nonzero.
    return (DistrLength(aDistr) > 0) && (DistrLow(aDistr) == DistrHigh(aDistr));
  }

  /// <summary>
  /// True for a nonempty run of consecutive integers; it assumes ascending order, so {1, 2, 3}
  /// passes and {1, 3} does not.
  /// </summary>
  public static Boolean IsIntInt(Int32[] aSet)
  {
    Boolean Result = false;
    if (Values.IntSetEmpty(aSet)) return Result;
    for (Int32 i = 1; i < aSet.Length; i++)
      if (aSet[i - 1] != aSet[i] - 1)
        return Result;
    Result = true;
    return Result;
  }

  public static Boolean IsIntInt(Distribution aDistr)
  {
    // Requires 0/1 weights and positive indexes that form one unbroken run.
    return Values.IsIntSet(aDistr) && Values.IsIntInt(Values.IntSet(aDistr));
  }

  public static Boolean IsIntSet(Distribution aDistr)
  {
    // Rebuilding from the positive indexes with weight 1 reproduces the input only when every
    // weight is 0 or 1.
    return Values.DistrEq(aDistr, Values.Distr(Values.IntSet(aDistr)));
  }

  public static Boolean IsFltSingle(FltInterval aFltInt)
  {
    return Utils.FloatEq(aFltInt.Low, aFltInt.High);
  }

// Compare

  public static PrefCompare CompareIntInterval(Int32 L1, Int32 H1, Int32 L2, Int32 H2)
  {
    // Lows are compared first, then highs. When one interval lies strictly inside the other the
    // result is No: (2, 4) against (1, 5) is No, (2, 6) against (1, 5) is Greater, and (1, 4)
    // against (1, 5) is Lower.
    if (L1 == L2)
      if (H1 == H2) return PrefCompare.Equal;
      else if (H1 > H2) return PrefCompare.Greater;
      else return PrefCompare.Lower;
    else if (L1 > L2)
      if (H1 < H2) return PrefCompare.No;
      else return PrefCompare.Greater;
    else // L1 < L2
      if (H1 > H2) return PrefCompare.No;
      else return PrefCompare.Lower;
  }

  public static PrefCompare CompareIntInterval(IntInterval aIntInt1, IntInterval aIntInt2)
  {
    return Values.CompareIntInterval(aIntInt1.Low, aIntInt1.High, aIntInt2.Low, aIntInt2.High);
  }

  public static PrefCompare CompareIntIntervalStrict(IntInterval aIntInt1, IntInterval aIntInt2)
  {
    // Any overlap gives No, and only a fully separated pair is ordered. (1, 3) against (3, 5) is
    // No because they share 3, while (6, 8) against (1, 5) is Greater. The ends are assumed to be
    // in order.
    if (Values.IntIntEq(aIntInt1, aIntInt2)) return PrefCompare.Equal;
    else if (aIntInt1.High >= aIntInt2.Low)
      if (aIntInt1.Low <= aIntInt2.High) return PrefCompare.No;
      else return PrefCompare.Greater;
    else // aIntInt1.High < aIntInt2.Low
        return PrefCompare.Lower;
  }

  public static PrefCompare CompareFltInterval(Double L1, Double H1, Double L2, Double H2)
  {
    // Same rules as CompareIntInterval, with exact float comparisons.
    if (L1 == L2)
      if (H1 == H2) return PrefCompare.Equal;
      else if (H1 > H2) return PrefCompare.Greater;
      else return PrefCompare.Lower;
    else if (L1 > L2)
      if (H1 >= H2) return PrefCompare.Greater;
      else return PrefCompare.No;
    else // L1 < L2
      if (H1 <= H2) return PrefCompare.Lower;
      else return PrefCompare.No;
  }

  public static PrefCompare CompareFltInterval(FltInterval aFltFlt1, FltInterval aFltFlt2)
  {
    return Values.CompareFltInterval(aFltFlt1.Low, aFltFlt1.High, aFltFlt2.Low, aFltFlt2.High);
  }

  public static PrefCompare CompareFltIntervalStrict(FltInterval aFltFlt1, FltInterval aFltFlt2)
  {
    // Equality uses FltIntEq tolerance, but the overlap tests compare exactly.
    if (Values.FltIntEq(aFltFlt1, aFltFlt2)) return PrefCompare.Equal;
    else if (aFltFlt1.High >= aFltFlt2.Low)
      if (aFltFlt1.Low <= aFltFlt2.High) return PrefCompare.No;
      else return PrefCompare.Greater;
    else
      return PrefCompare.Lower;
  }

  public static PrefCompare CompareIntSet(Int32[] aSet1, Int32[] aSet2)
  {
    // The shared members are set aside and only the leftovers are compared by span. When one side
    // has nothing left, the other side's leftover is compared with the shared part. For example,
    // {1, 2, 3} against {2, 3} compares {1} with {2, 3} and returns Lower. Disjoint sets are
    // compared whole.
    var Isc = Values.IntSetIntersection(aSet1, aSet2);
    if (Values.IntSetEmpty(Isc))
      return Values.CompareIntSetStrict(aSet1, aSet2);
    else {
      var lDiff1 = Values.IntSet(aSet1);
      var lDiff2 = Values.IntSet(aSet2);
      Values.IntSetExclude(ref lDiff1, Isc);
      Values.IntSetExclude(ref lDiff2, Isc);
      if (!(Values.IntSetEmpty(lDiff1)))
        if (!(Values.IntSetEmpty(lDiff2))) return Values.CompareIntSetStrict(lDiff1, lDiff2);
        else return Values.CompareIntSetStrict(lDiff1, Isc);
      else if (!(Values.IntSetEmpty(lDiff2))) return Values.CompareIntSetStrict(Isc, lDiff2);
      else return PrefCompare.Equal;
    }
  }

  public static PrefCompare CompareIntSetStrict(Int32[] aSet1, Int32[] aSet2)
  {
    // An empty set against a nonempty one gives No, and two empty sets give Equal; otherwise the
    // min..max spans are compared strictly.
    if (Values.IntSetEmpty(aSet1))
      if (Values.IntSetEmpty(aSet2))
        return PrefCompare.Equal;
      else return PrefCompare.No;
    else if (Values.IntSetEmpty(aSet2)) return PrefCompare.No;
    else return Values.CompareIntIntervalStrict(Values.IntInt(aSet1), Values.IntInt(aSet2));
  }

  public static PrefCompare CompareDistr(Distribution aDistr1, Distribution aDistr2)
  {
    Double lSum1, lSum2;
    var Result = PrefCompare.Equal;
    lSum1 = 0; lSum2 = 0;
    // Walks from the lowest to the highest nonzero index of either distribution, accumulating each
    // one's weights. At every step the two running totals are compared, and the results are folded
    // with PrefCompareUpdate, so conflicting directions return No at once.
    var lHigh = Math.Max(Values.DistrHigh(aDistr1), Values.DistrHigh(aDistr2));
    var lLow = Math.Min(Values.DistrLow(aDistr1), Values.DistrLow(aDistr2));
    for (Int32 i = lLow; i <= lHigh; i++)
    {
      lSum1 += Values.GetDistribution(aDistr1, i);
      lSum2 += Values.GetDistribution(aDistr2, i);
      Result = Values.PrefCompareUpdate(Result, Utils.Compare(lSum2, lSum1));
      if (Result == PrefCompare.No)
        return Result;        
    }// for
    return Result;
  }

}
}
