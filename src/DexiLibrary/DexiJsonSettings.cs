/*
 * Holds the options for JSON export, each as a nullable value where null means not yet chosen.
 * Callers set some options, then SetDefaults fills the rest, so explicit choices are kept and only
 * missing ones get defaults. Element and attribute-type selections are integer flag states,
 * combined through Utils.AddFlag and tested through Utils.IncludesFlag. Assign copies every option
 * from another instance. The copy constructor and the IUndoable members build on it, so an undo
 * snapshot is a separate instance that is compared field by field.
 */
namespace DexiLibrary;

using System;
using System.Collections.Generic;
using GarneBex;

public class DexiJsonSettings: IUndoable
{
    /// <summary>
    /// Every option is nullable. Null marks it as unset, which lets SetDefaults tell explicit
    /// choices from missing ones and lets Assign copy the unset state too.
    /// </summary>
    private Boolean? fIncludeModel;
    private Boolean? fIncludeAlternatives;
    private DexiJsonStructureFormat? fStructureFormat;
    /// <summary>
    /// ModelElements, AlternativeElements and AttributeTypes hold flag states built from enum
    /// values, not single enum values. A value of 0 is an empty selection, unlike null, which means
    /// unset.
    /// </summary>
    private Int32? fModelElements;
    private Int32? fAlternativeElements;
    private Int32? fAttributeTypes;
    private DexiJsonInputs? fModelInputs;
    private DexiJsonInputs? fAlternativeInputs;
    private Boolean? fUseDexiStringValues;
    private ValueStringType? fValueFormat;
    private DexiJsonDistributionFormat? fDistributionFormat;
    private Int32? fFloatDecimals;
    private Int32? fMembershipDecimals;
    private Boolean? fJsonIndent;
    private Boolean? fIncludeTimeInfo;

	//
	// Constructors
	//

    public DexiJsonSettings()
    {
	}

	public DexiJsonSettings(DexiJsonSettings aSettings) 
	{
		// Copies through Assign, so a null argument yields an instance with every option unset.
		Assign(aSettings);
	}	

	//
	//	Methods
	//

	public virtual void Assign(DexiJsonSettings aSettings)
	{
		// A null source resets the target, because assigning from a fresh instance copies null
		// into every option.
		if (aSettings == null){
			Assign(new DexiJsonSettings());
			return;
		}

		// Copies through the properties. All fifteen options must appear both here and in
		// EqualStateAs, or copies and undo snapshots would drop the missing one.
		IncludeModel = aSettings.IncludeModel;
		IncludeAlternatives = aSettings.IncludeAlternatives;
		StructureFormat = aSettings.StructureFormat;
        ModelElements = aSettings.ModelElements;
		AlternativeElements = aSettings.AlternativeElements;
		ModelInputs = aSettings.ModelInputs;
		AlternativeInputs = aSettings.AlternativeInputs;
		AttributeTypes = aSettings.AttributeTypes;
		UseDexiStringValues = aSettings.UseDexiStringValues;
		ValueFormat = aSettings.ValueFormat;
        DistributionFormat = aSettings.DistributionFormat;
        FloatDecimals = aSettings.FloatDecimals;
		MembershipDecimals = aSettings.MembershipDecimals;
		JsonIndent = aSettings.JsonIndent;
		IncludeTimeInfo = aSettings.IncludeTimeInfo;
	}

