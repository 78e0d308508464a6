using System;
using DexiExample;
using DexiLibrary;
using GarneBex;
using Xunit;
using static DexiLibraryTests.TestModel;

namespace DexiLibraryTests
{
    public class ModelEvaluationTests
    {
        private static string Value(DexiModel aModel, int aAlt, string aName)
        {
            var lAtt = Att(aModel, aName);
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

        [Theory]
        [InlineData("undefined")]
        [InlineData("set")]
        public void InputNotASingleValueLeavesItsParentsUndefined(string aKind)
        {
            var lModel = CarModel.Build();
            var lAlt = (DexiAlternative)lModel.Alternative(0);
            lAlt[Att(lModel, "MAINT.PRICE")] = aKind == "set" ? new DexiIntSet(new[] { 0, 2 }) : new DexiUndefinedValue();
            lModel.Evaluate();
            Assert.False(DexiValue.MetaClass.Instance.ValueIsDefined(lModel[0, Att(lModel, "PRICE")]));
            Assert.False(DexiValue.MetaClass.Instance.ValueIsDefined(lModel[0, Att(lModel, "CAR")]));
            Assert.Equal("acc", Value(lModel, 1, "CAR"));
        }

        [Fact]
        public void ValueOutsideTheScaleRaisesEvaluationError()
        {
            var lModel = CarModel.Build();
            ((DexiAlternative)lModel.Alternative(1))[Att(lModel, "SAFETY")] = new DexiIntSingle(3);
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
            Assert.Equal(new[] { 0, 0, 1 }, lMaint.ParentIndices());
            Assert.Equal("| +-", lMaint.TreeIndent());
            Assert.Equal("+-", Att(lModel, "SAFETY").TreeIndent());
            Assert.Equal("/CAR/PRICE/MAINT.PRICE", lMaint.SecureParentPath());
            lMaint.Name = "MAINT/PRICE";
            Assert.Equal("|CAR|PRICE|MAINT/PRICE", lMaint.SecureParentPath());
            Assert.Equal(new[] { 2, 2 }, Att(lModel, "CAR").Domain());

            var lStat = lModel.Statistics();
            Assert.Equal((3, 3, 2, 0, 5, 2), (lStat.Depth, lStat.BasicAttributes, lStat.AggregateAttributes, lStat.LinkedAttributes, lStat.DiscrScales, lStat.TabularFunctions));
            Assert.Equal((2.0, 9.0, 2), (lStat.Width, lStat.Rules, lStat.Alternatives));
        }

        [Fact]
        public void InputWithoutScaleAllowsNoDecisionTable()
        {
            var lAtt = new DexiAttribute("A") { Scale = new DexiDiscreteScale(new[] { "no", "yes" }) };
            lAtt.AddInput(new DexiAttribute("B"));
            Assert.Equal(-1, lAtt.SpaceSize);
            Assert.Null(new DexiTabularFunction(lAtt).Attribute);
        }

        [Fact]
        public void AttributeIDsAreMadeUnique()
        {
            var lModel = CarModel.Build();
            Att(lModel, "SAFETY").Name = "PRICE";
            Att(lModel, "BUY.PRICE").ID = "kept";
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
            var lParsed = new DexiScaleStrings(true, aType, -1).TryParseScaleValue(aText, new DexiDiscreteScale(new[] { "high", "medium", "low" }));
            Assert.Null(lParsed.Value);
            Assert.Contains(aError, lParsed.Error);
            Assert.Contains("Undefined scale context", new DexiScaleStrings(true, aType, -1).TryParseScaleValue(aText, null).Error);
        }
    }
}
