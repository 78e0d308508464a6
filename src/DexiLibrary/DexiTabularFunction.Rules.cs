namespace DexiLibrary
{

	using GarneBex;
	using System;
	using System.Collections.Generic;

	public partial class DexiTabularFunction
	{
		public int ArgCount { get { return (fAttribute == null) ? 0 : fAttribute.InpCount; } }
		public int OutValCount { get { return (fAttribute?.Scale == null) ? 0 : fAttribute.Scale.Count; } }

		/// <summary>
		/// The number of defined rules that admit each output class, for example "3,4,2".
		/// </summary>
		public string FunctClassDistr
		{
			get
			{
				List<string> result = new List<string>();
				for (int i = 0; i < OutValCount; i++)
					result.Add(GetClassCount(i).ToString());
				return String.Join(",", result);
			}
		}

		/// <summary>
		/// The number of values argument aArg takes in the table.
		/// </summary>
		public int get_ArgValCount(int aArg)
		{
			return fVectors.HighVector[aArg] - fVectors.LowVector[aArg] + 1;
		}

		protected void SetArgVal(int aArg, int aRule, int aVal)
		{
			fRules[aRule].Args[aArg] = aVal;
			AffectsWeights();
		}

		/// <summary>
		/// One token per rule, separated by spaces: the arguments (DexiRule.Text), then ':' for an
		/// entered rule or '?' for one that is not, then the value: one character for a single
		/// value, two for an interval low..high, '*' for the whole output scale and '-' for an
		/// undefined value. For example "11:1 12?12 21:2 22?*".
		/// </summary>
		protected string GetAsRuleString()
		{
			List<string> result = new List<string>();
			for (int i = 0; i < Count; i++)
			{
				string val = "-";
				if (get_RuleDefined(i))
				{
					int low = get_RuleValLow(i);
					int high = get_RuleValHigh(i);
					if (low == high)
						val = IntToExtVal(low);
					else if ((low == 0) && (high == OutValCount - 1))
						val = "*";
					else
						val = IntToExtVal(low) + IntToExtVal(high);
				}
				result.Add(fRules[i].Text + (get_RuleEntered(i) ? ":" : "?") + val);
			}
			return String.Join(" ", result);
		}

		/// <summary>
		/// Finds a rule by its arguments written as in DexiRule.Text; -1 if there is none.
		/// </summary>
		public int IndexOfRule(string aRule)
		{
			if ((aRule == null) || (aRule.Length != ArgCount))
				return -1;
			int[] args = new int[aRule.Length];
			for (int i = 0; i < aRule.Length; i++)
				args[i] = ExtToIntVal(aRule[i]);
			return IndexOfRule(args);
		}

		/// <summary>
		/// Compares two values of this function in the order of its output scale.
		/// </summary>
		public PrefCompare CompareValues(DexiValue aValue1, DexiValue aValue2)
		{
			return DexiScale.MetaClass.Instance.CompareValues(aValue1, aValue2, Attribute.Scale, CompareValuesMethod(aValue1, aValue2));
		}
		/// <summary>
		/// Picks the narrowest form both values have: intervals, then sets, then distributions,
		/// else float intervals. An undefined value is equal only to another undefined one.
		/// </summary>
		public DexiCompareValuesMethod CompareValuesMethod(DexiValue aValue1, DexiValue aValue2)
		{
			DexiValue.MetaClass meta = DexiValue.MetaClass.Instance;
			if (!meta.ValueIsDefined(aValue1) || !meta.ValueIsDefined(aValue2))
				return (v1, v2) => (meta.ValueIsDefined(v1) == meta.ValueIsDefined(v2)) ? PrefCompare.Equal : PrefCompare.No;
			if (aValue1.HasIntInterval && aValue2.HasIntInterval)
				return (v1, v2) => Values.CompareIntInterval(v1.AsIntInterval, v2.AsIntInterval);
			if (aValue1.HasIntSet && aValue2.HasIntSet)
				return (v1, v2) => Values.CompareIntSet(v1.AsIntSet, v2.AsIntSet);
			if (aValue1.IsInteger && aValue2.IsInteger)
				return (v1, v2) => Values.CompareDistr(v1.AsDistribution, v2.AsDistribution);
			return (v1, v2) => Values.CompareFltInterval(v1.AsFltInterval, v2.AsFltInterval);
		}

		/// <summary>
		/// Adds a line for each shortcoming of the function: not fully determined, output values
		/// that no rule maps to, inconsistent rules, descending input scales, inputs that do not
		/// influence the value, and neighbouring input values that equally affect it.
		/// </summary>
		public void FunctionStatusReport(List<string> aList)
		{
			if (fAttribute == null)
				return;
			if (!Utils.FloatEq(Determined, 1.0))
				aList.Add(String.Format(DexiString.SDexiFrptDetermined, Utils.FltToStr(100.0 * Determined, 2, false)));
			List<string> noMap = new List<string>();
			for (int i = 0; i < OutValCount; i++)
				if (GetClassCount(i) == 0)
					noMap.Add((fAttribute.Scale as DexiDiscreteScale).get_Names(i));
			if (noMap.Count > 0)
				aList.Add(String.Format(DexiString.SDexiFrptNoMap, String.Join(", ", noMap)));
			int inc = CountInconsistentRules();
			if (inc > 0)
				aList.Add(String.Format(DexiString.SDexiFrptInconsistent, inc));
			int desc = 0;
			for (int i = 0; i < ArgCount; i++)
				if (fAttribute[i].Scale.Order == DexiOrder.Descending)
					desc++;
			if (desc > 0)
				aList.Add(String.Format(DexiString.SDexiFrptDescending, desc));
			for (int i = 0; i < ArgCount; i++)
				if (!ArgAffects(i))
					aList.Add(String.Format(DexiString.SDexiFrptNotAffects, fAttribute[i].Name));
				else
					for (int v = 0; v < fAttribute[i].Scale.Count - 1; v++)
						if (ArgValuePairEqual(i, v, v + 1))
						{
							DexiDiscreteScale scl = fAttribute[i].Scale as DexiDiscreteScale;
							aList.Add(String.Format(DexiString.SDexiFrptPairEqual, fAttribute[i].Name, scl.get_Names(v), scl.get_Names(v + 1)));
						}
		}

		/// <summary>
		/// Takes apart one line of LoadFromStringList. Column 0 marks an entered rule with any text
		/// and is empty for one that is not; columns 1..ArgCount hold the arguments as the scale
		/// strings write them. Lines whose arguments name no rule, such as headers, are skipped.
		/// </summary>
		private static bool ParseLoadLine(ref LoadState m, List<string> aLineParts, out int aRule, out bool aEntered)
		{
			DexiTabularFunction f = m.Owner;
			aRule = -1;
			aEntered = false;
			if ((aLineParts == null) || (aLineParts.Count < f.ArgCount + 2))
				return false;
			int[] args = new int[f.ArgCount];
			for (int i = 0; i < f.ArgCount; i++)
			{
				DexiValue v = m.ScaleStrings.TryParseScaleValue(aLineParts[i + 1], f.Attribute[i].Scale)?.Value;
				if ((v == null) || !v.HasIntSingle)
					return false;
				args[i] = v.AsInteger;
			}
			aRule = f.IndexOfRule(args);
			aEntered = (aLineParts[0].Trim() != String.Empty);
			return aRule >= 0;
		}

		/// <summary>
		/// Takes one token of a rule string (see GetAsRuleString) apart into m.lParse; '*' stands
		/// for 0..aMax. It fails on a token of the wrong shape; the caller checks the arguments and
		/// the bounds.
		/// </summary>
		private static bool ParseRuleToken(ref RuleStringState m, string aRule, int aMax)
		{
			int n = m.Owner.ArgCount;
			if ((aRule == null) || (aRule.Length < n + 2) || (aRule.Length > n + 3))
				return false;
			char sep = aRule[n];
			if ((sep != ':') && (sep != '?'))
				return false;
			string val = aRule.Substring(n + 1);
			m.lParse.RuleString = aRule.Substring(0, n);
			m.lParse.Entered = (sep == ':');
			m.lParse.Defined = (val != "-");
			if (!m.lParse.Defined)
				return true;
			if (val == "*")
			{
				m.lParse.Low = 0;
				m.lParse.High = aMax;
				return true;
			}
			m.lParse.Low = ExtToIntVal(val[0]);
			m.lParse.High = ExtToIntVal(val[val.Length - 1]);
			return (m.lParse.Low >= 0) && (m.lParse.Low <= m.lParse.High);
		}

		private sealed partial class ComplexRuleCover
		{
			/// <summary>
			/// The rule-text form of DexiTabularFunction.ExpandRule: widens the box aLow..aHigh one step at a time into
			/// rules of class aVal while every defined rule inside stays in the class, and adds each
			/// box that cannot be widened to aRules as aLow + aHigh.
			/// </summary>
			internal void ExpandRule(string aLow, string aHigh)
			{
				bool IsPure(string aPureLow, string aPureHigh)
				{
					if (!BeenThere.ContainsKey(aPureLow + aPureHigh))
					{
						bool ok = true;
						for (int r = 0; ok && (r < Owner.Count); r++)
						{
							string t = Owner.Rules[r].Text;
							bool inside = true;
							for (int k = 0; k < t.Length; k++)
								if ((t[k] < aPureLow[k]) || (t[k] > aPureHigh[k]))
									inside = false;
							if (inside && Owner.get_RuleDefined(r))
								ok = InClass(t);
						}
						BeenThere[aPureLow + aPureHigh] = ok;
					}
					return BeenThere[aPureLow + aPureHigh];
				}
				bool InClass(string aText)
				{
					return ArgsToIndex.ContainsKey(aText) && Owner.get_RuleDefined(ArgsToIndex[aText]) && IsInClass(aText);
				}
				string Step(string aText, int aArg, int aDelta)
				{
					return aText.Substring(0, aArg) + IntToExtVal(ExtToIntVal(aText[aArg]) + aDelta) + aText.Substring(aArg + 1);
				}
				bool expanded = false;
				for (int i = 0; i < Owner.ArgCount; i++)
					if (ExtToIntVal(aHigh[i]) < Owner.Attribute[i].Scale.Count - 1)
					{
						string h = Step(aHigh, i, 1);
						if (InClass(h) && IsPure(aLow, h))
						{
							ExpandRule(aLow, h);
							expanded = true;
						}
					}
				for (int i = 0; i < Owner.ArgCount; i++)
					if (ExtToIntVal(aLow[i]) > 0)
					{
						string l = Step(aLow, i, -1);
						if (InClass(l) && IsPure(l, aHigh))
						{
							ExpandRule(l, aHigh);
							expanded = true;
						}
					}
				if (!expanded && !aRules.Contains(aLow + aHigh))
					aRules.Add(aLow + aHigh);
			}
		}
	}
}
