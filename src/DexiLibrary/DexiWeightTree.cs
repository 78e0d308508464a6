/*
 * Computes and caches per-attribute weights for the tree of inputs under a root attribute. The
 * constructor collects the attributes once, and every weight array is indexed like that list.
 * Local weights come from each tabular function's per-input measures. Global weights multiply each
 * local weight by its parent's global weight. Arrays are built on first request per weight type
 * and kept in two dictionaries, which nothing in this class clears.
 */
using GarneBex;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DexiLibrary
{
    public class DexiWeightTree
    {
        private DexiAttribute fRoot;
        private DexiList<DexiAttribute> fAttributes;
        private Dictionary<DexiWeightType, double[]> fLocalWeights;
        private Dictionary<DexiWeightType, double[]> fGlobalWeights;

        protected void CalculateLocalWeights(DexiWeightType aType)
        {
            // Attributes that never receive a weight keep -1.0, which CalculateGlobalWeights reads
            // as unweighted.
            var vWeights = Utils.NewFltArray(fAttributes.Count, -1.0);

            for (int i = 0; i < fAttributes.Count; ++i)
            {
                var att = fAttributes[i];
                // Only attributes defined by a tabular function contribute; other attributes and
                // null entries are skipped.
                if (att?.Funct as DexiTabularFunction == null)
                    continue;

                DexiTabularFunction vFunct = (DexiTabularFunction)att.Funct;
                vFunct.CalcActualWeights(true);

                if (!vFunct.CanUseWeights())
                    continue;

                // Measure vector with one entry per input of att; an unlisted type gives null, and
                // the attribute is skipped.
                var vN = aType switch
                {
                    DexiWeightType.Simple => vFunct.ActualWeights,
                    DexiWeightType.Normalized => vFunct.NormActualWeights,
                    DexiWeightType.InfoGain => vFunct.InformationGain(true),
                    DexiWeightType.GainRatio => vFunct.GainRatio(true),
                    DexiWeightType.GiniGain => vFunct.GiniGain(true),
                    DexiWeightType.ChiSquare => vFunct.ChiSquare(true),
                    _ => null
                };
                if (vN == null || vN.Length != att.InpCount)
                    continue;

                // Values.NormSum is applied with target 1.0 to each vector before it is stored.
                vN = Values.NormSum(vN, 1.0);

                var indices = InpIndices(att);
                var vL = indices == null ? 0 : indices.Length - 1;

                // Each entry is written at its input's position, so an attribute's local weight is
                // its share within its parent's function.
                for (int k = 0; k <= vL; ++k)
                    vWeights[indices[k]] = vN[k];
            }
            fLocalWeights[aType] = vWeights;
        }

        protected void CalculateGlobalWeights(DexiWeightType aType)
        {
            AssureLocalWeights(aType);

            var vLocalW = LocalWeights(aType);
            // Works on a copy so the cached local array stays unchanged.
            var res = Utils.CopyFltArray(vLocalW);
            for (int i = 0; i <= fAttributes.Count - 1; ++i)
            {
                var att = fAttributes[i];
                var parIndex = IndexOf(att.Parent);
                // The parent factor is 1.0 when the parent is outside the list or has a negative
                // local weight, and res[parIndex] holds the parent's global weight only if the
                // parent came earlier in the loop. Example: a parent with no listed parent and
                // local weight 0.5 gets 0.5, and its input with local weight 0.4 gets 0.5 × 0.4 =
                // 0.2.
                double parGW = parIndex >= 0 && vLocalW[parIndex] >= 0.0 ? res[parIndex] : 1.0;
                res[i] = parGW * vLocalW[i];
            }
            fGlobalWeights[aType] = res;
        }

        protected void AssureLocalWeights(DexiWeightType aType)
        {
            if (!fLocalWeights.ContainsKey(aType))
                CalculateLocalWeights(aType);
        }

        protected void AssureGlobalWeights(DexiWeightType aType)
        {
            if (!fGlobalWeights.ContainsKey(aType))
                CalculateGlobalWeights(aType);
        }

        public DexiWeightTree(DexiAttribute aRoot)
        {
            // Checked only in debug builds; a null root otherwise fails at the CollectInputs call.
            Debug.Assert(aRoot != null, "(aRoot <> nil)");

            fRoot = aRoot;
            fAttributes = fRoot.CollectInputs(true);

            if (fAttributes != null)
                foreach (var att in fAttributes)
                {
                    if (att?.Funct is DexiTabularFunction tf)
                        tf.CalcActualWeights(true);
                }

            fLocalWeights = [];
            fGlobalWeights = [];
        }

        public int IndexOf(DexiAttribute aAtt)
        {
            return fAttributes.IndexOf(aAtt);
        }

        public int[] InpIndices(DexiAttribute aAtt)
        {
            if (aAtt == null || aAtt.InpCount == 0)
                return null;

            // Inputs missing from the collected list keep -1 in the result.
            var res = Utils.NewIntArray(aAtt.InpCount, -1);
            for (int i = 0; i < aAtt.InpCount; ++i)
                res[i] = IndexOf(aAtt[i]);

            return res;
        }

        public double[] Weights(DexiWeightType aType, bool aLocal)
        {
            if (aLocal)
            {
                AssureLocalWeights(aType);
                return fLocalWeights[aType];
            }
            else
            {
                AssureGlobalWeights(aType);
                return fGlobalWeights[aType];
            }
        }

        public double[] LocalWeights(DexiWeightType aType)
        {
            AssureLocalWeights(aType);
            return fLocalWeights[aType];
        }

        public double[] GlobalWeights(DexiWeightType aType)
        {
            AssureGlobalWeights(aType);
            return fGlobalWeights[aType];
        }

        public double Weight(DexiAttribute aAtt, DexiWeightType aType, bool aLocal)
        {
            var weights = Weights(aType, aLocal);
            // An attribute outside the collected list gives a negative index, and the array access
            // then throws.
            int attIndex = IndexOf(aAtt);
            return weights[attIndex];
        }

        public double LocalWeight(DexiAttribute aAtt, DexiWeightType aType)
        {
            var weights = LocalWeights(aType);
            int attIndex = IndexOf(aAtt);
            return weights[attIndex];
        }

        public double GlobalWeight(DexiAttribute aAtt, DexiWeightType aType)
        {
            var weights = GlobalWeights(aType);
            int attIndex = IndexOf(aAtt);
            return weights[attIndex];
        }

        public DexiList<DexiAttribute> Attributes => fAttributes;
    }
}
