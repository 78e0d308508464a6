using System;
using System.Collections.Generic;
using static RemObjects.Elements.RTL.Consts;
using GarneBex;

namespace DexiLibrary
{

//-----------------------------------------------------------------------

/// <summary>
/// Quantitative model of a tabular function. It evaluates arguments, which may carry offsets, to
/// values within the function's classes: a class plus an offset, or class offsets over all classes
/// (see Offsets).
/// </summary>
public abstract class DexiQModel
{

   private DexiTabularFunction fFunct;

   protected DexiQModel(DexiTabularFunction aFunct)
   {
     fFunct = aFunct;
   }

   public DexiTabularFunction Funct => fFunct;
   public Int32 ArgCount => fFunct.ArgCount;
   public Int32 ClassCount => fFunct.OutValCount;

   public abstract Double Evaluate(Int32[] aArgs, Int32 aClass);
   public abstract Double Evaluate(Double[] aArgs, Int32 aClass);
   public abstract Double[] Evaluate(Int32[] aArgs);
   public abstract Double[] Evaluate(Double[] aArgs);

}  //Class DexiQModel



/// <summary>
/// Evaluates a model's alternatives with offsets, bottom-up: basic attributes take the classes of
/// the alternative's values with zero offsets, aggregate attributes with a tabular function
/// evaluate the function's model (one per function, made by NewFunctModel) on their inputs'
/// offsets, and linked attributes those of their link. Other attributes take the alternative's
/// values, as basic ones do; a float value, as of a continuous attribute, has no classes.
/// </summary>
public abstract class DexiQEvaluator
{

  private DexiModel fModel;
  private Dictionary<DexiTabularFunction, DexiQModel> fFunctModels = new Dictionary<DexiTabularFunction, DexiQModel>();

  protected abstract DexiQModel NewFunctModel(DexiTabularFunction aFunct);


  protected DexiQEvaluator(DexiModel aModel)
  {
    fModel = aModel;
  }


  protected DexiQModel FunctModel(DexiAttribute aAtt)
  {
    DexiTabularFunction lFunct = aAtt.Funct as DexiTabularFunction;
    if (lFunct == null)
      return null;
    if (!fFunctModels.TryGetValue(lFunct, out DexiQModel result))
      fFunctModels[lFunct] = result = NewFunctModel(lFunct);
    return result;
  }  //FunctModel


  protected static Double[] ValueOffsets(DexiValue aValue, Int32 aCount)
  {
    Double[] result = Offsets.NewClassOffsets(aCount);
    if (aValue != null && aValue.IsInteger && aValue.HasIntSet)
      foreach (Int32 i in aValue.AsIntSet)
        result[i] = i;
    return result;
  }  //ValueOffsets


  /// <summary>
  /// Evaluates aModel on every combination of the arguments' classes. A class reached by several
  /// combinations gets the mean of their values; an argument without classes leaves all NaN.
  /// </summary>
  protected static Double[] Evaluate(DexiQModel aModel, Double[][] aArgs)
  {
    Double[] result = Offsets.NewClassOffsets(aModel.ClassCount);
    Int32[][] lClasses = new Int32[aArgs.Length][];
    Int32[] lHigh = Utils.NewIntArray(aArgs.Length, 0);
    for (Int32 i = 0; i < aArgs.Length; ++i)
    {
      lClasses[i] = Utils.RangeArray(aArgs[i].Length, 0, 1);
      lClasses[i] = Array.FindAll(lClasses[i], c => !IsNaN(aArgs[i][c]));
      if (lClasses[i].Length == 0)
        return result;
      lHigh[i] = lClasses[i].Length - 1;
    }
    Double[] lSums = Utils.NewFltArray(result.Length, 0.0);
    Int32[] lCounts = Utils.NewIntArray(result.Length, 0);
    Double[] lArgs = Utils.NewFltArray(aArgs.Length, 0.0);
    Vectors lVectors = new Vectors(Utils.NewIntArray(aArgs.Length, 0), lHigh);
    do
    {
      for (Int32 i = 0; i < aArgs.Length; ++i)
        lArgs[i] = aArgs[i][lClasses[i][lVectors.Vector[i]]];
      Double[] lValues = aModel.Evaluate(lArgs);
      for (Int32 c = 0; c < result.Length; ++c)
        if (!IsNaN(lValues[c]))
        {
          lSums[c] += lValues[c];
          lCounts[c] += 1;
        }
    }
    while (lVectors.Next());
    for (Int32 c = 0; c < result.Length; ++c)
      if (lCounts[c] > 0)
        result[c] = lSums[c] / lCounts[c];
    return result;
  }  //Evaluate


  protected Double[] Evaluate(DexiAttribute aAtt, Int32 aAlt, DexiOffAlternative aOffAlt)
  {
    Double[][] lArgs = new Double[aAtt.InpCount][];
    for (Int32 i = 0; i < aAtt.InpCount; ++i)
      lArgs[i] = Evaluate(aAtt[i], aAlt, aOffAlt);
    DexiQModel lModel = FunctModel(aAtt);
    Double[] result = aAtt.IsLinked ? Evaluate(aAtt.Link, aAlt, aOffAlt) :
      lModel != null ? Evaluate(lModel, lArgs) : ValueOffsets(fModel[aAlt, aAtt], aAtt.Scale?.Count ?? 0);
    aOffAlt[aAtt] = result;
    return result;
  }  //Evaluate


  public DexiOffAlternative Evaluate(Int32 aAlt)
  {
    DexiOffAlternative result = new DexiOffAlternative();
    for (Int32 i = 0; i < fModel.Root.InpCount; ++i)
      Evaluate(fModel.Root[i], aAlt, result);
    return result;
  }  //Evaluate


  /// <summary>
  /// One result per entry of aAlternatives; a negative entry (no alternative) gives null.
  /// </summary>
  public List<DexiOffAlternative> Evaluate(Int32[] aAlternatives)
  {
    List<DexiOffAlternative> result = new List<DexiOffAlternative>();
    foreach (Int32 lAlt in aAlternatives)
      result.Add(lAlt < 0 ? null : Evaluate(lAlt));
    return result;
  }  //Evaluate


}  //Class DexiQEvaluator

}  //Namespace DexiLibrary
