/*
 * Checks the JSON that DexiJsonWriter produces for the car example by parsing it back with
 * System.Text.Json and inspecting the nodes. EvaluatedCars builds and evaluates the model, so
 * alternatives carry computed CAR and PRICE values. Save writes the model to a string and parses
 * it, and Names picks the "name" field of each array element. The tests cover the header fields,
 * the flat and recursive layouts, filtering by attribute type, inputs written as IDs, optional
 * time stamps and the formats used for distributions.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DexiExample;
using DexiLibrary;
using Xunit;

namespace DexiLibraryTests
{
    public class JsonWriterTests
    {
        private static DexiModel EvaluatedCars()
        {
            var lModel = CarModel.Build();
            // Without this step the aggregate attributes of each alternative would have no values
            // to write.
            lModel.Evaluate();
            return lModel;
        }

        private static JsonNode Save(DexiModel aModel, DexiJsonSettings aSettings)
        {
            return JsonNode.Parse(new DexiJsonWriter(aSettings).SaveModelToString(aModel));
        }

        private static string[] Names(JsonNode aArray)
        {
            return aArray.AsArray().Select(n => (string)n["name"]).ToArray();
        }

        [Fact]
        public void ExampleModelSavesAsJsonDocument()
        {
            var lModel = EvaluatedCars();
            // The file is removed in finally, so it is deleted even when an assertion fails.
            var lFile = Path.GetTempFileName();
            try
            {
                new DexiJsonWriter().SaveModelToFile(lModel, lFile);
                var lDoc = JsonNode.Parse(File.ReadAllText(lFile));
                Assert.Equal(DexiString.DexSoftware, (string)lDoc["software"]);
                Assert.Equal(DexiLibrary.DexiLibrary.LibraryString(), (string)lDoc["library"]);
                // A writer created without settings writes the flat layout.
                Assert.Equal("flat", (string)lDoc["structureFormat"]);
                Assert.Equal("Car", (string)lDoc["name"]);
                Assert.Equal("Evaluation of cars", (string)lDoc["description"]);
                // In the flat layout, attributes are listed in preorder: CAR, then PRICE followed
                // by its two inputs, then SAFETY.
                Assert.Equal(new[] { "CAR", "PRICE", "BUY.PRICE", "MAINT.PRICE", "SAFETY" }, Names(lDoc["model"]));
                var lCar = lDoc["model"][0];
                Assert.Equal("/CAR", (string)lCar["path"]);
                Assert.Equal("aggregate", (string)lCar["type"]);
                Assert.Equal(new[] { "unacc", "acc", "good", "exc" }, Names(lCar["scale"]["values"]));
                Assert.Equal("good", (string)lCar["scale"]["values"][3]["group"]);
                var lRules = lCar["function"]["table"]["rules"].AsArray();
                // CAR's table has 9 rules, one for each of the 3 × 3 value pairs of PRICE and
                // SAFETY. The last rule, with both inputs at index 2, maps to "3:3", a from:to
                // pair whose two ends are both 3.
                Assert.Equal(9, lRules.Count);
                Assert.Equal("2;2", (string)lRules[8]["args"]);
                Assert.Equal("3:3", (string)lRules[8]["value"]);
                Assert.Equal(new[] { "Car1", "Car2" }, Names(lDoc["alternatives"]));
                // Each value entry refers to its attribute by id. Car2's CAR value is written in
                // several forms at once, and the flat layout has no nested "inputs".
                var lCar2 = lDoc["alternatives"][1]["values"][0];
                Assert.Equal("CAR", (string)lCar2["id"]);
                Assert.Equal("acc", (string)lCar2["value"]);
                Assert.Equal("1:1", (string)lCar2["string"]);
                Assert.StartsWith("acc", (string)lCar2["offsets"]);
                Assert.Null(lCar2["inputs"]);
            }
            finally
            {
                File.Delete(lFile);
            }

            // Turning off DexiString values and choosing the Zero format makes rule arguments
            // integer arrays and alternative values plain zero-based integers.
            var lRec = Save(lModel, new DexiJsonSettings { StructureFormat = DexiJsonStructureFormat.Recursive, UseDexiStringValues = false, ValueFormat = ValueStringType.Zero });
            Assert.Equal("recursive", (string)lRec["structureFormat"]);
            // In the recursive layout, "model" holds only CAR, and every other attribute is nested
            // under "inputs".
            var lRoot = lRec["model"].AsArray().Single();
            Assert.Equal(new[] { "PRICE", "SAFETY" }, Names(lRoot["inputs"]));
            Assert.Equal(new[] { "BUY.PRICE", "MAINT.PRICE" }, Names(lRoot["inputs"][0]["inputs"]));
            Assert.Equal(new[] { 2, 2 }, lRoot["function"]["table"]["rules"][8]["args"].AsArray().Select(n => (int)n));
            var lAltRoot = lRec["alternatives"][0]["values"].AsArray().Single();
            Assert.Equal(3, (int)lAltRoot["value"]);
            // Car1's CAR is 3 (exc). Following inputs[0] twice, through PRICE to BUY.PRICE,
            // reaches its value 1.
            Assert.Equal(1, (int)lAltRoot["inputs"][0]["inputs"][0]["value"]);
        }

        [Fact]
        public void AttributeTypeFilterWritesOnlyThoseAttributesFlat()
        {
            var lSettings = new DexiJsonSettings { StructureFormat = DexiJsonStructureFormat.Recursive };
            lSettings.AddType(DexiJsonAttributeType.Basic);
            var lDoc = Save(EvaluatedCars(), lSettings);
            Assert.Equal("flat", (string)lDoc["structureFormat"]);
            // Only the three basic attributes remain, in both the model list and each
            // alternative's values, and Recursive was again replaced with flat.
            Assert.Equal(new[] { "BUY.PRICE", "MAINT.PRICE", "SAFETY" }, Names(lDoc["model"]));
            Assert.All(lDoc["model"].AsArray(), a => Assert.Equal("basic", (string)a["type"]));
            Assert.Equal(new[] { "BUY.PRICE", "MAINT.PRICE", "SAFETY" }, Names(lDoc["alternatives"][0]["values"]));
        }

        [Fact]
        public void ModelInputsWrittenAsIDs()
        {
            var lDoc = Save(EvaluatedCars(), new DexiJsonSettings { ModelInputs = DexiJsonInputs.IDs });
            // With IDs, the inputs are written as an array of ID strings instead of nested
            // attribute objects.
            Assert.Equal("[\"PRICE\",\"SAFETY\"]", lDoc["model"][0]["inputs"].ToJsonString());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TimeInfoOnlyWhenIncluded(bool aInclude)
        {
            // The three keys are either all present or all absent, depending on IncludeTimeInfo.
            var lDoc = Save(EvaluatedCars(), new DexiJsonSettings { IncludeTimeInfo = aInclude }).AsObject();
            Assert.Equal(aInclude, lDoc.ContainsKey("time"));
            Assert.Equal(aInclude, lDoc.ContainsKey("created"));
            Assert.Equal(aInclude, lDoc.ContainsKey("modified"));
        }

        [Fact]
        public void DistributionWrittenAsDictOrList()
        {
            var lModel = CarModel.Build();
            var lSafety = lModel.Root.CollectInputs().Find(a => a.Name == "SAFETY");
            ((DexiAlternative)lModel.Alternative(1))[lSafety] = new DexiDistribution(1, new[] { 0.5, 0.5 });
            lModel.Evaluate();
            // Index 4 of the flat value list is SAFETY (CAR, PRICE, BUY.PRICE, MAINT.PRICE,
            // SAFETY), read here for Car2.
            JsonNode Safety(DexiJsonSettings aSettings) => Save(lModel, aSettings)["alternatives"][1]["values"][4];

            var lDict = Safety(new DexiJsonSettings());
            Assert.Equal("distribution", (string)lDict["valueType"]);
            // The distribution covers indices 1 and 2. The default dictionary form is keyed by
            // value names and lists only medium and high.
            Assert.Equal(new[] { "medium", "high" }, lDict["value"].AsObject().Select(p => p.Key));
            Assert.Equal(0.5, (double)lDict["value"]["high"]);
            var lOne = Safety(new DexiJsonSettings { ValueFormat = ValueStringType.One });
            // With the One format, the same keys become one-based indices: medium is 2 and high is
            // 3.
            Assert.Equal(new[] { "2", "3" }, lOne["value"].AsObject().Select(p => p.Key));
            var lList = Safety(new DexiJsonSettings { DistributionFormat = DexiJsonDistributionFormat.Distr, UseDexiStringValues = false });
            // The list form starts at index 0, so the list begins with a 0.0 entry for low.
            Assert.Equal(new[] { 0.0, 0.5, 0.5 }, lList["value"].AsArray().Select(n => (double)n));
        }
    }
}
