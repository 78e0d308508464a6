/*
 * xUnit tests for the GarneBex helper code: integer and character sets, multilinear interpolation
 * on a grid, the dual quadratic-programming solver, value conversion to and from strings,
 * distribution edits, nice axis ticks and the 3D-to-2D projection. The expected numbers can be
 * worked out by hand, such as a bilinear function whose interpolation is exact and a two-variable
 * QP with a known optimum. One test switches CurrentCulture to de-DE to compare culture-dependent
 * and invariant formatting. It restores the previous culture in a finally block, so later tests
 * still run under it.
 */
using System;
using System.Globalization;
using GarneBex;
using Xunit;

namespace DexiLibrary.Tests
{
  public class GarneBexUtilityTests
  {
    [Fact]
    public void SetsFollowScaleEdits()
    {
      // IncludeIndex and ExcludeIndex treat the members as value indices of a scale into which a
      // value is inserted or from which one is deleted. Ints keeps insertion order and does not
      // sort.
      var lSet = new SetOfInt(new[] { 1, 4 });
      lSet.IncludeIndex(2);   // 4 moves up to 5, then 2 joins
      Assert.Equal(new[] { 1, 5, 2 }, lSet.Ints);
      lSet.ExcludeIndex(1);   // 1 goes, 5 and 2 move down
      Assert.Equal(new[] { 4, 1 }, lSet.Ints);
      lSet.Move(1, 4);        // 1 goes to 4, 4 shifts back to 3
      Assert.True(lSet.EqualsTo(new SetOfInt(3, 4)));
      Assert.Equal("3;4", lSet.ToString());

      var lChars = new SetOfChar("abca");
      lChars.Exclude('a');
      lChars.Include('b');
      lChars.Include(new SetOfChar("d"));
      Assert.Equal("bcd", lChars.Chars);
      Assert.False(lChars.Contains('a'));
      // EqualSets ignores order and repeated characters: "dcbb" equals "bcd", while "bc" lacks d.
      Assert.True(SetOfChar.EqualSets(lChars, new SetOfChar("dcbb")));
      Assert.False(SetOfChar.EqualSets(lChars, new SetOfChar("bc")));
    }

    [Fact]
    public void MultiLinearInterpolatesOnAGrid()
    {
      // f(x, y) = 3x + 0.5y + xy is bilinear, so interpolation is exact; values are listed with the
      // first argument most significant, the order of the table's rules.
      double[][] lGrid = { new double[] { 0, 1, 2 }, new double[] { 0, 10 } };
      var lValues = new double[6];
      for (int i = 0; i < 3; i++)
        for (int j = 0; j < 2; j++)
        {
          double x = lGrid[0][i], y = lGrid[1][j];
          lValues[i * 2 + j] = 3 * x + 0.5 * y + x * y;
        }
      // At (1.5, 4) the function gives 3·1.5 + 0.5·4 + 1.5·4 = 4.5 + 2 + 6 = 12.5.
      Assert.Equal(12.5, MultiLinear.MultilinearInterpolation(new[] { 1.5, 4.0 }, lValues, lGrid), 9);
      // Beyond the grid the last cell extrapolates.
      Assert.Equal(3 * 3 + 5 + 3 * 10, MultiLinear.MultilinearInterpolation(new[] { 3.0, 10.0 }, lValues, lGrid), 9);
      // The slope of f(x) = 3x holds at large arguments too.
      double[][] lWide = { new double[] { 0, 1e6 } };
      // On the grid 0 to 1e6 with values 0 and 3e6, the slope is 3e6 / 1e6 = 3.
      // MultilinearDerivative takes the argument index 0, and MultilinearDerivatives gives one
      // slope per argument.
      Assert.Equal(3.0, MultiLinear.MultilinearDerivative(new[] { 1e5 }, new double[] { 0, 3e6 }, lWide, 0), 2);
      Assert.Equal(3.0, MultiLinear.MultilinearDerivatives(new[] { 1e5 }, new double[] { 0, 3e6 }, lWide)[0], 2);
    }

