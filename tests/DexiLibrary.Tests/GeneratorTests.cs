using System;
using System.Collections.Generic;
using DexiExample;
using DexiLibrary;
using Xunit;
using static DexiLibraryTests.TestModel;

namespace DexiLibraryTests
{
    public class GeneratorTests
    {
        // Car1 is BUY.PRICE 1, MAINT.PRICE 2, SAFETY 2 -> CAR 3 (exc); Car2 is 0 2 1 -> CAR 1 (acc).

        private static DexiGenerator Generator(DexiModel aModel, int aAlt, DexiGenerator aGen = null)
        {
            aModel.Evaluate();
            var lGen = aGen ?? new DexiGenerator(Att(aModel, "CAR"));
            lGen.SetAlternative((DexiAlternative)aModel.Alternative(aAlt));
            return lGen;
        }

        /// <summary>
        /// Each found alternative as "BUY MAINT SAFETY > goal", the goal value evaluated by the
        /// model from the found basic values; sorted.
        /// </summary>
        private static string[] Outcomes(DexiModel aModel, DexiAlternatives aFound, string aGoal = "CAR")
        {
            var lBasic = new[] { Att(aModel, "BUY.PRICE"), Att(aModel, "MAINT.PRICE"), Att(aModel, "SAFETY") };
            int lFirst = aModel.AltCount;
            for (int i = 0; i < aFound.AltCount; i++)
            {
                var lAlt = new DexiAlternative("", "");
                foreach (var lAtt in lBasic)
                    lAlt[lAtt] = aFound[i, lAtt];
                aModel.AddAlternative(lAlt);
            }
            aModel.Evaluate();
            var lResult = new List<string>();
            for (int i = lFirst; i < aModel.AltCount; i++)
                lResult.Add(string.Format("{0} {1} {2} > {3}", aModel[i, lBasic[0]].AsInteger, aModel[i, lBasic[1]].AsInteger, aModel[i, lBasic[2]].AsInteger, aModel[i, Att(aModel, aGoal)].AsInteger));
            lResult.Sort(StringComparer.Ordinal);
            return lResult.ToArray();
        }

        [Fact]
        public void ImproveAndDegradeFindTheFewestChangesThatReachBetterOrWorseGoalValues()
        {
            var lModel = CarModel.Build();
            var lGen = Generator(lModel, 1);
            var lImproved = new[] { "0 2 2 > 2", "1 2 1 > 2" };
            Assert.Equal(lImproved, Outcomes(lModel, lGen.Improve()));
            Assert.Equal(lImproved, Outcomes(lModel, lGen.ImproveOne()));
            // exc needs PRICE low and SAFETY high: two changes, and only this pair of them.
            Assert.Equal(new[] { "1 2 2 > 3" }, Outcomes(lModel, lGen.FindTargets(new[] { 3 }, DexiGenDirection.Improve)));
            Assert.Equal("Car2<1>", lGen.Improve().get_Alternative(0).Name);

            Generator(lModel, 0, lGen);
            var lDegraded = new[] { "0 2 2 > 2", "1 1 2 > 2", "1 2 1 > 2" };
            Assert.Equal(lDegraded, Outcomes(lModel, lGen.Degrade()));
            Assert.Equal(lDegraded, Outcomes(lModel, lGen.DegradeOne()));
            // Free to move either way, the steps that move least the other way still win.
            lGen.Unidirectional = false;
            Assert.Equal(lDegraded, Outcomes(lModel, lGen.Degrade()));
            // Car1 is already at the top: no targets, no search.
            Assert.Null(lGen.Improve());
        }

        [Fact]
        public void ConstantsAdmissibleValuesAndPruningLimitTheSearch()
        {
            var lModel = CarModel.Build();
            var lGen = Generator(lModel, 1);
            lGen.Constants = new DexiList<DexiAttribute> { Att(lModel, "SAFETY") };
            Assert.Equal(new[] { "1 2 1 > 2" }, Outcomes(lModel, lGen.Improve()));
            Assert.Equal(new[] { "1 2 1 > 2" }, Outcomes(lModel, lGen.ImproveOne()));
            lGen.Constants = null;
            lGen.SetAdmissible(Att(lModel, "BUY.PRICE"), new[] { 0, 2 });
            Assert.Equal(new[] { "0 2 2 > 2" }, Outcomes(lModel, lGen.Improve()));
            Assert.Equal(new[] { "0 2 2 > 2" }, Outcomes(lModel, lGen.ImproveOne()));

            // PRICE pruned: it becomes a basic value of the search and its inputs are left out.
            var lPrice = Att(lModel, "PRICE");
            var lPruned = Generator(lModel, 1, new DexiGenerator(Att(lModel, "CAR"), new DexiList<DexiAttribute> { lPrice }));
            Assert.Equal(new[] { "PRICE", "SAFETY" }, lPruned.Terminals.ConvertAll(a => a.Name));
            var lFound = lPruned.Improve();
            var lValues = new List<string>();
            for (int i = 0; i < lFound.AltCount; i++)
            {
                Assert.Null(lFound[i, Att(lModel, "BUY.PRICE")]);
                lValues.Add(lFound[i, lPrice].AsInteger + " " + lFound[i, Att(lModel, "SAFETY")].AsInteger);
            }
            lValues.Sort(StringComparer.Ordinal);
            Assert.Equal(new[] { "1 2", "2 1" }, lValues);
        }

