/*
 * Exercises the DexiValue kinds (integer single, interval and set, distribution, float single and
 * interval) and the undefined value through their shared views such as IsInteger, LowInt, AsFloat
 * and Member. The tests cover conversion between kinds through AssignValue and the As* views, text
 * in invariant and current culture, ordering with CompareWith, normalization, clipping to bounds,
 * rejected text, and the rules for undefined and empty values. DexiValue.MetaClass.Instance
 * supplies helpers that also accept null.
 */
using System;
using System.Globalization;
using DexiLibrary;
using GarneBex;
using Xunit;

namespace DexiLibrary.Tests
{
  public class ValueTests
  {
    [Fact]
    public void EachKindHoldsItsValue()
    {
      // Array order, used by all asserts below: int 2, interval 1..3, set {0,2}, distribution with
      // base 1 and two entries, float 2.5, float interval 1.5..2.5.
      DexiValue[] lValues = { new DexiIntSingle(2), new DexiIntInterval(1, 3), new DexiIntSet(new[] { 0, 2 }),
        new DexiDistribution(1, new[] { 0.5, 0.5 }), new DexiFltSingle(2.5), new DexiFltInterval(1.5, 2.5) };
      Assert.Equal(new[] { true, true, true, true, false, false }, Array.ConvertAll(lValues, v => v.IsInteger));
      Assert.Equal(new[] { false, false, false, false, true, true }, Array.ConvertAll(lValues, v => v.IsFloat));
      // The float values map to integers as asserted here: 2.5 gives 3 both low and high, and
      // 1.5..2.5 gives 2..3.
      Assert.Equal(new[] { 2, 1, 0, 1, 3, 2 }, Array.ConvertAll(lValues, v => v.LowInt));
      // The distribution with base 1 and two entries covers 1..2, so its HighInt is 2.
      Assert.Equal(new[] { 2, 3, 2, 2, 3, 3 }, Array.ConvertAll(lValues, v => v.HighInt));
      Assert.Equal(new[] { 2.0, 1.0, 0.0, 1.0, 2.5, 1.5 }, Array.ConvertAll(lValues, v => v.LowFloat));
      Assert.Equal(new[] { true, false, false, false, false, false }, Array.ConvertAll(lValues, v => v.HasIntSingle));
      // Interval 1..3 has an integer-interval view, while set {0,2} does not, since it skips 1.
      Assert.Equal(new[] { true, true, false, false, false, false }, Array.ConvertAll(lValues, v => v.HasIntInterval));
      Assert.True(((DexiIntInterval)lValues[1]).IsInterval);
      Assert.False(new DexiIntInterval(2, 2).IsInterval);
      // Membership: the distribution covers 1..2, the set {0,2} lacks 1, and 1.5..2.5 contains 2.
      Assert.True(lValues[3].Member(2));
      Assert.False(lValues[2].Member(1));
      Assert.True(lValues[5].Member(2));
    }

    [Fact]
    public void KindsConvertIntoEachOther()
    {
      var lSet = new DexiIntSet(new[] { 1, 2, 3 });
      var lInterval = new DexiIntInterval();
      // Set {1,2,3} has no gaps, so it becomes interval 1..3 without loss.
      lInterval.AssignValue(lSet);
      Assert.Equal(Values.IntInt(1, 3), lInterval.Value);
      Assert.True(lInterval.CanAssignLosslessly(lSet));
      var lDistr = new DexiDistribution();
      // The distribution takes the set's lowest member as Base and gives each member weight 1.0;
      // AsFloat 2.0 and AsInteger 2 land in the middle of 1..3.
      lDistr.AssignValue(lSet);
      Assert.Equal(1, lDistr.Base);
      Assert.Equal(new[] { 1.0, 1.0, 1.0 }, lDistr.Distr);
      Assert.Equal(2.0, lDistr.AsFloat);
      Assert.Equal(2, lDistr.AsInteger);

      var lFlt = new DexiFltInterval(0.6, 2.4);
      // Float 0.6..2.4 maps to integers 1..2 and so has no single-integer view.
      Assert.Equal(Values.IntInt(1, 2), lFlt.AsIntInterval);
      Assert.Equal(new[] { 1, 2 }, lFlt.AsIntSet);
      Assert.False(lFlt.HasIntSingle);
      // Set {1,3} as a float interval spans 1..3; the missing 2 is not represented.
      Assert.Equal(Values.FltInt(1, 3), new DexiIntSet(new[] { 1, 3 }).AsFltInterval);
      var lSingle = new DexiFltSingle(2.0);
      Assert.True(lSingle.HasIntSingle);
      Assert.True(new DexiFltSingle().CanAssignLosslessly(new DexiIntSingle(4)));
      // Assigning interval 1..2 to a float single stores 1.5, its midpoint.
      lSingle.AssignValue(new DexiIntInterval(1, 2));
      Assert.Equal(1.5, lSingle.Value);
      var lIntSingle = new DexiIntSingle();
      // Setting AsFloat 3.4 on an integer single stores 3.
      lIntSingle.AsFloat = 3.4;
      Assert.Equal(3, lIntSingle.Value);
    }