    [Fact]
    public void DualQPFindsTheKnownOptimum()
    {
      // min 0.5(x1^2 + x2^2) - x1 - x2  with  x1 + x2 <= 1  and  x1 - x2 = 0.2  gives (0.6, 0.4).
      double[][] G = { new double[] { 1, 0 }, new double[] { 0, 1 } };
      double[][] CI = { new double[] { -1 }, new double[] { -1 } };
      double[][] CE = { new double[] { 1 }, new double[] { -1 } };
      // G is the identity and the linear term is -1, -1. The inequality column -1, -1 with 1 reads
      // -x1 - x2 + 1 >= 0, and the equality column 1, -1 with -0.2 reads x1 - x2 - 0.2 = 0.
      DualQP.DualOpt(G, CI, CE, new double[] { -1, -1 }, new double[] { 1 }, new double[] { -0.2 },
        out double f, out double[] x, out double[] u, out int[] a, out int q);
      Assert.Equal(0.6, x[0], 9);
      Assert.Equal(0.4, x[1], 9);
      // f = 0.5(0.36 + 0.16) - 0.6 - 0.4 = -0.74. The unconstrained minimum (1, 1) breaks x1 + x2
      // <= 1, so both constraints bind and q is 2.
      Assert.Equal(-0.74, f, 9);
      Assert.Equal(2, q);
    }

    [Fact]
    public void DualQPErrorPaths()
    {
      // A matrix of the wrong shape is refused before solving.
      var lError = Assert.Throws<EQPError>(() => DualQP.DualOpt(DualQP.QPMatrix(2, 2), DualQP.QPMatrix(3, 1), DualQP.QPMatrix(2, 0),
        new double[] { -1, -1 }, new double[] { 1 }, new double[0], out _, out _, out _, out _, out _));
      // The expected shape [2, 1] follows from two variables and one inequality right-hand side.
      Assert.Equal("Invalid dimension of matrix \"CI\": [3, 1] (expected [2, 1])", lError.Message);

      // No feasible point (x >= 1 and x <= 0): the solver stops without a step, with x >= 1 active
      // and x <= 0 left violated.
      DualQP.DualOpt(new[] { new double[] { 1 } }, new[] { new double[] { 1, -1 } }, DualQP.QPMatrix(1, 0),
        new double[] { 0 }, new double[] { -1, 0 }, new double[0], out _, out double[] x, out _, out int[] a, out int q);
      Assert.Equal(1, q);
      Assert.Equal(1, a[0]);
      // The minimum 0 of 0.5x² is pushed up to the bound of x >= 1, which gives x = 1.
      Assert.Equal(1.0, x[0], 9);
    }

    [Fact]
    public void ValuesConvertToAndFromStrings()
    {
      var lIntInt = Values.IntInt(-1, 3);
      Assert.Equal("-1:3", Values.IntIntToStr(lIntInt));
      Assert.True(Values.IntIntEq(lIntInt, Values.StrToIntInt("-1:3")));

      var lFltInt = Values.FltInt(0.5, 2.26);
      Assert.Equal("0.5:2.26", Values.FltIntToStr(lFltInt, true, -1));
      // Precision -1 keeps all digits, while 1 rounds 2.26 to one decimal, 2.3.
      Assert.Equal("0.5:2.3", Values.FltIntToStr(lFltInt, true, 1));
      Assert.True(Values.FltIntEq(lFltInt, Values.StrToFltInt("0.5:2.26")));

      // Parsing is expected to sort the set and drop the repeated 3.
      Assert.Equal(new[] { 1, 3 }, Values.StrToIntSet("3;1;3"));
      Assert.Equal("1;3", Values.IntSetToStr(new[] { 1, 3 }));

      var lDistr = Values.Distr(2, new[] { 0.5, 0, 1 });
      // A distribution is written as its base, a colon, and the memberships separated by
      // semicolons; precision 2 pads each membership to two decimals.
      Assert.Equal("2:0.5;0;1", Values.DistrToStr(lDistr, true, -1));
      Assert.Equal("2:0.50;0.00;1.00", Values.DistrToStr(lDistr, true, 2));
      Assert.True(Values.DistrEq(lDistr, Values.StrToDistr("2:0.5;0;1", true)));
      Assert.True(Values.DistrEmpty(Values.StrToDistr(Values.DistrToStr(Values.EmptyDistr(), true, -1), true)));

      // Current culture versus invariant.
      var lCulture = CultureInfo.CurrentCulture;
      try
      {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // With false, formatting and parsing follow the current culture, so de-DE writes and reads
        // a decimal comma; true stays invariant.
        Assert.Equal("0,5:2,26", Values.FltIntToStr(lFltInt, false, -1));
        Assert.Equal("0.5:2.26", Values.FltIntToStr(lFltInt, true, -1));
        Assert.True(Values.DistrEq(lDistr, Values.StrToDistr("2:0,5;0;1", false)));
      }
      finally
      {
        CultureInfo.CurrentCulture = lCulture;
      }

      // An exact half goes to the side asked for; otherwise the offset stays within +-0.5.
      var lDown = Values.IntOff(2.5, OffsetRounding.Down);
      var lUp = Values.IntOff(2.5, OffsetRounding.Up);
      Assert.Equal((2, 0.5), (lDown.Int, lDown.Off));
      Assert.Equal((3, -0.5), (lUp.Int, lUp.Off));
      // 2.7 rounds to 3, with offset 2.7 - 3 = -0.3.
      var lOff = Values.IntOff(2.7);
      Assert.Equal(3, lOff.Int);
      Assert.Equal(-0.3, lOff.Off, 9);
      Assert.True(Values.IntOffEq(Values.IntOff(1, 1.0), Values.IntOff(2)));
    }