        [Fact]
        public void LinkedAttributeSharesOneNodeAndKeepsOneValue()
        {
            var lModel = CarModel.Build();
            var lSafety = Att(lModel, "SAFETY");
            var lTop = new DexiAttribute("TOP") { Scale = new DexiDiscreteScale(new[] { "no", "yes" }) };
            lModel.Root.AddInput(lTop);
            lTop.AddInput(Att(lModel, "CAR"));
            lTop.AddInput(new DexiAttribute("SAFE") { Scale = lSafety.Scale, Link = lSafety });
            // yes only for CAR good or exc together with SAFE high.
            var lFunct = new DexiTabularFunction(lTop);
            lFunct.SetAsRuleString("11:1 12:1 13:1 21:1 22:1 23:1 31:1 32:1 33:2 41:1 42:1 43:2");
            lTop.Funct = lFunct;
            var lGen = Generator(lModel, 1, new DexiGenerator(lTop));
            var lNL = Environment.NewLine;
            Assert.Equal("TOP" + lNL + "  CAR" + lNL + "    PRICE" + lNL + "      BUY.PRICE" + lNL + "      MAINT.PRICE" + lNL + "    SAFETY = SAFE" + lNL + "  SAFETY = SAFE" + lNL, lGen.StructureToString());
            Assert.Equal(new[] { "SAFE" }, lGen.Linked.ConvertAll(a => a.Name));
            // CAR good through PRICE low needs only BUY.PRICE up, but SAFE high must then be SAFETY high too.
            Assert.Equal(new[] { "0 2 2 > 1" }, Outcomes(lModel, lGen.Improve(), "TOP"));
        }

        [Fact]
        public void CheckedGeneratorStopsAtTheFirstLimitReached()
        {
            var lModel = CarModel.Build();
            var lGen = (DexiCheckedGenerator)Generator(lModel, 1, new DexiCheckedGenerator(Att(lModel, "CAR")));
            int lAll = lGen.Improve().AltCount;
            long lEmits = lGen.EmitCount;
            Assert.True(lEmits > 2 && !lGen.Terminated);

            lGen.MaxEmit = 1;
            lGen.Improve();
            Assert.True(lGen.Terminated && lGen.Checker.MaxEmit && !lGen.Checker.MaxSolutions);
            Assert.Equal(2, lGen.EmitCount);
            // The same checker starts the next search with no limit reached.
            lGen.MaxEmit = -1;
            Assert.Equal(lAll, lGen.Improve().AltCount);
            Assert.False(lGen.Terminated || lGen.Checker.MaxEmit);

            // A checker set on the generator is the one asked at each emit.
            lGen.Checker = new DexiGeneratorChecker(lGen);
            lGen.MaxSolutions = 1;
            // Both ways, any rule is admissible; the rules nearest the current values are tried first,
            // so the one solution is a nearest one.
            lGen.Unidirectional = false;
            Assert.Equal(new[] { "0 2 2 > 2" }, Outcomes(lModel, lGen.Improve()));
            Assert.True(lGen.Checker.MaxSolutions && !lGen.Checker.MaxEmit && lGen.EmitCount < lEmits);

            lGen.Checker = new DexiGeneratorChecker(lGen);
            lGen.MaxSolutions = -1;
            lGen.MaxTime = 1;
            lGen.OnEmit = (a, f) => { System.Threading.Thread.Sleep(5); lGen.DoEmit(a, f); };
            lGen.Improve();
            Assert.True(lGen.Checker.MaxTime && !lGen.Checker.MaxSolutions && lGen.EmitCount <= 2);
            Assert.True(lGen.Checker.Time > 1);
        }

        [Fact]
        public void AttributesThatCannotBeSearchedAreRefused()
        {
            var lModel = CarModel.Build();
            var lSafety = Att(lModel, "SAFETY");
            var lPrice = Att(lModel, "PRICE");
            var lError = Assert.Throws<EDexiGeneratorError>(() => DexiGenerator.ValidateAttribute(new DexiAttribute("L") { Scale = lSafety.Scale, Link = lSafety }));
            Assert.Equal("Attempted to add a linked attribute: \"L\"", lError.Message);
            lError = Assert.Throws<EDexiGeneratorError>(() => DexiGenerator.ValidateAttribute(new DexiAttribute("N")));
            Assert.Equal("Attempted to add an attribute with an inappropriate scale: \"N\"", lError.Message);
            // A basic attribute needs no function.
            DexiGenerator.ValidateAttribute(lSafety);
            lPrice.Funct = null;
            lError = Assert.Throws<EDexiGeneratorError>(() => DexiGenerator.ValidateAttribute(lPrice));
            Assert.Equal("Attempted to add an attribute with an inappropriate function: \"PRICE\"", lError.Message);
            lError = Assert.Throws<EDexiGeneratorError>(() => new DexiGenerator(Att(lModel, "CAR")));
            Assert.Equal("Attribute hierarchy contains 1 attribute(s) with undefined or inappropriate functions", lError.Message);
        }

        [Fact]
        public void SearchNeedsAnAlternativeWithADefinedGoalValue()
        {
            var lModel = CarModel.Build();
            var lGen = new DexiGenerator(Att(lModel, "CAR"));
            Assert.Equal("No alternative defined", Assert.Throws<EDexiGeneratorError>(() => lGen.Improve()).Message);
            Assert.Equal("No alternative defined", Assert.Throws<EDexiGeneratorError>(() => lGen.FindTargets(new[] { 3 }, DexiGenDirection.Improve)).Message);
            // Not evaluated: CAR has no value yet.
            lGen.SetAlternative((DexiAlternative)lModel.Alternative(1));
            Assert.Equal("The current alternative has undefined value(s) of the goal attribute", Assert.Throws<EDexiGeneratorError>(() => lGen.DegradeOne()).Message);
        }
    }
}
