/*
 * Builds a two-level car evaluation model and prints it. Build adds the attributes under the model
 * root and gives PRICE and CAR their rule tables once their inputs exist. It then adds two cars,
 * with values for the three basic attributes only. Main evaluates the model and prints one column
 * per car for every attribute, then a text tree report, then the model as JSON.
 */
using System;
using DexiLibrary;
using GarneBex;

namespace DexiExample
{
    /// <summary>
    /// A small car-evaluation model: CAR from PRICE and SAFETY, PRICE from BUY.PRICE and
    /// MAINT.PRICE, and two cars to evaluate.
    /// </summary>
    public static class CarModel
    {
        /// <summary>
        /// Rules of PRICE: one token per BUY.PRICE and MAINT.PRICE pair, written with value 1 for
        /// the first scale value; ":" marks an entered rule.
        /// </summary>
        public const string PriceRules = "11:1 12:1 13:2 21:1 22:2 23:3 31:2 32:3 33:3";
        /// <summary>Rules of CAR over PRICE and SAFETY.</summary>
        public const string CarRules = "11:1 12:1 13:2 21:1 22:2 23:3 31:1 32:3 33:4";

        public static DexiModel Build()
        {
            var lModel = new DexiModel("Car", "Evaluation of cars");
            var lCar = Add(lModel.Root, "CAR", "unacc", "acc", "good", "exc");
            var lPrice = Add(lCar, "PRICE", "high", "medium", "low");
            var lBuy = Add(lPrice, "BUY.PRICE", "high", "medium", "low");
            var lMaint = Add(lPrice, "MAINT.PRICE", "high", "medium", "low");
            var lSafety = Add(lCar, "SAFETY", "small", "medium", "high");
            // Each rule token carries one digit per input, so both inputs of an attribute are
            // added before its rules are set. In the 1-based notation, Car1 (BUY.PRICE medium,
            // MAINT.PRICE low) is token 23, which gives PRICE its third value, low.
            SetRules(lPrice, PriceRules);
            SetRules(lCar, CarRules);
            // Values here are 0-based scale indices, unlike the 1-based rule digits: Car1 has
            // BUY.PRICE 1 = medium and SAFETY 2 = high.
            AddCar(lModel, "Car1", lBuy, 1, lMaint, 2, lSafety, 2);
            AddCar(lModel, "Car2", lBuy, 0, lMaint, 2, lSafety, 1);
            return lModel;
        }

        /// <summary>
        /// Scale values get indices from 0 in the order given. AddInput appends the attribute as
        /// the parent's last input and sets its parent.
        /// </summary>
        public static DexiAttribute Add(DexiAttribute aParent, string aName, params string[] aValues)
        {
            var lAtt = new DexiAttribute(aName);
            lAtt.Scale = new DexiDiscreteScale(aValues);
            aParent.AddInput(lAtt);
            return lAtt;
        }

        public static void SetRules(DexiAttribute aAtt, string aRules)
        {
            var lFunct = new DexiTabularFunction(aAtt);
            lFunct.SetAsRuleString(aRules);
            aAtt.Funct = lFunct;
        }

        private static void AddCar(DexiModel aModel, string aName, DexiAttribute aBuy, int aBuyVal, DexiAttribute aMaint, int aMaintVal, DexiAttribute aSafety, int aSafetyVal)
        {
            var lAlt = new DexiAlternative(aName, "");
            lAlt[aBuy] = new DexiIntSingle(aBuyVal);
            lAlt[aMaint] = new DexiIntSingle(aMaintVal);
            lAlt[aSafety] = new DexiIntSingle(aSafetyVal);
            aModel.AddAlternative(lAlt);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            var lModel = CarModel.Build();
            lModel.Evaluate();
            var lStrings = new DexiScaleStrings(true, ValueStringType.Text, -1);
            Console.Write("{0,-16}", "Attribute");
            for (int i = 0; i < lModel.AltCount; i++)
                Console.Write("{0,-10}", lModel.Alternative(i).Name);
            Console.WriteLine();
            foreach (var lAtt in lModel.Root.CollectInputs())
            {
                // CAR has level 1, so it gets no indent, while PRICE, at level 2, gets two spaces.
                // CollectInputs lists parents before their inputs, so each row sits below its
                // parent.
                Console.Write("{0,-16}", new string(' ', 2 * (lAtt.Level - 1)) + lAtt.Name);
                for (int i = 0; i < lModel.AltCount; i++)
                    Console.Write("{0,-10}", lStrings.ValueOnScaleString(lModel[i, lAtt], lAtt.Scale));
                Console.WriteLine();
            }

            // the same values as a tree evaluation report, laid out as text
            var lReport = new DexiTreeEvaluationReport(new DexiReportParameters(lModel));
            lReport.MakeReport();
            var lText = new RptTextFormatter(lReport.Report);
            lText.MakeBoxes();
            lText.FormatBoxes();
            lText.PaginateBoxes();
            lText.Render();
            Console.WriteLine();
            // Prints the lines at index 0 of the rendered text, with trailing spaces removed.
            foreach (var lLine in lText[0])
                Console.WriteLine(lLine.TrimEnd());
            Console.WriteLine(new DexiJsonWriter().SaveModelToString(lModel));
        }
    }
}
