using System;
using DexiLibrary;
using Xunit;

namespace DexiLibrary.Tests
{
    public class QQEvaluationTests
    {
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
            var lModel = new DexiQQ2Model(MinFunction(2, 2));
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
