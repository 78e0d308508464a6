using System;
using System.Collections.Generic;

namespace DexiLibrary
{
    /// <summary>
    /// Counts and sizes of a model's attributes, scales, functions and alternatives. Sub-counts add
    /// up to their totals: attributes are basic, linked or aggregate; every attribute's scale is
    /// discrete, continuous or undefined; every aggregate attribute's function is tabular,
    /// discretize or undefined (or of another kind).
    /// </summary>
    public struct DexiModelStatistics
    {
        public int Depth;
        public double Width;
        public int MinWidth;
        public int MaxWidth;
        public int Attributes;
        public int BasicAttributes;
        public int AggregateAttributes;
        public int LinkedAttributes;
        public int Scales;
        public int DiscrScales;
        public int ContScales;
        public int UndefScales;
        public int Functions;
        public int TabularFunctions;
        public double Rules;
        public int MinRules;
        public int MaxRules;
        public int DiscretizeFunctions;
        public int UndefFunctions;
        public int Alternatives;
    }

    /// <summary>
    /// A decision model: a tree of attributes under a Root named DexiString.MStrRootName, whose inputs are
    /// the tops of the model's trees, and the alternatives evaluated on it.
    /// </summary>
    public class DexiModel : DexiObject, IDexiAlternatives
    {
        private DexiAttribute fRoot;
        private DexiSettings fSettings;
        private DexiAlternatives fAlternatives;
        private List<bool> fSelected;

        public DexiModel(string aName = "", string aDescription = "")
            : base(aName, aDescription)
        {
            fRoot = new DexiAttribute(DexiString.MStrRootName);
            fSettings = new DexiSettings();
            fAlternatives = new DexiAlternatives();
            fSelected = new List<bool>();
        }

        public DexiAttribute Root { get { return fRoot; } }
        public DexiSettings Settings { get { return fSettings; } }
        public string FileName { get; set; }
        public string Created { get; set; }
        public string Modified { get; set; }
        /// <summary>Canonical order of the basic attributes in alternative data; null when none is set.</summary>
        public List<DexiAttribute> InputAttributeOrder { get; set; }

        // alternatives

        /// <summary>
        /// Appends aAlternative, selected.
        /// </summary>
        public void AddAlternative(DexiAlternative aAlternative)
        {
            fAlternatives.AddAlternative(aAlternative);
            fSelected.Add(true);
        }

        public int AltCount { get { return fAlternatives.AltCount; } }

        public IDexiAlternative get_Alternative(int aIdx)
        {
            return fAlternatives.get_Alternative(aIdx);
        }

        public IDexiAlternative Alternative(int aIdx)
        {
            return get_Alternative(aIdx);
        }

        public DexiValue this[int aAlt, DexiAttribute aAtt] { get { return fAlternatives[aAlt, aAtt]; } }

        public bool get_Selected(int aIdx)
        {
            return fSelected[aIdx];
        }

        public void set_Selected(int aIdx, bool aValue)
        {
            fSelected[aIdx] = aValue;
        }

        // evaluation

        /// <summary>
        /// Evaluates every alternative bottom-up and stores each aggregate and linked attribute's
        /// value in the alternative.
        /// </summary>
        public void Evaluate()
        {
            for (int i = 0; i < AltCount; i++)
            {
                var lAlt = (DexiAlternative)fAlternatives.get_Alternative(i);
                for (int j = 0; j < fRoot.InpCount; j++)
                    EvaluateAttribute(lAlt, fRoot[j]);
            }
        }

        /// <summary>
        /// Qualitative-quantitative (QQ2) evaluation of the alternatives aAlternatives, one result per
        /// entry; OffAlternatives evaluates all alternatives.
        /// </summary>
        public List<DexiOffAlternative> EvaluateWithOffsets(int[] aAlternatives) => new DexiQQ2Evaluator(this).Evaluate(aAlternatives);
        public List<DexiOffAlternative> OffAlternatives => EvaluateWithOffsets(GarneBex.Utils.RangeArray(AltCount, 0, 1));

        /// <summary>
        /// A linked attribute takes the value of its link and a basic one keeps its own. An
        /// aggregate attribute gets its function's value of the inputs' values: a discretize
        /// function of each input's AsFloat, any other function of every combination of the
        /// inputs' AsIntSet members, giving the set of all values reached (a single value where
        /// only one is). It is undefined when an input value is, or when there is no function.
        /// Arguments outside the function's domain raise EDexiEvaluationError.
        /// </summary>
        private DexiValue EvaluateAttribute(DexiAlternative aAlt, DexiAttribute aAtt)
        {
            DexiValue result;
            if (aAtt.IsLinked)
                result = EvaluateAttribute(aAlt, aAtt.Link);
            else if (aAtt.IsBasic)
                return aAlt[aAtt];
            else
            {
                bool lDiscretize = aAtt.Funct is DexiDiscretizeFunction;
                int[][] lSets = new int[aAtt.InpCount][];
                double[] lFloats = new double[aAtt.InpCount];
                bool lDefined = true;
                for (int i = 0; i < aAtt.InpCount; i++)
                {
                    DexiValue lValue = EvaluateAttribute(aAlt, aAtt[i]);
                    if (!DexiValue.MetaClass.Instance.ValueIsDefined(lValue))
                        lDefined = false;
                    else if (lDiscretize)
                        lFloats[i] = lValue.AsFloat;
                    else
                        lSets[i] = lValue.AsIntSet;
                }
                if (!lDefined || aAtt.Funct == null)
                    result = new DexiUndefinedValue();
                else if (lDiscretize)
                    result = CheckedValue(aAtt.Funct.Evaluate(lFloats), aAlt, aAtt);
                else
                    result = EvaluateSets(aAlt, aAtt, lSets);
            }
            aAlt[aAtt] = result;
            return result;
        }