    /// <summary>
    /// Fills only options that are still null, so earlier values survive. Calling it a second time
    /// changes nothing further.
    /// </summary>
    public virtual void SetDefaults()
    {
        if (!IncludeModel.HasValue)
            IncludeModel = true;
        if (!IncludeAlternatives.HasValue)
            IncludeAlternatives = true;
        // This is the one place an explicit value is overridden. When AttributeTypes is set and
        // non-zero, StructureFormat becomes Flat even if it was already chosen. For example,
        // AttributeTypes = 0 leaves a chosen StructureFormat alone, while AttributeTypes = 4
        // replaces it with Flat.
        if (!StructureFormat.HasValue || AttributeTypes.HasValue && AttributeTypes != 0)
            StructureFormat = DexiJsonStructureFormat.Flat;
        // The model default includes Description, Type, Scale and Funct, which the alternatives
        // default leaves out. Alternatives instead get AsString, AsValue and AsOffsets.
        if (!ModelElements.HasValue)
            ModelElements = SetElements([
                DexiJsonAttributeElement.Name
                , DexiJsonAttributeElement.Description
                , DexiJsonAttributeElement.Id
                , DexiJsonAttributeElement.Path
                , DexiJsonAttributeElement.Type
                , DexiJsonAttributeElement.Scale
                , DexiJsonAttributeElement.Funct
            ]);
        if (!AlternativeElements.HasValue)
            AlternativeElements = SetElements([
                DexiJsonAttributeElement.Name
                , DexiJsonAttributeElement.Id
                , DexiJsonAttributeElement.Path
                , DexiJsonAttributeElement.AsString
                , DexiJsonAttributeElement.AsValue
                , DexiJsonAttributeElement.AsOffsets
            ]);
        if (!ModelInputs.HasValue)
            ModelInputs = DexiJsonInputs.List;
        if (!AlternativeInputs.HasValue)
            AlternativeInputs = DexiJsonInputs.IDs;
        if (!UseDexiStringValues.HasValue)
            UseDexiStringValues = true;
        if (!ValueFormat.HasValue)
            ValueFormat = ValueStringType.Text;
        if (!DistributionFormat.HasValue)
            DistributionFormat = DexiJsonDistributionFormat.Dict;
        // An unset decimal count defaults to -1, and MembershipDecimals below does the same.
        if (!FloatDecimals.HasValue)
            FloatDecimals = -1;
        if (!MembershipDecimals.HasValue)
            MembershipDecimals = -1;
        if (!JsonIndent.HasValue)
            JsonIndent = true;
		if (!IncludeTimeInfo.HasValue)
			IncludeTimeInfo = true;
    }

