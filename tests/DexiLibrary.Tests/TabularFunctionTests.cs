/*
 * Checks the tabular decision function on small generated attributes. Table builds an output Y
 * over inputs X0, X1 and so on, each with scales of values "v0", "v1" and so on, and sets its
 * rules from a rule string. In these strings, argument digits and values are 1-based, while the
 * arguments passed to Evaluate and the values it returns are 0-based. The tests cover: rule
 * strings and tab-separated loading; consistency and revision; actual monotonicity; status
 * reports; symmetry; weights; gain measures; complex rules; marginals and projections; and
 * out-of-range arguments.
 */
using System.Collections.Generic;
using System.Linq;
using DexiLibrary;
using Xunit;

namespace DexiLibrary.Tests
{
    public class TabularFunctionTests
    {
        // y = min(2, a + b) on two three-valued arguments: monotone and symmetric.
        const string MinSum = "11:1 12:2 13:3 21:2 22:3 23:3 31:3 32:3 33:3";
        // y = a: b has no effect.
        const string FirstArg = "11:1 12:1 13:1 21:2 22:2 23:2 31:3 32:3 33:3";

        static DexiDiscreteScale Scale(int aCount)
        {
            return new DexiDiscreteScale(Enumerable.Range(0, aCount).Select(i => "v" + i).ToArray());
        }

        /// <summary>Function of Y on inputs with the given scale sizes, set from a rule string.</summary>
        static DexiTabularFunction Table(string aRules, int aOut = 3, params int[] aInputs)
        {
            var y = new DexiAttribute("Y") { Scale = Scale(aOut) };
            // Each input is named from InpCount before it is added, giving X0 and then X1.
            foreach (var n in (aInputs.Length == 0) ? new[] { 3, 3 } : aInputs)
                y.AddInput(new DexiAttribute("X" + y.InpCount) { Scale = Scale(n) });
            var f = new DexiTabularFunction(y);
            y.Funct = f;
            if (aRules != null)
                Assert.Equal(0, f.SetAsRuleString(aRules));
            return f;
        }

        [Fact]
        public void RuleStringsGoInAndOut()
        {
            var f = Table(MinSum.Replace("22:3", "22:-").Replace("33:3", "33?23"));
            Assert.Equal(MinSum.Replace("22:3", "22:-").Replace("33:3", "33?23"), f.AsRuleString);
            // Rule indices run over X0 first with X1 fastest, so index 4 is "22", made undefined
            // by "-", and index 8 is "33", which "?" leaves not entered with the range 2..3.
            Assert.False(f.get_RuleDefined(4));
            Assert.False(f.get_RuleEntered(8));
            Assert.Equal(1, f.Evaluate(new[] { 1, 0 }).AsInteger);
            // Each defined rule counts in every class it may give. Class 1 gets "11"; class 2 gets
            // "12", "21" and the range rule "33"; class 3 gets "13", "23", "31", "32" and "33".
            // Undefined "22" counts nowhere, giving 1, 3 and 5.
            Assert.Equal("1,3,5", f.FunctClassDistr);

            var lines = new List<string> { "Entered\tX0\tX1\tY", "+\tv0\tv0\tv2", "\tv2\tv2\tv2", "+\tv1\tv0\tv1" };
            // The first column marks entered rules with "+". Rule 11 changes to v2, and rule 33
            // narrows from its range to v2 but stays not entered. Rule 21 already holds v1. That
            // is three rows loaded and two changed.
            f.LoadFromStringList(lines, new DexiSettings(), out int loaded, out int changed);
            Assert.Equal(3, loaded);
            Assert.Equal(2, changed);
            Assert.Equal(2, f.Evaluate(new[] { 0, 0 }).AsInteger);
            Assert.Equal(1, f.Evaluate(new[] { 1, 0 }).AsInteger);
            Assert.False(f.get_RuleEntered(8));
        }

        [Fact]
        public void ConsistencyFindsAndNarrows()
        {
            var f = Table(MinSum);
            Assert.True(f.IsConsistent());
            f.SetAsRuleString(MinSum.Replace("11:1", "11:3"));
            Assert.False(f.IsConsistent());
            // With "11" raised to 3, rule 0 gives more than rules 1 ("12") and 3 ("21"), which are
            // at least as high in every argument yet give 2. Together those three rules make up
            // the count of 3.
            Assert.Equal(new[] { 1, 3 }, f.RuleInconsistentWith(0));
            Assert.Equal(3, f.CountInconsistentRules());

            // Entered corners bound every rule between them.
            f = Table("11:2 33:2");
            f.ReviseFunction();
            Assert.Equal("11:2 12?2 13?2 21?2 22?2 23?2 31?2 32?2 33:2", f.AsRuleString);
            // A descending output scale reverses what consistent means.
            f = Table(MinSum);
            f.Attribute.Scale.Order = DexiOrder.Descending;
            Assert.False(f.IsConsistent());
        }