        /// <summary>
        /// The function's value for each combination of members of aSets, joined into one set;
        /// a single combination keeps the function's own value, and an undefined value of any
        /// combination makes the result undefined.
        /// </summary>
        private DexiValue EvaluateSets(DexiAlternative aAlt, DexiAttribute aAtt, int[][] aSets)
        {
            var lVectors = new GarneBex.Vectors(GarneBex.Utils.NewIntArray(aSets.Length, 0), Array.ConvertAll(aSets, s => s.Length - 1));
            int lCount = lVectors.Count;
            int[] lReached = new int[0];
            DexiValue lValue;
            do
            {
                int[] lArgs = new int[aSets.Length];
                for (int i = 0; i < aSets.Length; i++)
                    lArgs[i] = aSets[i][lVectors.Vector[i]];
                lValue = CheckedValue(aAtt.Funct.Evaluate(lArgs), aAlt, aAtt);
                if (lCount == 1 || !DexiValue.MetaClass.Instance.ValueIsDefined(lValue))
                    return lValue;
                lReached = GarneBex.Values.IntSetUnion(lReached, lValue.AsIntSet);
            }
            while (lVectors.Next());
            return (lReached.Length == 1) ? new DexiIntSingle(lReached[0]) : new DexiIntSet(lReached);
        }

        private DexiValue CheckedValue(DexiValue aValue, DexiAlternative aAlt, DexiAttribute aAtt)
        {
            if (aValue == null)
                throw new EDexiEvaluationError(String.Format(DexiString.SDexiEvaluationArguments, aAtt.Name, aAlt.Name));
            return aValue;
        }

        // attributes

        /// <summary>
        /// Gives every attribute an ID no other attribute has: with aRenew all IDs are made anew
        /// from the names, else only missing ones, and existing IDs are kept while unique. A taken
        /// ID gets the suffix _2, _3, ...
        /// </summary>
        public void MakeUniqueAttributeIDs(bool aRenew)
        {
            var lUsed = new HashSet<string>();
            foreach (var lAtt in fRoot.CollectInputs())
            {
                string lID = (aRenew || String.IsNullOrEmpty(lAtt.ID)) ? lAtt.Name ?? "" : lAtt.ID;
                string lUnique = lID;
                for (int n = 2; lUsed.Contains(lUnique); n++)
                    lUnique = lID + "_" + n;
                lAtt.ID = lUnique;
                lUsed.Add(lUnique);
            }
        }

        /// <summary>
        /// The basic non-linked attributes, those of InputAttributeOrder first in its order and
        /// the rest in tree order.
        /// </summary>
        public DexiList<DexiAttribute> OrderedInputAttributes()
        {
            var result = new DexiList<DexiAttribute>();
            var lInputs = fRoot.CollectInputs();
            if (InputAttributeOrder != null)
                foreach (var lAtt in InputAttributeOrder)
                    if (lInputs.Contains(lAtt) && DexiAttribute.MetaClass.Instance.AttributeIsBasicNonLinked(lAtt))
                        result.Include(lAtt);
            foreach (var lAtt in lInputs)
                if (DexiAttribute.MetaClass.Instance.AttributeIsBasicNonLinked(lAtt))
                    result.Include(lAtt);
            return result;
        }

        /// <summary>
        /// Depth is the deepest attribute's level and width the input count of aggregate
        /// attributes; rules are the sizes of tabular functions.
        /// </summary>
        public DexiModelStatistics Statistics()
        {
            var result = new DexiModelStatistics();
            int lInputs = 0;
            int lRules = 0;
            foreach (var lAtt in fRoot.CollectInputs())
            {
                result.Attributes++;
                result.Depth = Math.Max(result.Depth, lAtt.Level);
                if (lAtt.IsLinked)
                    result.LinkedAttributes++;
                else if (lAtt.IsBasic)
                    result.BasicAttributes++;
                else
                {
                    result.AggregateAttributes++;
                    result.MinWidth = (result.AggregateAttributes == 1) ? lAtt.InpCount : Math.Min(result.MinWidth, lAtt.InpCount);
                    result.MaxWidth = Math.Max(result.MaxWidth, lAtt.InpCount);
                    lInputs += lAtt.InpCount;
                    result.Functions++;
                    if (lAtt.Funct is DexiTabularFunction)
                    {
                        result.TabularFunctions++;
                        int lCount = lAtt.Funct.Count;
                        result.MinRules = (result.TabularFunctions == 1) ? lCount : Math.Min(result.MinRules, lCount);
                        result.MaxRules = Math.Max(result.MaxRules, lCount);
                        lRules += lCount;
                    }
                    else if (lAtt.Funct is DexiDiscretizeFunction)
                        result.DiscretizeFunctions++;
                    else if (lAtt.Funct == null)
                        result.UndefFunctions++;
                }
                result.Scales++;
                if (lAtt.Scale == null)
                    result.UndefScales++;
                else if (lAtt.Scale.IsContinuous)
                    result.ContScales++;
                else
                    result.DiscrScales++;
            }
            if (result.AggregateAttributes > 0)
                result.Width = (double)lInputs / result.AggregateAttributes;
            if (result.TabularFunctions > 0)
                result.Rules = (double)lRules / result.TabularFunctions;
            result.Alternatives = AltCount;
            return result;
        }
    }
}
