/*
 * xUnit tests for the chart and weight helpers, each built on its own copy of the car model from
 * CarModel.Build, with attributes looked up through TestModel's Att. They check the value range a
 * chart axis takes from a scale or from the alternatives' values, and how a single value or a
 * distribution becomes plotted points. They also check the merging of scatter points within a
 * tolerance, deep copies of chart parameters, and the stepping of 3D function charts through fixed
 * arguments. Last come the local and global weights a weight tree gives under each weight type.
 * Because each test builds a fresh model, added attributes or changed rules do not leak into other
 * tests.
 */
using System;
using System.Linq;
using DexiExample;
using DexiLibrary;
using GarneBex;
using Xunit;
using static DexiLibraryTests.TestModel;

namespace DexiLibraryTests
{
    public class ChartAndWeightTests
    {
        [Fact]
        public void ValueRangeOfDiscreteAttributeRunsOverScaleIndices()
        {
            var lModel = CarModel.Build();
            // The expected range comes from CAR's four scale values: indices 0 to 3, with the
            // value names as ticks.
            var lRange = new DexiAltValueRange(Att(lModel, "CAR"), lModel);
            Assert.True(lRange.Defined);
            Assert.Equal(0, lRange.MinValue);
            Assert.Equal(3, lRange.MaxValue);
            Assert.Equal(new[] { "unacc", "acc", "good", "exc" }, lRange.Ticks);
        }

        [Fact]
        public void ValueRangeOfContinuousAttributeRoundsDataOutToNiceTicks()
        {
            var lModel = CarModel.Build();
            var lCons = new DexiAttribute("CONSUMPTION") { Scale = new DexiContinuousScale() };
            lModel.Root.AddInput(lCons);
            // Interval's low end sets the minimum, its high end the maximum; the single value lies between.
            ((DexiAlternative)lModel.Alternative(0))[lCons] = new DexiFltSingle(5.2);
            ((DexiAlternative)lModel.Alternative(1))[lCons] = new DexiFltInterval(4.1, 7.3);
            // Car3 is added without any CONSUMPTION value, and the expected range of 4.0 to 7.5
            // shows that it is skipped rather than pulling the range toward anything.
            var lUnset = new DexiAlternative("Car3", "");
            lModel.AddAlternative(lUnset);
            var lRange = new DexiAltValueRange(lCons, lModel);
            Assert.True(lRange.Defined);
            Assert.Equal(4.0, lRange.MinValue, 12);
            Assert.Equal(7.5, lRange.MaxValue, 12);
            Assert.Equal(0.5, lRange.TickSpacing, 12);
            // The data run from 4.1 to 7.3 and are expected to round outward to the 0.5 grid, 4.0
            // to 7.5, with each tick written to two decimals.
            Assert.Equal(new[] { "4.00", "4.50", "5.00", "5.50", "6.00", "6.50", "7.00", "7.50" }, lRange.Ticks);
        }

        [Fact]
        public void ValueRangeIsUndefinedWithoutAttributeAlternativesOrDefinedValues()
        {
            var lModel = CarModel.Build();
            var lCons = new DexiAttribute("CONSUMPTION") { Scale = new DexiContinuousScale() };
            lModel.Root.AddInput(lCons);
            ((DexiAlternative)lModel.Alternative(0))[lCons] = new DexiUndefinedValue();
            // Each assertion removes one thing a range needs: the only CONSUMPTION value given is
            // undefined, the alternatives collection is empty, the attribute is null, or the
            // attribute has no scale.
            Assert.False(new DexiAltValueRange(lCons, lModel).Defined);
            Assert.False(new DexiAltValueRange(Att(lModel, "CAR"), new DexiAlternatives()).Defined);
            Assert.False(new DexiAltValueRange(null, lModel).Defined);
            Assert.False(new DexiAltValueRange(new DexiAttribute("NOSCALE"), lModel).Defined);
        }

        [Fact]
        public void AltValueInfoFromNumberAndFromDistribution()
        {
            var lSingle = new AltValueInfo(2.5);
            // A plain number is expected to become one point at index 0 with full membership 1.
            Assert.Equal(new[] { 0 }, lSingle.Indices);
            Assert.Equal(new[] { 2.5 }, lSingle.Values);
            Assert.Equal(new[] { 1.0 }, lSingle.Memberships);
            // Distribution 0, 0.5, 0, 1 given from Base 1: zero memberships are left out.
            var lDistr = new AltValueInfo(new DexiDistribution(1, new[] { 0.5, 0.0, 1.0 }).AsDistribution, 4);
            Assert.Equal(2, lDistr.Count);
            // Base 1 shifts the indices: Distr[0] = 0.5 belongs to value 1 and Distr[2] = 1 to
            // value 3, and Values repeat those indices as reals.
            Assert.Equal(new[] { 1, 3 }, lDistr.Indices);
            Assert.Equal(new[] { 1.0, 3.0 }, lDistr.Values);
            Assert.Equal(new[] { 0.5, 1.0 }, lDistr.Memberships);
        }

