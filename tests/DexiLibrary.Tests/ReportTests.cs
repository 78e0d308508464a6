/*
 * Checks the text of each model report kind on the car example model. Params builds and evaluates
 * a fresh model and wraps it in report parameters, so changes in one test do not reach another.
 * Text makes the report under the invariant culture, formats it and reads back the saved lines.
 * Tests change the parameters before a report is made: root, columns, selected attributes and
 * alternatives, maximum columns, and which parts appear. They then compare either whole reports or
 * chosen lines.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DexiExample;
using DexiLibrary;
using GarneBex;
using Xunit;

namespace DexiLibraryTests
{
    public class ReportTests
    {
        /// <summary>
        /// Makes the report, lays it out with RptTextFormatter, saves it and reads the file back.
        /// </summary>
        private static List<string> Text(DexiReport aReport)
        {
            // Only MakeReport runs under the invariant culture, so numbers such as "2.00" and
            // "100.00%" use a dot. The finally block restores the caller's culture even if making
            // the report throws.
            var lCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; // numbers as in the expected text
            try { aReport.MakeReport(); }
            finally { CultureInfo.CurrentCulture = lCulture; }
            return TestModel.SavedLines(new RptTextFormatter(aReport.Report));
        }

        private static DexiReportParameters Params()
        {
            var lModel = CarModel.Build();
            // The model is evaluated first, so that the evaluation reports have values for Car1
            // and Car2.
            lModel.Evaluate();
            return new DexiReportParameters(lModel);
        }

        private static DexiAttribute Att(DexiReportParameters aParams, string aName)
        {
            return TestModel.Att(aParams.Model, aName);
        }

        [Fact]
        public void ModelAndStatisticsReportsWriteNameDescriptionAndCounts()
        {
            var p = Params();
            Assert.Equal(new[] { "Model description", "", "Model name: Car", "Description: Evaluation of cars" },
                Text(new DexiModelReport(p)));
            // Each nesting level is indented by three non-breaking spaces, so lines under a
            // sub-item, like Min and Max under Average width, carry two sets.
            string i = "\xA0\xA0\xA0";
            // CAR has two inputs, PRICE and SAFETY, and PRICE has two, giving an average width of
            // 2.00. Both tabular functions have 3 × 3 = 9 rules, so their average, minimum and
            // maximum size are 9.
            Assert.Equal(new[] {
                "Model statistics",
                "",
                "Model dimensions",
                i + "Depth              3",
                i + "Average width   2.00",
                i + i + "Min             2",
                i + i + "Max             2",
                "Attributes            5",
                i + "Basic              3",
                i + "Aggregate          2",
                "Scales                5",
                i + "Discrete           5",
                "Functions             2",
                i + "Tabular            2",
                i + i + "Average size 9.00",
                i + i + i + "Min          9",
                i + i + i + "Max          9",
                "Alternatives          2" }, Text(new DexiStatisticsReport(p)));
        }

        [Fact]
        public void AttributeReportsWriteScalesAndDecisionTables()
        {
            var p = Params();
            Att(p, "PRICE").Description = "Price of the car";
            var lText = Text(new DexiAttributeReport(p));
            Assert.Equal("Attribute information", lText[0]);
            // The next 17 lines run from PRICE's heading to BUY.PRICE's scale. The bracketed
            // counts give the rules per output class: PRICE has 3 each of high, medium and low.
            // The 9 table rows take the first argument's values in order, with the second argument
            // varying fastest.
            int lPrice = lText.IndexOf("Attribute: PRICE");
            Assert.Equal(new[] {
                "Attribute: PRICE",
                "Description: Price of the car",
                "Scale: high; medium; low",
                "Function: Rules: 9/9 (100.00%), determined: 100.00% [3,3,3]",
                "BUY.PRICE_MAINT.PRICE_PRICE_",
                "high      high        high",
                "high      medium      high",
                "high      low         medium",
                "medium    high        high",
                "medium    medium      medium",
                "medium    low         low",
                "low       high        medium",
                "low       medium      low",
                "low       low         low",
                "",
                "Attribute: BUY.PRICE",
                "Scale: high; medium; low" }, lText.GetRange(lPrice, 17));

            // only functions, from PRICE down, as complex rules: the title names the one part
            p.Root = Att(p, "PRICE");
            // Without descriptions and scales, only the function lines remain. Complex rules merge
            // neighbouring values into ranges such as "high:medium", so PRICE's 9 rules shrink to
            // 7 rows. The basic inputs below PRICE have no function and show only their heading.
            p.AttDescription = p.AttScale = false;
            p.Funct = DexiReportFunct.ComplexRules;
            Assert.Equal(new[] {
                "Function summary",
                "",
                "Attribute: PRICE",
                "Function: Rules: 9/9 (100.00%), determined: 100.00% [3,3,3]",
                "BUY.PRICE___MAINT.PRICE_PRICE_",
                "high        high:medium high",
                "high:medium high        high",
                "high        low         medium",
                "medium      medium      medium",
                "low         high        medium",
                "medium:low  low         low",
                "low         medium:low  low",
                "",
                "Attribute: BUY.PRICE",
                "Attribute: MAINT.PRICE" }, Text(new DexiSingleFunctionReport(p)));
        }

        [Fact]
        public void TreeReportsWriteTheTreeAndEachAlternativesValues()
        {
            var p = Params();
            Att(p, "SAFETY").Description = "Safety";
            // Negative column codes pick attribute properties: -1 description, -2 scale and -3
            // function, matching the header of the tree report below.
            p.Columns = new[] { -1, -2, -3 };
            Assert.Equal(new[] {
                "Attribute tree",
                "",
                "Attribute_______Description_Scale_________________Function___________________________________________",
                "CAR                         unacc; acc; good; exc Rules: 9/9 (100.00%), determined: 100.00% [4,2,2,1]",
                "+-PRICE                     high; medium; low     Rules: 9/9 (100.00%), determined: 100.00% [3,3,3]",
                "| +-BUY.PRICE               high; medium; low",
                "| +-MAINT.PRICE             high; medium; low",
                "+-SAFETY        Safety      small; medium; high" }, Text(new DexiTreeAttributeReport(p)));
            Assert.Equal(new[] {
                "Evaluation results",
                "",
                "Attribute_______Car1___Car2__",
                "CAR             exc    acc",
                "+-PRICE         low    medium",
                "| +-BUY.PRICE   medium high",
                "| +-MAINT.PRICE low    low",
                "+-SAFETY        high   medium" }, Text(new DexiTreeEvaluationReport(p)));
            // The alternatives report lists only the basic attributes, without the tree prefixes.
            Assert.Equal(new[] {
                "Alternatives",
                "",
                "Attribute___Car1___Car2__",
                "BUY.PRICE   medium high",
                "MAINT.PRICE low    low",
                "SAFETY      high   medium" }, Text(new DexiTreeAlternativesReport(p)));
        }

        [Fact]
        public void TabEvaluationReportWritesARowPerAlternative()
        {
            var p = Params();
            // Car3 is added after evaluation and has no values, so each of its attribute cells
            // shows "<undefined>", while "not rated" fills the description column.
            p.Model.AddAlternative(new DexiAlternative("Car3", "not rated"));
            Assert.Equal(new[] {
                "Evaluation table",
                "",
                "Alternative_Description_CAR_________PRICE_______BUY.PRICE___MAINT.PRICE_SAFETY_____",
                "Car1                    exc         low         medium      low         high",
                "Car2                    acc         medium      high        low         medium",
                "Car3        not rated   <undefined> <undefined> <undefined> <undefined> <undefined>" },
                Text(new DexiTabEvaluationReport(p)));
        }

        [Fact]
        public void OnlySelectedAttributesAreReported()
        {
            var p = Params();
            // PRICE's own row disappears, but its input BUY.PRICE keeps its "| +-" prefix.
            // GetRange(3, 2) takes the two rows after the title, blank line and header.
            p.SelectedAttributes.Remove(Att(p, "PRICE"));
            // Turning off the alternative description drops the Description column from the tab
            // report's header.
            p.AltDescription = false;
            Assert.Equal(new[] { "CAR             exc    acc", "| +-BUY.PRICE   medium high" },
                Text(new DexiTreeEvaluationReport(p)).GetRange(3, 2));
            Assert.Equal("Alternative_CAR_BUY.PRICE_MAINT.PRICE_SAFETY", Text(new DexiTabEvaluationReport(p))[2]);
            var lText = Text(new DexiAttributeReport(p));
            Assert.DoesNotContain("Attribute: PRICE", lText);
            Assert.Contains("Attribute: BUY.PRICE", lText);
        }

        [Fact]
        public void ColumnsBreakIntoTablesOfMaxColumns()
        {
            var p = Params();
            // With one alternative column per table, the two cars are reported in two tables, each
            // with its own title and header.
            p.MaxColumns = 1;
            var lText = Text(new DexiTreeEvaluationReport(p));
            Assert.Equal(2, lText.Count(l => l == "Evaluation results"));
            Assert.Equal(new[] { "Attribute_______Car1__", "Attribute_______Car2__" },
                lText.Where(l => l.StartsWith("Attribute_")));
        }

        [Fact]
        public void ReportsWithoutAlternativesLeaveOutAlternativeColumns()
        {
            // The model has only a root and one basic input and no alternatives, so both
            // evaluation reports produce no lines at all.
            var lModel = new DexiModel("Empty");
            var lAtt = new DexiAttribute("A");
            lAtt.Scale = new DexiDiscreteScale(new[] { "no", "yes" });
            lModel.Root.AddInput(lAtt);
            var p = new DexiReportParameters(lModel);
            Assert.Empty(Text(new DexiTreeEvaluationReport(p)));
            Assert.Empty(Text(new DexiTabEvaluationReport(p)));
            // Column 0 would be an alternative; with none in the model, only the Scale column is
            // written.
            p.Columns = new[] { -2, 0 };
            Assert.Equal(new[] { "Scales", "", "Attribute_Scale__", "A         no; yes" }, Text(new DexiTreeReport(p)));

            // deselected alternatives are not reported either
            p = Params();
            // With the first alternative deselected, only Car2 gets a column.
            p.Model.set_Selected(0, false);
            Assert.Equal("Attribute_______Car2__", Text(new DexiTreeEvaluationReport(p))[2]);
        }
    }
}