    [Fact]
    public void MalformedValueStringsAreRejected()
    {
      void Rejects(Action aAction) => Assert.Equal("EConvertError", Assert.ThrowsAny<Exception>(aAction).GetType().Name);
      // Each case is malformed in one way: a missing colon, a non-numeric member, a decimal comma
      // under the invariant culture, an empty membership, and a non-numeric base.
      Rejects(() => Values.StrToIntInt("1-3"));
      Rejects(() => Values.StrToIntSet("1;x"));
      Rejects(() => Values.StrToFltInt("1,5:2", true));
      Rejects(() => Values.StrToDistr("0:0.5;;1", true));
      Rejects(() => Values.StrToDistr("a:1", true));
    }

    [Fact]
    public void DistributionsFollowScaleEdits()
    {
      // Merging adds the deleted value's membership to the target, 0.2 + 0.5 = 0.7, at its new
      // index 1. The array keeps length 3, with 0 in the last slot.
      var lDistr = Values.Distr(0, new[] { 0.2, 0.3, 0.5 });
      // Merging 0 into 2: 0 is deleted and 2 becomes 1.
      Assert.Equal(new[] { 0.3, 0.7, 0 }, Values.DistrMergeValue(lDistr, 0, 2).Distr);
      // Moving 0 to 2: 1 and 2 shift down.
      Assert.Equal(new[] { 0.3, 0.5, 0.2 }, Values.DistrMoveValue(lDistr, 0, 2).Distr);
      Assert.Equal(new[] { 0.5, 0.2, 0.3 }, Values.DistrMoveValue(lDistr, 2, 0).Distr);
      // Reversing on 0..3 maps 0..2 to 3..1.
      var lReversed = Values.DistrReverse(lDistr, 0, 3);
      // Reversal maps index i to 3 - i, so indices 0 to 2 become 3 to 1, giving a new base of 1
      // and the memberships in reverse.
      Assert.Equal(1, lReversed.Base);
      Assert.Equal(new[] { 0.5, 0.3, 0.2 }, lReversed.Distr);
    }

    [Fact]
    public void ScaleMakerFindsNiceTicks()
    {
      var lScale = new ScaleMaker(3, 97);
      // The data span 3 to 97 is rounded out to multiples of the tick spacing 10.
      Assert.Equal((0.0, 100.0, 10.0), (lScale.NiceMin, lScale.NiceMax, lScale.TickSpacing));
      lScale.SetMinMaxPoints(50, 50);   // widened by Extra to 45..55
      Assert.Equal((45.0, 55.0, 1.0), (lScale.NiceMin, lScale.NiceMax, lScale.TickSpacing));
      lScale.SetMinMaxPoints(-50, -50); // widened to -55..-45
      Assert.Equal((-55.0, -45.0, 1.0), (lScale.NiceMin, lScale.NiceMax, lScale.TickSpacing));
      lScale.SetMinMaxPoints(0, 0);     // nothing to widen: -1..1
      Assert.Equal(-1.0, lScale.NiceMin, 9);
      Assert.Equal(1.0, lScale.NiceMax, 9);
      // The range -1 to 1 is split into ten ticks of 0.2.
      Assert.Equal(0.2, lScale.TickSpacing, 9);
    }

    [Fact]
    public void Map3to2DProjects()
    {
      var lMap = new Map3to2D();
      lMap.SetRotation(90, 0);
      var lPoint = lMap.Proj(1, 2, 3);
      // With horizontal rotation 90 and vertical rotation 0, X is expected to be minus the first
      // coordinate and Y to take the third.
      Assert.Equal(-1, lPoint.X, 9);
      Assert.Equal(3, lPoint.Y, 9);
      lMap.ResetRotation();
      Assert.Equal((225.0, 15.0), (lMap.HorizontalRotation, lMap.VerticalRotation));
      Assert.Equal(Math.Sqrt(0.5), lMap.ProjX(1, 0, 0), 9);
      // π/12 is the default vertical rotation of 15°. The unit x vector projects to X = √0.5, from
      // the 225° horizontal rotation, and to Y = √0.5·sin 15°.
      Assert.Equal(Math.Sqrt(0.5) * Math.Sin(Math.PI / 12), lMap.ProjY(1, 0, 0), 9);
    }
  }
}
