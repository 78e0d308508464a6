using System;
using System.Collections.Generic;
using System.Globalization;

namespace GarneBex
{
/// <summary>
/// Helpers on arrays, scale indices, floats, flags and strings shared by GarneBex and DexiLibrary.
/// Arrays are written to strings as their elements separated by ';'.
/// </summary>
public static class Utils
{
  private const String SCvtInvalidInt = "\"{0}\" is not a valid integer value";
  private const String SCvtInvalidFlt = "\"{0}\" is not a valid floating point value";
  private const Double FloatEps = 1.0E-10;

//  Arrays

  public static Int32[] NewIntArray(Int32 aLength, Int32 aValue)
  {
    var Result = new Int32[aLength];
    Array.Fill(Result, aValue);
    return Result;
  }

  public static Double[] NewFltArray(Int32 aLength, Double aValue)
  {
    var Result = new Double[aLength];
    Array.Fill(Result, aValue);
    return Result;
  }

  public static Boolean[] NewBoolArray(Int32 aLength, Boolean aValue)
  {
    var Result = new Boolean[aLength];
    Array.Fill(Result, aValue);
    return Result;
  }

  public static Double[][] NewFltMatrix(Int32 aRows, Int32 aCols, Double aValue)
  {
    var Result = new Double[aRows][];
    for (Int32 i = 0; i < aRows; i++)
      Result[i] = NewFltArray(aCols, aValue);
    return Result;
  }

  /// <summary>
  /// Copies aLength elements from aFrom on; aLength -1 copies to the end, and a length beyond the
  /// source pads with default values. A null source gives null for -1, else a new default array.
  /// </summary>
  private static T[] CopyArray<T>(T[] aArray, Int32 aFrom, Int32 aLength)
  {
    if ((aArray == null) && (aLength < 0))
      return null;
    var lAvail = Math.Max(0, (aArray != null ? aArray.Length : 0) - aFrom);
    var Result = new T[aLength < 0 ? lAvail : aLength];
    if (lAvail > 0)
      Array.Copy(aArray, aFrom, Result, 0, Math.Min(lAvail, Result.Length));
    return Result;
  }

  public static Int32[] CopyIntArray(Int32[] aArray, Int32 aFrom, Int32 aLength = -1)
  {
    return CopyArray(aArray, aFrom, aLength);
  }

  public static Double[] CopyFltArray(Double[] aArray, Int32 aFrom = 0, Int32 aLength = -1)
  {
    return CopyArray(aArray, aFrom, aLength);
  }

  public static Boolean[] CopyBoolArray(Boolean[] aArray, Int32 aFrom, Int32 aLength)
  {
    return CopyArray(aArray, aFrom, aLength);
  }

  public static Int32[] ConcatenateIntArrays(Int32[] aArray1, Int32[] aArray2)
  {
    var lLen1 = aArray1 != null ? aArray1.Length : 0;
    var Result = CopyIntArray(aArray1, 0, lLen1 + (aArray2 != null ? aArray2.Length : 0));
    aArray2?.CopyTo(Result, lLen1);
    return Result;
  }

  public static Double[] ConcatenateFltArrays(Double[] aArray1, Double[] aArray2)
  {
    var lLen1 = aArray1 != null ? aArray1.Length : 0;
    var Result = CopyFltArray(aArray1, 0, lLen1 + (aArray2 != null ? aArray2.Length : 0));
    aArray2?.CopyTo(Result, lLen1);
    return Result;
  }

  public static Double[] IntToFltArray(Int32[] aArray)
  {
    var Result = NewFltArray(aArray != null ? aArray.Length : 0, 0);
    for (Int32 i = 0; i < Result.Length; i++)
      Result[i] = aArray[i];
    return Result;
  }

  /// <summary>
  /// Rounds each element to the nearest integer, halves away from zero.
  /// </summary>
  public static Int32[] FltToIntArray(Double[] aArray)
  {
    var Result = NewIntArray(aArray != null ? aArray.Length : 0, 0);
    for (Int32 i = 0; i < Result.Length; i++)
      Result[i] = (Int32)RemObjects.Elements.RTL.Math.Round(aArray[i]);
    return Result;
  }

