using System;

namespace GarneBex
{
  /// <summary>A closed interval of integers.</summary>
  public struct IntInterval
  {
    public Int32 Low;
    public Int32 High;
  }

  /// <summary>A closed interval of reals.</summary>
  public struct FltInterval
  {
    public Double Low;
    public Double High;
  }

  /// <summary>An integer with a real offset from it.</summary>
  public struct IntOffset
  {
    public Int32 @Int;
    public Double Off;
  }

  /// <summary>Membership values Distr[i] of the integers Base + i.</summary>
  public struct Distribution
  {
    public Int32 Base;
    public Double[] Distr;

    public Double GetDistribution(Int32 aIdx)
    {
      return Values.GetDistribution(this, aIdx);
    }
  }
}