        [Fact]
        public void ScatterPointsMergePointsWithinTolerance()
        {
            var lPoints = new ScatterPoints();
            lPoints.IncludePoint(1.0, 2.0, 0, 0);
            // This point is off by 1e-13 in each coordinate, so it is expected to join the first
            // point under the default tolerance. The next point, 0.001 higher in y, starts a
            // second point.
            lPoints.IncludePoint(1.0 + 1e-13, 2.0 - 1e-13, 1, 0);
            lPoints.IncludePoint(1.0, 2.001, 2, 1);
            Assert.Equal(2, lPoints.PointList.Count);
            Assert.Equal(new[] { 0, 1 }, lPoints.PointList[0].Alternatives.ConvertAll(a => a.Alternative));
            lPoints.Tolerance = 0.01;
            // With tolerance 0.01 this point lies 0.005 from (1.0, 2.0) in both coordinates. It is
            // also within 0.01 of (1.0, 2.001), yet FindPoint is expected to return the first
            // point.
            lPoints.IncludePoint(1.005, 2.005, 3, 2);
            Assert.Same(lPoints.PointList[0], lPoints.FindPoint(1.005, 2.005));
            Assert.Equal(2, lPoints.PointList.Count);
            // The third and fourth arguments of IncludePoint come back as the Alternative and
            // PointIndex of the merged entry.
            Assert.Equal(3, lPoints.PointList[0].Alternatives[2].Alternative);
            Assert.Equal(2, lPoints.PointList[0].Alternatives[2].PointIndex);
            // This point is 0.02 from the first point and 0.019 from the second, both beyond 0.01,
            // so no point is found.
            Assert.Null(lPoints.FindPoint(1.0, 2.02));
        }

        [Fact]
        public void ChartParametersDefaultsAndIndependentCopy()
        {
            var lModel = CarModel.Build();
            var lParams = new DexiChartParameters(lModel.Settings);
            Assert.Equal(DexiMultiAttChartType.Radar, lParams.MultiChartType);
            Assert.Equal(1, lParams.GridSize);
            Assert.Equal(0.5, lParams.BarExtent);
            Assert.Empty(lParams.SelectedAttributes);
            Assert.Equal(0, lParams.SelectedAlternatives.Count);

            lParams.SelectedAttributes.Add(Att(lModel, "CAR"));
            lParams.SelectedAlternatives.Include(1);
            lParams.GridX = 3;
            lParams.GridY = 2;
            lParams.ColorPaletteName = "Warm";
            // The copy is taken after these edits, and then the original is changed again. The
            // assertions below check that none of those later changes, to the attribute list, the
            // alternative set or the nested border, font and colour objects, reach the copy.
            var lCopy = new DexiChartParameters(lParams);
            lParams.SelectedAttributes.Clear();
            lParams.SelectedAlternatives.Include(0);
            lParams.Border.Left = 99;
            lParams.AttFontInfo.Size = 30;
            lParams.UndefColorInfo.ARGB = 0;

            Assert.Equal(new[] { Att(lModel, "CAR") }, lCopy.SelectedAttributes);
            Assert.Equal(new[] { 1 }, lCopy.SelectedAlternatives.Ints);
            // The copy keeps GridX 3 and GridY 2, which are expected to give GridSize 6, against 1
            // with the defaults.
            Assert.Equal(6, lCopy.GridSize);
            Assert.Equal("Warm", lCopy.ColorPaletteName);
            // 10 and the grey 808080 are the values the copy held before the original's border and
            // undefined-value colour were changed.
            Assert.Equal(10, lCopy.Border.Left);
            Assert.NotEqual(30, lCopy.AttFontInfo.Size);
            Assert.Equal(new ColorInfo("808080").ARGB, lCopy.UndefColorInfo.ARGB);
        }

        [Fact]
        public void Funct3DChartParametersStepThroughFixedArguments()
        {
            // There are three arguments with 3, 4 and 2 values. In Match, -1 and -2 mark the
            // arguments on the two plotted axes (Att1Idx and Att2Idx), and any other entry is the
            // value index at which that argument is held.
            var lParams = new DexiFunct3DChartParameters(new[] { 3, 4, 2 });
            Assert.Equal(new[] { -1, -2, 0 }, lParams.Match);
            // Only the fixed third argument steps, from 0 to 1. From 1 its two values wrap back to
            // 0 on the next step.
            lParams.NextChart();
            Assert.Equal(new[] { -1, -2, 1 }, lParams.Match);
            // Any value is accepted at the plotted positions, the fixed position must equal Match,
            // and a vector of the wrong length fails.
            Assert.True(lParams.ArgsMatch(new[] { 2, 3, 1 }));
            Assert.False(lParams.ArgsMatch(new[] { 2, 3, 0 }));
            Assert.False(lParams.ArgsMatch(new[] { 2, 3 }));
            lParams.NextChart();
            Assert.Equal(new[] { -1, -2, 0 }, lParams.Match);
            lParams.PrevChart();
            Assert.Equal(new[] { -1, -2, 1 }, lParams.Match);

            // Plotting arguments 0 and 2 leaves argument 1 (4 values) fixed.
            lParams.SetAttIndices(0, 2);
            Assert.Equal(new[] { -1, 0, -2 }, lParams.Match);
            // Stepping back from 0 wraps to the last of argument 1's four values, 3.
            lParams.PrevChart();
            Assert.Equal(new[] { -1, 3, -2 }, lParams.Match);
            lParams.ExchangeArguments();
            Assert.Equal((2, 0), (lParams.Att1Idx, lParams.Att2Idx));

            lParams.Reversed[1] = true;
            lParams.SetRotation(10, 20);
            // Reversed is expected to be copied as an array of its own, because setting the
            // original's entry back to false leaves the copy at true.
            var lCopy = new DexiFunct3DChartParameters(lParams);
            lParams.Reversed[1] = false;
            Assert.Equal(new[] { 3, 4, 2 }, lCopy.Dimension);
            Assert.Equal(new[] { false, true, false }, lCopy.Reversed);
            // Match and rotation are rebuilt, not copied.
            Assert.Equal(new[] { -2, 0, -1 }, lCopy.Match);
            Assert.Equal((225.0, 15.0), (lCopy.HorizontalRotation, lCopy.VerticalRotation));
        }

