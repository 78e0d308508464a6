using System;
using System.Collections.Generic;
using System.Text;

namespace DexiLibrary
{
    /// <summary>
    /// Node of the attribute tree. An attribute with inputs is aggregate and its function maps the
    /// inputs' values to its own; one without inputs is basic and takes its value from the
    /// alternative, or from its Link when it is linked.
    /// </summary>
    public class DexiAttribute : DexiObject
    {
        private DexiAttribute fParent;
        private List<DexiAttribute> fInputs;

        public DexiAttribute(string aName = "", string aDescription = "")
            : base(aName, aDescription)
        {
            fInputs = new List<DexiAttribute>();
        }

        public string ID { get; set; }
        public DexiScale Scale { get; set; }
        public DexiFunction Funct { get; set; }
        /// <summary>The attribute whose value a linked attribute takes.</summary>
        public DexiAttribute Link { get; set; }
        public DexiAttribute Parent { get { return fParent; } }

        /// <summary>
        /// Appends aAtt to the inputs and makes this attribute its parent.
        /// </summary>
        public void AddInput(DexiAttribute aAtt)
        {
            aAtt.fParent = this;
            fInputs.Add(aAtt);
        }

        public int InpCount { get { return fInputs.Count; } }
        public DexiAttribute this[int aIdx] { get { return fInputs[aIdx]; } }

        public int InpIndex(DexiAttribute aAtt)
        {
            return fInputs.IndexOf(aAtt);
        }

        public bool IsBasic { get { return InpCount == 0; } }
        public bool IsAggregate { get { return InpCount > 0; } }
        public bool IsLinked { get { return Link != null; } }

        /// <summary>The root has level 0, its inputs level 1, and so on.</summary>
        public int Level { get { return (fParent == null) ? 0 : fParent.Level + 1; } }

        /// <summary>
        /// Highest value index of each input's scale, the upper bounds of the function's argument
        /// vectors; an input without a scale gives -1.
        /// </summary>
        public int[] Domain()
        {
            int[] result = Dimension();
            for (int i = 0; i < result.Length; i++)
                result[i]--;
            return result;
        }

        /// <summary>
        /// Value count of each input's scale; an input without a scale gives 0.
        /// </summary>
        public int[] Dimension()
        {
            int[] result = new int[InpCount];
            for (int i = 0; i < InpCount; i++)
                result[i] = (fInputs[i].Scale != null) ? fInputs[i].Scale.Count : 0;
            return result;
        }

        /// <summary>
        /// All value indices of the own scale, 0..Count-1.
        /// </summary>
        public int[] FullSet()
        {
            int lCount = (Scale != null) ? Scale.Count : 0;
            int[] result = new int[lCount];
            for (int i = 0; i < lCount; i++)
                result[i] = i;
            return result;
        }

        /// <summary>
        /// Number of input value combinations, the size of a decision table on this attribute;
        /// -1 when an input has no scale.
        /// </summary>
        public long SpaceSize
        {
            get
            {
                long result = 1;
                foreach (var lInp in fInputs)
                    if (lInp.Scale == null)
                        return -1;
                    else
                        result *= lInp.Scale.Count;
                return result;
            }
        }

        /// <summary>
        /// Tree-drawing prefix: "| " under an ancestor that has a later sibling, "  " under one
        /// that has not, then "+-" before the attribute itself. The root and its inputs, the tops
        /// of the model's trees, get no prefix.
        /// </summary>
        public string TreeIndent()
        {
            if (fParent == null || fParent.fParent == null)
                return "";
            string result = "+-";
            for (var lAtt = fParent; lAtt.fParent.fParent != null; lAtt = lAtt.fParent)
                result = (lAtt.IsLastInput() ? "  " : "| ") + result;
            return result;
        }

        private bool IsLastInput()
        {
            return fParent.fInputs[fParent.InpCount - 1] == this;
        }

        /// <summary>
        /// The names from the top of the tree (below the root) to this attribute, each preceded by
        /// the first of DexiString.SPathSeparators that occurs in none of them.
        /// </summary>
        public string SecureParentPath()
        {
            var lNames = new List<string>();
            for (var lAtt = this; lAtt.fParent != null; lAtt = lAtt.fParent)
                lNames.Insert(0, lAtt.Name ?? "");
            string lSep = DexiString.SPathSeparators[0];
            foreach (var lCandidate in DexiString.SPathSeparators)
                if (!lNames.Exists(n => n.Contains(lCandidate)))
                {
                    lSep = lCandidate;
                    break;
                }
            var result = new StringBuilder();
            foreach (var lName in lNames)
                result.Append(lSep).Append(lName);
            return result.ToString();
        }

        /// <summary>
        /// Input index of each attribute on the path from the top of the tree (below the root) to
        /// this attribute; empty for the root.
        /// </summary>
        public int[] ParentIndices()
        {
            var result = new List<int>();
            for (var lAtt = this; lAtt.fParent != null; lAtt = lAtt.fParent)
                result.Insert(0, lAtt.fParent.InpIndex(lAtt));
            return result.ToArray();
        }

        /// <summary>
        /// All descendants in depth-first pre-order, so that parents precede their inputs; with
        /// aIncludeSelf the attribute itself comes first.
        /// </summary>
        public DexiList<DexiAttribute> CollectInputs(bool aIncludeSelf = false)
        {
            var result = new DexiList<DexiAttribute>();
            if (aIncludeSelf)
                result.Add(this);
            CollectInputs(result, null);
            return result;
        }

        /// <summary>
        /// Adds to aList, in depth-first pre-order, the descendants that satisfy aCondition (all
        /// when it is null) and are not in aList yet.
        /// </summary>
        public void CollectInputs(List<DexiAttribute> aList, Predicate<DexiAttribute> aCondition)
        {
            foreach (var lInp in fInputs)
            {
                if ((aCondition == null || aCondition(lInp)) && !aList.Contains(lInp))
                    aList.Add(lInp);
                lInp.CollectInputs(aList, aCondition);
            }
        }

        /// <summary>
        /// Inputs whose scale is not ordered (or is missing).
        /// </summary>
        public List<DexiAttribute> UnorderedInputs()
        {
            return fInputs.FindAll(a => a.Scale == null || !a.Scale.IsOrdered);
        }

        // metaclass

        public override DexiObject.MetaClass GetMetaClass()
        {
            return DexiAttribute.MetaClass.Instance;
        }

        new public class MetaClass : DexiObject.MetaClass
        {
            static new public readonly DexiAttribute.MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new DexiAttribute.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(DexiAttribute);
            }

            public bool AttributeIsBasicNonLinked(DexiAttribute aAtt)
            {
                return (aAtt != null) && aAtt.IsBasic && !aAtt.IsLinked;
            }
        }
    }
}
