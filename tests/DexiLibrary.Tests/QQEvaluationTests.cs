using System;
using DexiExample;
using DexiLibrary;
using GarneBex;
using Xunit;
using static DexiLibraryTests.TestModel;

namespace DexiLibraryTests
{
    public class QQEvaluationTests
    {
        [Fact]
        public void ExampleAlternativesGetValuesWithOffsetsOrderedByInputs()
        {
            var lModel = CarModel.Build();
            // Car3 is Car1 with a better BUY.PRICE: the same PRICE (low) and CAR (exc) classes.
            var lCar3 = ((DexiAlternative)lModel.Alternative(0)).Copy();
            lCar3[Att(lModel, "BUY.PRICE")] = new DexiIntSingle(2);
            lModel.AddAlternative(lCar3);
            lModel.Evaluate();
            var lOffAlts = lModel.OffAlternatives;
            // PRICE low holds rules 23 < 33 > 32: levels -1/6 and +1/6; medium holds incomparable
            // rules at 0. CAR exc is rule 33 alone, at 0 with gap 1/2, so it takes half of PRICE's offset.
            double[][] lExpected = { new[] { 2 - 1.0 / 6, 1, 2 + 1.0 / 6 }, new[] { 3 - 1.0 / 12, 1, 3 + 1.0 / 12 } };
            string[] lNames = { "PRICE", "CAR" };
            for (int a = 0; a < lNames.Length; a++)
                for (int i = 0; i < lModel.AltCount; i++)
                {
                    var lAtt = Att(lModel, lNames[a]);
                    IntOffset[] lOffsets = lOffAlts[i].AsIntOffsets(lAtt);
                    Assert.Single(lOffsets);
                    Assert.Equal(lModel[i, lAtt].AsInteger, lOffsets[0].Int);
                    Assert.InRange(lOffsets[0].Off, -0.4999, 0.4999);
                    Assert.Equal(lExpected[a][i], lOffsets[0].Int + lOffsets[0].Off, 6);
                }
        }

        [Fact]
        public void SetInputsCombineByClassAndUndefinedInputsGiveNoOffsets()
        {
            var lModel = CarModel.Build();
            var lCar1 = (DexiAlternative)lModel.Alternative(0);
            var lCar2 = (DexiAlternative)lModel.Alternative(1);
            // BUY.PRICE low with any MAINT.PRICE: rule 31 gives medium (at 0), rules 32 and 33 give low
            // at -1/6 and +1/6, whose mean is 0.
            lCar1[Att(lModel, "BUY.PRICE")] = new DexiIntSingle(2);
            lCar1[Att(lModel, "MAINT.PRICE")] = new DexiIntSet(new[] { 0, 1, 2 });
            lCar2[Att(lModel, "SAFETY")] = new DexiUndefinedValue();
            var lOffAlts = lModel.EvaluateWithOffsets(new[] { 0, 1 });
            IntOffset[] lOffsets = lOffAlts[0].AsIntOffsets(Att(lModel, "PRICE"));
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(lOffsets, o => o.Int));
            Assert.All(lOffsets, o => Assert.Equal(0.0, o.Off, 6));
            Assert.Empty(lOffAlts[1].AsIntOffsets(Att(lModel, "CAR")));
        }

        [Fact]
        public void QQEvaluationReportWritesValuesWithOffsets()
        {
            var lModel = CarModel.Build();
            lModel.Evaluate();
            var lReport = new DexiTreeQQEvaluationReport(new DexiReportParameters(lModel));
            lReport.MakeReport();
            // Car1's PRICE low is rule 23 at -1/6, and CAR exc takes half of it.
            string[] lExpected = {
                "Qualitative-Quantitative evaluation results",
                "",
                "Attribute_______Car1________Car2_______",
                "CAR             exc-0.08    acc+0.00",
                "+-PRICE         low-0.17    medium+0.00",
                "| +-BUY.PRICE   medium+0.00 high+0.00",
                "| +-MAINT.PRICE low+0.00    low+0.00",
                "+-SAFETY        high+0.00   medium+0.00" };
            Assert.Equal(lExpected, SavedLines(new RptTextFormatter(lReport.Report)).ConvertAll(l => l.TrimEnd()));
        }

        // An aggregate attribute on aArgs inputs of two values each, with an output scale of
        // aOutValues values and a tabular function giving min(args) (bounded by the output scale).
        private static DexiTabularFunction MinFunction(int aArgs, int aOutValues)
        {
            var lAtt = new DexiAttribute("agg");
            lAtt.Scale = new DexiDiscreteScale(new[] { "low", "high", "top" }[..aOutValues]);
            for (int i = 0; i < aArgs; i++)
                lAtt.AddInput(new DexiAttribute("in" + i) { Scale = new DexiDiscreteScale(new[] { "low", "high" }) });
            var lFunct = new DexiTabularFunction(lAtt);
            lAtt.Funct = lFunct;
            for (int r = 0; r < lFunct.Count; r++)
                lFunct.set_RuleVal(r, Math.Min(aOutValues - 1, GarneBex.Values.MinValue(lFunct.get_ArgValues(r))));
            return lFunct;
        }

        [Fact]
        public void QQ2ModelEvaluatesIntegerAndRealArguments()
        {
            // Class 0 holds (0,0) < (0,1), (1,0): levels -1/6 and +1/6, gaps 1/3; (1,1) alone is class 1.
            DexiQModel lModel = new DexiQQ2Model(MinFunction(2, 2));
            const double lSixth = 1.0 / 6;
            Assert.Equal(-lSixth, lModel.Evaluate(new[] { 0, 0 }, 0), 6);
            double[] lValues = lModel.Evaluate(new[] { 0, 1 });
            Assert.Equal(lSixth, lValues[0], 6);
            Assert.True(double.IsNaN(lValues[1]));
            Assert.Equal(1.0, lModel.Evaluate(new[] { 1, 1 })[1], 6);
            // Real arguments split into value and offset; each ordered argument moves the result by
            // 2 * offset * gap / 2.
            Assert.Equal(-lSixth + 0.25 / 3, lModel.Evaluate(new[] { 0.25, 0.0 }, 0), 6);
            lValues = lModel.Evaluate(new[] { 1.2, 0.9 });
            Assert.True(double.IsNaN(lValues[0]));
            Assert.Equal(1.0 + 0.2 * 0.5 - 0.1 * 0.5, lValues[1], 6);
        }

        [Fact]
        public void QQ2ModelNeedsArgumentsAndTwoOutputValues()
        {
            var lError = Assert.Throws<EDexiEvaluationError>(() => new DexiQQ2Model(MinFunction(2, 1)));
            Assert.Equal(DexiString.SDexiQQOutValues, lError.Message);
            lError = Assert.Throws<EDexiEvaluationError>(() => new DexiQQ2Model(MinFunction(0, 2)));
            Assert.Equal(DexiString.SDexiQQArgs, lError.Message);
        }
    }
}