  /// <summary>
  /// aCount integers from aStart on, aStep apart.
  /// </summary>
  public static Int32[] RangeArray(Int32 aCount, Int32 aStart, Int32 aStep)
  {
    var Result = NewIntArray(Math.Max(0, aCount), 0);
    for (Int32 i = 0; i < Result.Length; i++)
      Result[i] = aStart + i * aStep;
    return Result;
  }

  /// <summary>
  /// Element-wise equality; null equals an empty array.
  /// </summary>
  public static Boolean IntArrayEq(Int32[] aArray1, Int32[] aArray2)
  {
    if ((aArray1 != null ? aArray1.Length : 0) != (aArray2 != null ? aArray2.Length : 0))
      return false;
    for (Int32 i = 0; i < (aArray1 != null ? aArray1.Length : 0); i++)
      if (aArray1[i] != aArray2[i])
        return false;
    return true;
  }

  /// <summary>
  /// Index of the first occurrence of aValue, or -1.
  /// </summary>
  public static Int32 IntArrayIndex(Int32[] aArray, Int32 aValue)
  {
    return aArray != null ? Array.IndexOf(aArray, aValue) : -1;
  }

  public static Boolean IntArrayContains(Int32[] aArray, Int32 aValue)
  {
    return IntArrayIndex(aArray, aValue) >= 0;
  }

  /// <summary>
  /// A new array without the element at aIndex.
  /// </summary>
  public static Int32[] IntArrayDelete(Int32[] aArray, Int32 aIndex)
  {
    var Result = CopyIntArray(aArray, 0, aArray.Length - 1);
    Array.Copy(aArray, aIndex + 1, Result, aIndex, aArray.Length - aIndex - 1);
    return Result;
  }

  /// <summary>
  /// The elements satisfying aCondition, in their order.
  /// </summary>
  public static Int32[] IntArraySelect(Int32[] aArray, RemObjects.Elements.RTL.Predicate<Int32> aCondition)
  {
    var lList = new List<Int32>();
    if (aArray != null)
      foreach (var lValue in aArray)
        if (aCondition(lValue))
          lList.Add(lValue);
    return lList.ToArray();
  }

  public static String IntArrayToStr(Int32[] aArray)
  {
    var lStrs = new String[aArray != null ? aArray.Length : 0];
    for (Int32 i = 0; i < lStrs.Length; i++)
      lStrs[i] = IntToStr(aArray[i]);
    return String.Join(";", lStrs);
  }

  /// <summary>
  /// Inverse of IntArrayToStr; an empty string gives an empty array.
  /// </summary>
  public static Int32[] StrToIntArray(String aString)
  {
    var lStrs = String.IsNullOrEmpty(aString) ? new String[0] : aString.Split(';');
    var Result = NewIntArray(lStrs.Length, 0);
    for (Int32 i = 0; i < lStrs.Length; i++)
      Result[i] = StrToInt(lStrs[i]);
    return Result;
  }

  public static String FltArrayToStr(Double[] aArray, Boolean aInvariant)
  {
    return FltArrayToStr(aArray, -1, aInvariant);
  }

  public static String FltArrayToStr(Double[] aArray, Int32 aDecimals, Boolean aInvariant)
  {
    var lStrs = new String[aArray != null ? aArray.Length : 0];
    for (Int32 i = 0; i < lStrs.Length; i++)
      lStrs[i] = FltToStr(aArray[i], aDecimals, aInvariant);
    return String.Join(";", lStrs);
  }

//  Scale indices: where index aIdx goes when the scale is edited

  /// <summary>
  /// A value inserted at aAt moves the indices at or above it up by one.
  /// </summary>
  public static Int32 InsertIndex(Int32 aIdx, Int32 aAt)
  {
    return aIdx >= aAt ? aIdx + 1 : aIdx;
  }

  /// <summary>
  /// Inverse of InsertIndex; as in Values.IntIntDeleteValue, the deleted index itself also moves
  /// down by one.
  /// </summary>
  public static Int32 DeleteIndex(Int32 aIdx, Int32 aAt)
  {
    return aIdx >= aAt ? aIdx - 1 : aIdx;
  }