        /// <summary>
        /// Expected local weights of PRICE and SAFETY for each weight type; each pair sums to 1,
        /// for example 2/7 + 5/7 and 0.375 + 0.625.
        /// </summary>
        [Theory]
        [InlineData(DexiWeightType.Simple, 0.4, 0.6)]
        [InlineData(DexiWeightType.Normalized, 0.4, 0.6)]
        [InlineData(DexiWeightType.InfoGain, 0.37793178, 0.62206822)]
        [InlineData(DexiWeightType.GainRatio, 0.37793178, 0.62206822)]
        [InlineData(DexiWeightType.GiniGain, 2.0 / 7, 5.0 / 7)]
        [InlineData(DexiWeightType.ChiSquare, 0.375, 0.625)]
        public void WeightTreeGivesLocalAndGlobalWeights(DexiWeightType aType, double aPrice, double aSafety)
        {
            var lModel = CarModel.Build();
            var lCar = Att(lModel, "CAR");
            // Weights count every defined rule, entered or not.
            ((DexiTabularFunction)lCar.Funct).set_RuleEntered(8, false);
            var lTree = new DexiWeightTree(lModel.Root);
            var lPrice = Att(lModel, "PRICE");
            var lBuy = Att(lModel, "BUY.PRICE");
            Assert.Equal(6, lTree.Attributes.Count);
            // The root and CAR, the inputs of no weight-using function, keep -1.
            Assert.Equal(-1, lTree.LocalWeight(lModel.Root, aType));
            Assert.Equal(-1, lTree.Weight(lCar, aType, true));
            Assert.Equal(-1, lTree.GlobalWeight(lCar, aType));
            Assert.Equal(aPrice, lTree.LocalWeight(lPrice, aType), 6);
            Assert.Equal(aSafety, lTree.LocalWeight(Att(lModel, "SAFETY"), aType), 6);
            // PRICE's rules are symmetric in its two inputs.
            Assert.Equal(0.5, lTree.LocalWeight(lBuy, aType), 6);
            Assert.Equal(0.5, lTree.LocalWeight(Att(lModel, "MAINT.PRICE"), aType), 6);
            // PRICE's global weight is expected to equal its local weight.
            Assert.Equal(aPrice, lTree.GlobalWeight(lPrice, aType), 6);
            // With false, Weight gives the global weight: BUY.PRICE's local 0.5 times PRICE's
            // global weight, so 0.4 × 0.5 = 0.2 for Simple.
            Assert.Equal(aPrice * 0.5, lTree.Weight(lBuy, aType, false), 6);
            // The function keeps its own weights, which sum to 100.
            var lFunct = (DexiTabularFunction)lCar.Funct;
            Assert.Equal(100.0, lFunct.ActualWeights.Sum(), 6);
            Assert.Equal(100.0, lFunct.NormActualWeights.Sum(), 6);
        }

        [Fact]
        public void WeightTreeLeavesInputsOfFunctionThatCannotUseWeightsAtMinusOne()
        {
            var lModel = CarModel.Build();
            var lBuy = Att(lModel, "BUY.PRICE");
            // Making BUY.PRICE's scale unordered is expected to leave both BUY.PRICE and
            // MAINT.PRICE at -1, while PRICE keeps its Simple weight of 0.4.
            lBuy.Scale.Order = DexiOrder.None;
            var lTree = new DexiWeightTree(lModel.Root);
            Assert.Equal(new[] { -1.0, -1.0 }, new[] { lTree.LocalWeight(lBuy, DexiWeightType.Simple), lTree.LocalWeight(Att(lModel, "MAINT.PRICE"), DexiWeightType.Simple) });
            Assert.Equal(0.4, lTree.LocalWeight(Att(lModel, "PRICE"), DexiWeightType.Simple), 6);
            // An attribute that is not in the tree is expected to throw IndexOutOfRangeException
            // rather than return -1.
            Assert.Throws<IndexOutOfRangeException>(() => lTree.LocalWeight(new DexiAttribute("OUTSIDE"), DexiWeightType.Simple));
        }
    }
}
