namespace DexiLibrary
{

	using GarneBex;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Which of the two intervals that meet at a bound takes the bound's own value.
	/// </summary>
	public enum DexiBoundAssociation { Down, Up }

	/// <summary>
	/// A point that separates two intervals of a continuous argument.
	/// </summary>
	public class DexiBound
	{
		private double fBound;
		private DexiBoundAssociation fAssociation;

		public DexiBound(double aBound, DexiBoundAssociation aAssociation)
		{
			fBound = aBound;
			fAssociation = aAssociation;
		}

		public double Bound { get { return fBound; } }
		public DexiBoundAssociation Association { get { return fAssociation; } }
	}

	/// <summary>
	/// Maps the one continuous input of an attribute to a value by intervals. Interval 0 is open
	/// below; every further interval i starts at its low bound, so there is one bound fewer than
	/// intervals.
	/// </summary>
	public class DexiDiscretizeFunction : DexiFunction
	{
		private List<DexiBound> fBounds = new List<DexiBound>();
		private List<DexiValue> fIntervalValues = new List<DexiValue>();
		private List<bool> fIntervalEntered = new List<bool>();
		private bool fUseConsist = true;

		public DexiDiscretizeFunction(DexiAttribute aAtt = null) : base(aAtt)
		{
		}

		public bool UseConsist { get { return fUseConsist; } }
		public int IntervalCount { get { return fIntervalValues.Count; } }
		/// <summary>
		/// The bound below interval aIdx; null for interval 0.
		/// </summary>
		public DexiBound get_IntervalLowBound(int aIdx)
		{
			return (aIdx <= 0) ? null : fBounds[aIdx - 1];
		}
		public DexiValue get_IntervalValue(int aIdx)
		{
			return fIntervalValues[aIdx];
		}
		public bool get_IntervalEntered(int aIdx)
		{
			return fIntervalEntered[aIdx];
		}

		/// <summary>
		/// Appends an interval above the last one; aLowBound separates it from the interval below
		/// and is not kept for the first interval, which has none.
		/// </summary>
		public void AddInterval(DexiValue aValue, bool aEntered, DexiBound aLowBound = null)
		{
			if (IntervalCount > 0)
				fBounds.Add(aLowBound);
			fIntervalValues.Add(aValue);
			fIntervalEntered.Add(aEntered);
		}

		protected override int GetCount()
		{
			return IntervalCount;
		}
		public override object CopyFunction()
		{
			DexiDiscretizeFunction result = new DexiDiscretizeFunction(fAttribute);
			result.fBounds.AddRange(fBounds);
			result.fIntervalValues.AddRange(fIntervalValues);
			result.fIntervalEntered.AddRange(fIntervalEntered);
			result.fUseConsist = fUseConsist;
			return result;
		}
		/// <summary>
		/// The value of the interval that holds aArgs[0]. A bound associated Down belongs to the
		/// interval below it, one associated Up to the interval above.
		/// </summary>
		public override DexiValue Evaluate(double[] aArgs)
		{
			if ((aArgs == null) || (aArgs.Length != 1) || (IntervalCount == 0))
				return null;
			int i = 0;
			while ((i < fBounds.Count) && ((aArgs[0] > fBounds[i].Bound) || ((aArgs[0] == fBounds[i].Bound) && (fBounds[i].Association == DexiBoundAssociation.Up))))
				i++;
			return fIntervalValues[i];
		}
		public override DexiValue Evaluate(int[] aArgs)
		{
			return Evaluate(Utils.IntToFltArray(aArgs));
		}
	}
}