  /// <summary>
  /// The copy of aAt is inserted at aAt+1; aAt itself stays.
  /// </summary>
  public static Int32 DuplicateIndex(Int32 aIdx, Int32 aAt)
  {
    return InsertIndex(aIdx, aAt + 1);
  }

  /// <summary>
  /// aFrom joins aTo and is deleted, so aFrom maps where aTo goes.
  /// </summary>
  public static Int32 MergeIndex(Int32 aIdx, Int32 aFrom, Int32 aTo)
  {
    if (aFrom == aTo)
      return aIdx;
    return DeleteIndex(aIdx == aFrom ? aTo : aIdx, aFrom);
  }

  /// <summary>
  /// The value at aFrom is taken out and put back at aTo; those in between shift by one toward
  /// aFrom. Example: moving 1 to 3 maps 1, 2, 3 to 3, 1, 2.
  /// </summary>
  public static Int32 MoveIndex(Int32 aIdx, Int32 aFrom, Int32 aTo)
  {
    if (aIdx == aFrom)
      return aTo;
    else if ((aFrom < aIdx) && (aIdx <= aTo))
      return aIdx - 1;
    else if ((aTo <= aIdx) && (aIdx < aFrom))
      return aIdx + 1;
    else
      return aIdx;
  }

  /// <summary>
  /// Mirrors aIdx within aLow..aHigh, for example 1 on 0..4 becomes 3.
  /// </summary>
  public static Int32 ReverseIndex(Int32 aIdx, Int32 aLow, Int32 aHigh)
  {
    return aLow + aHigh - aIdx;
  }

  public static void SwapInt(ref Int32 a, ref Int32 b)
  {
    var lTemp = a;
    a = b;
    b = lTemp;
  }

  public static void SwapFlt(ref Double a, ref Double b)
  {
    var lTemp = a;
    a = b;
    b = lTemp;
  }

//  Floats

  public static Boolean FloatEq(Double a, Double b)
  {
    return FloatEq(a, b, FloatEps);
  }

  public static Boolean FloatEq(Double a, Double b, Double aEps)
  {
    return (a == b) || (Math.Abs(a - b) <= aEps);
  }

  public static Boolean FloatZero(Double a)
  {
    return FloatEq(a, 0);
  }

  /// <summary>
  /// -1, 0 or 1; values within FloatEq compare as equal.
  /// </summary>
  public static Int32 Compare(Double a, Double b)
  {
    if (FloatEq(a, b)) return 0;
    else if (a < b) return -1;
    else return 1;
  }

  public static Int32 Compare(Int32 a, Int32 b)
  {
    return Math.Sign(a.CompareTo(b));
  }

  /// <summary>
  /// Relative precision of doubles at a: the smallest power of two e for which a + e*a differs
  /// from a (2^-52 for a = 1). A zero a gives 1.
  /// </summary>
  public static Double Epsilon(ref Double a)
  {
    var Result = 1.0;
    while ((Result > 0) && (a + a * (Result / 2) != a))
      Result = Result / 2;
    return Result;
  }

  public static Int32 RoundUp(Double a)
  {
    return (Int32)Math.Ceiling(a);
  }

  /// <summary>
  /// Shannon entropy in bits; zero probabilities add nothing.
  /// </summary>
  public static Double Entropy(Double[] aProbabilities)
  {
    Double Result = 0;
    for (Int32 i = 0; i < (aProbabilities != null ? aProbabilities.Length : 0); i++)
      if (aProbabilities[i] > 0)
        Result -= aProbabilities[i] * Math.Log2(aProbabilities[i]);
    return Result;
  }

  /// <summary>
  /// Gini impurity, 1 minus the sum of squared probabilities.
  /// </summary>
  public static Double Gini(Double[] aProbabilities)
  {
    Double Result = 1;
    for (Int32 i = 0; i < (aProbabilities != null ? aProbabilities.Length : 0); i++)
      Result -= aProbabilities[i] * aProbabilities[i];
    return Result;
  }

//  Flags

  public static Int32 AddFlag(Int32 aState, Int32 aFlag)
  {
    return aState | aFlag;
  }

  public static Boolean IncludesFlag(Int32 aState, Int32 aFlag)
  {
    return (aState & aFlag) == aFlag;
  }