    [Fact]
    public void ValuesPrintAndParseInvariantAndLocal()
    {
      // The culture is restored in finally so a failing assert cannot leave de-DE set for other
      // tests.
      var lSaved = CultureInfo.CurrentCulture;
      try
      {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var lDistr = new DexiDistribution(1, new[] { 0.25, 0.75 });
        // Text is "base:entry;entry"; true prints invariant dots, false the current culture's
        // commas.
        Assert.Equal("1:0.25;0.75", lDistr.ToString(true));
        Assert.Equal("1:0,25;0,75", lDistr.ToString(false));
        // The extra argument 1 limits output to one decimal: 0.26 prints 0.3, 0.74 prints 0.7.
        Assert.Equal("0:0.3;0.7", new DexiDistribution(0, new[] { 0.26, 0.74 }).ToString(true, 1));
        var lParsed = new DexiDistribution();
        lParsed.FromString("1:0,25;0,75", false);
        Assert.True(lParsed.EqualTo(lDistr));
        var lFlt = new DexiFltInterval(1.5, 2.25);
        Assert.Equal("1,5:2,25", lFlt.ToString(false));
        var lFltParsed = new DexiFltInterval();
        lFltParsed.FromString(lFlt.ToString(true), true);
        Assert.True(lFltParsed.EqualTo(lFlt));
        var lFltSingle = new DexiFltSingle();
        lFltSingle.FromString("0,5", false);
        Assert.Equal(0.5, lFltSingle.Value);
        Assert.Equal("0.5", DexiValue.MetaClass.Instance.ToString(lFltSingle, true, -1));
        var lInt = new DexiIntInterval();
        lInt.FromString("2:4");
        Assert.Equal("2:4", lInt.ToString());
        var lSet = new DexiIntSet();
        // Members parse in any order and print sorted.
        lSet.FromString("4;1;2");
        Assert.Equal("1;2;4", lSet.ToString(false));
        Assert.Equal(DexiString.SDexiUndefinedValue, DexiValue.MetaClass.Instance.ToString(null, true, -1));
      }
      finally
      {
        CultureInfo.CurrentCulture = lSaved;
      }
    }

    [Fact]
    public void ValuesCompare()
    {
      // Single 2 equals degenerate interval 2..2.
      Assert.Equal(PrefCompare.Equal, new DexiIntSingle(2).CompareWith(new DexiIntInterval(2, 2)));
      Assert.Equal(PrefCompare.Lower, new DexiIntInterval(1, 2).CompareWith(new DexiIntInterval(2, 3)));
      Assert.Equal(PrefCompare.Greater, new DexiFltSingle(3).CompareWith(new DexiFltSingle(1)));
      // Overlapping values give No, distinct from Incomparable, which comparing with null gives.
      Assert.Equal(PrefCompare.No, new DexiIntInterval(1, 3).CompareWith(new DexiIntSingle(2)));
      Assert.Equal(PrefCompare.Incomparable, new DexiIntSet(new[] { 1 }).CompareWith(null));
      Assert.Equal(PrefCompare.Lower, new DexiDistribution(0, new[] { 0.5, 0.5 }).CompareWith(new DexiIntSingle(1)));
      // Equality is by contents across kinds: set {1,2} equals interval 1..2.
      Assert.True(DexiValue.MetaClass.Instance.ValuesAreEqual(new DexiIntSet(new[] { 1, 2 }), new DexiIntInterval(1, 2)));
      Assert.False(DexiValue.MetaClass.Instance.ValuesAreEqual(new DexiIntSingle(1), new DexiIntSingle(2)));
    }

    [Fact]
    public void DistributionNormalizes()
    {
      var lDistr = new DexiDistribution(0, new[] { 1.0, 3.0 });
      // normSum divides by the sum: 1 and 3 over 4 give 0.25 and 0.75; normMax then divides by
      // 0.75, giving 1/3 and 1.
      lDistr.Normalize(Normalization.normSum);
      Assert.Equal(new[] { 0.25, 0.75 }, lDistr.Distr);
      lDistr.Normalize(Normalization.normMax);
      Assert.Equal(1.0 / 3, lDistr[0], 12);
      Assert.Equal(1.0, lDistr[1]);
      var lInterval = new DexiIntInterval(4, 1);
      // Reversed bounds 4..1 become 1..4.
      lInterval.Normalize();
      Assert.Equal(Values.IntInt(1, 4), lInterval.Value);
    }