    /// <summary>
    /// Folds the given elements into one flag state, starting from 0 and adding each through
    /// Utils.AddFlag. A null or empty sequence gives 0. The enumerator is disposed in finally, as
    /// foreach would do. The result is meant for ModelElements or AlternativeElements.
    /// </summary>
    public static int SetElements(IEnumerable<DexiJsonAttributeElement> aElements)
    {
        var lState = 0;
        if (aElements != null)
        {
            var enumerator = aElements.GetEnumerator();
            if (enumerator != null)
            {
                try
                {
                    while (enumerator.MoveNext())
                    {
                        lState = Utils.AddFlag(lState, (int)enumerator.Current);
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
        }
        return lState;
    }

    /// <summary>
    /// Same folding as SetElements, but over attribute types, producing a value for AttributeTypes.
    /// </summary>
    public static int SetAttributeTypes(IEnumerable<DexiJsonAttributeType> aTypes)
    {
        var lState = 0;
        if (aTypes != null)
        {
            var enumerator = aTypes.GetEnumerator();
            if (enumerator != null)
            {
                try
                {
                    while (enumerator.MoveNext())
                    {
                        lState = Utils.AddFlag(lState, (int)enumerator.Current);
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
        }
        return lState;
    }

    public bool IncludesAttributeType(DexiJsonAttributeType aType)
    {
        // An unset AttributeTypes includes no type, so this returns false instead of casting the
        // null.
        return fAttributeTypes != null && Utils.IncludesFlag((int)fAttributeTypes, (int)aType);
    }

    public void AddType(DexiJsonAttributeType aType)
    {
        // Starts an unset selection at 0 before adding, so the first AddType creates the
        // selection. Once it is non-zero, SetDefaults forces StructureFormat to Flat.
        if (!fAttributeTypes.HasValue)
            fAttributeTypes = 0;
        fAttributeTypes = Utils.AddFlag((int)fAttributeTypes, (int)aType);
    }

    /// <summary>
    /// Tests a state the caller supplies rather than a field, so it serves both ModelElements and
    /// AlternativeElements. A null state includes nothing.
    /// </summary>
    public bool IncludesElement(Int32? aState, DexiJsonAttributeElement aElement)
    {
        return aState.HasValue && Utils.IncludesFlag((int)aState, (int)aElement);
    }


    /// <summary>
    /// Returns the new state without storing it, so the caller must assign it back, as in
    /// ModelElements = AddElement(ModelElements, DexiJsonAttributeElement.Id). Null is treated as
    /// the empty state 0.
    /// </summary>
    public int AddElement(Int32? aState, DexiJsonAttributeElement aElement)
    {
        var lState = !aState.HasValue ? 0 : (int)aState;
        return Utils.AddFlag(lState, (int)aElement);
    }

	//
	// Properties
	//

    public Boolean? IncludeModel
    {
        get
        {
            return fIncludeModel;
        }
        set
        {
            fIncludeModel = value;
        }
    }

    public Boolean? IncludeAlternatives
    {
        get
        {
            return fIncludeAlternatives;
        }
        set
        {
            fIncludeAlternatives = value;
        }
    }


    public DexiJsonStructureFormat? StructureFormat
    {
        get
        {
            return fStructureFormat;
        }
        set
        {
            fStructureFormat = value;
        }
    }


    /// <summary>
    /// A flag state: read it with IncludesElement and extend it with AddElement.
    /// </summary>
    public Int32? ModelElements
    {
        get
        {
            return fModelElements;
        }
        set
        {
            fModelElements = value;
        }
    }

    public Int32? AlternativeElements
    {
        get
        {
            return fAlternativeElements;
        }
        set
        {
            fAlternativeElements = value;
        }
    }

    /// <summary>
    /// Setting this to non-zero changes what SetDefaults does to StructureFormat.
    /// </summary>
    public Int32? AttributeTypes
    {
        get
        {
            return fAttributeTypes;
        }
        set
        {
            fAttributeTypes = value;
        }
    }

    public DexiJsonInputs? ModelInputs
    {
        get
        {
            return fModelInputs;
        }
        set
        {
            fModelInputs = value;
        }
    }


    public DexiJsonInputs? AlternativeInputs
    {
        get
        {
            return fAlternativeInputs;
        }
        set
        {
            fAlternativeInputs = value;
        }
    }

    public Boolean? UseDexiStringValues
    {
        get
        {
            return fUseDexiStringValues ;
        }
        set
        {
            fUseDexiStringValues = value;
        }
    }

    public ValueStringType? ValueFormat
    {
        get
        {
            return fValueFormat ;
        }
        set
        {
            fValueFormat = value;
        }
    }

    public DexiJsonDistributionFormat?  DistributionFormat
    {
        get
        {
            return fDistributionFormat;
        }
        set
        {
            fDistributionFormat = value;
        }
    }

    public Int32? MembershipDecimals
    {
        get
        {
            return fMembershipDecimals;
        }
        set
        {
            fMembershipDecimals = value;
        }
    }

    public Int32? FloatDecimals
    {
        get
        {
            return fFloatDecimals;
        }
        set
        {
            fFloatDecimals = value;
        }
    }

    public Boolean? JsonIndent
    {
        get
        {
            return fJsonIndent ;
        }
        set
        {
            fJsonIndent = value;
        }
    }

    public Boolean? IncludeTimeInfo
	{
		get
		{
			return fIncludeTimeInfo;
		}
		set
		{
			fIncludeTimeInfo = value;
		}
	}

	//
	// IUndoable
	//

    public void CollectUndoableObjects(List<IUndoable> aList)
	{
	}

	/// <summary>
	/// Compares raw fields with lifted ==, so two unset options are equal and an unset option
	/// differs from any set one. A null or differently typed object gives false.
	/// </summary>
	public bool EqualStateAs(IUndoable aObj)
	{
		if (!(aObj is DexiJsonSettings))
			return false;
		var lObj = aObj as DexiJsonSettings;
		return fIncludeModel == lObj.fIncludeModel
			&& fIncludeAlternatives == lObj.fIncludeAlternatives
			&& fStructureFormat == lObj.fStructureFormat
			&& fModelElements == lObj.fModelElements
			&& fAlternativeElements == lObj.fAlternativeElements
			&& fAttributeTypes == lObj.fAttributeTypes
			&& fModelInputs == lObj.fModelInputs
			&& fAlternativeInputs == lObj.fAlternativeInputs
            && fUseDexiStringValues == lObj.fUseDexiStringValues
			&& fValueFormat == lObj.fValueFormat
            && fDistributionFormat == lObj.fDistributionFormat
            && fFloatDecimals == lObj.fFloatDecimals
			&& fMembershipDecimals == lObj.fMembershipDecimals
			&& fJsonIndent == lObj.fJsonIndent
			&& fIncludeTimeInfo == lObj.fIncludeTimeInfo
			;
	}

	/// <summary>
	/// The snapshot is a new instance made by the copy constructor, so later changes to this object
	/// do not alter it.
	/// </summary>
	public IUndoable GetUndoState()
	{
		return new DexiJsonSettings(this);
	}

	public void SetUndoState(IUndoable aState)
	{
		// The cast throws InvalidCastException for a state of another type. A null state clears
		// every option through Assign.
		Assign((DexiJsonSettings)aState);
	}
}