  public static Boolean BothNonNil(Object a, Object b)
  {
    return (a != null) && (b != null);
  }

//  Strings

  public static String IntToStr(Int32 aInt)
  {
    return aInt.ToString(CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Throws EConvertError when aStr is not an integer.
  /// </summary>
  public static Int32 StrToInt(String aStr)
  {
    Int32 Result;
    if (!Int32.TryParse(aStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out Result))
      throw new EConvertError(String.Format(SCvtInvalidInt, aStr));
    return Result;
  }

  public static String FltToStr(Double aFlt, Boolean aInvariant)
  {
    return FltToStr(aFlt, -1, aInvariant);
  }

  /// <summary>
  /// aDecimals fixed decimals, or -1 for as many as the value needs; aInvariant selects the
  /// invariant culture rather than the current one.
  /// </summary>
  public static String FltToStr(Double aFlt, Int32 aDecimals, Boolean aInvariant)
  {
    var lCulture = aInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
    return aDecimals < 0 ? aFlt.ToString(lCulture) : aFlt.ToString("F" + IntToStr(aDecimals), lCulture);
  }

  /// <summary>
  /// Inverse of FltToStr; throws EConvertError when aStr is not a number.
  /// </summary>
  public static Double StrToFlt(String aStr, Boolean aInvariant)
  {
    Double Result;
    var lCulture = aInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
    if (!Double.TryParse(aStr, NumberStyles.Float, lCulture, out Result))
      throw new EConvertError(String.Format(SCvtInvalidFlt, aStr));
    return Result;
  }

  /// <summary>
  /// The part before the first aDelimiter; all of aStr when there is none.
  /// </summary>
  public static String LeftOf(String aStr, String aDelimiter)
  {
    var lIdx = Pos0(aDelimiter, aStr);
    return lIdx < 0 ? aStr : aStr.Substring(0, lIdx);
  }

  /// <summary>
  /// The part after the first aDelimiter; empty when there is none.
  /// </summary>
  public static String RightOf(String aStr, String aDelimiter)
  {
    var lIdx = Pos0(aDelimiter, aStr);
    return lIdx < 0 ? "" : aStr.Substring(lIdx + aDelimiter.Length);
  }

  /// <summary>
  /// Zero-based ordinal position of aSubStr in aStr, or -1.
  /// </summary>
  public static Int32 Pos0(String aSubStr, String aStr)
  {
    return aStr.IndexOf(aSubStr, StringComparison.Ordinal);
  }

  public static String ChStr(Int32 aCount, Char aCh)
  {
    return new String(aCh, Math.Max(0, aCount));
  }

  public static String ChString(Int32 aCount, String aStr)
  {
    var lBuilder = new System.Text.StringBuilder();
    for (Int32 i = 0; i < aCount; i++)
      lBuilder.Append(aStr);
    return lBuilder.ToString();
  }

  /// <summary>
  /// aStr and aAppend joined by aDelimiter; an empty aStr gives aAppend alone.
  /// </summary>
  public static String AppendStr(String aStr, String aAppend, String aDelimiter)
  {
    return String.IsNullOrEmpty(aStr) ? aAppend : aStr + aDelimiter + aAppend;
  }

  /// <summary>
  /// The lines of aText, split at CR LF, CR or LF; null for null.
  /// </summary>
  public static List<String> BreakToLines(String aText)
  {
    if (aText == null)
      return null;
    return new List<String>(aText.Split(new String[] { "\r\n", "\r", "\n" }, StringSplitOptions.None));
  }

  /// <summary>
  /// The words of aText, split at spaces, tabs and line breaks; a no-break space (U+00A0) does not
  /// split. Null for null.
  /// </summary>
  public static List<String> BreakToWords(String aText)
  {
    if (aText == null)
      return null;
    return new List<String>(aText.Split(new Char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
  }

  /// <summary>
  /// ISO 8601 in UTC, for example 2024-05-01T13:45:00Z.
  /// </summary>
  public static String ISODateTimeStr(RemObjects.Elements.RTL.DateTime aDateTime)
  {
    return aDateTime.Value.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
  }
}
}