    [Fact]
    public void ValuesKeepWithinBounds()
    {
      var lSingle = new DexiIntSingle(7);
      lSingle.IntoBounds(0, 4);
      Assert.Equal(4, lSingle.Value);
      var lSet = new DexiIntSet(new[] { 0, 3, 5 });
      // Bounds given reversed still act as 1..4, so 0 and 5 go and only 3 stays.
      lSet.IntoBounds(4, 1);
      Assert.Equal(new[] { 3 }, lSet.Value);
      var lFlt = new DexiFltInterval(-1, 2.5);
      lFlt.IntoBounds(0, 2);
      Assert.Equal(Values.FltInt(0, 2), lFlt.Value);
      var lDistr = new DexiDistribution(0, new[] { 0.2, 0.3, 0.5 });
      // Entry 0 lies outside 1..2 and is zeroed, not removed, so the distribution keeps three
      // entries.
      lDistr.IntoBounds(1, 2);
      Assert.Equal(new[] { 0.0, 0.3, 0.5 }, lDistr.Distr);
    }

    [Fact]
    public void MalformedValueStringIsRejected()
    {
      Assert.ThrowsAny<Exception>(() => new DexiIntSingle().FromString("two"));
      Assert.ThrowsAny<Exception>(() => new DexiIntInterval().FromString("1:x"));
      // Invariant parsing rejects a decimal comma.
      Assert.ThrowsAny<Exception>(() => new DexiFltSingle().FromString("1,5", true));
      Assert.ThrowsAny<Exception>(() => new DexiDistribution().FromString("0:0.5;y", true));
    }

    [Fact]
    public void UndefinedValueGivesNoView()
    {
      var lUndef = new DexiUndefinedValue();
      var lMeta = DexiValue.MetaClass.Instance;
      Assert.False(lUndef.IsDefined);
      Assert.False(lUndef.IsInteger || lUndef.IsFloat || lUndef.HasIntSingle || lUndef.HasFltSingle || lUndef.HasIntSet);
      Assert.True(lMeta.ValueIsUndefined(lUndef) && lMeta.ValueIsUndefined(null));
      Assert.True(lMeta.ValueIsDefined(new DexiIntSingle()));
      Assert.True(lMeta.ValuesAreEqual(lUndef, null));
      Assert.False(lMeta.ValuesAreEqual(lUndef, new DexiIntSingle()));
      Assert.False(lMeta.ValuesAreEqual(new DexiIntSingle(), lUndef));
      Assert.Equal(PrefCompare.Incomparable, lUndef.CompareWith(lUndef));
      Assert.Equal(DexiString.SDexiUndefinedValue, lMeta.ToString(lUndef, true, -1));
      // The undefined value has no views; reading one throws, with the member's name in the
      // message.
      var lError = Assert.Throws<InvalidOperationException>(() => lUndef.AsInteger);
      Assert.Contains("AsInteger", lError.Message);
      Assert.Throws<InvalidOperationException>(() => lUndef.LowFloat);
      Assert.Throws<InvalidOperationException>(() => lUndef.AsIntInterval);
      Assert.Throws<InvalidOperationException>(() => lUndef.AssignValue(new DexiIntSingle()));
      var lSingle = new DexiIntSingle(3);
      // Assigning null to an integer single leaves 0.
      lSingle.AssignValue(null);
      Assert.Equal(0, lSingle.Value);
    }

    [Fact]
    public void EmptySetIsUndefined()
    {
      // An empty set is still an integer kind but undefined: its views throw, it prints as an
      // empty string and equals the undefined value.
      var lSet = new DexiIntSet();
      Assert.False(lSet.IsDefined);
      Assert.True(lSet.IsInteger);
      Assert.False(lSet.HasIntSingle || lSet.HasIntInterval);
      Assert.False(new DexiDistribution().IsDefined);
      Assert.True(new DexiIntSet(new[] { 1 }).IsDefined);
      Assert.ThrowsAny<Exception>(() => lSet.LowInt);
      Assert.ThrowsAny<Exception>(() => lSet.AsInteger);
      Assert.Equal("", lSet.ToString());
      Assert.True(DexiValue.MetaClass.Instance.ValuesAreEqual(lSet, new DexiUndefinedValue()));
      var lFull = new DexiIntSet(new[] { 1, 2 });
      // Bounds 5..6 drop both members, so the set becomes empty and therefore undefined.
      lFull.IntoBounds(5, 6);
      Assert.False(lFull.IsDefined);
    }
  }
}
