// Working replacement for the RemObjects.Elements.RTL runtime library, which no registry serves:
// the string, number, date, file and predicate members that the project calls, handed on to .NET.
using System.Collections.Generic;
using System.Globalization;

namespace RemObjects.Elements.RTL
{
  /// <summary>Tests whether aValue satisfies a condition.</summary>
  public delegate bool Predicate<T>(T aValue);

  public static class String
  {
    public static string Format(string aFormat, params object[] aArgs)
    {
      return System.String.Format(aFormat, aArgs);
    }

    public static bool IsNullOrEmpty(string aValue)
    {
      return System.String.IsNullOrEmpty(aValue);
    }
  }

  public static class Math
  {
    /// <summary>Rounds to the nearest integer; halves go away from zero.</summary>
    public static long Round(double aValue)
    {
      return (long)System.Math.Round(aValue, System.MidpointRounding.AwayFromZero);
    }
  }

  public static class Consts
  {
    public static readonly double PositiveInfinity = double.PositiveInfinity;
    public static readonly double NegativeInfinity = double.NegativeInfinity;
    public static readonly double MinDouble = double.MinValue;
    public static readonly double NaN = double.NaN;

    public static bool IsNaN(double aValue) { return double.IsNaN(aValue); }
    public static bool IsNegativeInfinity(double aValue) { return double.IsNegativeInfinity(aValue); }
    public static bool IsPositiveInfinity(double aValue) { return double.IsPositiveInfinity(aValue); }
  }

  public static class Convert
  {
    public static uint HexStringToUInt32(string aValue)
    {
      return uint.Parse(aValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
    }
  }

  /// <summary>A point in time, kept in UTC.</summary>
  public class DateTime
  {
    private readonly System.DateTime fValue;

    public DateTime(System.DateTime aValue) { fValue = aValue.ToUniversalTime(); }

    public static DateTime UtcNow => new DateTime(System.DateTime.UtcNow);

    public System.DateTime Value => fValue;

    public override string ToString() { return fValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
  }

  public static class RtlExtensions
  {
    /// <summary>The value in upper-case hexadecimal, padded with zeros to aDigits.</summary>
    public static string ToHexString(this uint aValue, int aDigits)
    {
      return aValue.ToString("X" + aDigits, CultureInfo.InvariantCulture);
    }

    /// <summary>The parts of aString between occurrences of aSeparator; empty parts are dropped when aRemoveEmptyEntries.</summary>
    public static List<string> Split(this string aString, string aSeparator, bool aRemoveEmptyEntries)
    {
      var lOptions = aRemoveEmptyEntries ? System.StringSplitOptions.RemoveEmptyEntries : System.StringSplitOptions.None;
      return new List<string>(aString.Split(aSeparator, lOptions));
    }
  }
}
