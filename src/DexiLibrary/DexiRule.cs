namespace DexiLibrary
{

	using GarneBex;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// One row of a decision table: a vector of argument values and the function value for it.
	/// A new rule holds the interval aLow..aHigh.
	/// </summary>
	public class DexiRule
	{
		private int[] fArgs;
		private DexiValue fValue;
		private bool fEntered;

		/// <summary>
		/// The arguments are copied, so callers may go on changing the array they passed.
		/// </summary>
		public DexiRule(int[] aArgs, int aLow, int aHigh, bool aEntered)
		{
			fArgs = Utils.CopyIntArray(aArgs, 0);
			fValue = new DexiIntInterval(aLow, aHigh);
			fEntered = aEntered;
		}

		public int[] Args { get { return fArgs; } }
		public int ArgCount { get { return fArgs.Length; } }
		public int this[int aArg] { get { return fArgs[aArg]; } }
		public DexiValue Value { get { return fValue; } set { fValue = value; } }
		public bool Entered { get { return fEntered; } set { fEntered = value; } }
		public bool IsDefined { get { return DexiValue.MetaClass.Instance.ValueIsDefined(fValue); } }

		/// <summary>
		/// Setting one bound keeps the other one, or takes the same value on an undefined rule.
		/// The interval is stored as given: SetRuleVal sets the low bound before the high one.
		/// </summary>
		public int LowInt
		{
			get { return fValue.LowInt; }
			set { fValue = new DexiIntInterval(value, IsDefined ? fValue.HighInt : value); }
		}
		public int HighInt
		{
			get { return fValue.HighInt; }
			set { fValue = new DexiIntInterval(IsDefined ? fValue.LowInt : value, value); }
		}

		/// <summary>
		/// The arguments, one character each as in DexiTabularFunction's rule strings, for example
		/// "132" for the argument values 0, 2 and 1.
		/// </summary>
		public string Text
		{
			get
			{
				string result = String.Empty;
				foreach (int a in fArgs)
					result = result + DexiTabularFunction.IntToExtVal(a);
				return result;
			}
		}

		/// <summary>
		/// Integer values are changed in place by the table's edits, so the copy gets its own; other
		/// values are shared.
		/// </summary>
		public DexiRule Copy()
		{
			DexiRule result = new DexiRule(fArgs, 0, 0, fEntered);
			switch (fValue)
			{
				case DexiIntSingle v: result.fValue = new DexiIntSingle(v.Value); break;
				case DexiIntInterval v: result.fValue = new DexiIntInterval(v.LowInt, v.HighInt); break;
				case DexiIntSet v: result.fValue = new DexiIntSet(Utils.CopyIntArray(v.AsIntSet, 0)); break;
				case DexiDistribution v: result.fValue = new DexiDistribution(v.AsDistribution.Base, Utils.CopyFltArray(v.AsDistribution.Distr)); break;
				default: result.fValue = fValue; break;
			}
			return result;
		}
		public bool EqualTo(DexiRule aRule)
		{
			return (aRule != null) && Utils.IntArrayEq(fArgs, aRule.fArgs) && (fEntered == aRule.fEntered) && DexiValue.MetaClass.Instance.ValuesAreEqual(fValue, aRule.fValue);
		}
	}

	/// <summary>
	/// A rule's value interval as seen in a projection of a decision table.
	/// </summary>
	public struct RuleValue
	{
		public int Low;
		public int High;
		public bool Entered;
	}

	/// <summary>
	/// One token of a rule string taken apart: the arguments as text and the value.
	/// </summary>
	public struct RuleParseRec
	{
		public string RuleString;
		public bool Defined;
		public bool Entered;
		public int Low;
		public int High;
	}

	/// <summary>
	/// A box of argument vectors, each argument ranging over Low[i]..High[i], that covers rules of
	/// one class.
	/// </summary>
	public class DexiComplexRule
	{
		private int[] fLow;
		private int[] fHigh;

		public DexiComplexRule(int[] aLow, int[] aHigh)
		{
			fLow = Utils.CopyIntArray(aLow, 0);
			fHigh = Utils.CopyIntArray(aHigh, 0);
		}

		public int[] Low { get { return fLow; } }
		public int[] High { get { return fHigh; } }

		/// <summary>
		/// Orders by the low vectors and then by the high vectors, argument by argument.
		/// </summary>
		public static int Compare(DexiComplexRule aRule1, DexiComplexRule aRule2)
		{
			for (int i = 0; i < aRule1.fLow.Length; i++)
				if (aRule1.fLow[i] != aRule2.fLow[i])
					return aRule1.fLow[i].CompareTo(aRule2.fLow[i]);
			for (int i = 0; i < aRule1.fHigh.Length; i++)
				if (aRule1.fHigh[i] != aRule2.fHigh[i])
					return aRule1.fHigh[i].CompareTo(aRule2.fHigh[i]);
			return 0;
		}
		/// <summary>
		/// One item per argument, separated by ';': "2" for a single value, "0:2" for a range.
		/// </summary>
		public static string ToString(int[] aLow, int[] aHigh)
		{
			List<string> result = new List<string>();
			for (int i = 0; i < aLow.Length; i++)
				result.Add((aLow[i] == aHigh[i]) ? aLow[i].ToString() : String.Format("{0}:{1}", aLow[i], aHigh[i]));
			return String.Join(";", result);
		}
	}

	/// <summary>
	/// Whether two arguments of a function can be symmetric and, if so, the rule pairs that break
	/// the symmetry and the pairs where it can be enforced.
	/// </summary>
	public struct DexiSymmetricityStatus
	{
		public bool ArgsCountCompatible;
		public bool ArgsOrderCompatible;
		public List<IntPair> Asymmetric;
		public List<IntPair> CanEnforce;
		public bool ArgsCompatible { get { return ArgsCountCompatible && ArgsOrderCompatible; } }
	}
}
