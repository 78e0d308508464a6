/*
 * Holds a decision table with one rule per combination of argument values: Vectors enumerates the
 * combinations, and each DexiRule keeps an output interval plus an Entered flag for user input.
 * Rule setters call AffectsWeights, which only raises a dirty flag. ReviseFunction then recomputes
 * consistency, re-derives non-entered rules from entered ones, refits the regression and K/N
 * weights when flagged, and may overwrite non-entered rules by weighted rounding. Other methods
 * analyse the table: dominance, monotonicity, symmetry, gain and chi-square weights, projections
 * and box-shaped complex rules. The table stays null until SetAttribute runs, and defining DEBUG
 * keeps this file's Debug.Assert calls compiled in.
 */
#define DEBUG

namespace DexiLibrary
{

	using GarneBex;
	using RemObjects.Elements.RTL; using String = System.String;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	public partial class DexiTabularFunction : DexiFunction
	{
		/// <summary>
		/// One rule per argument vector, null until an attribute is set. Evaluate, IndexOfRule and
		/// the projections read this list at the position fVectors.IndexOf returns, so list order
		/// must stay aligned with the vector enumeration; ReverseAttr re-sorts after rewriting
		/// argument values for that reason.
		/// </summary>
		private List<DexiRule> fRules;
		/// <summary>
		/// Enumerates every argument combination between an all-zero low vector and the attribute's
		/// Domain() as high vector; also validates and indexes vectors for lookups.
		/// </summary>
		private Vectors fVectors;
		/// <summary>
		/// When true, ReviseFunction overwrites non-entered rules with values from the K/N fit;
		/// ResetWeightKN turns it off when that fit fails.
		/// </summary>
		private bool fUseWeights;
		/// <summary>
		/// Chooses how ReviseFunction treats non-entered rules: true bounds them by dominance from
		/// entered rules (UpdateValues), false resets them to the full interval.
		/// </summary>
		private bool fUseConsist;
		/// <summary>
		/// Zero rounds the weighted estimate as is; any other value adds Rounding * 1e-12 before
		/// rounding, which tips exact halves up or down depending on its sign.
		/// </summary>
		private int fRounding;
		/// <summary>
		/// Slope of the line fitted by CalcWeightKN from the weighted argument sum to the rule
		/// value midpoint.
		/// </summary>
		private double fFunctK;
		/// <summary>
		/// Intercept of the same fitted line; WeightedRequired returns K * sum + N.
		/// </summary>
		private double fFunctN;
		/// <summary>
		/// 0 before any fit, 1 after a successful CalcWeightKN, -1 after ResetWeightKN; a negative
		/// state makes ReviseFunction refit even when weights are off.
		/// </summary>
		private int fKNState;
		/// <summary>
		/// 0 before the first revision, then 1 when IsConsistent held at the last revision and -1
		/// when it did not.
		/// </summary>
		private int fCstState;
		/// <summary>
		/// Dirty flag raised by AffectsWeights; ReviseFunction recalculates weights only while it
		/// is set and clears it at the end of an automated revision.
		/// </summary>
		private bool fRecalcWeights;
		/// <summary>
		/// User-required weights, one per argument, normalized to sum 100; CalcWeightKN resets them
		/// to equal weights if the array length no longer matches ArgCount.
		/// </summary>
		private double[] fRequiredWeights;
		/// <summary>
		/// ArgCount + 1 regression coefficients from CalcActualWeights; the last entry is the
		/// intercept used by WeightedActual.
		/// </summary>
		private double[] fWeightFactors;
		/// <summary>
		/// Absolute regression coefficients normalized to sum 100, showing each argument's share of
		/// influence per unit step.
		/// </summary>
		private double[] fActualWeights;
		/// <summary>
		/// Like ActualWeights, but each coefficient is first multiplied by its scale's value count
		/// minus one, so it reflects the effect over the whole scale.
		/// </summary>
		private double[] fNormActualWeights;
		/// <summary>
		/// Character code for internal values: index 0 is '1', 8 is '9', 9 is 'A' and 35 is 'a';
		/// its 61 characters allow values 0 to 60, the range IntToExtVal accepts.
		/// </summary>
		private const string RuleVals = "123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
		/// <summary>
		/// CanCreateOn rejects attributes whose space size exceeds 3000 rules.
		/// </summary>
		public const int SpaceSizeLimit = 3000;
		public const int SpaceSizeWarning = 500;
		/// <summary>
		/// Rebuilds fRules from scratch: one rule per enumerated vector, each starting with the
		/// full interval 0 to OutValCount - 1 and not entered, so the whole table is undetermined.
		/// An empty enumeration leaves an empty list, not null.
		/// </summary>
		protected void CreateDecisionTable()
		{
			Debug.Assert(CanSetAttribute(fAttribute), "CanSetAttribute(fAttribute)");
			int[] a = Utils.NewIntArray(ArgCount, 0);
			int[] b = fAttribute.Domain();
			fVectors = new Vectors(a, b);
			fRules = new List<DexiRule>();
			// Guards First/Next, which the do-while would otherwise run once on an empty
			// enumeration.
			if (fVectors.Count <= 0)
				return;
			fVectors.First();
			do
			{
				var irec = new DexiRule(fVectors.Vector, 0, OutValCount - 1, false);
				fRules.Add(irec);
			} while (fVectors.Next());
		}
		/// <summary>
		/// Changing the attribute discards all rules and weights, since the argument space and
		/// output scale may differ.
		/// </summary>
		protected override void SetAttribute(DexiAttribute aAtt)
		{
			base.SetAttribute(aAtt);
			// Nulled before the early return so that a null attribute leaves Count at zero rather
			// than keeping a table for the old attribute.
			fRules = null;
			fVectors = null;
			if (fAttribute == null)
				return;
			CreateDecisionTable();
			fWeightFactors = Utils.NewFltArray(ArgCount + 1, 0.0);
			fActualWeights = Utils.NewFltArray(ArgCount, 0.0);
			fNormActualWeights = Utils.NewFltArray(ArgCount, 0.0);
			// Starts with equal required weights; after NormSum each of four arguments gets 25.
			fRequiredWeights = Utils.NewFltArray(ArgCount, 1.0);
			Values.NormSum(ref fRequiredWeights, 100.0);
			// A fresh table has nothing entered, so there is nothing to recalculate yet.
			fRecalcWeights = false;
		}
		/// <summary>
		/// Zero while no attribute is set, which makes every Count-bounded loop in this class a
		/// no-op.
		/// </summary>
		protected override int GetCount()
		{
			return ((fRules != null) ? fRules.Count : 0);
		}

		public int EntCount { get { return GetEntCount(); } }
		/// <summary>
		/// Counts rules marked entered by the user, whether or not their value is defined.
		/// </summary>
		protected int GetEntCount()
		{
			int a;
			a = 0;
			for (int i = 0; i < Count; i++)
				if (get_RuleEntered(i))
					a++;
			return a;
		}

		public int DefCount { get { return GetDefCount(); } }
		/// <summary>
		/// Counts rules whose value is defined, entered or not.
		/// </summary>
		protected int GetDefCount()
		{
			int a;
			a = 0;
			for (int i = 0; i < Count; i++)
				if (get_RuleDefined(i))
					a++;
			return a;
		}

		public int EntDefCount { get { return GetEntDefCount(); } }
		/// <summary>
		/// Counts rules that are both entered and defined; Consistency uses this as its
		/// denominator.
		/// </summary>
		protected int GetEntDefCount()
		{
			int a;
			a = 0;
			for (int i = 0; i < Count; i++)
				if (get_RuleEnteredDefined(i))
					a++;
			return a;
		}
		/// <summary>
		/// Counts defined rules whose interval contains aClass, so a rule with interval 1..3 adds
		/// one to each of classes 1, 2 and 3.
		/// </summary>
		protected override int GetClassCount(int aClass)
		{
			int a;
			a = 0;
			for (int i = 0; i < Count; i++)
				if ((fRules[i].IsDefined) && ((get_RuleValLow(i) <= aClass) && (aClass <= get_RuleValHigh(i))))
					a++;
			return a;
		}
		/// <summary>
		/// Entered rules over all rules, for example "12/27".
		/// </summary>
		protected override string GetItemRatio()
		{
			return String.Format("{0}/{1}", EntCount, Count);
		}

		/// <summary>
		/// Two-index indexer exposed under the name ArgVal; the first index is the argument and the
		/// second the rule, the reverse of the fRules[rule][arg] order used inside.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ArgVal")]
		public int this[int aArg, int aRule] { get { return GetArgVal(aArg, aRule); } }
		protected int GetArgVal(int aArg, int aRule)
		{
			return fRules[aRule][aArg];
		}
		public int[] get_ArgValues(int aRule)
		{
			return GetArgValues(aRule);
		}
		protected int[] GetArgValues(int aRule)
		{
			return fRules[aRule].Args;
		}

		public DexiValue get_RuleValue(int aRule)
		{
			return GetRuleValue(aRule);
		}
		public void set_RuleValue(int aRule, DexiValue value)
		{
			SetRuleValue(aRule, value);
		}
		protected DexiValue GetRuleValue(int aRule)
		{
			return fRules[aRule].Value;
		}
		/// <summary>
		/// Setting a whole value also marks the rule as entered, so UndefineValue,
		/// DuplicateFunctionValue and LoadFromStringList produce entered rules unless they reset
		/// the flag afterwards.
		/// </summary>
		protected void SetRuleValue(int aRule, DexiValue aValue)
		{
			fRules[aRule].Value = aValue;
			fRules[aRule].Entered = true;
			AffectsWeights();
		}

		public int get_RuleValLow(int aRule)
		{
			return GetRuleValLow(aRule);
		}
		public void set_RuleValLow(int aRule, int value)
		{
			SetRuleValLow(aRule, value);
		}
		protected int GetRuleValLow(int aRule)
		{
			return fRules[aRule].LowInt;
		}
		/// <summary>
		/// Unlike SetRuleValue, the bound setters leave Entered unchanged, so derived values
		/// written by UpdateValues and weighted rounding stay non-entered.
		/// </summary>
		protected void SetRuleValLow(int aRule, int aVal)
		{
			fRules[aRule].LowInt = aVal;
			AffectsWeights();
		}

		public int get_RuleValHigh(int aRule)
		{
			return GetRuleValHigh(aRule);
		}
		public void set_RuleValHigh(int aRule, int value)
		{
			SetRuleValHigh(aRule, value);
		}
		protected int GetRuleValHigh(int aRule)
		{
			return fRules[aRule].HighInt;
		}
		protected void SetRuleValHigh(int aRule, int aVal)
		{
			fRules[aRule].HighInt = aVal;
			AffectsWeights();
		}

		public void set_RuleVal(int aRule, int value)
		{
			SetRuleVal(aRule, value);
		}
		protected void SetRuleVal(int aRule, int aVal)
		{
			SetRuleVal(aRule, aVal, aVal);
		}
		/// <summary>
		/// Sets low before high, and each half calls AffectsWeights.
		/// </summary>
		protected void SetRuleVal(int aRule, int aLow, int aHigh)
		{
			SetRuleValLow(aRule, aLow);
			SetRuleValHigh(aRule, aHigh);
		}

		public bool get_RuleEntered(int aRule)
		{
			return GetRuleEntered(aRule);
		}
		public void set_RuleEntered(int aRule, bool value)
		{
			SetRuleEntered(aRule, value);
		}
		protected bool GetRuleEntered(int aRule)
		{
			return fRules[aRule].Entered;
		}
		protected void SetRuleEntered(int aRule, bool aEnt)
		{
			fRules[aRule].Entered = aEnt;
			AffectsWeights();
		}

		public bool get_RuleEnteredDefined(int aRule)
		{
			return GetRuleEnteredDefined(aRule);
		}
		protected bool GetRuleEnteredDefined(int aRule)
		{
			return (GetRuleDefined(aRule) && GetRuleEntered(aRule));
		}

		public bool UseConsist { get { return fUseConsist; } set { SetUseConsist(value); } }
		/// <summary>
		/// Revises immediately so non-entered rules are re-derived under the new mode rather than
		/// keeping values computed under the old one.
		/// </summary>
		protected void SetUseConsist(bool aUseConsist)
		{
			fUseConsist = aUseConsist;
			AffectsWeights();
			ReviseFunction(true);
		}

		public bool get_RuleDefined(int aRule)
		{
			return GetRuleDefined(aRule);
		}
		/// <summary>
		/// An index outside 0..Count-1 yields false instead of throwing, so callers such as
		/// RuleClassProb may pass any index.
		/// </summary>
		protected bool GetRuleDefined(int aRule)
		{
			return (((0 <= aRule) && (aRule < Count)) && fRules[aRule].IsDefined);
		}

		public List<DexiRule> Rules { get { return fRules; } }
		public bool UseWeights { get { return fUseWeights; } set { fUseWeights = value; } }
		public int Rounding { get { return fRounding; } set { fRounding = value; } }
		public int KNState { get { return fKNState; } }
		public int CstState { get { return fCstState; } }
		public double[] RequiredWeights { get { return fRequiredWeights; } set { fRequiredWeights = value; } }
		public double[] WeightFactors { get { return fWeightFactors; } set { fWeightFactors = value; } }
		public double[] ActualWeights { get { return fActualWeights; } set { fActualWeights = value; } }
		public double[] NormActualWeights { get { return fNormActualWeights; } set { fNormActualWeights = value; } }
		public string AsRuleString { get { return GetAsRuleString(); } }

		/// <summary>
		/// Share of rules entered: 9 entered out of 27 gives 0.333; an empty table gives 0.
		/// </summary>
		protected override double GetDefined()
		{
			return ((Count != 0) ? (double)EntCount / Count : 0.0);
		}
		/// <summary>
		/// Averages 1 - width / (OutValCount - 1) over all rules. With four output values a rule
		/// 1..2 scores 1 - 1/3 = 0.667 and a rule 0..3 scores 0; undefined rules take width 0 and
		/// score 1.
		/// </summary>
		protected override double GetDetermined()
		{
			int a;
			int i;
			double aValue;
			double result = 0.0;
			if (Count <= 0)
				return result;
			a = (OutValCount - 1);
			for (i = 0; i < Count; i++)
			{
				if (get_RuleDefined(i))
				{
					aValue = System.Math.Abs(get_RuleValHigh(i) - get_RuleValLow(i));
				}
				else
					aValue = 0.0;
				// The divisor a is the widest possible interval, so a single-valued rule adds
				// exactly 1.
				result = (result + (1 - (aValue / a)));
			}
			result = (result / Count);
			return result;
		}
		/// <summary>
		/// Yields for instance "Rules: 12/27 (44.44%), determined: 61.5% [...]", the bracket
		/// holding the class distribution string.
		/// </summary>
		protected override string GetFunctString()
		{
			return String.Format("Rules: {0}/{1} ({2}%), determined: {3:0.##}% [{4}]", EntCount, Count, Utils.FltToStr((Count != 0) ? (100.0 * EntCount / Count) : 0.0, 2, false), Utils.FltToStr((100.0 * Determined), 2, false), FunctClassDistr);
		}

		/// <summary>
		/// True makes the last argument the most significant sort key; false makes the first
		/// argument most significant.
		/// </summary>
		protected void SetDexOrder(bool aOrder)
		{
			if (aOrder)
				fRules.Sort(CompareRulesFromLast);
			else
				fRules.Sort(CompareRulesFromFirst);
		}
		/// <summary>
		/// Compares from the last argument backwards: [0,2] against [1,1] returns 1 at the last
		/// position, so [0,2] sorts after [1,1].
		/// </summary>
		private static int CompareRulesFromLast(DexiRule a1, DexiRule a2)
		{
			int result = 0;
			int i;
			for (i = (a1.ArgCount - 1); i >= 0; i--)
			if (a1[i] > a2[i])
				return 1;
			else if (a1[i] < a2[i])
				return -1;
			return result;
		}

		/// <summary>
		/// Compares from the first argument forwards: [0,2] against [1,1] returns -1 at the first
		/// position, so [0,2] sorts before [1,1].
		/// </summary>
		private static int CompareRulesFromFirst(DexiRule a1, DexiRule a2)
		{
			int result = 0;
			int i;
			for (i = 0; i < a1.ArgCount; i++)
			if (a1[i] > a2[i])
				return 1;
			else if (a1[i] < a2[i])
				return -1;
			return result;
		}

		/// <summary>
		/// Restores first-argument-major order; ReverseAttr relies on this after rewriting argument
		/// values.
		/// </summary>
		protected void SortRules()
		{
			SetDexOrder(false);
		}

		/// <summary>
		/// Positions of aProj holding a character below '0' act as wildcards; every other character
		/// must equal the rule's text at that position.
		/// </summary>
		[Obsolete]
		protected bool RuleMatch(int aRule, string aProj)
		{
			string rule;
			bool result = false;
			// A projection of the wrong length matches no rule.
			if ((aProj == null ? 0 : aProj.Length) != ArgCount)
				return result;
			rule = fRules[aRule].Text;
			int i;
			for (i = 0; i < aProj.Length; i++)
				if ((aProj[i] >= '0') && (aProj[i] != rule[i]))
					return result;
			result = true;
			return result;
		}
		/// <summary>
		/// Negative entries in aMatch are wildcards; all other entries must equal the rule's
		/// argument value exactly.
		/// </summary>
		protected bool RuleMatch(int aRule, int[] aMatch)
		{
			bool result = false;
			if ((aMatch == null ? 0 : aMatch.Length) != ArgCount)
				return result;
			int i;
			for (i = 0; i < (aMatch == null ? 0 : aMatch.Length); i++)
			if ((aMatch[i] >= 0) && (this[i, aRule] != aMatch[i]))
				return result;
			result = true;
			return result;
		}

		/// <summary>
		/// True when rule 2 is rule 1 with the values of the two arguments swapped and every other
		/// argument equal. For arguments 0 and 1, rules [0,2,1] and [2,0,1] qualify, while [0,2,1]
		/// and [2,0,2] do not.
		/// </summary>
		protected bool SymComparable(int lArg1, int lArg2, int lRule1, int lRule2)
		{
			bool result = ((this[lArg1, lRule1] == this[lArg2, lRule2]) && (this[lArg2, lRule1] == this[lArg1, lRule2]));
			if (!result)
				return result;
			int i;
			for (i = 0; i < ArgCount; i++)
				if ((i != lArg1) && (i != lArg2) && (this[i, lRule1] != this[i, lRule2]))
					return false;
			return result;
		}

		/// <summary>
		/// Requires a distributable output scale, at least one input and a space size from 0 to
		/// SpaceSizeLimit inclusive; a negative space size is rejected like an oversized one.
		/// </summary>
		public static bool CanCreateOn(DexiAttribute aAtt)
		{
			bool b;
			if ((aAtt != null) && (aAtt.Scale != null && (aAtt.Scale.IsDistributable)))
				if (aAtt.InpCount > 0)
				{
					long aValue = aAtt.SpaceSize;
					if ((0 <= aValue) && (aValue <= SpaceSizeLimit))
						b = true;
					else
						b = false;
				}
				else
					b = false;
			else
				b = false;
			return b;
		}

		/// <summary>
		/// Returns the character's position in RuleVals: '1' gives 0 and 'A' gives 9.
		/// </summary>
		public static int ExtToIntVal(char aExtCh)
		{
			int result = Utils.Pos0(aExtCh.ToString(), RuleVals);
			return result;
		}

		/// <summary>
		/// Inverse of ExtToIntVal for 0 to 60 inclusive; anything outside yields null rather than
		/// throwing.
		/// </summary>
		public static string IntToExtVal(int aIntVal)
		{
			string result;
			if ((0 <= aIntVal) && (aIntVal <= 60))
			{
				result = new string(RuleVals[aIntVal], 1);
			}
			else
				result = null;
			return result;
		}

		/// <summary>
		/// Only n is used; the state argument is ignored.
		/// </summary>
		private static string RuleValText(ref RuleValState aM, int n)
		{
			return RuleVals[n].ToString();
		}

		/// <summary>
		/// True when any argument's scale has fewer than two values (a missing attribute or scale
		/// counts as zero), or when any rule value is undefined or not an integer interval.
		/// </summary>
		public override bool UsesDexiLibraryFeatures()
		{
			bool result = false;
			for (int i = 0; i < ArgCount; i++)
			if ((Attribute?[i]?.Scale?.Count ?? 0) < 2)
				return true;
			for (int i = 0; i < Count; i++)
			{
				DexiValue irec = get_RuleValue(i);
				if ((!DexiValue.MetaClass.Instance.ValueIsDefined(irec)) || (!irec.HasIntInterval))
					return true;
			}
			return result;
		}

		/// <summary>
		/// New functions start with consistency enforcement on and weights off; the table is built
		/// only when an attribute is given.
		/// </summary>
		public DexiTabularFunction(DexiAttribute aAtt = null) : base(aAtt)
		{
			fRules = null;
			fVectors = null;
			fUseWeights = false;
			fUseConsist = true;
			fRounding = 0;
			fKNState = 0;
			fCstState = 0;
			fRecalcWeights = false;
			if (aAtt != null)
				SetAttribute(aAtt);
		}

		/// <summary>
		/// Dispatches through the metaclass, which forwards to the static CanCreateOn, so the
		/// creation rules and the attribute-setting rules stay the same.
		/// </summary>
		public override bool CanSetAttribute(DexiAttribute aAtt)
		{
			return ((MetaClass)GetMetaClass()).CanCreateOn(aAtt);
		}
		public override void Clear()
		{
			base.Clear();
			ClearValues();
		}
		/// <summary>
		/// Returns the rule to the same undetermined, non-entered state that CreateDecisionTable
		/// gives it.
		/// </summary>
		public void ClearValue(int aRule)
		{
			fRules[aRule].LowInt = 0;
			fRules[aRule].HighInt = OutValCount - 1;
			fRules[aRule].Entered = false;
			AffectsWeights();
		}
		public void ClearValues()
		{
			int i;
			for (i = 0; i < Count; i++)
				ClearValue(i);
		}

		/// <summary>
		/// Goes through SetRuleValue, so the undefined rule becomes entered; SetAsRuleString resets
		/// the flag afterwards when needed.
		/// </summary>
		public void UndefineValue(int aRule)
		{
			SetRuleValue(aRule, new DexiUndefinedValue());
		}
		/// <summary>
		/// Resets derived values while keeping the user's own entries.
		/// </summary>
		public void ClearNonEnteredValues()
		{
			int i;
			for (i = 0; i < Count; i++)
				if (!get_RuleEntered(i))
					ClearValue(i);
		}
		/// <summary>
		/// Only raises the flag; the expensive recalculation is deferred to ReviseFunction so a
		/// batch of edits triggers it once.
		/// </summary>
		public void AffectsWeights()
		{
			fRecalcWeights = true;
		}
		/// <summary>
		/// Builds a fresh table for the same attribute and then overwrites rules and weights with
		/// this function's state.
		/// </summary>
		public override object CopyFunction()
		{
			object a = new DexiTabularFunction(fAttribute);
			(a as DexiTabularFunction).AssignFunction(this);
			return a;
		}

		/// <summary>
		/// Besides base checks and compatible output scales, the source must have the same rule
		/// count and an identical domain, so rule indices correspond one to one.
		/// </summary>
		public override bool CanAssignFunction(DexiFunction aFnc)
		{
			bool result;
			if ((base.CanAssignFunction(aFnc) && (aFnc is DexiTabularFunction) && (aFnc.Attribute != null)) && DexiScale.MetaClass.Instance.AssignmentCompatibleScales(Attribute?.Scale, aFnc?.Attribute?.Scale))
				result = ((aFnc.Count == Count) && Utils.IntArrayEq(aFnc.Attribute.Domain(), fAttribute.Domain()));
			else
				result = false;
			return result;
		}
		/// <summary>
		/// The base assignment runs even when the tabular part is rejected; in that case rules and
		/// weights keep their old contents.
		/// </summary>
		public override void AssignFunction(DexiFunction aFnc)
		{
			base.AssignFunction(aFnc);
			if (CanAssignFunction(aFnc))
			{
				DexiTabularFunction a = (aFnc as DexiTabularFunction);
				fRules = new List<DexiRule>();
				// Rebuilds the enumeration from the source's bounds rather than sharing its
				// Vectors object.
				fVectors = new Vectors(a.fVectors.LowVector, a.fVectors.HighVector);
				List<DexiRule> irecs1 = a.Rules;
				if (irecs1 != null)
				{
					foreach (var irec in irecs1)
					{
						var irec2 = irec.Copy();
						fRules.Add(irec2);
					}
				}
				// Settings, fit results and the dirty flag are copied as well, so the copy revises
				// exactly as the source would.
				fUseWeights = a.UseWeights;
				fUseConsist = a.UseConsist;
				fRounding = a.Rounding;
				fFunctK = a.fFunctK;
				fFunctN = a.fFunctN;
				fKNState = a.fKNState;
				fCstState = a.fCstState;
				fRecalcWeights = a.fRecalcWeights;
				fWeightFactors = Utils.CopyFltArray(a.WeightFactors, 0, -1);
				fRequiredWeights = Utils.CopyFltArray(a.RequiredWeights, 0, -1);
				fActualWeights = Utils.CopyFltArray(a.ActualWeights, 0, -1);
				fNormActualWeights = Utils.CopyFltArray(a.NormActualWeights, 0, -1);
			}
		}
		/// <summary>
		/// Dominance needs a non-empty argument space in addition to the base conditions.
		/// </summary>
		public override bool CanUseDominance()
		{
			return (base.CanUseDominance() && (fAttribute.SpaceSize > 0));
		}
		/// <summary>
		/// Needs an ordered output with at least two values, at least two inputs and a non-empty
		/// space; every argument that has a scale must be distributable and ordered, while
		/// arguments without a scale are skipped.
		/// </summary>
		public override bool CanUseWeights()
		{
			bool result;
			if ((fAttribute?.Scale != null) && ((OutValCount >= 2) && fAttribute.Scale.IsOrdered && ((fAttribute.InpCount >= 2) && (fAttribute.SpaceSize > 0))))
			{
				result = true;
				for (int i = 0; i < ArgCount; i++)
				{
					DexiAttribute alAttr = fAttribute[i];
					if (alAttr?.Scale != null)
						if ((!alAttr.Scale.IsDistributable) || (!alAttr.Scale.IsOrdered))
							return false;
				}
			}
			else
				result = false;
			return result;
		}
		/// <summary>
		/// Same preconditions as weights, plus Determined must equal 1, meaning no rule has an
		/// interval wider than a single value.
		/// </summary>
		public override bool CanUseMultilinear()
		{
			bool result;
			if ((fAttribute?.Scale != null) && ((OutValCount >= 2) && fAttribute.Scale.IsOrdered && ((fAttribute.InpCount >= 2) && (fAttribute.SpaceSize > 0))))
			{
				result = Utils.FloatEq(Determined, 1.0);
			}
			else
				result = false;
			return result;
		}
		/// <summary>
		/// For each non-entered defined rule, takes the highest lower bound of entered rules it
		/// dominates and the lowest upper bound of entered rules dominating it. Example: an entered
		/// rule below with 1..2 and one above with 3..3 give 1..3. The bounds restart from the full
		/// range each time, so earlier narrowing is recomputed, not compounded.
		/// </summary>
		public void UpdateValues()
		{
			// Without an output order no dominance applies, so derived values are only reset.
			if (Attribute.Scale.Order == DexiOrder.None)
			{
				ClearNonEnteredValues();
				return;
			}
			int i;
			int iLow;
			int j;
			for (i = 0; i < Count; i++)
			if (!get_RuleEntered(i) && get_RuleDefined(i))
			{
				iLow = 0;
				int iHigh = OutValCount - 1;
				for (j = 0; j < Count; j++)
				if (get_RuleEnteredDefined(j))
					switch (CompareRules(j, i))
					{
						// Rule j is no better than rule i in every argument, so rule i may not
						// fall below j's lower bound.
						case GarneBex.PrefCompare.Lower:
							iLow = System.Math.Max(iLow, get_RuleValLow(j));
							break;
						// Rule j is no worse than rule i, so rule i may not exceed j's upper
						// bound.
						case GarneBex.PrefCompare.Greater:
							iHigh = System.Math.Min(iHigh, get_RuleValHigh(j));
							break;
					}
				// Crossed bounds mean the entered rules conflict for this rule; it then keeps its
				// current interval.
				if (iLow <= iHigh)
					SetRuleVal(i, iLow, iHigh);
			}
		}
		/// <summary>
		/// Replaces every rule that is not both entered and defined with a single rounded weighted
		/// value; does nothing while weights are off.
		/// </summary>
		public void UpdateWeightedRounded()
		{
			int i;
			if (!fUseWeights)
				return;
			for (i = 0; i < Count; i++)
			if (!get_RuleEnteredDefined(i))
				set_RuleVal(i, WeightedRounded(i));
		}
		/// <summary>
		/// With aExistingBounds the rounded estimate is clamped into the rule's current interval:
		/// an estimate of 3 against 1..2 gives 2, an estimate of 0 gives 1. Otherwise it is clamped
		/// only to the output range.
		/// </summary>
		public void UpdateWeightedRounded(bool aExistingBounds)
		{
			int i;
			int iUpper;
			int iMax;
			int iMin;
			int iLower;
			if (!fUseWeights)
				return;
			for (i = 0; i < Count; i++)
			if (!get_RuleEnteredDefined(i))
			{
				if (aExistingBounds)
				{
					iUpper = WeightedRounded(i);
					iMax = get_RuleValHigh(i);
					iMin = System.Math.Min(iUpper, iMax);
					iLower = get_RuleValLow(i);
					set_RuleVal(i, System.Math.Max(iMin, iLower));
				}
				else
				{
					iLower = WeightedRounded(i);
					iUpper = (OutValCount - 1);
					iMin = System.Math.Min(iLower, iUpper);
					set_RuleVal(i, System.Math.Max(iMin, 0));
				}
			}
		}
		/// <summary>
		/// Same sequence as ReviseFunction, except that an inconsistent table also switches
		/// consistency enforcement off directly, and aFreeze stops after the state update.
		/// </summary>
		[Obsolete]
		public void UpdateFunction(bool aFreeze = false)
		{
			if (IsConsistent())
				fCstState = 1;
			else
			{
				fCstState = -1;
				// Set on the field, so SetUseConsist's own revision does not run here.
				fUseConsist = false;
			}
			if (aFreeze)
				return;
			if (UseConsist)
				UpdateValues();
			else
				ClearNonEnteredValues();
			if ((UseWeights) && (fRecalcWeights))
				CalcActualWeights(true);
			if (((UseWeights) || (KNState < 0)) && (fRecalcWeights))
				CalcWeightKN(false);
			if (UseWeights)
				UpdateWeightedRounded(UseConsist);
			fRecalcWeights = false;
		}

		/// <summary>
		/// Order matters: dominance bounds are set before weighted rounding because rounding with
		/// UseConsist clamps into those bounds. Narrowing in UpdateValues goes through SetRuleVal,
		/// which raises fRecalcWeights, so weights are refit in the same call.
		/// </summary>
		public override void ReviseFunction(bool aAutomation = true)
		{
			if (IsConsistent())
				fCstState = 1;
			else
				fCstState = -1;
			// A non-automated revision updates only fCstState and leaves the dirty flag raised for
			// the next automated one.
			if (!aAutomation)
				return;
			if (UseConsist)
				UpdateValues();
			else
				ClearNonEnteredValues();
			if ((UseWeights) && (fRecalcWeights))
				CalcActualWeights(true);
			// A previously failed fit (KNState below zero) is retried even when weights are off.
			if (((UseWeights) || (KNState < 0)) && (fRecalcWeights))
				CalcWeightKN(false);
			if (UseWeights)
				UpdateWeightedRounded(UseConsist);
			// Cleared last so the flag raised by the value updates above does not force another
			// refit.
			fRecalcWeights = false;
		}
		/// <summary>
		/// Returns -1 for a vector outside the enumeration instead of letting IndexOf see it.
		/// </summary>
		public int IndexOfRule(int[] aRule)
		{
			int result = -1;
			if (!fVectors.ValidVector(aRule))
				return result;
			result = fVectors.IndexOf(aRule);
			return result;
		}
		/// <summary>
		/// Dominance between two rules under each argument's declared order. Equal when all
		/// arguments match; Lower when rule 1 is never better and worse somewhere; Greater the
		/// other way round; No when directions conflict or a differing argument is unordered. With
		/// ascending scales, [0,1] against [1,1] is Lower and [0,2] against [1,1] is No.
		/// </summary>
		public GarneBex.PrefCompare CompareRules(int aRule1, int aRule2)
		{
			GarneBex.PrefCompare result = GarneBex.PrefCompare.Equal;
			int i;
			DexiOrder iOrder;
			int val1;
			int val2;
			for (i = 0; i < ArgCount; i++)
			{
				iOrder = Attribute[i].Scale.Order;
				val1 = this[i, aRule1];
				val2 = this[i, aRule2];
				// Equal values say nothing about direction, so they leave the running result
				// unchanged.
				if (val1 == val2) 
				{
				}
				else
				{
					switch (iOrder)
					{
						case DexiOrder.Ascending:
							if (val1 < val2)
								if ((result == GarneBex.PrefCompare.Equal) || (result == GarneBex.PrefCompare.Lower))
									result = GarneBex.PrefCompare.Lower;
								else
									return GarneBex.PrefCompare.No;
							else if ((result == GarneBex.PrefCompare.Equal) || (result == GarneBex.PrefCompare.Greater))
								result = GarneBex.PrefCompare.Greater;
							else
								return GarneBex.PrefCompare.No;
							break;
						case DexiOrder.Descending:
							if (val1 < val2)
								if ((result == GarneBex.PrefCompare.Equal) || (result == GarneBex.PrefCompare.Greater))
									result = GarneBex.PrefCompare.Greater;
								else
									return GarneBex.PrefCompare.No;
							else if ((result == GarneBex.PrefCompare.Equal) || (result == GarneBex.PrefCompare.Lower))
								result = GarneBex.PrefCompare.Lower;
							else
								return GarneBex.PrefCompare.No;
							break;
						// A difference on an unordered argument makes the rules incomparable
						// whatever the other arguments say.
						default:
							return GarneBex.PrefCompare.No;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// No unless the rules differ only in aArg; then compares that argument alone. On an
		/// ascending scale, [2,1] against [3,1] with aArg 0 gives Lower.
		/// </summary>
		public GarneBex.PrefCompare CompareArgValues(int aArg, int aRule1, int aRule2)
		{
			GarneBex.PrefCompare result = GarneBex.PrefCompare.No;
			DexiScale scale;
			DexiOrder iOrder;
			int i;
			scale = Attribute?[aArg]?.Scale;
			if (scale == null)
				return result;
			iOrder = scale.Order;
			for (i = 0; i < ArgCount; i++)
			if ((i != aArg) && (this[i, aRule1] != this[i, aRule2]))
				return result;
			// Equal when the values match, No for an unordered scale, else Lower or Greater by raw
			// value.
			result = (this[aArg, aRule1] != this[aArg, aRule2]) ? ((iOrder != DexiOrder.None) ? ((this[aArg, aRule1] <= this[aArg, aRule2]) ? GarneBex.PrefCompare.Lower : GarneBex.PrefCompare.Greater) : GarneBex.PrefCompare.No) : GarneBex.PrefCompare.Equal;
			// A descending scale flips the raw comparison, so Greater always means better in
			// preference terms.
			if (iOrder == DexiOrder.Descending)
				result = GarneBex.Values.ReversePrefCompare(result);
			return result;
		}
		/// <summary>
		/// Uses the inherited CompareValues, which decides how intervals and sets compare.
		/// </summary>
		public GarneBex.PrefCompare CompareRuleValues(int aRule1, int aRule2)
		{
			DexiValue iVal1;
			DexiValue iVal2;
			iVal1 = get_RuleValue(aRule1);
			iVal2 = get_RuleValue(aRule2);
			return CompareValues(iVal1, iVal2);
		}
		/// <summary>
		/// Two rules conflict only when both are defined, their arguments are comparable and their
		/// values differ in a direction other than the one the arguments imply. Example: rule 1
		/// dominated by rule 2 but with a higher value. Incomparable values also conflict unless
		/// the arguments are incomparable.
		/// </summary>
		public bool RuleIsConsistentWith(int aRule1, int aRule2)
		{
			bool result = true;
			GarneBex.PrefCompare iCmpRules;
			GarneBex.PrefCompare iCmpVals;
			if (Attribute.Scale.Order == DexiOrder.None)
				return result;
			// Undefined values cannot contradict anything.
			if ((get_RuleDefined(aRule1) == false) || (get_RuleDefined(aRule2) == false))
				return result;
			iCmpRules = CompareRules(aRule1, aRule2);
			if (iCmpRules == GarneBex.PrefCompare.No)
				return result;
			iCmpVals = CompareRuleValues(aRule1, aRule2);
			// Equal values fit any argument relation, including Lower and Greater.
			if (iCmpVals == GarneBex.PrefCompare.Equal)
				return result;
			result = (iCmpRules == iCmpVals);
			return result;
		}
		/// <summary>
		/// Checks the rule against entered defined rules only; comparing it with itself yields
		/// Equal and passes.
		/// </summary>
		public bool RuleIsConsistent(int aRule)
		{
			bool result = true;
			int i;
			if (Attribute.Scale.Order == DexiOrder.None)
				return result;
			for (i = 0; i < Count; i++)
			if ((get_RuleEnteredDefined(i) == true) && (!RuleIsConsistentWith(aRule, i)))
				return false;
			return result;
		}
		/// <summary>
		/// Compares every pair of entered defined rules, so the cost grows with the square of
		/// Count, up to 3000 rules.
		/// </summary>
		public override bool IsConsistent()
		{
			bool result = true;
			int i;
			if (Attribute.Scale.Order == DexiOrder.None)
				return result;
			for (i = 0; i < Count; i++)
			if ((get_RuleEnteredDefined(i) == true) && (!RuleIsConsistent(i)))
				return false;
			return result;
		}
		/// <summary>
		/// Share of entered defined rules with no conflict: 2 inconsistent out of 10 gives 0.8;
		/// with nothing entered the table counts as fully consistent.
		/// </summary>
		public double Consistency()
		{
			int aValue = CountInconsistentRules();
			int vTmp = EntDefCount;
			return ((vTmp > 0) ? (1.0 - (double)aValue / vTmp) : 1.0);
		}
		/// <summary>
		/// Returns the conflicting entered rules in ascending index order, excluding aRule itself,
		/// using a first pass to mark and size the result.
		/// </summary>
		public int[] RuleInconsistentWith(int aRule)
		{
			bool[] iMarks = new bool[Count];
			int i;
			int j;
			int result;
			if (Attribute.Scale.Order == DexiOrder.None)
				return new int[0];
			for (i = 0; i < (iMarks == null ? 0 : iMarks.Length); i++)
				iMarks[i] = false;
			result = 0;
			// Conflicts are counted only against entered defined rules, the same set
			// RuleIsConsistent uses.
			for (i = 0; i < Count; i++)
			if ((get_RuleEnteredDefined(i)) && ((aRule != i) && (!RuleIsConsistentWith(aRule, i))))
			{
				result++;
				iMarks[i] = true;
			}
			if (result == 0)
				return new int[0];
			// A second pass copies the marked indices, so the array has no unused slots.
			int[] iInc = Utils.NewIntArray(result, 0);
			j = 0;
			for (i = 0; i < (iMarks == null ? 0 : iMarks.Length); i++)
				if (iMarks[i])
				{
					iInc[j] = i;
					j++;
				}
			return iInc;
		}
		/// <summary>
		/// Counts entered defined rules that conflict with at least one other entered defined rule.
		/// </summary>
		public int CountInconsistentRules()
		{
			int i;
			int result = 0;
			if (Attribute.Scale.Order == DexiOrder.None)
				return result;
			for (i = 0; i < Count; i++)
			if ((get_RuleEnteredDefined(i)) && (!RuleIsConsistent(i)))
				result++;
			return result;
		}
		/// <summary>
		/// First derives each argument's observed order from entered rules and fails if any is
		/// None. It then checks every pair of entered defined rules under those derived orders: a
		/// dominated rule must not hold a greater or incomparable value. A Constant argument is
		/// compared like an ascending one.
		/// </summary>
		public override bool IsActuallyMonotone()
		{
			bool result = false;
			ActualOrderState m = new ActualOrderState { Owner = this };
			int i, j;

			m.ActOrder = new ActualScaleOrder[ArgCount];
			for (i = 0; i < ArgCount; i++)
			{
				m.ActOrder[i] = ArgActualOrder(i);
				if (m.ActOrder[i] == ActualScaleOrder.None)
					return result;
			}
			result = true;
			// Pairs run i < j, and each direction is handled by the Lower and Greater cases below,
			// so every unordered pair is checked once.
			for (i = 0; i < Count - 1; i++)
			if (get_RuleEnteredDefined(i))
			{
				for (j = (i + 1); j < Count; j++)
				if (get_RuleEnteredDefined(j))
				{
					// Incomparable or identical argument vectors impose no constraint on the
					// values.
					switch (CompareRulesByActualOrder(ref m, j, i))
					{
						case GarneBex.PrefCompare.No:
						case GarneBex.PrefCompare.Equal:
							break;
						case GarneBex.PrefCompare.Lower:
							switch (CompareRuleValues(j, i))
							{
								case GarneBex.PrefCompare.Equal:
								case GarneBex.PrefCompare.Lower:
									break;
								case GarneBex.PrefCompare.No:
								case GarneBex.PrefCompare.Greater:
									return false;
							};
							break;
						case GarneBex.PrefCompare.Greater:
							switch (CompareRuleValues(j, i))
							{
								case GarneBex.PrefCompare.Equal:
								case GarneBex.PrefCompare.Greater:
									break;
								case GarneBex.PrefCompare.No:
								case GarneBex.PrefCompare.Lower:
									return false;
							};
							break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Like CompareRules but using the derived orders, with no unordered case. Descending
		/// arguments are negated so a single ascending test serves both: raw 1 and 3 become -1 and
		/// -3, making 1 the greater.
		/// </summary>
		private static GarneBex.PrefCompare CompareRulesByActualOrder(ref ActualOrderState m, int aRule1, int aRule2)
		{
			GarneBex.PrefCompare result = GarneBex.PrefCompare.Equal;
			int i;
			ActualScaleOrder aOrder;
			int v1;
			int v2;
			for (i = 0; i < m.Owner.ArgCount; i++)
			{
				aOrder = m.ActOrder[i];
				v1 = m.Owner[i, aRule1];
				v2 = m.Owner[i, aRule2];
				if (aOrder == ActualScaleOrder.Descending)
				{
					v1 = -v1;
					v2 = -v2;
				}
				if (v1 == v2) 
				{
				}
				else if (v1 < v2)
					if ((result == GarneBex.PrefCompare.Equal) || (result == GarneBex.PrefCompare.Lower))
						result = GarneBex.PrefCompare.Lower;
					else
						return GarneBex.PrefCompare.No;
				else if ((result == GarneBex.PrefCompare.Equal) || (result == GarneBex.PrefCompare.Greater))
					result = GarneBex.PrefCompare.Greater;
				else
					return GarneBex.PrefCompare.No;
			}
			return result;
		}

		/// <summary>
		/// Scales of unequal size can never be symmetric. Otherwise any pair of swap-related rules
		/// with unequal values breaks symmetry; all rules are checked, entered or not, and an
		/// argument is symmetric with itself once sizes match.
		/// </summary>
		public override bool ArgIsSymmetricWith(int aArg1, int aArg2)
		{
			bool result = true;
			if (Attribute[aArg1].Scale.Count != Attribute[aArg2].Scale.Count)
				return false;
			if (aArg1 == aArg2)
				return result;
			int i, j;
			for (i = 0; i < Count - 1; i++)
			{
				for (j = (i + 1); j < Count; j++)
				if ((SymComparable(aArg1, aArg2, i, j)) && (CompareRuleValues(i, j) != GarneBex.PrefCompare.Equal))
					return false;
			}
			return result;
		}
		/// <summary>
		/// Symmetric only if the argument is symmetric with every other argument.
		/// </summary>
		public override bool ArgIsSymmetric(int aArg)
		{
			bool result = true;
			int i;
			for (i = 0; i < ArgCount; i++)
			if ((aArg != i) && (!ArgIsSymmetricWith(aArg, i)))
				return false;
			return result;
		}

		/// <summary>
		/// Share of the other arguments that are symmetric with aArg: two of three others gives
		/// 0.667; a function with one argument counts as fully symmetric.
		/// </summary>
		public override double ArgSymmetricity(int aArg)
		{
			int aValue;
			int i;
			// Avoids dividing by ArgCount - 1 = 0.
			if (ArgCount <= 1)
				return 1;
			aValue = 0;
			for (i = 0; i < ArgCount; i++)
			if ((aArg != i) && (ArgIsSymmetricWith(aArg, i)))
				aValue++;
			return (double)aValue / (ArgCount - 1);
		}
		/// <summary>
		/// Requires every argument to be symmetric with every other.
		/// </summary>
		public override bool IsSymmetric()
		{
			bool result = true;
			int i;
			for (i = 0; i < ArgCount; i++)
				if (!ArgIsSymmetric(i))
					return false;
			return result;
		}
		/// <summary>
		/// Lists each swap-related pair (i &lt; j) whose values differ; empty when both arguments
		/// are the same.
		/// </summary>
		public List<GarneBex.IntPair> AsymmetricPairs(int aArg1, int aArg2)
		{
			List<GarneBex.IntPair> result = new List<GarneBex.IntPair>();
			int i, j;
			if (aArg1 == aArg2)
				return result;
			for (i = 0; i < Count - 1; i++)
			{
				for (j = (i + 1); j < Count; j++)
				if ((SymComparable(aArg1, aArg2, i, j)) && (CompareRuleValues(i, j) != GarneBex.PrefCompare.Equal))
				{
					GarneBex.IntPair jRec = new GarneBex.IntPair(i, j);
					result.Add(jRec);
				}
			}
			return result;
		}
		/// <summary>
		/// Lists pairs (entered defined i, non-entered defined j) related by swapping the two
		/// arguments where i's interval lies inside j's, so j could take i's value without leaving
		/// its current bounds. With i at 2..2 and j at 1..3 the pair is listed; with i at 0..2 it
		/// is not.
		/// </summary>
		public List<GarneBex.IntPair> CanEnforceSymmetricity(int aArg1, int aArg2)
		{
			List<GarneBex.IntPair> result = new List<GarneBex.IntPair>();
			int i, j;
			if (aArg1 == aArg2)
				return result;
			for (i = 0; i < Count; i++)
			if (get_RuleEnteredDefined(i))
			{
				for (j = 0; j < Count; j++)
				if (((i != j) && (!get_RuleEntered(j)) && (get_RuleDefined(j))) && (SymComparable(aArg1, aArg2, i, j)))
				{
					int iI1 = get_RuleValLow(i);
					int iI2 = get_RuleValHigh(i);
					int iJ1 = get_RuleValLow(j);
					int iJ2 = get_RuleValHigh(j);
					// Both of i's bounds must fall within j's interval; checking low then high.
					if ((iJ1 <= iI1) && (iI1 <= iJ2))
					{
						int Nt = iI2;
						if ((iJ1 <= Nt) && (Nt <= iJ2))
						{
							GarneBex.IntPair jRec = new GarneBex.IntPair(i, j);
							result.Add(jRec);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Compatibility is checked first; the expensive pair searches run only when the arguments
		/// can be compared at all.
		/// </summary>
		public DexiSymmetricityStatus SymmetricityStatus(int aArg1, int aArg2)
		{
			SymmetricityState m = new SymmetricityState { Owner = this };
			DexiSymmetricityStatus result;
			m.aArg1 = aArg1;
			m.aArg2 = aArg2;
			result = ArgsCompatibility(ref m);
			if (!result.ArgsCompatible)
				return result;
			result.Asymmetric = AsymmetricPairs(m.aArg1, m.aArg2);
			result.CanEnforce = CanEnforceSymmetricity(m.aArg1, m.aArg2);
			return result;
		}
		/// <summary>
		/// Records whether the two argument scales have equal size and equal declared order; a
		/// missing attribute or scale fails both checks.
		/// </summary>
		private static DexiSymmetricityStatus ArgsCompatibility(ref SymmetricityState m)
		{
			DexiAttribute att1, att2;
			DexiScale scale1, scale2;
			DexiSymmetricityStatus result = new DexiSymmetricityStatus();
			att1 = m.Owner.fAttribute[m.aArg1];
			att2 = m.Owner.fAttribute[m.aArg2];
			scale1 = att1?.Scale;
			scale2 = att2?.Scale;
			result.ArgsCountCompatible = ((scale1 != null) && (scale2 != null) && (scale1.Count == scale2.Count));
			result.ArgsOrderCompatible = ((scale1 != null) && (scale2 != null) && (scale1.Order == scale2.Order));
			return result;
		}
		/// <summary>
		/// Starts as Constant and examines pairs of entered defined rules differing only in aArg,
		/// where rule j is better in that argument per its declared order. A higher value for j
		/// moves the result to Ascending, a lower one to Descending, and seeing both gives None.
		/// The result is relative to the declared order, and an unordered scale yields no pairs and
		/// stays Constant.
		/// </summary>
		public override ActualScaleOrder ArgActualOrder(int aArg)
		{
			ActualScaleOrder result = ActualScaleOrder.Constant;
			int i, j;
			for (i = 0; i < Count; i++)
			if (get_RuleEnteredDefined(i))
			{
				// Both directions of each pair are visited, but only the one where j compares
				// Greater is used, so each pair counts once.
				for (j = 0; j < Count; j++)
				if ((i != j) && (get_RuleEnteredDefined(j)) && (CompareArgValues(aArg, j, i) == GarneBex.PrefCompare.Greater))
					switch (CompareRuleValues(j, i))
					{
						case GarneBex.PrefCompare.Equal:
							break;
						// Incomparable values make the argument's effect undeterminable.
						case GarneBex.PrefCompare.No:
							return ActualScaleOrder.None;
						case GarneBex.PrefCompare.Lower:
							switch (result)
							{
								case ActualScaleOrder.None:
									return result;
								case ActualScaleOrder.Constant:
									result = ActualScaleOrder.Descending;
									break;
								case ActualScaleOrder.Ascending:
									return ActualScaleOrder.None;
								case ActualScaleOrder.Descending:
									break;
							}
							break;
						case GarneBex.PrefCompare.Greater:
							switch (result)
							{
								case ActualScaleOrder.None:
									return result;
								case ActualScaleOrder.Constant:
									result = ActualScaleOrder.Ascending;
									break;
								case ActualScaleOrder.Ascending:
									break;
								case ActualScaleOrder.Descending:
									return ActualScaleOrder.None;
							}
							break;
					}
			}
			return result;
		}
		/// <summary>
		/// True as soon as two rules differing only in aArg hold unequal values; all rules count,
		/// entered or not.
		/// </summary>
		public override bool ArgAffects(int aArg)
		{
			bool result = false;
			int i, j;
			for (i = 0; i < Count - 1; i++)
			{
				for (j = (i + 1); j < Count; j++)
					if (OtherArgsEqual(aArg, i, j) && (CompareRuleValues(j, i) != GarneBex.PrefCompare.Equal))
						return true;
			}
			return result;
		}
		/// <summary>
		/// Values aVal1 and aVal2 of aArg are interchangeable if no pair of rules, one at aVal1 and
		/// a later one at aVal2, otherwise equal, holds different values. Only pairs with the aVal1
		/// rule earlier in the list are examined.
		/// </summary>
		public bool ArgValuePairEqual(int aArg, int aVal1, int aVal2)
		{
			bool result = true;
			int i, j;
			for (i = 0; i < Count - 1; i++)
			{
				for (j = (i + 1); j < Count; j++)
					if ((this[aArg, i] == aVal1) && (this[aArg, j] == aVal2) && OtherArgsEqual(aArg, i, j) && (CompareRuleValues(j, i) != GarneBex.PrefCompare.Equal))
						return false;
			}
			return result;
		}
		/// <summary>
		/// Whether the two rules agree on every argument but aArg.
		/// </summary>
		private bool OtherArgsEqual(int aArg, int aRule1, int aRule2)
		{
			// Checks the same condition as the first half of CompareArgValues, without the
			// comparison of aArg itself.
			for (int i = 0; i < ArgCount; i++)
				if ((i != aArg) && (this[i, aRule1] != this[i, aRule2]))
					return false;
			return true;
		}

		/// <summary>
		/// Returns the rule's stored value directly; a vector outside the argument space yields
		/// null.
		/// </summary>
		public override DexiValue Evaluate(int[] aArgs)
		{
			int R;
			if (!fVectors.ValidVector(aArgs))
				return null;
			R = fVectors.IndexOf(aArgs);
			return get_RuleValue(R);
		}
		/// <summary>
		/// The real-valued arguments are converted to integers first, so they are looked up as the
		/// nearest table entry FltToIntArray produces.
		/// </summary>
		public override DexiValue Evaluate(double[] aArgs)
		{
			int[] irArgs;
			irArgs = Utils.FltToIntArray(aArgs);
			return Evaluate(irArgs);
		}
		/// <summary>
		/// Fits rule value as a linear function of argument values plus intercept by least squares,
		/// solving the normal equations with a Cholesky factorization. On success the coefficients
		/// fill WeightFactors and their absolute values feed both percentage arrays; a coefficient
		/// of 0.5 on a five-value scale gives 0.5 * 4 = 2 before normalization. On failure both
		/// arrays are zeroed while WeightFactors keeps its previous contents.
		/// </summary>
		public void CalcActualWeights(bool aAll)
		{
			WeightCalcState m = new WeightCalcState { Owner = this, aAll = aAll };
			double[][] L;
			double[] Y;
			double[] SolX;
			int i;
			// One row and column per argument plus one for the intercept.
			L = new double[ArgCount + 1][];
			for (i = 0; i < (L == null ? 0 : L.Length); i++)
				L[i] = Utils.NewFltArray(ArgCount + 1, 0.0);
			Y = Utils.NewFltArray(ArgCount + 1, 0.0);
			SolX = Utils.NewFltArray(ArgCount + 1, 0.0);
			// Only the upper triangle of L is filled; SolveCholesky reads no entry below the
			// diagonal.
			FillNormalMatrix(ref m, ref L);
			FillRightSide(ref m, ref Y);
			// False means a zero pivot, for example an argument constant across all used rules,
			// which makes the system singular.
			if (SolveCholesky(ref m, ref L, ref SolX, ref Y))
			{
				fActualWeights = Utils.NewFltArray(ArgCount, 0.0);
				fNormActualWeights = Utils.NewFltArray(ArgCount, 0.0);
				fWeightFactors = Utils.NewFltArray(ArgCount + 1, 0.0);
				for (i = 0; i < (SolX == null ? 0 : SolX.Length); i++)
					WeightFactors[i] = SolX[i];
				// Stops one short to leave out the intercept, which is not an argument weight.
				for (i = 0; i < (SolX == null ? 0 : SolX.Length) - 1; i++)
				{
					ActualWeights[i] = System.Math.Abs(SolX[i]);
					// A missing attribute or scale for this argument gives it no normalized weight
					// instead of aborting the fit.
					try
					{
						NormActualWeights[i] = System.Math.Abs(SolX[i]) * (fAttribute[i].Scale.Count - 1);
					}
					catch (System.Exception)
					{
						NormActualWeights[i] = 0.0;
					}
				}
				// Rescales both arrays to sum 100; the normalized form differs only in the
				// per-scale multipliers.
				Values.NormSum(ref fActualWeights, 100.0);
				Values.NormSum(ref fNormActualWeights, 100.0);
				return;
			}
			// Zeroing in place keeps the existing arrays, so references handed out earlier see the
			// reset.
			for (i = 0; i < (ActualWeights == null ? 0 : ActualWeights.Length); i++)
				ActualWeights[i] = 0.0;
			for (i = 0; i < (NormActualWeights == null ? 0 : NormActualWeights.Length); i++)
				NormActualWeights[i] = 0.0;
		}
		/// <summary>
		/// Solves U^T y = b for the upper-triangular factor: L[j][i] with j &lt; i is U's column i,
		/// read as the transposed lower triangle.
		/// </summary>
		private static void ForwardSubstitution(ref WeightCalcState m, ref double[][] L, ref double[] y, ref double[] b)
		{
			int i, j;
			double sum;
			for (i = 0; i <= System.Math.Min((y == null ? 0 : y.Length) - 1, (b == null ? 0 : b.Length) - 1); i++)
			{
				sum = 0.0;
				for (j = 0; j <= i - 1; j++)
					sum = sum + L[j][i] * y[j];
				// A zero diagonal sets the component to 0 instead of dividing by zero.
				y[i] = !Utils.FloatEq(L[i][i], 0.0) ? (b[i] - sum) / L[i][i] : 0.0;
			}
		}
		/// <summary>
		/// Solves U x = y from the last row upward, each row using the components already found
		/// below it.
		/// </summary>
		private static void BackSubstitution(ref WeightCalcState m, ref double[][] U, ref double[] x, ref double[] y)
		{
			int i, j;
			int n;
			double sum;
			n = System.Math.Min((x == null ? 0 : x.Length) - 1, (y == null ? 0 : y.Length) - 1);
			for (i = n; i >= 0; i--)
			{
				sum = 0.0;
				for (j = i + 1; j <= n; j++)
					sum = sum + U[i][j] * x[j];
				x[i] = !Utils.FloatEq(U[i][i], 0.0) ? (y[i] - sum) / U[i][i] : 0.0;
			}
		}
		/// <summary>
		/// Factors A as U^T U row by row from A's upper triangle, then solves by forward and back
		/// substitution. Returns false at the first zero pivot, leaving x untouched.
		/// </summary>
		private static bool SolveCholesky(ref WeightCalcState m, ref double[][] A, ref double[] x, ref double[] b)
		{
			int n;
			double[][] U;
			double[] y;
			int i, j, k;
			double sum;
			// The system size follows the shorter of x and b, both ArgCount + 1 here.
			n = System.Math.Min((x == null ? 0 : x.Length) - 1, (b == null ? 0 : b.Length) - 1);
			U = new double[n + 1][];
			for (i = 0; i <= n; i++)
				U[i] = Utils.NewFltArray(n + 1, 0.0);
			y = Utils.NewFltArray(n + 1, 0.0);
			for (i = 0; i <= n; i++)
			{
				sum = 0.0;
				for (k = 0; k <= i - 1; k++)
					sum = sum + U[k][i] * U[k][i];
				U[i][i] = A[i][i] - sum;
				// A zero pivot means the matrix is singular, so the caller keeps no weights.
				if (Utils.FloatEq(U[i][i], 0.0))
					return false;
				U[i][i] = System.Math.Sqrt(U[i][i]);
				for (j = i + 1; j <= n; j++)
				{
					sum = 0.0;
					for (k = 0; k <= i - 1; k++)
						sum = sum + U[k][i] * U[k][j];
					U[i][j] = (A[i][j] - sum) / U[i][i];
				}
			}
			ForwardSubstitution(ref m, ref U, ref y, ref b);
			BackSubstitution(ref m, ref U, ref x, ref y);
			return true;
		}
		/// <summary>
		/// Builds X^T X for the design matrix whose rows are used rules and whose columns are
		/// argument values plus a constant 1. Entries are sums of x_i * x_j, the last column sums
		/// of x_i, and the corner the row count.
		/// </summary>
		private static void FillNormalMatrix(ref WeightCalcState m, ref double[][] M)
		{
			int i, j, r;
			double sum;
			for (i = 0; i < m.Owner.ArgCount; i++)
				for (j = i; j < m.Owner.ArgCount; j++)
				{
					sum = 0.0;
					for (r = 0; r < m.Owner.Count; r++)
						if (m.Owner.get_RuleDefined(r) && (m.aAll ? true : m.Owner.get_RuleEntered(r)))
							sum = sum + m.Owner[i, r] * m.Owner[j, r];
					M[i][j] = sum;
				}
			// Column for the constant 1: cross products with it are plain sums of each argument.
			for (i = 0; i < m.Owner.ArgCount; i++)
			{
				sum = 0.0;
				for (r = 0; r < m.Owner.Count; r++)
					if (m.Owner.get_RuleDefined(r) && (m.aAll ? true : m.Owner.get_RuleEntered(r)))
						sum = sum + m.Owner[i, r];
				M[i][m.Owner.ArgCount] = sum;
			}
			// The corner counts rows as Count or EntCount, which include undefined rules, while
			// the sums above skip them.
			M[m.Owner.ArgCount][m.Owner.ArgCount] = m.aAll ? m.Owner.Count : m.Owner.EntCount;
		}
		/// <summary>
		/// Builds X^T y: for each argument the sum of value times argument, and in the last slot
		/// the sum of values, over the same rules FillNormalMatrix uses.
		/// </summary>
		private static void FillRightSide(ref WeightCalcState m, ref double[] x)
		{
			int i, r;
			double sum;
			for (i = 0; i < (x == null ? 0 : x.Length) - 1; i++)
			{
				sum = 0.0;
				for (r = 0; r < m.Owner.Count; r++)
					if ((m.aAll ? true : m.Owner.get_RuleEntered(r)) && m.Owner.get_RuleDefined(r))
						sum = sum + m.Owner.get_RuleValue(r).AsFloat * m.Owner[i, r];
				x[i] = sum;
			}
			// Final slot pairs with the intercept column of the normal matrix.
			sum = 0.0;
			for (r = 0; r < m.Owner.Count; r++)
				if ((m.aAll ? true : m.Owner.get_RuleEntered(r)) && m.Owner.get_RuleDefined(r))
					sum = sum + m.Owner.get_RuleValue(r).AsFloat;
			x[(x == null ? 0 : x.Length) - 1] = sum;
		}
		/// <summary>
		/// Fits midpoint = K * s + N by simple linear regression, where s is the required-weight
		/// sum of a rule's arguments. Two rules with s of 0 and 100 and midpoints 0 and 2 give K =
		/// (200 - 100) / (10000 - 5000) = 0.02 and N = (2 - 2) / 2 = 0. Any exception resets the
		/// fit and turns weights off.
		/// </summary>
		public void CalcWeightKN(bool aAll)
		{
			int n;
			double SumWX;
			double SumX2;
			double SumY;
			double SumXY;
			int i;
			int j;
			double Nt;
			double Yt;
			try
			{
				// Stale required weights, for example after the argument count changed, are
				// replaced by equal weights summing 100.
				if ((RequiredWeights == null ? 0 : RequiredWeights.Length) != ArgCount)
				{
					fRequiredWeights = Utils.NewFltArray(ArgCount, 1.0);
					Values.NormSum(ref fRequiredWeights, 100.0);
				}
				// n counts entered (or all) rules, including undefined ones that the sums below
				// skip.
				n = (aAll ? Count : EntCount);
				if (n == 0)
				{
					ResetWeightKN();
					return;
				}
				SumWX = 0.0;
				SumX2 = 0.0;
				SumY = 0.0;
				SumXY = 0.0;
				for (i = 0; i < Count; i++)
				{
					if ((aAll ? true : get_RuleEntered(i)) && (get_RuleDefined(i)))
					{
						Nt = 0.0;
						for (j = 0; j < ArgCount; j++)
							Nt = (Nt + RequiredWeights[j] * this[j, i]);
						// Uses the interval midpoint, so a rule with 1..2 contributes 1.5.
						Yt = (get_RuleValHigh(i) + get_RuleValLow(i)) / 2.0;
						SumWX = (SumWX + Nt);
						SumX2 = (SumX2 + Nt * Nt);
						SumY = (SumY + Yt);
						SumXY = (SumXY + Nt * Yt);
					}
				}
				// Standard least-squares slope: covariance of s and midpoint over variance of s.
				fFunctK = (SumXY - SumWX * SumY / n) / (SumX2 - SumWX * SumWX / n);
				// Intercept puts the line through the means of s and midpoint.
				fFunctN = (SumY - fFunctK * SumWX) / n;
				fKNState = 1;
			}
			catch (System.Exception)
			{
				// Also clears UseWeights, so later revisions stop writing weighted values until
				// weights are re-enabled.
				ResetWeightKN();
			}
		}

		/// <summary>
		/// Applies the K/N line to the required-weight sum of the rule's arguments; the result is
		/// unclamped and may fall outside the output range.
		/// </summary>
		public double WeightedRequired(int aRule)
		{
			double result = 0.0;
			int i;
			for (i = 0; i < ArgCount; i++)
				result = (result + RequiredWeights[i] * this[i, aRule]);
			result = fFunctK * result + fFunctN;
			return result;
		}
		/// <summary>
		/// Rounds WeightedRequired and clamps to 0..OutValCount-1. With Rounding 1, an estimate of
		/// exactly 2.5 becomes 2.500000000001 and rounds to 3 whatever the library does with
		/// halves.
		/// </summary>
		public int WeightedRounded(int aRule)
		{
			long result;
			if (Rounding == 0)
			{
				result = System.Math.Min(System.Math.Max(0, RemObjects.Elements.RTL.Math.Round(WeightedRequired(aRule))), OutValCount - 1);
			}
			else
			{
				result = System.Math.Min(System.Math.Max(0, RemObjects.Elements.RTL.Math.Round(WeightedRequired(aRule) + Rounding * 1e-12)), OutValCount - 1);
			}
			return (int)result;
		}

		/// <summary>
		/// Prediction of the regression from CalcActualWeights: coefficients times argument values
		/// plus the intercept stored last.
		/// </summary>
		public double WeightedActual(int aRule)
		{
			double result = 0.0;
			int i;
			for (i = 0; i < ArgCount; i++)
				result = (result + WeightFactors[i] * this[i, aRule]);
			result = (result + WeightFactors[ArgCount]);
			return result;
		}
		/// <summary>
		/// Counts used rules whose numeric value lies within half a unit of the regression
		/// prediction, with WithinHalf deciding the exact boundary.
		/// </summary>
		public int LinCount(bool aAll, bool aStrict)
		{
			LinearityState m = new LinearityState { aStrict = aStrict };
			int result = 0;
			int i;
			for (i = 0; i < Count; i++)
			{
				if ((aAll ? true : get_RuleEntered(i)) && (get_RuleDefined(i)))
				{
					double f = WeightedActual(i);
					// AsFloat is taken on the rule value as stored, so intervals count by whatever
					// number that conversion gives.
					if (WithinHalf(ref m, f, get_RuleValue(i).AsFloat))
						result++;
				}
			}
			return result;
		}
		/// <summary>
		/// Divides by the total rule count even when only entered rules were counted, so partly
		/// entered tables score lower.
		/// </summary>
		public double Linearity(bool aAll, bool aStrict)
		{
			return ((Count != 0) ? (double)LinCount(aAll, aStrict) / Count : 0.0);
		}
		/// <summary>
		/// Mean absolute residual of the regression over the used defined rules; 0 when there are
		/// none.
		/// </summary>
		public double LinDistance(bool aAll)
		{
			double result = 0.0;
			int aValue;
			int i;
			double Nt;
			aValue = 0;
			for (i = 0; i < Count; i++)
			{
				if ((aAll ? true : get_RuleEntered(i)) && (get_RuleDefined(i)))
				{
					aValue++;
					Nt = (WeightedActual(i) - get_RuleValue(i).AsFloat);
					result = (result + System.Math.Abs(Nt));
				}
			}
			if (aValue > 0)
				result = (result / aValue);
			return result;
		}
		/// <summary>
		/// Spreads a rule evenly over its interval: 1..3 gives 1/3 to each of classes 1, 2 and 3
		/// and 0 elsewhere; undefined rules give 0.
		/// </summary>
		public double RuleClassProb(int aRule, int aClass)
		{
			int iLow;
			int iHigh;
			int n;
			double result;
			if (get_RuleDefined(aRule) == false)
				return 0.0;
			iLow = get_RuleValLow(aRule);
			iHigh = get_RuleValHigh(aRule);
			n = aClass;
			result = (!((iLow <= n) && (n <= iHigh))) ? 0.0 : 1.0 / (iHigh - iLow + 1);
			return result;
		}
		/// <summary>
		/// Averages RuleClassProb over the used defined rules. Rules 0..0 and 0..1 give class 0 (1
		/// + 0.5) / 2 = 0.75 and class 1 0.25; with no used rules all entries stay 0.
		/// </summary>
		public double[] ClassProb(bool aAll)
		{
			int aValue;
			double[] result = Utils.NewFltArray(OutValCount, 0.0);
			int i;
			int j;
			aValue = 0;
			for (i = 0; i < Count; i++)
			{
				if ((aAll ? true : get_RuleEntered(i)) && (get_RuleDefined(i)))
				{
					aValue++;
					for (j = 0; j < OutValCount; j++)
						result[j] = result[j] + RuleClassProb(i, j);
				}
			}
			if (aValue > 0)
			{
				for (j = 0; j < (result == null ? 0 : result.Length); j++)
					result[j] = result[j] / aValue;
			}
			return result;
		}
		/// <summary>
		/// Averages over the listed rules as given: a repeated index counts twice, and an undefined
		/// rule adds zeros but still raises the divisor.
		/// </summary>
		public double[] ClassProb(int[] aRules)
		{
			int aValue;
			double[] result = Utils.NewFltArray(OutValCount, 0.0);
			int i;
			int k;
			aValue = 0;
			for (i = 0; i < (aRules == null ? 0 : aRules.Length); i++)
			{
				int j = aRules[i];
				aValue++;
				for (k = 0; k < OutValCount; k++)
					result[k] = result[k] + RuleClassProb(j, k);
			}
			if (aValue > 0)
			{
				int j;
				for (j = 0; j < (result == null ? 0 : result.Length); j++)
					result[j] = result[j] / aValue;
			}
			return result;
		}
		/// <summary>
		/// Same as ClassProb but only over rules whose argument aArg equals aVal; WeightsByGain
		/// uses it for one branch of a split.
		/// </summary>
		public double[] ClassProbWhere(bool aAll, int aArg, int aVal)
		{
			int aValue;
			double[] result = Utils.NewFltArray(OutValCount, 0.0);
			int i;
			int j;
			aValue = 0;
			for (i = 0; i < Count; i++)
			{
				if (((aAll ? true : get_RuleEntered(i)) && get_RuleDefined(i)) && (fRules[i][aArg] == aVal))
				{
					aValue++;
					for (j = 0; j < OutValCount; j++)
						result[j] = result[j] + RuleClassProb(i, j);
				}
			}
			if (aValue > 0)
			{
				for (j = 0; j < (result == null ? 0 : result.Length); j++)
					result[j] = result[j] / aValue;
			}
			return result;
		}
		/// <summary>
		/// Counts used defined rules, the same set ClassProb averages over.
		/// </summary>
		public int CountWhere(bool aAll)
		{
			int result = 0;
			int i;
			for (i = 0; i < Count; i++)
			{
				if ((aAll ? true : get_RuleEntered(i)) && (get_RuleDefined(i)))
					result++;
			}
			return result;
		}
		/// <summary>
		/// Counts used defined rules with argument aArg equal to aVal, the branch size matching
		/// ClassProbWhere.
		/// </summary>
		public int CountWhere(bool aAll, int aArg, int aVal)
		{
			int result = 0;
			int i;
			for (i = 0; i < Count; i++)
			if (((aAll ? true : get_RuleEntered(i)) && get_RuleDefined(i)) && (fRules[i][aArg] == aVal))
				result++;
			return result;
		}
		/// <summary>
		/// Histogram of aArg's values over used defined rules, one slot per value of its scale.
		/// </summary>
		public int[] SplitSizes(bool aAll, int aArg)
		{
			int[] result = Utils.NewIntArray(fAttribute[aArg].Scale.Count, 0);
			int i;
			for (i = 0; i < Count; i++)
			{
				if ((aAll ? true : get_RuleEntered(i)) && (get_RuleDefined(i)))
					result[fRules[i][aArg]]++;
			}
			return result;
		}
		/// <summary>
		/// Entropy of the split proportions; sizes 2, 2 and 4 become 0.25, 0.25 and 0.5 before
		/// Entropy.
		/// </summary>
		public double SplitInformation(bool aAll, int aArg)
		{
			int[] iSplits = SplitSizes(aAll, aArg);
			double[] iProbs = Values.NormSum(Utils.IntToFltArray(iSplits), 1.0);
			return Utils.Entropy(iProbs);
		}
		/// <summary>
		/// For each argument, impurity of the class distribution before splitting minus the branch
		/// impurities weighted by branch share. Branches of 4 and 8 rules out of 12 weigh 1/3 and
		/// 2/3; with no used rules every gain stays 0.
		/// </summary>
		public double[] WeightsByGain(bool aAll, GarneBex.ImpurityFunction aImpurity)
		{
			double[] result = Utils.NewFltArray(ArgCount, 0.0);
			double iBefore;
			int iCount;
			int i;
			int j;
			int iCur;
			double iAfter;
			iBefore = aImpurity(ClassProb(aAll));
			iCount = CountWhere(aAll);
			if (iCount <= 0)
				return result;
			for (i = 0; i < ArgCount; i++)
			{
				// Each argument starts from the same unsplit impurity, computed once above.
				result[i] = iBefore;
				for (j = 0; j < fAttribute[i].Scale.Count; j++)
				{
					iCur = CountWhere(aAll, i, j);
					iAfter = aImpurity(ClassProbWhere(aAll, i, j));
					result[i] = result[i] - (iCur * iAfter / iCount);
				}
			}
			return result;
		}
		public double[] GiniGain(bool aAll)
		{
			return WeightsByGain(aAll, GarneBex.Utils.Gini);
		}
		public double[] InformationGain(bool aAll)
		{
			return WeightsByGain(aAll, Utils.Entropy);
		}
		/// <summary>
		/// Divides information gain by split information so arguments with many values are not
		/// favoured merely for splitting finely.
		/// </summary>
		public double[] GainRatio(bool aAll)
		{
			double[] result = InformationGain(aAll);
			int i;
			for (i = 0; i < ArgCount; i++)
				result[i] = result[i] / SplitInformation(aAll, i);
			return result;
		}
		/// <summary>
		/// Chi-square between each argument and the class. A rule with an interval value adds one
		/// count to every class it covers, while the expected counts still divide by the number of
		/// rules. Cells with no expected count are left out.
		/// </summary>
		public double[] ChiSquare(bool aAll)
		{
			double[] result = Utils.NewFltArray(ArgCount, 0.0);
			int iCount;
			int i;
			int iFrmSize;
			int[][] iFreqs;
			int j;
			int[] iColSums;
			int[] iRowSums;
			int k;
			double iChi;
			double iExpected;
			double iDelta;
			// The row total used for expected counts is the number of rules, not the number of
			// class incidences.
			iCount = CountWhere(aAll);
			if (iCount <= 0)
				return result;
			for (i = 0; i < ArgCount; i++)
			{
				iFrmSize = Attribute[i].Scale.Count;
				iFreqs = new int[iFrmSize][];
				for (j = 0; j < (iFreqs == null ? 0 : iFreqs.Length); j++)
					iFreqs[j] = Utils.NewIntArray(OutValCount, 0);
				iColSums = Utils.NewIntArray(OutValCount, 0);
				iRowSums = Utils.NewIntArray(iFrmSize, 0);
				for (j = 0; j < Count; j++)
				{
					if (((aAll ? true : get_RuleEntered(j)) && get_RuleDefined(j)))
					{
						// Counted once per rule, even when the interval covers several classes.
						iRowSums[fRules[j][i]]++;
						// One incidence per class inside the interval.
						for (k = get_RuleValLow(j); k <= get_RuleValHigh(j); k++)
						{
							iColSums[k] = iColSums[k] + 1;
							iFreqs[fRules[j][i]][k]++;
						}
					}
				}
				iChi = 0.0;
				for (j = 0; j < iFrmSize; j++)
				{
					for (k = 0; k < OutValCount; k++)
					{
						// Expected count under independence: a row sum of 4 and a column sum of 6
						// over 12 rules gives 2.
						iExpected = (double)(iRowSums[j] * iColSums[k]) / iCount;
						iDelta = iFreqs[j][k] - iExpected;
						if (iExpected > 0)
							iChi = (iChi + iDelta * iDelta / iExpected);
					}
				}
				result[i] = iChi;
			}
			return result;
		}
		/// <summary>
		/// Mirrors the argument's values (on a three-value scale 0 and 2 swap, 1 stays), then
		/// re-sorts so rule positions again match the vector enumeration, and finally revises the
		/// derived values.
		/// </summary>
		public void ReverseAttr(int aIdx)
		{
			int r;
			int val;
			for (r = 0; r < Count; r++)
			{
				val = this[aIdx, r];
				// SetArgVal rewrites the rule's argument; the list is out of vector order until
				// SortRules runs.
				SetArgVal(aIdx, r, Attribute[aIdx].Scale.Count - 1 - val);
			}
			SortRules();
			ReviseFunction(true);
		}
		/// <summary>
		/// Shifts integer-valued defined rules through DexiIntValue.Insert so a new output value
		/// can be placed at aVal; other value kinds are left alone.
		/// </summary>
		public void InsertFunctionValue(int aVal)
		{
			int r;
			DexiIntValue recVal;
			for (r = 0; r < Count; r++)
				if ((get_RuleDefined(r)) && (get_RuleValue(r).IsInteger))
				{
					recVal = (DexiIntValue)(fRules[r].Value);
					recVal.Insert(aVal);
				}
			// Raised here because Insert changes values without passing through the setters.
			AffectsWeights();
			ReviseFunction(true);
		}
		/// <summary>
		/// A rule equal to the deleted value alone is reset to undetermined; an interval ending at
		/// it loses its top (1..3 becomes 1..2); other integer values are adjusted by Delete.
		/// </summary>
		public void DeleteFunctionValue(int aVal)
		{
			int r;
			DexiIntValue recVal;
			for (r = 0; r < Count; r++)
			if ((get_RuleDefined(r)) && (get_RuleValue(r).IsInteger))
			{
				recVal = (DexiIntValue)(fRules[r].Value);
				if ((recVal.HasIntSingle) && (recVal.AsInteger == aVal))
					ClearValue(r);
				else if ((recVal.IsInterval) && (recVal.HighInt == aVal))
					recVal.AsIntInterval = Values.IntInt(recVal.LowInt, recVal.HighInt - 1);
				else
					recVal.Delete(aVal);
			}
			AffectsWeights();
			ReviseFunction(true);
		}
		/// <summary>
		/// A rule equal to aVal alone becomes the interval aVal..aVal+1 and is marked entered
		/// through set_RuleValue; other integer values are adjusted by Duplicate.
		/// </summary>
		public void DuplicateFunctionValue(int aVal)
		{
			int r;
			for (r = 0; r < Count; r++)
			if (get_RuleDefined(r))
			if ((get_RuleValue(r).IsInteger) && (get_RuleValue(r).AsInteger == aVal))
				set_RuleValue(r, new DexiIntInterval(aVal, aVal + 1));
			else if (get_RuleValue(r) is DexiIntValue)
				(get_RuleValue(r) as DexiIntValue).Duplicate(aVal);
			// Raised explicitly because Duplicate changes values without passing through the
			// setters.
			AffectsWeights();
			ReviseFunction(true);
		}
		/// <summary>
		/// Mirrors integer rule values over 0..OutValCount-1 so output classes appear in reverse
		/// order; no weight flag is raised here.
		/// </summary>
		public override void ReverseClass()
		{
			int r;
			DexiIntValue recVal;
			for (r = 0; r < Count; r++)
				if ((get_RuleDefined(r)) && (get_RuleValue(r).IsInteger))
				{
					recVal = (DexiIntValue)(fRules[r].Value);
					recVal.Reverse(0, OutValCount - 1);
				}
			ReviseFunction(true);
		}

		/// <summary>
		/// Each setter raises the weight flag; the single revision afterwards recomputes everything
		/// once.
		/// </summary>
		public void SetAllEntered(bool aEntered = true)
		{
			int r;
			for (r = 0; r < Count; r++)
				set_RuleEntered(r, aEntered);
			ReviseFunction(true);
		}
		/// <summary>
		/// With aAll false only rules holding a single value are promoted to entered, leaving
		/// intervals as derived values.
		/// </summary>
		public void SetRulesEntered(bool aAll)
		{
			int r;
			for (r = 0; r < Count; r++)
			if ((!get_RuleEntered(r)) && (aAll ? true : get_RuleValue(r).HasIntSingle))
				set_RuleEntered(r, true);
			ReviseFunction(true);
		}

		/// <summary>
		/// Reads tab-separated lines, each naming a rule and its entered flag, with the value in
		/// column ArgCount + 1. Counts lines applied and, among them, lines whose value differs
		/// from the rule's current one. Lines that ParseLoadLine rejects are skipped.
		/// </summary>
		public override void LoadFromStringList(List<string> aList, DexiSettings aSettings, out int aLoaded, out int aChanged)
		{
			LoadState m = new LoadState { aList = aList, Owner = this };
			aLoaded = 0;
			aChanged = 0;
			// Null or empty input leaves both counters at zero.
			if ((m.aList == null) || (m.aList.Count == 0))
				return;
			// Values are parsed as the data type chosen in the settings.
			m.ScaleStrings = new DexiScaleStrings(true, ValueStringType.Text, -1);
			m.ScaleStrings.ValueType = aSettings.FncDataType;
			
			int i;
			for (i = 0; i < m.aList.Count; i++)
			{
				var lineParts = SplitLoadLine(ref m, i);
				int vRule;
				bool vEntered;
				if (ParseLoadLine(ref m, lineParts, out vRule, out vEntered))
				{
					var iParser = m.ScaleStrings.TryParseScaleValue(lineParts[ArgCount + 1], Attribute.Scale);
					// A value that fails to parse with an error stops the whole load, so later
					// lines are not applied.
					if (iParser?.Value == null && !String.IsNullOrEmpty(iParser.Error))
						break;
					aLoaded++;
					// The change test runs before the value is written, comparing old and new
					// values on the output scale.
					var iMethod = CompareValuesMethod(get_RuleValue(vRule), iParser.Value);
					if (DexiScale.MetaClass.Instance.CompareValues(get_RuleValue(vRule), iParser.Value, Attribute.Scale, iMethod) != PrefCompare.Equal)
						aChanged++;
					// This marks the rule entered; the next line replaces that with the flag read
					// from the line.
					set_RuleValue(vRule, iParser.Value);
					set_RuleEntered(vRule, vEntered);
				}
			}
		}

		/// <summary>
		/// Parses space-separated rule tokens and returns how many were rejected (unparsable,
		/// outside the argument space, or out of range), or -1 without an attribute. ClearValues
		/// resets every rule first, so unmentioned rules become undetermined.
		/// </summary>
		public int SetAsRuleString(string aStr, bool aForce = false)
		{
			RuleStringState m = new RuleStringState { Owner = this };
			int result = -1;
			int i, j;
			List<string> rules;
			int iMax;
			// Because every Entered flag is cleared here, the entered check below matters only for
			// a rule named twice: without aForce, the first entered occurrence wins.
			ClearValues();
			if (Attribute == null)
				return result;
			result = 0;
			rules = aStr.Split(" ", false);
			// The output maximum bounds parsed low and high values.
			iMax = (Attribute.Scale as DexiDiscreteScale).Count - 1;
			for (i = 0; i < rules.Count; i++)
			if (!ParseRuleToken(ref m, rules[i], iMax))
				result++;
			else
			{
				// The parsed argument vector is mapped to its rule position; vectors outside the
				// space count as rejected.
				j = IndexOfRule(m.lParse.RuleString);
				if (j < 0)
					result++;
				else if (!m.lParse.Defined)
				{
					if ((aForce) || (!get_RuleEntered(j)))
					{
						// UndefineValue marks the rule entered, so the token's own flag is
						// restored right after.
						UndefineValue(j);
						set_RuleEntered(j, m.lParse.Entered);
					}
				}
				else if ((m.lParse.Low > iMax) || (m.lParse.High > iMax))
					result++;
				else if ((aForce) || (!get_RuleEntered(j)))
				{
					set_RuleValLow(j, m.lParse.Low);
					set_RuleValHigh(j, m.lParse.High);
					set_RuleEntered(j, m.lParse.Entered);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Sums rule low and high bounds separately for each value of argument aIdx; an index
		/// outside 0..ArgCount-1 yields null.
		/// </summary>
		[Obsolete]
		public RuleValue[] ProjSum(int aIdx, bool aAll = true)
		{
			RuleValue[] result = null;
			int i;
			if ((aIdx < 0) || (aIdx >= ArgCount))
				return result;
			// One slot per value of the chosen argument, filled with zero sums before
			// accumulation.
			result = new RuleValue[Attribute[aIdx].Scale.Count];
			for (i = 0; i < (result == null ? 0 : result.Length); i++)
			{
				result[i].Low = 0;
				result[i].High = 0;
				result[i].Entered = false;
			}
			for (i = 0; i < Count; i++)
			if (aAll ? true : get_RuleEntered(i))
			{
				result[this[aIdx, i]].Low = result[this[aIdx, i]].Low + get_RuleValLow(i);
				result[this[aIdx, i]].High = result[this[aIdx, i]].High + get_RuleValHigh(i);
			}
			return result;
		}

		/// <summary>
		/// The '\0' character marks the free position; for each of its values the result holds the
		/// matching rule's bounds and flag, or the full undetermined interval if none matched.
		/// </summary>
		[Obsolete]
		public RuleValue[] Projection1(string aProj)
		{
			int n;
			int i;
			RuleValue[] result = null;
			if ((aProj == null ? 0 : aProj.Length) != ArgCount)
				return result;
			// A projection without a free position yields null.
			n = Utils.Pos0("\0", aProj);
			if (n < 0)
				return result;
			result = new RuleValue[Attribute[n].Scale.Count];
			for (i = 0; i < (result == null ? 0 : result.Length); i++)
			{
				result[i].Low = 0;
				result[i].High = OutValCount - 1;
				result[i].Entered = false;
			}
			for (i = 0; i < Count; i++)
			if (RuleMatch(i, aProj))
			{
				result[this[n, i]].Low = get_RuleValLow(i);
				result[this[n, i]].High = get_RuleValHigh(i);
				result[this[n, i]].Entered = get_RuleEntered(i);
			}
			return result;
		}
		/// <summary>
		/// Exactly one negative entry marks the free argument; the result holds, for each of its
		/// values, the index of the rule with the other arguments fixed. Zero or several negative
		/// entries yield null.
		/// </summary>
		public int[] Projection1(int[] aMatch)
		{
			int n;
			int f;
			int[] arTmp;
			int i;
			int[] result = null;
			if ((aMatch == null ? 0 : aMatch.Length) != ArgCount)
				return result;
			n = -1;
			// A second negative entry aborts immediately, since only one free argument is allowed.
			for (i = 0; i < (aMatch == null ? 0 : aMatch.Length); i++)
			if (aMatch[i] < 0)
			{
				if (n >= 0)
					return result;
				else
					n = i;
			}
			if (n < 0)
				return result;
			arTmp = Utils.CopyIntArray(aMatch, 0, -1);
			f = Attribute[n].Scale.Count;
			// Slots start at -1; each is then replaced by the IndexOf result for the completed
			// vector.
			result = Utils.NewIntArray(f, -1);
			for (i = 0; i < f; i++)
			{
				arTmp[n] = i;
				result[i] = fVectors.IndexOf(arTmp);
			}
			return result;
		}

		[Obsolete]
		public RuleValue[][] Projection2(string aProj)
		{
			int n, m;
			int i, j;
			RuleValue[][] result = null;
			if ((aProj == null ? 0 : aProj.Length) != ArgCount)
				return result;
			// Pos0 finds the first occurrence of each marker, so repeated markers are ignored
			// after the first.
			n = Utils.Pos0("\0", aProj);
			m = Utils.Pos0("\u0001", aProj);
			if ((n < 0) || (m < 0))
				return result;
			result = new RuleValue[Attribute[n].Scale.Count][];
			for (i = 0; i < (result == null ? 0 : result.Length); i++)
				result[i] = new RuleValue[Attribute[m].Scale.Count];
			for (i = 0; i < (result == null ? 0 : result.Length); i++)
			{
				for (j = 0; j < (result[i] == null ? 0 : result[i].Length); j++)
				{
					result[i][j].Low = 0;
					result[i][j].High = OutValCount - 1;
					result[i][j].Entered = false;
				}
			}
			for (i = 0; i < Count; i++)
			if (RuleMatch(i, aProj))
			{
				result[this[n, i]][this[m, i]].Low = get_RuleValLow(i);
				result[this[n, i]][this[m, i]].High = get_RuleValHigh(i);
				result[this[n, i]][this[m, i]].Entered = get_RuleEntered(i);
			}
			return result;
		}
		/// <summary>
		/// The first negative entry becomes the row argument and the second the column; a third, or
		/// fewer than two, yields null.
		/// </summary>
		public int[][] Projection2(int[] aMatch)
		{
			int n, m;
			int[] arTmp;
			int f, g;
			int i;
			int k;
			int[][] result = null;
			if ((aMatch == null ? 0 : aMatch.Length) != ArgCount)
				return result;
			n = -1;
			m = -1;
			// Scans all entries; the third negative entry aborts the scan.
			for (i = 0; i < (aMatch == null ? 0 : aMatch.Length); i++)
				if (aMatch[i] < 0)
					if (n < 0)
						n = i;
					else if (m < 0)
						m = i;
					else
						return result;
			if ((n < 0) || (m < 0))
				return result;
			arTmp = Utils.CopyIntArray(aMatch, 0, -1);
			f = Attribute[n].Scale.Count;
			g = Attribute[m].Scale.Count;
			result = new int[f][];
			for (i = 0; i < (result == null ? 0 : result.Length); i++)
				result[i] = Utils.NewIntArray(g, -1);
			for (i = 0; i < f; i++)
			{
				for (k = 0; k < g; k++)
				{
					arTmp[n] = i;
					arTmp[m] = k;
					result[i][k] = fVectors.IndexOf(arTmp);
				}
			}
			return result;
		}

		/// <summary>
		/// Convenience overload that collects the report lines into a new list.
		/// </summary>
		public List<string> FunctionStatusReport()
		{
			List<string> result = new List<string>();
			FunctionStatusReport(result);
			return result;
		}

		/// <summary>
		/// Covers rule texts holding aVal with boxes: each pass expands the first uncovered text
		/// and removes whatever the found boxes cover, until nothing is left. aRules is cleared
		/// first and receives the results.
		/// </summary>
		[Obsolete]
		public void ComplexRules(int aVal, List<string> aRules, DexiSettings fSettings)
		{
			ComplexRuleCover m = new ComplexRuleCover { Owner = this, fSettings = fSettings, aVal = aVal, aRules = aRules };
			m.ToCover = new List<string>();
			m.ArgsToIndex = new Dictionary<string, int>();
			m.BeenThere = new Dictionary<string, bool>();
			m.aRules.Clear();
			// Returns with aRules empty when the attribute cannot carry a table.
			if (Attribute == null || !((MetaClass)GetMetaClass()).CanCreateOn(Attribute))
				return;
			m.IndexRules();
			m.CollectToCover();
			while (m.ToCover.Count > 0)
			{
				m.ExpandRule(m.ToCover[0], m.ToCover[0]);
				m.RemoveCovered();
			}
		}

		/// <summary>
		/// Greedy cover of all (or entered) defined rules whose value includes aVal by maximal pure
		/// boxes; returns them sorted, or null when the attribute cannot carry a table.
		/// </summary>
		public List<DexiComplexRule> ComplexRules(int aVal, bool fAll)
		{
			ComplexRuleState m = new ComplexRuleState { Owner = this, fAll = fAll, aVal = aVal };
			m.BeenThere = new Dictionary<string, bool>();
			m.FoundRules = new List<DexiComplexRule>();
			List<DexiComplexRule> result = null;
			if (Attribute == null || !((MetaClass)GetMetaClass()).CanCreateOn(Attribute))
				return result;
			// The set of rule indices still to cover.
			m.ToCover = RulesToCover(ref m);
			while ((m.ToCover == null ? 0 : m.ToCover.Length) > 0)
			{
				// Starts a box at the point of the first uncovered rule. That point is pure and
				// every box grown from it contains it, so each pass removes at least that rule and
				// the loop ends.
				ExpandRule(ref m, 0, 0);
				RemoveCoveredRules(ref m);
			}
			// Sorted with DexiComplexRule.Compare so output order does not depend on discovery
			// order.
			m.FoundRules.Sort(DexiComplexRule.Compare);
			result = m.FoundRules;
			return result;
		}

		/// <summary>
		/// Two passes over the rules, the first counting matches and the second filling an exactly
		/// sized array, so the predicate is called twice per rule and must give the same answer
		/// both times.
		/// </summary>
		public int[] SelectRules(RemObjects.Elements.RTL.Predicate<int> aCondition = null)
		{
			int n;
			int i;
			int j;
			// No predicate selects every rule, in index order.
			if (aCondition == null)
				return Utils.RangeArray(Count, 0, 1);
			n = 0;
			for (i = 0; i < Count; i++)
				if (aCondition(i))
					n++;
			int[] result = Utils.NewIntArray(n, 0);
			j = 0;
			for (i = 0; i < Count; i++)
				if (aCondition(i))
				{
					result[j] = i;
					j++;
				}
			return result;
		}
		/// <summary>
		/// aAll selects every rule, including undefined ones; otherwise only entered rules.
		/// </summary>
		public int[] SelectRules(bool aAll)
		{
			return aAll ? SelectRules((RemObjects.Elements.RTL.Predicate<int>)null) : SelectRules(RuleIsEntered);
		}
		/// <summary>
		/// Rules admitting aClass: entered unless aAll, defined, and with an interval containing
		/// the class.
		/// </summary>
		public int[] SelectRules(bool aAll, int aClass)
		{
			ClassFilter m = new ClassFilter { aAll = aAll, Owner = this, aClass = aClass };
			return SelectRules(m.Matches);
		}
		public int[] SelectRules(bool aAll, int aArg, int aVal)
		{
			ArgValueFilter m = new ArgValueFilter { aAll = aAll, Owner = this, aArg = aArg, aVal = aVal };
			return SelectRules(m.Matches);
		}
		public int[] SelectRules(bool aAll, int aArg, int[] aVals)
		{
			ArgValuesFilter m = new ArgValuesFilter { aAll = aAll, Owner = this, aVals = aVals, aArg = aArg };
			return SelectRules(m.Matches);
		}
		/// <summary>
		/// Rules with the given values at the given arguments; a negative aClass skips the class
		/// test.
		/// </summary>
		public int[] SelectRules(bool aAll, int[] aArgs, int[] aArgVals, int aClass)
		{
			ArgsClassFilter m = new ArgsClassFilter { aAll = aAll, Owner = this, aArgs = aArgs, aArgVals = aArgVals, aClass = aClass };
			// Each argument index needs a matching value.
			Debug.Assert((m.aArgs == null ? 0 : m.aArgs.Length) == (m.aArgVals == null ? 0 : m.aArgVals.Length), "(length(aArgs) = length(aArgVals))");
			return SelectRules(m.Matches);
		}
		/// <summary>
		/// Filters a given list of rule indices in place order, keeping duplicates.
		/// </summary>
		public int[] SelectRulesFrom(int[] aRules, RemObjects.Elements.RTL.Predicate<int> aCondition = null)
		{
			int n;
			int i;
			int j;
			// A null list gives null, while a null predicate gives a copy, so callers may modify
			// the result freely.
			if (aRules == null)
				return null;
			if (aCondition == null)
				return Utils.CopyIntArray(aRules, 0, -1);
			n = 0;
			for (i = 0; i < aRules.Length; i++)
				if (aCondition(aRules[i]))
					n++;
			int[] result = Utils.NewIntArray(n, 0);
			j = 0;
			for (i = 0; i < aRules.Length; i++)
				if (aCondition(aRules[i]))
				{
					result[j] = aRules[i];
					j++;
				}
			return result;
		}
		/// <summary>
		/// No entered or defined check, unlike SelectRules: only the argument value counts.
		/// </summary>
		public int[] SelectRulesFrom(int[] aRules, int aArg, int aVal)
		{
			RuleArgValueFilter m = new RuleArgValueFilter { Owner = this, aArg = aArg, aVal = aVal };
			return SelectRulesFrom(aRules, m.Matches);
		}
		public int[] SelectRulesFrom(int[] aRules, int aArg, int[] aVals)
		{
			RuleArgValuesFilter m = new RuleArgValuesFilter { aVals = aVals, Owner = this, aArg = aArg };
			return SelectRulesFrom(aRules, m.Matches);
		}
		/// <summary>
		/// Lists of zero or one rule count as equal; otherwise every value is compared with the
		/// first.
		/// </summary>
		public bool ValuesEqual(int[] aRules)
		{
			int first;
			bool result = true;
			int i;
			if ((aRules == null ? 0 : aRules.Length) <= 1)
				return result;
			first = aRules[0];
			for (i = 1; i < aRules.Length; i++)
				if (!DexiValue.MetaClass.Instance.ValuesAreEqual(get_RuleValue(first), get_RuleValue(aRules[i])))
					return false;
			return result;
		}

		/// <summary>
		/// Collects indices of used defined rules whose value includes aVal.
		/// </summary>
		private static int[] RulesToCover(ref ComplexRuleState m)
		{
			int[] result = Values.EmptySet();
			int i;
			for (i = 0; i < m.Owner.Count; i++)
			if (((m.fAll ? true : m.Owner.get_RuleEntered(i)) && m.Owner.get_RuleDefined(i)) && (m.Owner.get_RuleValue(i).Member(m.aVal)))
				Values.IntSetInclude(ref result, i);
			return result;
		}
		/// <summary>
		/// Ignores a box whose corners match one already found, since different expansion paths can
		/// reach the same box.
		/// </summary>
		private static void AddFoundRule(ref ComplexRuleState m, int[] aLow, int[] aHigh)
		{
			int i;
			for (i = 0; i < m.FoundRules.Count; i++)
				if ((Utils.IntArrayEq(aLow, m.FoundRules[i].Low)) && (Utils.IntArrayEq(aHigh, m.FoundRules[i].High)))
					return;
			DexiComplexRule ResRule = new DexiComplexRule(aLow, aHigh);
			m.FoundRules.Add(ResRule);
		}
		/// <summary>
		/// Only the newly reached corner is tested here; BoxIsPure checks the whole box.
		/// </summary>
		private static bool RuleHasValue(ref ComplexRuleState m, int[] lArgs)
		{
			int R;
			if (!m.Owner.fVectors.ValidVector(lArgs))
				return false;
			R = m.Owner.fVectors.IndexOf(lArgs);
			return m.Owner.get_RuleDefined(R) && m.Owner.get_RuleValue(R).Member(m.aVal);
		}
		/// <summary>
		/// A box is pure when every defined rule inside it includes aVal; undefined rules are
		/// ignored. Results are cached by the box's text, so boxes reached along different paths
		/// are tested once.
		/// </summary>
		private static bool BoxIsPure(ref ComplexRuleState m, int[] aLow, int[] aHigh)
		{
			string rulePos;
			bool OK;
			int i;
			int j;
			bool Le;
			int aVal;
			// The cache key is the box's text form, unique per pair of corners.
			rulePos = DexiComplexRule.ToString(aLow, aHigh);
			if (m.BeenThere.ContainsKey(rulePos))
			{
				OK = m.BeenThere[rulePos];
			}
			else
			{
				OK = true;
				// Stops at the first defined rule inside the box whose value lacks aVal.
				for (i = 0; i < m.Owner.Count; i++)
				if (m.Owner.get_RuleDefined(i))
				{
					Le = true;
					for (j = 0; j < m.Owner.ArgCount; j++)
					{
						aVal = m.Owner[j, i];
						if ((aLow[j] > aVal) || (aVal > aHigh[j]))
						{
							Le = false;
							break;
						}
					}
					// Rules outside the box leave OK unchanged.
					if (Le)
						OK = m.Owner.get_RuleValue(i).Member(m.aVal);
					if (!OK)
						break;
				}
				// Impure boxes are cached too, so failed growth is not retried.
				m.BeenThere[rulePos] = OK;
			}
			return OK;
		}
		/// <summary>
		/// Arguments with a single value cannot be extended in either direction.
		/// </summary>
		private static bool ArgIsVariable(ref ComplexRuleState m, int aArg)
		{
			DexiScale scale;
			scale = m.Owner.Attribute?[aArg]?.Scale;
			return (scale != null) && (scale.Count > 1);
		}
		/// <summary>
		/// Depth-first growth of a pure box: first tries raising each upper bound by one, then
		/// lowering each lower bound, recursing when the new corner rule has the value and the
		/// grown box stays pure. A box no direction can grow is recorded. From [1,1]..[1,1],
		/// raising argument 0 tries [1,1]..[2,1] next.
		/// </summary>
		private static bool ExpandRule(ref ComplexRuleState m, int[] aLow, int[] aHigh)
		{
			bool result;
			bool expanded;
			int i;
			int[] Le;
			// An impure box is abandoned and reported as such to the caller.
			result = BoxIsPure(ref m, aLow, aHigh);
			if (!result)
				return result;
			expanded = false;
			// Upward growth stays within the scale's last value.
			for (i = 0; i < m.Owner.ArgCount; i++)
			if ((ArgIsVariable(ref m, i)) && (aHigh[i] < m.Owner.Attribute[i].Scale.Count - 1))
			{
				Le = Utils.CopyIntArray(aHigh, 0, -1);
				Le[i] = Le[i] + 1;
				if ((RuleHasValue(ref m, Le)) && (ExpandRule(ref m, aLow, Le)))
					expanded = true;
			}
			// Downward growth stays at or above value 0.
			for (i = 0; i < m.Owner.ArgCount; i++)
			if ((ArgIsVariable(ref m, i)) && (aLow[i] > 0))
			{
				Le = Utils.CopyIntArray(aLow, 0, -1);
				Le[i] = Le[i] - 1;
				if ((RuleHasValue(ref m, Le)) && (ExpandRule(ref m, Le, aHigh)))
					expanded = true;
			}
			// Only maximal boxes are recorded; any successful growth already recorded a larger
			// box.
			if (!expanded)
				AddFoundRule(ref m, aLow, aHigh);
			return result;
		}
		/// <summary>
		/// Builds the box spanned by two uncovered rules' argument vectors; called with the same
		/// index for both, giving a single point.
		/// </summary>
		private static bool ExpandRule(ref ComplexRuleState m, int aIdx1, int aIdx2)
		{
			int[] arg1 = m.Owner.fRules[m.ToCover[aIdx1]].Args;
			int[] arg2 = m.Owner.fRules[m.ToCover[aIdx2]].Args;
			return ExpandRule(ref m, arg1, arg2);
		}
		/// <summary>
		/// Removes from ToCover every rule whose argument vector lies inside any found box; returns
		/// early once nothing remains.
		/// </summary>
		private static void RemoveCoveredRules(ref ComplexRuleState m)
		{
			int i;
			for (i = 0; i < m.FoundRules.Count; i++)
			{
				if ((m.ToCover == null ? 0 : m.ToCover.Length) == 0)
					return;
				int[] vLow = m.FoundRules[i].Low;
				int[] vHigh = m.FoundRules[i].High;
				// A separate copy of the set is walked backwards so exclusions do not disturb the
				// indices still to be visited.
				int[] iToRemove = Values.IntSet(m.ToCover);
				int aJ;
				int[] lVars;
				int l;
				int aVal;
				for (aJ = ((iToRemove == null ? 0 : iToRemove.Length) - 1); aJ >= 0; aJ--)
				{
					lVars = m.Owner.fRules[iToRemove[aJ]].Args;
					bool lCovered = true;
					for (l = 0; l < m.Owner.ArgCount; l++)
					{
						aVal = lVars[l];
						if ((vLow[l] > aVal) || (aVal > vHigh[l]))
						{
							lCovered = false;
							break;
						}
					}
					if (lCovered)
						Values.IntSetExclude(ref m.ToCover, iToRemove[aJ]);
				}
			}
		}
		/// <summary>
		/// Predicate form of get_RuleEntered for SelectRules.
		/// </summary>
		private bool RuleIsEntered(int r)
		{
			return this.get_RuleEntered(r);
		}
		/// <summary>
		/// Marks of -1 below stand for discarded rules; only non-negative indices survive the final
		/// selection.
		/// </summary>
		private static bool IsKeptLower(int x)
		{
			return x >= 0;
		}
		private static bool IsKeptUpper(int x)
		{
			return x >= 0;
		}
		/// <summary>
		/// One list of maximal rules per output class.
		/// </summary>
		public int[][] UpperBoundRules(bool aAll)
		{
			int[][] result = new int[OutValCount][];
			int i;
			for (i = 0; i < OutValCount; i++)
				result[i] = UpperBoundRules(aAll, i);
			return result;
		}
		/// <summary>
		/// Among rules admitting aClass, discards every rule that another retained rule dominates
		/// (CompareRules Greater), keeping the highest argument vectors that still allow the class.
		/// </summary>
		public int[] UpperBoundRules(bool aAll, int aClass)
		{
			int[] result = SelectRules(aAll, aClass);
			int i;
			int j;
			// Discarded rules are marked -1 in place and no longer eliminate others.
			for (i = 0; i < (result == null ? 0 : result.Length); i++)
			if (result[i] >= 0)
			{
				for (j = 0; j < (result == null ? 0 : result.Length); j++)
				if (((i != j) && (result[j] >= 0)) && (CompareRules(result[i], result[j]) == GarneBex.PrefCompare.Greater))
					result[j] = -1;
			}
			// Drops the -1 marks, keeping surviving indices in order.
			return Utils.IntArraySelect(result, IsKeptUpper);
		}
		/// <summary>
		/// One list of minimal rules per output class.
		/// </summary>
		public int[][] LowerBoundRules(bool aAll)
		{
			int[][] result = new int[OutValCount][];
			int i;
			for (i = 0; i < OutValCount; i++)
				result[i] = LowerBoundRules(aAll, i);
			return result;
		}
		/// <summary>
		/// Mirror of UpperBoundRules: a rule is dropped when a retained rule is dominated by it, so
		/// the lowest argument vectors allowing the class remain.
		/// </summary>
		public int[] LowerBoundRules(bool aAll, int aClass)
		{
			int[] result = SelectRules(aAll, aClass);
			int i;
			int j;
			for (i = 0; i < (result == null ? 0 : result.Length); i++)
			if (result[i] >= 0)
			{
				for (j = 0; j < (result == null ? 0 : result.Length); j++)
				if (((i != j) && (result[j] >= 0)) && (CompareRules(result[i], result[j]) == GarneBex.PrefCompare.Lower))
					result[j] = -1;
			}
			return Utils.IntArraySelect(result, IsKeptLower);
		}
		/// <summary>
		/// For each argument value, averages the interval midpoints of defined rules having that
		/// value. Midpoints 1 and 2 give 1.5, and with aNorm on a four-value output 1.5 / 3 = 0.5;
		/// values without rules stay 0.
		/// </summary>
		public double[][] Marginals(bool aNorm = false)
		{
			double[][] result = new double[ArgCount][];
			int[][] n;
			double divideBy;
			int i;
			double aVal;
			int j;
			n = new int[ArgCount][];
			// Dividing by the top output value maps averages into 0..1.
			divideBy = !aNorm ? 1.0 : OutValCount - 1;
			for (i = 0; i < ArgCount; i++)
			{
				result[i] = Utils.NewFltArray(get_ArgValCount(i), 0.0);
				n[i] = Utils.NewIntArray(get_ArgValCount(i), 0);
			}
			for (i = 0; i < Count; i++)
				if (get_RuleDefined(i))
				{
					// Uses the interval midpoint, so 0..1 contributes 0.5.
					aVal = (get_RuleValHigh(i) + get_RuleValLow(i)) / 2.0;
					for (j = 0; j < ArgCount; j++)
					{
						var iArg = this[j, i];
						result[j][iArg] = result[j][iArg] + aVal;
						n[j][iArg]++;
					}
				}
			for (i = 0; i < ArgCount; i++)
			{
				// Values with no defined rule keep 0 instead of dividing by zero.
				for (j = 0; j < (result[i] == null ? 0 : result[i].Length); j++)
					if (n[i][j] > 0)
						result[i][j] = result[i][j] / n[i][j] / divideBy;
			}
			return result;
		}
		/// <summary>
		/// Returns the shared metaclass so CanSetAttribute and the complex-rule methods reach the
		/// static creation rules.
		/// </summary>
		public override DexiObject.MetaClass GetMetaClass()
		{
			return DexiTabularFunction.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton with a protected constructor; callers use Instance.
		/// </summary>
		public new class MetaClass : DexiFunction.MetaClass
		{
			/// <summary>
			/// Shared instance returned by GetMetaClass.
			/// </summary>
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(DexiTabularFunction);
			}
			public override bool CanCreateOn(DexiAttribute aAtt)
			{
				return DexiTabularFunction.CanCreateOn(aAtt);
			}
			public virtual int ExtToIntVal(char aExtCh)
			{
				return DexiTabularFunction.ExtToIntVal(aExtCh);
			}
			public virtual string IntToExtVal(int aIntVal)
			{
				return DexiTabularFunction.IntToExtVal(aIntVal);
			}
			public object @new(DexiAttribute aAtt)
			{
				return new DexiTabularFunction(aAtt);
			}
		};
		/// <summary>
		/// Compares count, settings and the dirty flag, then each rule pairwise; fit results and
		/// weight arrays are not compared. When either rule list is null the rule comparison is
		/// skipped.
		/// </summary>
		public override bool EqualStateAs(GarneBex.IUndoable aObj)
		{
			if (!(aObj is DexiTabularFunction))
				return false;
			if (aObj == this as GarneBex.IUndoable)
				return true;
			DexiTabularFunction a = (aObj as DexiTabularFunction);
			if (!base.EqualStateAs(a as GarneBex.IUndoable))
				return false;
			// Identical settings are required before any rule is compared.
			bool result = ((((a.Count == Count) && (a.fUseWeights == fUseWeights)) && (a.fUseConsist == fUseConsist)) && (a.fRounding == fRounding)) && (a.fRecalcWeights == fRecalcWeights);
			if ((result) && ((fRules != null) && (a.fRules != null)))
			{
				int i;
				for (i = 0; i < Count; i++)
					if (!fRules[i].EqualTo(a.fRules[i]))
						return false;
			}
			return result;
		}
		/// <summary>
		/// Bundles of state passed by ref to the static helpers, so a helper shares the fields its
		/// caller set without copying them.
		/// </summary>
		private struct RuleValState
		{
			public DexiTabularFunction Owner;
			public int Index;
		};
		private struct ActualOrderState
		{
			public DexiTabularFunction Owner;
			public ActualScaleOrder[] ActOrder;
		};
		private struct SymmetricityState
		{
			public DexiTabularFunction Owner;
			public int aArg1;
			public int aArg2;
		};
		private struct WeightCalcState
		{
			public DexiTabularFunction Owner;
			public bool aAll;
		};
		/// <summary>
		/// Marks the fit as failed and stops weighted rounding until weights are switched on again.
		/// </summary>
		private void ResetWeightKN()
		{
			fFunctK = 0.0;
			fFunctN = 0.0;
			fKNState = -1;
			fUseWeights = false;
		}

		private struct LinearityState
		{
			public bool aStrict;
		};
		/// <summary>
		/// Tests whether f lies within half a unit of v. With a distance of exactly 0.5, aStrict
		/// true counts it (0.5 - 1e-12 &lt; 0.5) and false does not (0.5 + 1e-12 is not below 0.5).
		/// </summary>
		private static bool WithinHalf(ref LinearityState m, double f, double v)
		{
			double Nt = f - v;
			Nt = System.Math.Abs(Nt);
			return (m.aStrict) ? (Nt - 1e-12 < 0.5) : (Nt + 1e-12 < 0.5);
		}
		private struct LoadState
		{
			public List<string> aList;
			public DexiTabularFunction Owner;
			public DexiScaleStrings ScaleStrings;
		};
		/// <summary>
		/// Splits the requested line on tabs, with its second argument passed as false.
		/// </summary>
		private static List<string> SplitLoadLine(ref LoadState m, int aLoadLine)
		{
			string iLine = m.aList[aLoadLine];
			return iLine.Split("\t", false);
		}
		private struct RuleStringState
		{
			public RuleParseRec lParse;
			public DexiTabularFunction Owner;
		};
		/// <summary>
		/// Shared state of the complex-rule search: cache, found boxes and the indices still to
		/// cover.
		/// </summary>
		private struct ComplexRuleState
		{
			public DexiTabularFunction Owner;
			public bool fAll;
			public int aVal;
			public List<DexiComplexRule> FoundRules;
			public Dictionary<string, bool> BeenThere;
			public int[] ToCover;
		};

		private sealed partial class ComplexRuleCover
		{
			/// <summary>
			/// Text-based variant of the cover state used by the obsolete ComplexRules; rules are
			/// identified by their text rather than their index.
			/// </summary>
			public DexiTabularFunction Owner;
			public Dictionary<string, int> ArgsToIndex;
			public DexiSettings fSettings;
			public int aVal;
			public List<string> ToCover;
			public Dictionary<string, bool> BeenThere;
			public List<string> aRules;
			/// <summary>
			/// Maps each rule's text to its index so IsInClass can look rules up by text.
			/// </summary>
			internal void IndexRules()
			{
				int i;
				for (i = 0; i < Owner.Count; i++)
					ArgsToIndex[Owner.Rules[i].Text] = i;
			}
			/// <summary>
			/// Collects texts of defined rules containing aVal, entered only when the settings ask
			/// for it, then sorts them with the culture-sensitive string CompareTo.
			/// </summary>
			internal void CollectToCover()
			{
				int i;
				for (i = 0; i < Owner.Count; i++)
					if ((fSettings.FncEnteredOnly ? Owner.get_RuleEntered(i) : true) && Owner.get_RuleDefined(i) && (Owner.get_RuleValLow(i) <= aVal) && (Owner.get_RuleValHigh(i) >= aVal))
						ToCover.Add(Owner.Rules[i].Text);
				ToCover.Sort(CompareText);
			}
			public int CompareText(string a, string b)
			{
				return a.CompareTo(b);
			}
			/// <summary>
			/// A text naming no rule counts as outside the class.
			/// </summary>
			internal bool IsInClass(string r)
			{
				if (!ArgsToIndex.ContainsKey(r))
					return false;
				int idx = ArgsToIndex[r];
				return (Owner.get_RuleValLow(idx) <= aVal) && (Owner.get_RuleValHigh(idx) >= aVal);
			}
			/// <summary>
			/// Each found rule string holds the low corner in its first ArgCount characters
			/// followed by the high corner. A text is covered when each of its characters lies
			/// between the matching low and high characters.
			/// </summary>
			internal void RemoveCovered()
			{
				int i;
				int j;
				int k;
				string lLow;
				string lHigh;
				string lRule;
				bool covered;
				for (i = 0; i < aRules.Count; i++)
				{
					if (ToCover.Count == 0)
						return;
					lLow = aRules[i].Substring(0, Owner.ArgCount);
					lHigh = aRules[i].Substring(Owner.ArgCount);
					// Walks backwards so RemoveAt does not shift texts still to be checked.
					for (j = ToCover.Count - 1; j >= 0; j--)
					{
						lRule = ToCover[j];
						covered = true;
						for (k = 0; k < Owner.ArgCount; k++)
							if ((lRule[k] < lLow[k]) || (lRule[k] > lHigh[k]))
							{
								covered = false;
								break;
							}
						if (covered)
							ToCover.RemoveAt(j);
					}
				}
			}
		}
		/// <summary>
		/// Rule predicate for SelectRules: entered unless aAll, defined, and with an interval
		/// containing aClass.
		/// </summary>
		private sealed class ClassFilter
		{
			public bool aAll;
			public DexiTabularFunction Owner;
			public int aClass;
			public bool Matches(int r)
			{
				return (aAll ? true : Owner.get_RuleEntered(r)) && Owner.get_RuleDefined(r) && (Owner.get_RuleValLow(r) <= aClass) && (Owner.get_RuleValHigh(r) >= aClass);
			}
		}
		/// <summary>
		/// Checks only the entered flag and the argument value; undefined rules can match.
		/// </summary>
		private sealed class ArgValueFilter
		{
			public bool aAll;
			public DexiTabularFunction Owner;
			public int aArg;
			public int aVal;
			public bool Matches(int r)
			{
				return (aAll ? true : Owner.get_RuleEntered(r)) && (Owner.fRules[r][aArg] == aVal);
			}
		}
		/// <summary>
		/// Like ArgValueFilter, but the argument may take any value in aVals.
		/// </summary>
		private sealed class ArgValuesFilter
		{
			public bool aAll;
			public DexiTabularFunction Owner;
			public int[] aVals;
			public int aArg;
			public bool Matches(int r)
			{
				return (aAll ? true : Owner.get_RuleEntered(r)) && Utils.IntArrayContains(aVals, Owner.fRules[r][aArg]);
			}
		}
		/// <summary>
		/// Matches used defined rules whose listed arguments hold the listed values; aArgs and
		/// aArgVals pair up by position.
		/// </summary>
		private sealed class ArgsClassFilter
		{
			public bool aAll;
			public DexiTabularFunction Owner;
			public int[] aArgs;
			public int[] aArgVals;
			public int aClass;
			internal bool MatchesRule(int aRule)
			{
				int[] args;
				bool result = false;
				int i;
				if (!(aAll ? true : Owner.get_RuleEntered(aRule)))
					return result;
				if (!Owner.get_RuleDefined(aRule))
					return result;
				args = Owner.get_ArgValues(aRule);
				for (i = 0; i < (aArgs == null ? 0 : aArgs.Length); i++)
					if (args[aArgs[i]] != aArgVals[i])
						return result;
				// A negative class means any class is accepted.
				if (aClass < 0)
					result = true;
				else
					result = (Owner.get_RuleValLow(aRule) <= aClass) && (aClass <= Owner.get_RuleValHigh(aRule));
				return result;
			}
			public bool Matches(int r)
			{
				return MatchesRule(r);
			}
		}
		/// <summary>
		/// No entered or defined check: only the argument value is compared.
		/// </summary>
		private sealed class RuleArgValueFilter
		{
			public DexiTabularFunction Owner;
			public int aArg;
			public int aVal;
			public bool Matches(int r)
			{
				return Owner.fRules[r][aArg] == aVal;
			}
		}
		/// <summary>
		/// Like RuleArgValueFilter, but any value in aVals matches.
		/// </summary>
		private sealed class RuleArgValuesFilter
		{
			public int[] aVals;
			public DexiTabularFunction Owner;
			public int aArg;
			public bool Matches(int r)
			{
				return Utils.IntArrayContains(aVals, Owner.fRules[r][aArg]);
			}
		}
	}
}