        [Fact]
        public void MonotonicityFollowsActualOrder()
        {
            // Rows for X0 = v0, v1, v2 give 3, 2, 1, so Y falls as X0 rises. X1 never changes the
            // output.
            var f = Table(FirstArg.Replace("11:1 12:1 13:1", "11:3 12:3 13:3").Replace("31:3 32:3 33:3", "31:1 32:1 33:1"));
            Assert.Equal(ActualScaleOrder.Descending, f.ArgActualOrder(0));
            Assert.Equal(ActualScaleOrder.Constant, f.ArgActualOrder(1));
            Assert.True(f.IsActuallyMonotone());

            // Here X0's rows give 1, 3, 1, rising and then falling, so X0 has no actual order and
            // the function is not monotone.
            f = Table(FirstArg.Replace("21:2 22:2 23:2", "21:3 22:3 23:3").Replace("31:3 32:3 33:3", "31:1 32:1 33:1"));
            Assert.Equal(ActualScaleOrder.None, f.ArgActualOrder(0));
            Assert.False(f.IsActuallyMonotone());
        }

        [Fact]
        public void StatusReportNamesTheShortcomings()
        {
            Assert.Empty(Table(MinSum).FunctionStatusReport());
            // "12:23" is the one rule with a range, and the determined share matches 8.5 of 9
            // rules. No rule gives 1 any more, so v0 is unmapped. X0's rows for v1 and v2 both
            // give 3, 3, 3.
            var f = Table(MinSum.Replace("11:1", "11:3").Replace("12:2", "12:23").Replace("21:2", "21:3"));
            f.Attribute[1].Scale.Order = DexiOrder.Descending;
            Assert.Equal(new[] {
                "Function is not fully determined: 94.44%",
                "Function does not map to value(s): v0",
                "Function has 2 inconsistent rule(s)",
                "Function space uses 1 descending scales; scale reversal is advised",
                "Attribute \"X0\": values 'v1' and 'v2' equally affect function value" }, f.FunctionStatusReport());
            // only rules that differ in the argument alone tell whether it affects the value
            f = Table(FirstArg);
            Assert.Equal(new[] { "Attribute X1 does not influence function value" }, f.FunctionStatusReport());
            // For X1, values v0 and v1 give the same output in every row. For X0 they give 1 and
            // 2.
            Assert.True(f.ArgValuePairEqual(1, 0, 1));
            Assert.False(f.ArgValuePairEqual(0, 0, 1));
        }

        [Fact]
        public void SymmetricityAndItsStatus()
        {
            var f = Table(MinSum);
            Assert.True(f.IsSymmetric());
            Assert.Equal(1.0, f.ArgSymmetricity(0));

            f = Table(FirstArg.Replace("23:2", "23?13"));
            Assert.False(f.ArgIsSymmetricWith(0, 1));
            var status = f.SymmetricityStatus(0, 1);
            Assert.True(status.ArgsCompatible);
            // Rule 1 ("12", giving v0) and its mirror rule 3 ("21", giving v1) differ.
            Assert.Contains(status.Asymmetric, p => (p.I1 == 1) && (p.I2 == 3));
            // Rule 32 (value 2) mirrors the not entered 23 (1..2), so it can be enforced there.
            Assert.Equal("7-5", string.Join(" ", status.CanEnforce.Select(p => p.I1 + "-" + p.I2)));

            // The inputs have 3 and 2 values, so they cannot be compared for symmetry and no
            // asymmetric pairs are listed.
            f = Table(null, 3, 3, 2);
            status = f.SymmetricityStatus(0, 1);
            Assert.False(status.ArgsCompatible);
            Assert.Null(status.Asymmetric);
        }

        [Fact]
        public void ActualAndKNWeights()
        {
            // y = a + b on a five-valued output is exactly linear.
            var f = Table("11:1 12:2 13:3 21:2 22:3 23:4 31:3 32:4 33:5", 5);
            f.CalcActualWeights(true);
            Assert.Equal(new[] { 50.0, 50.0 }, f.ActualWeights.Select(w => System.Math.Round(w, 6)));
            Assert.Equal(1.0, f.WeightFactors[0], 6);
            Assert.Equal(0.0, f.WeightFactors[2], 6);
            // Rule 8, with both arguments at v2, fits the linear form as 2 + 2 = 4 on the 0-based
            // output.
            f.CalcWeightKN(true);
            Assert.Equal(1, f.KNState);
            Assert.Equal(4.0, f.WeightedRequired(8), 6);

            // With weights on, revision fills the rules not entered from the fitted K and N.
            f = Table("11:1 13:3 31:3 33:5", 5);
            f.UseWeights = true;
            f.ReviseFunction();
            // Only the corners are entered. Revising fills the middle rule (v1, v1) with 1 + 1 = 2
            // and (v1, v0) with 1 + 0 = 1.
            Assert.Equal(2, f.Evaluate(new[] { 1, 1 }).AsInteger);
            Assert.Equal(1, f.Evaluate(new[] { 1, 0 }).AsInteger);
        }

