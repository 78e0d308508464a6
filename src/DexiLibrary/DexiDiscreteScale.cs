using System;
using System.Collections.Generic;

namespace DexiLibrary
{
    /// <summary>
    /// Scale of named values with indices 0..Count-1. The worst value end is "bad" and the best
    /// one "good": value 0 and the last value on an ascending scale, the other way round on a
    /// descending one, none on an unordered one.
    /// </summary>
    public class DexiDiscreteScale : DexiScale
    {
        private List<string> fNames;
        private List<string> fDescriptions;

        public DexiDiscreteScale(string[] aNames, string[] aDescriptions = null)
        {
            fNames = new List<string>(aNames);
            fDescriptions = new List<string>();
            for (int i = 0; i < fNames.Count; i++)
                fDescriptions.Add((aDescriptions != null && i < aDescriptions.Length) ? aDescriptions[i] : "");
        }

        public override bool IsDistributable { get { return true; } }
        public override int Count { get { return fNames.Count; } }
        public int LowInt { get { return 0; } }
        public int HighInt { get { return Count - 1; } }

        public string get_Names(int aIdx)
        {
            return fNames[aIdx];
        }

        public string get_Descriptions(int aIdx)
        {
            return fDescriptions[aIdx];
        }

        public List<string> NameList()
        {
            return new List<string>(fNames);
        }

        public bool IsBad(int aIdx)
        {
            return (Order == DexiOrder.Ascending) ? aIdx == LowInt : (Order == DexiOrder.Descending) && aIdx == HighInt;
        }

        public bool IsGood(int aIdx)
        {
            return (Order == DexiOrder.Ascending) ? aIdx == HighInt : (Order == DexiOrder.Descending) && aIdx == LowInt;
        }
    }
}
