namespace DexiLibrary
{

	using GarneBex;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// How an argument actually acts on a function's value, as inferred from its rules.
	/// </summary>
	public enum ActualScaleOrder { None, Ascending, Descending, Constant }

	/// <summary>
	/// Compares two values by their value forms only; DexiTabularFunction.CompareValuesMethod picks
	/// one for a pair of values and DexiScale.MetaClass.CompareValues applies the scale's order to
	/// its result.
	/// </summary>
	public delegate PrefCompare DexiCompareValuesMethod(DexiValue aValue1, DexiValue aValue2);

	/// <summary>
	/// Base of the functions that aggregate an attribute's inputs into its value. A function knows
	/// only the attribute it is defined on; the answers below are those of a function that has no
	/// rules, and the actual functions override them.
	/// </summary>
	public abstract class DexiFunction : DexiObject
	{
		protected DexiAttribute fAttribute;

		public DexiFunction(DexiAttribute aAtt)
		{
			fAttribute = aAtt;
		}

		public DexiAttribute Attribute { get { return fAttribute; } }
		public int Count { get { return GetCount(); } }
		public double Determined { get { return GetDetermined(); } }
		public string FunctString { get { return GetFunctString(); } }

		/// <summary>
		/// An attribute the function cannot be defined on leaves the function without an attribute.
		/// </summary>
		protected virtual void SetAttribute(DexiAttribute aAtt)
		{
			fAttribute = ((aAtt != null) && CanSetAttribute(aAtt)) ? aAtt : null;
		}
		protected virtual int GetCount()
		{
			return 0;
		}
		protected virtual int GetClassCount(int aClass)
		{
			return 0;
		}
		protected virtual string GetItemRatio()
		{
			return String.Empty;
		}
		protected virtual double GetDefined()
		{
			return 0.0;
		}
		protected virtual double GetDetermined()
		{
			return 0.0;
		}
		protected virtual string GetFunctString()
		{
			return GetItemRatio();
		}

		public virtual bool UsesDexiLibraryFeatures()
		{
			return false;
		}
		public virtual bool CanSetAttribute(DexiAttribute aAtt)
		{
			return (aAtt != null) && aAtt.IsAggregate;
		}
		/// <summary>
		/// The base holds nothing but its attribute, which Clear keeps.
		/// </summary>
		public virtual void Clear()
		{
		}
		public abstract object CopyFunction();
		public virtual bool CanAssignFunction(DexiFunction aFnc)
		{
			return (aFnc != null) && (aFnc.GetType() == GetType());
		}
		public virtual void AssignFunction(DexiFunction aFnc)
		{
			if (!CanAssignFunction(aFnc))
				return;
			Name = aFnc.Name;
			Description = aFnc.Description;
		}
		public virtual bool CanUseDominance()
		{
			return (fAttribute?.Scale != null) && fAttribute.Scale.IsOrdered;
		}
		public virtual bool CanUseWeights()
		{
			return false;
		}
		public virtual bool CanUseMultilinear()
		{
			return false;
		}
		/// <summary>
		/// Recomputes whatever the function derives from its entered values; the base derives nothing.
		/// </summary>
		public virtual void ReviseFunction(bool aAutomation = true)
		{
		}
		public virtual bool IsConsistent()
		{
			return true;
		}
		public virtual bool IsActuallyMonotone()
		{
			return false;
		}
		public virtual bool ArgIsSymmetricWith(int aArg1, int aArg2)
		{
			return aArg1 == aArg2;
		}
		public virtual bool ArgIsSymmetric(int aArg)
		{
			return false;
		}
		public virtual double ArgSymmetricity(int aArg)
		{
			return 0.0;
		}
		public virtual bool IsSymmetric()
		{
			return false;
		}
		public virtual ActualScaleOrder ArgActualOrder(int aArg)
		{
			return ActualScaleOrder.None;
		}
		public virtual bool ArgAffects(int aArg)
		{
			return true;
		}
		public abstract DexiValue Evaluate(int[] aArgs);
		public abstract DexiValue Evaluate(double[] aArgs);
		/// <summary>
		/// Reverses the order of the output classes in the function's values.
		/// </summary>
		public virtual void ReverseClass()
		{
		}
		/// <summary>
		/// Loads the function's values from text lines; a function without rules loads none.
		/// </summary>
		public virtual void LoadFromStringList(List<string> aList, DexiSettings aSettings, out int aLoaded, out int aChanged)
		{
			aLoaded = 0;
			aChanged = 0;
		}
		public override bool EqualStateAs(IUndoable aObj)
		{
			return (aObj is DexiFunction) && base.EqualStateAs(aObj) && ((aObj as DexiFunction).fAttribute == fAttribute);
		}

		public new class MetaClass : DexiObject.MetaClass
		{
			protected MetaClass()
			{
			}
			public virtual bool CanCreateOn(DexiAttribute aAtt)
			{
				return (aAtt != null) && aAtt.IsAggregate;
			}
		}
	}
}
