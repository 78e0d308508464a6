/*
 * Tests DexiModel evaluation on the car example and on small models built inside the tests,
 * including set, interval, undefined, continuous and linked inputs. Value reads one evaluated
 * value and renders it with text value names, so the asserts compare names such as "poor;great".
 * Other tests cover tree helpers, model statistics, making attribute IDs unique, and parsing scale
 * value strings and writing them back. Each test builds a fresh model, so a change made in one
 * test never reaches another.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using DexiExample;
using DexiLibrary;
using GarneBex;
using Xunit;
using static DexiLibraryTests.TestModel;
using static DexiExample.CarModel;

namespace DexiLibraryTests
{
    public class ModelEvaluationTests
    {
        private static string Value(DexiModel aModel, int aAlt, string aName)
        {
            var lAtt = Att(aModel, aName);
            // A set or interval value is rendered as its value names joined by ";".
            return new DexiScaleStrings(true, ValueStringType.Text, -1).ValueOnScaleString(aModel[aAlt, lAtt], lAtt.Scale);
        }

        [Fact]
        public void ExampleModelEvaluatesByItsRules()
        {
            var lModel = CarModel.Build();
            lModel.Evaluate();
            // Car1: BUY.PRICE medium, MAINT.PRICE low -> rule 23 gives PRICE low; with SAFETY high rule 33 gives exc.
            Assert.Equal("low", Value(lModel, 0, "PRICE"));
            Assert.Equal("exc", Value(lModel, 0, "CAR"));
            // Car2: high, low -> rule 13 gives medium; with SAFETY medium rule 22 gives acc.
            Assert.Equal("medium", Value(lModel, 1, "PRICE"));
            Assert.Equal("acc", Value(lModel, 1, "CAR"));
        }

        [Fact]
        public void UndefinedInputLeavesItsParentsUndefined()
        {
            // Only Car1 loses its MAINT.PRICE value; Car2 still evaluates to acc below, so an
            // undefined value spreads upward within one alternative but not to other alternatives.
            var lModel = CarModel.Build();
            ((DexiAlternative)lModel.Alternative(0))[Att(lModel, "MAINT.PRICE")] = new DexiUndefinedValue();
            lModel.Evaluate();
            Assert.False(DexiValue.MetaClass.Instance.ValueIsDefined(lModel[0, Att(lModel, "PRICE")]));
            Assert.False(DexiValue.MetaClass.Instance.ValueIsDefined(lModel[0, Att(lModel, "CAR")]));
            Assert.Equal("acc", Value(lModel, 1, "CAR"));
        }

        [Fact]
        public void SetAndIntervalInputsGiveEveryValueTheirMembersReach()
        {
            var lModel = new DexiModel("Jobs", "");
            var lJob = Add(lModel.Root, "JOB", "bad", "acc", "good");
            var lPay = Add(lJob, "PAY", "low", "medium", "high");
            var lWork = Add(lJob, "WORK", "poor", "fair", "great");
            var lInputs = new[] { Add(lPay, "SALARY", "low", "medium", "high"), Add(lPay, "COMMUTE", "long", "short"),
                Add(lWork, "INTEREST", "low", "high"), Add(lWork, "TEAM", "weak", "strong"), Add(lWork, "GROWTH", "no", "yes") };
            // Rule keys use one-based digits. PAY has 3 × 2 = 6 rules from SALARY and COMMUTE, and
            // WORK has 2 × 2 × 2 = 8 rules from INTEREST, TEAM and GROWTH.
            SetRules(lJob, "11:1 12:1 13:1 21:1 22:2 23:2 31:1 32:2 33:3");
            SetRules(lPay, "11:1 12:2 21:2 22:3 31:3 32:3");
            SetRules(lWork, "111:1 112:1 121:1 122:2 211:1 212:1 221:2 222:3");
            // Alternative 1: SALARY is medium..high and COMMUTE is short, so rules 22 and 32 both
            // give 3 and PAY is high. WORK is 222:3, great, and JOB is 33:3, good. Alternative 2:
            // TEAM is {weak, strong}, so rules 212:1 and 222:3 make WORK poor;great, and with PAY
            // high, rules 31:1 and 33:3 make JOB bad;good.
            var lValues = new DexiValue[][] {
                new DexiValue[] { new DexiIntInterval(1, 2), new DexiIntSingle(1), new DexiIntSingle(1), new DexiIntSingle(1), new DexiIntSingle(1) },
                new DexiValue[] { new DexiIntSingle(2), new DexiIntSingle(1), new DexiIntSingle(1), new DexiIntSet(new[] { 0, 1 }), new DexiIntSingle(1) } };
            foreach (var lAltValues in lValues)
            {
                var lAlt = new DexiAlternative("Job", "");
                for (int i = 0; i < lInputs.Length; i++)
                    lAlt[lInputs[i]] = lAltValues[i];
                lModel.AddAlternative(lAlt);
            }
            lModel.Evaluate();
            Assert.Equal(("high", "great", "good"), (Value(lModel, 0, "PAY"), Value(lModel, 0, "WORK"), Value(lModel, 0, "JOB")));
            // When every member of an interval reaches the same output, the result is a single
            // value, not a set.
            Assert.IsType<DexiIntSingle>(lModel[0, lPay]);
            Assert.Equal(("high", "poor;great", "bad;good"), (Value(lModel, 1, "PAY"), Value(lModel, 1, "WORK"), Value(lModel, 1, "JOB")));
        }

        [Fact]
        public void ContinuousInputIsDiscretizedByIntervals()
        {
            var lModel = new DexiModel("Levels", "");
            var lLevel = new DexiAttribute("LEVEL") { Scale = new DexiDiscreteScale(new[] { "low", "mid", "high" }) };
            var lAmount = new DexiAttribute("AMOUNT") { Scale = new DexiContinuousScale() };
            lModel.Root.AddInput(lLevel);
            lLevel.AddInput(lAmount);
            // The boundary 10 is associated down, so an amount of exactly 10 falls in the lower
            // interval. The boundary 20 is associated up, so an amount of exactly 20 falls in the
            // upper interval.
            var lFunct = new DexiDiscretizeFunction(lLevel);
            lFunct.AddInterval(new DexiIntSingle(0), true);
            lFunct.AddInterval(new DexiIntSingle(1), true, new DexiBound(10, DexiBoundAssociation.Down));
            lFunct.AddInterval(new DexiIntSingle(2), false, new DexiBound(20, DexiBoundAssociation.Up));
            lLevel.Funct = lFunct;
            foreach (var lAmountValue in new[] { 12.5, 10.0, 20.0 })
            {
                var lAlt = new DexiAlternative(lAmountValue.ToString(), "");
                lAlt[lAmount] = new DexiFltSingle(lAmountValue);
                lModel.AddAlternative(lAlt);
            }
            lModel.Evaluate();
            // The amounts 12.5, 10 and 20 give mid, low and high, which shows how the two
            // boundaries resolve.
            Assert.Equal(new[] { "mid", "low", "high" }, new[] { 0, 1, 2 }.Select(a => Value(lModel, a, "LEVEL")));
            var lDiscretize = JsonNode.Parse(new DexiJsonWriter().SaveModelToString(lModel))["model"][0]["function"]["discretize"];
            // Bound values are written as strings, together with the direction of their
            // association.
            Assert.Equal("[{\"value\":\"10\",\"associate\":\"down\"},{\"value\":\"20\",\"associate\":\"up\"}]", lDiscretize["bounds"].ToJsonString());
            Assert.Equal(new[] { "0", "1", "2" }, lDiscretize["intervals"].AsArray().Select(i => (string)i["value"]));
            Assert.False((bool)lDiscretize["intervals"][2]["entered"]);
        }

        [Fact]
        public void ValueOutsideTheScaleRaisesEvaluationError()
        {
            var lModel = CarModel.Build();
            ((DexiAlternative)lModel.Alternative(1))[Att(lModel, "SAFETY")] = new DexiIntSingle(3);
            // SAFETY is set to 3 on a three-value scale; the error message names the alternative
            // and CAR rather than SAFETY.
            var lError = Assert.Throws<EDexiEvaluationError>(() => lModel.Evaluate());
            Assert.Contains("\"Car2\" at attribute \"CAR\"", lError.Message);
        }

        [Fact]
        public void LinkedAttributeTakesTheValueOfItsLinkAndFunctionlessAggregateIsUndefined()
        {
            var lModel = CarModel.Build();
            var lSafety = Att(lModel, "SAFETY");
            var lCopy = new DexiAttribute("SAFETY copy") { Scale = lSafety.Scale, Link = lSafety };
            var lOther = new DexiAttribute("OTHER") { Scale = lSafety.Scale };
            lModel.Root.AddInput(lOther);
            lOther.AddInput(lCopy);
            // SAFETY copy has no function of its own but takes SAFETY's value through Link. OTHER
            // has no Funct, so it stays undefined.
            lModel.Evaluate();
            Assert.Equal("high", Value(lModel, 0, "SAFETY copy"));
            Assert.False(DexiValue.MetaClass.Instance.ValueIsDefined(lModel[0, lOther]));
        }

        [Fact]
        public void TreeStructureAndStatistics()
        {
            var lModel = CarModel.Build();
            var lMaint = Att(lModel, "MAINT.PRICE");
            Assert.Equal(new[] { "CAR", "PRICE", "BUY.PRICE", "MAINT.PRICE", "SAFETY" }, lModel.Root.CollectInputs().ConvertAll(a => a.Name));
            // These are the positions of each ancestor step: CAR is input 0 of the root, PRICE is
            // input 0 of CAR, and MAINT.PRICE is input 1 of PRICE.
            Assert.Equal(new[] { 0, 0, 1 }, lMaint.ParentIndices());
            Assert.Equal("| +-", lMaint.TreeIndent());
            Assert.Equal("+-", Att(lModel, "SAFETY").TreeIndent());
            Assert.Equal("/CAR/PRICE/MAINT.PRICE", lMaint.SecureParentPath());
            lMaint.Name = "MAINT/PRICE";
            // Once a name contains '/', SecureParentPath uses '|' as the separator for the whole
            // path.
            Assert.Equal("|CAR|PRICE|MAINT/PRICE", lMaint.SecureParentPath());
            // Each of CAR's inputs has three values, and Domain gives 2 for each of them.
            Assert.Equal(new[] { 2, 2 }, Att(lModel, "CAR").Domain());

            var lStat = lModel.Statistics();
            // CAR and PRICE are the two aggregate attributes, and each has a table with 9 rules,
            // so the 9.0 for Rules is not a total over both tables.
            Assert.Equal((3, 3, 2, 0, 5, 2), (lStat.Depth, lStat.BasicAttributes, lStat.AggregateAttributes, lStat.LinkedAttributes, lStat.DiscrScales, lStat.TabularFunctions));
            Assert.Equal((2.0, 9.0, 2), (lStat.Width, lStat.Rules, lStat.Alternatives));
        }

        [Fact]
        public void InputWithoutScaleAllowsNoDecisionTable()
        {
            var lAtt = new DexiAttribute("A") { Scale = new DexiDiscreteScale(new[] { "no", "yes" }) };
            lAtt.AddInput(new DexiAttribute("B"));
            // Input B has no scale, so the size of the input space is -1, and the tabular function
            // created below is left without an attribute.
            Assert.Equal(-1, lAtt.SpaceSize);
            Assert.Null(new DexiTabularFunction(lAtt).Attribute);
        }

        [Fact]
        public void AttributeIDsAreMadeUnique()
        {
            var lModel = CarModel.Build();
            // This makes two attributes named PRICE, and BUY.PRICE is given an explicit ID.
            Att(lModel, "SAFETY").Name = "PRICE";
            Att(lModel, "BUY.PRICE").ID = "kept";
            // With false, the explicit ID "kept" stays, and the second PRICE becomes PRICE_2. With
            // true, IDs are rebuilt from names, which brings BUY.PRICE back.
            lModel.MakeUniqueAttributeIDs(false);
            Assert.Equal(new[] { "CAR", "PRICE", "kept", "MAINT.PRICE", "PRICE_2" }, lModel.Root.CollectInputs().ConvertAll(a => a.ID));
            lModel.MakeUniqueAttributeIDs(true);
            Assert.Equal("BUY.PRICE", Att(lModel, "BUY.PRICE").ID);
        }

        [Theory]
        [InlineData(ValueStringType.Text, "medium", "medium")]
        [InlineData(ValueStringType.Text, "high:medium", "high:medium")]
        [InlineData(ValueStringType.Text, "*", "*")]
        [InlineData(ValueStringType.Text, "high;low", "high;low")]
        [InlineData(ValueStringType.Text, "high/0.5;low/0.25", "high/0.5;low/0.25")]
        [InlineData(ValueStringType.One, "3", "3")]
        [InlineData(ValueStringType.Zero, "?", "<undefined>")]
        public void ScaleValuesAreWrittenAsParsed(ValueStringType aType, string aText, string aWritten)
        {
            // Scale order is high, medium, low, so with the One format "3" is low. With the Zero
            // format, "?" parses to an undefined value, which is written as "<undefined>".
            var lScale = new DexiDiscreteScale(new[] { "high", "medium", "low" });
            var lStrings = new DexiScaleStrings(true, aType, -1);
            var lParsed = lStrings.TryParseScaleValue(aText, lScale);
            Assert.Null(lParsed.Error);
            Assert.Equal(aWritten, lStrings.ValueOnScaleString(lParsed.Value, lScale));
        }

        [Theory]
        [InlineData(ValueStringType.Text, "cheap", "Undefined discrete value \"cheap\"")]
        [InlineData(ValueStringType.One, "4", "out of bounds")]
        [InlineData(ValueStringType.Text, "high/x", "Float value expected")]
        public void MalformedScaleValuesGiveErrors(ValueStringType aType, string aText, string aError)
        {
            // "4" lies past the three one-based values, and "high/x" has no number after "/".
            // Parsing with a null scale fails for every input.
            var lParsed = new DexiScaleStrings(true, aType, -1).TryParseScaleValue(aText, new DexiDiscreteScale(new[] { "high", "medium", "low" }));
            Assert.Null(lParsed.Value);
            Assert.Contains(aError, lParsed.Error);
            Assert.Contains("Undefined scale context", new DexiScaleStrings(true, aType, -1).TryParseScaleValue(aText, null).Error);
        }
    }
}
