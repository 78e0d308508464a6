using System.Collections.Generic;

namespace DexiLibrary
{
    /// <summary>
    /// Node of the network searched by DexiGenerator: one attribute (Attributes[0]) followed by
    /// the attributes linked to it, the nodes connected as its inputs and outputs, and the rules of
    /// its tabular function grouped by output value.
    /// </summary>
    public class DexiGenNode
    {

        private List<DexiAttribute> fAttributes;
        private List<DexiGenNode> fInputs;
        private List<DexiGenNode> fOutputs;
        private int[] fCurrentValues;
        private int[] fAdmissible;
        private List<int[]>[] fRules;

        /// <summary>
        /// Rules[c] lists the argument values of every defined rule whose value includes class c;
        /// Rules stays null unless the attribute has a scale and a tabular function.
        /// </summary>
        public DexiGenNode(DexiAttribute aAttribute)
        {
            fAttributes = new List<DexiAttribute>();
            fAttributes.Add(aAttribute);
            fInputs = new List<DexiGenNode>();
            fOutputs = new List<DexiGenNode>();
            DexiTabularFunction lFunct = aAttribute.Funct as DexiTabularFunction;
            if ((lFunct != null) && (aAttribute.Scale != null))
            {
                fRules = new List<int[]>[aAttribute.Scale.Count];
                for (int lClass = 0; lClass <= fRules.Length - 1; lClass++)
                {
                    fRules[lClass] = new List<int[]>();
                    foreach (int lRule in lFunct.SelectRules(true, lClass))
                        fRules[lClass].Add(lFunct.get_ArgValues(lRule));
                }
            }
        }

        public DexiAttribute Attribute
        {
            get
            {
                return fAttributes[0];
            }
        }

        public List<DexiAttribute> Attributes
        {
            get
            {
                return fAttributes;
            }
        }

        public int AttCount
        {
            get
            {
                return fAttributes.Count;
            }
        }

        /// <summary>
        /// A node without connected inputs: a basic attribute, or a pruned aggregate.
        /// </summary>
        public bool IsTerminal
        {
            get
            {
                return fInputs.Count == 0;
            }
        }

        /// <summary>
        /// Only the goal's node has no output within the network.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                return fOutputs.Count == 0;
            }
        }

        public int InpCount
        {
            get
            {
                return fInputs.Count;
            }
        }

        public List<DexiGenNode> Inputs
        {
            get
            {
                return fInputs;
            }
        }

        public List<DexiGenNode> Outputs
        {
            get
            {
                return fOutputs;
            }
        }

        public int[] CurrentValues
        {
            get
            {
                return fCurrentValues;
            }
            set
            {
                fCurrentValues = value;
            }
        }

        /// <summary>
        /// Null admits every value.
        /// </summary>
        public int[] Admissible
        {
            get
            {
                return fAdmissible;
            }
            set
            {
                fAdmissible = value;
            }
        }

        public List<int[]>[] Rules
        {
            get
            {
                return fRules;
            }
        }

        public void AddInput(DexiGenNode aNode)
        {
            fInputs.Add(aNode);
        }

        /// <summary>
        /// A null node (the goal's parent, outside the network) and repeated nodes are not added.
        /// </summary>
        public void AddOutput(DexiGenNode aNode)
        {
            if ((aNode != null) && !fOutputs.Contains(aNode))
                fOutputs.Add(aNode);
        }

        public void AddLink(DexiAttribute aAtt)
        {
            if (!fAttributes.Contains(aAtt))
                fAttributes.Add(aAtt);
        }

        /// <summary>
        /// Orders the rules of each class by their distance from aValues (one value per input), so
        /// the rules nearest to the current alternative come first; ties keep their order.
        /// </summary>
        public void SortRules(int[] aValues)
        {
            if (fRules == null)
                return;
            for (int lClass = 0; lClass <= fRules.Length - 1; lClass++)
                fRules[lClass] = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(fRules[lClass], lRule => RuleDistance(lRule, aValues)));
        }

        private static int RuleDistance(int[] aRule, int[] aValues)
        {
            int lDistance = 0;
            for (int i = 0; i <= System.Math.Min(aRule.Length, aValues.Length) - 1; i++)
                if (aRule[i] >= 0)
                    lDistance += System.Math.Abs(aRule[i] - aValues[i]);
            return lDistance;
        }

        public bool IsAdmissible(int aValue)
        {
            return (fAdmissible == null) || GarneBex.Values.IntSetMember(fAdmissible, aValue);
        }

    }
}