        [Fact]
        public void GainsAndChiSquare()
        {
            var f = Table(FirstArg);
            var log3 = System.Math.Log2(3);
            // In FirstArg, X0 alone decides among three equally frequent classes, so its gain is
            // the full entropy log2(3) and its gain ratio is 1. The Gini gain is 1 − 3 × (1/3)² =
            // 2/3. Chi-square is 9 rules × (3 − 1) = 18, while X1 scores 0 on every measure.
            Assert.Equal(log3, f.InformationGain(true)[0], 6);
            Assert.Equal(0.0, f.InformationGain(true)[1], 6);
            Assert.Equal(new[] { 1.0, 0.0 }, f.GainRatio(true).Select(g => System.Math.Round(g, 6)));
            Assert.Equal(2.0 / 3, f.GiniGain(true)[0], 6);
            Assert.Equal(new[] { 18.0, 0.0 }, f.ChiSquare(true).Select(g => System.Math.Round(g, 6)));
            // An output value that no rule gives adds nothing.
            Assert.Equal(new[] { 18.0, 0.0 }, Table(FirstArg, 4).ChiSquare(true).Select(g => System.Math.Round(g, 6)));
        }

        [Fact]
        public void ComplexRulesCoverAClass()
        {
            var f = Table(MinSum);
            var rules = f.ComplexRules(2, true);
            // For class 2 (0-based), the lowest and highest argument values are listed. "02-22"
            // covers X0 in 0..2 with X1 = 2, which is every rule where a + b reaches 2.
            Assert.Equal(new[] { "02-22", "11-22", "20-22" }, rules.Select(r => string.Concat(r.Low) + "-" + string.Concat(r.High)));

#pragma warning disable CS0612
            var texts = new List<string>();
            f.ComplexRules(2, texts, new DexiSettings());
#pragma warning restore CS0612
            // The text form writes the low values and then the high values, 1-based: "1333" is
            // lows (1, 3) and highs (3, 3), the same as "02-22".
            Assert.Equal(new[] { "1333", "2233", "3133" }, texts.OrderBy(t => t));
        }

        [Fact]
        public void MarginalsAndProjections()
        {
            var f = Table(MinSum);
            // For X0 = v1, min(2, 1 + b) over b = 0..2 gives 1, 2, 2 with a mean of 5/3. With
            // true, the means are divided by the largest output, 2.
            Assert.Equal(new[] { 1.0, 1.666667, 2.0 }, f.Marginals()[0].Select(m => System.Math.Round(m, 6)));
            Assert.Equal(new[] { 0.5, 0.833333, 1.0 }, f.Marginals(true)[1].Select(m => System.Math.Round(m, 6)));
            // Fixing X1 at v1 selects rules 1, 4 and 7. With both arguments free, Projection1
            // returns null, while Projection2 maps [a][b] to the rule index a × 3 + b.
            Assert.Equal(new[] { 1, 4, 7 }, f.Projection1(new[] { -1, 1 }));
            Assert.Null(f.Projection1(new[] { -1, -1 }));
            Assert.Equal(new[] { 5, 6 }, new[] { f.Projection2(new[] { -1, -1 })[1][2], f.Projection2(new[] { -1, -1 })[2][0] });
        }

        [Fact]
        public void WrongRuleStringsAreCounted()
        {
            var f = Table(null);
            // Five entries are rejected: the non-digit "1x", "44" with values out of range, "12:9"
            // with an output out of range, "13" with no value, and "21!2" with an unknown
            // separator. Only "11" is entered.
            Assert.Equal(5, f.SetAsRuleString("11:1 1x:2 44:1 12:9 13 21!2"));
            Assert.Equal("11:1 12?* 13?*", f.AsRuleString.Substring(0, 14));
            Assert.Equal(1, f.EntCount);
        }

        [Fact]
        public void SpaceOverTheLimitGetsNoTable()
        {
            var y = new DexiAttribute("Y") { Scale = Scale(2) };
            for (int i = 0; i < 4; i++)
                y.AddInput(new DexiAttribute("X" + i) { Scale = Scale(8) });
            // Four eight-valued inputs would need 8⁴ = 4096 rules. The constructor then builds no
            // table, leaving Attribute null and Count 0.
            Assert.False(DexiTabularFunction.CanCreateOn(y));
            var f = new DexiTabularFunction(y);
            Assert.Null(f.Attribute);
            Assert.Equal(0, f.Count);
        }

        [Fact]
        public void ArgumentsOutOfRange()
        {
            var f = Table(MinSum);
            // Value 3 is outside a three-valued scale, and a single argument is too few for two
            // inputs, so Evaluate returns null for both. IndexOfRule returns -1 for a negative
            // value or the 1-based digit 4, and index 9 lies past the last rule, 8.
            Assert.Null(f.Evaluate(new[] { 3, 0 }));
            Assert.Null(f.Evaluate(new[] { 0 }));
            Assert.Equal(-1, f.IndexOfRule(new[] { -1, 0 }));
            Assert.Equal(-1, f.IndexOfRule("14"));
            Assert.False(f.get_RuleDefined(9));
        }
    }
}
