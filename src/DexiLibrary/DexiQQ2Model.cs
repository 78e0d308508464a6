/*
 * Builds a numeric evaluation model for one tabular function. For each output class it places that
 * class's rules at numeric levels by solving a quadratic program over the rules' ordering graph,
 * then derives per rule and class a gap that bounds how far argument offsets may shift the result.
 * The constructor does all the work in a fixed order: path graph and transitive reduction,
 * unordered inputs, levels in fQP via MapClasses, then gaps in fGaps. Evaluation afterwards only
 * reads these tables, yielding NaN for rule/class pairs never assigned. DexiQQ2Evaluator makes
 * this the model built for each function.
 */
using System;
using System.Diagnostics;
using RemObjects.Elements.RTL; using Math = System.Math;
using static RemObjects.Elements.RTL.Consts;
using GarneBex;

namespace DexiLibrary
{

//-----------------------------------------------------------------------

public class DexiQQ2Model : DexiQModel
{

   /// <summary>
   /// Level of each rule within each class, indexed [class][rule]; starts as NaN and stays NaN
   /// where no level was assigned.
   /// </summary>
   private Double[][] fQP;
   /// <summary>
   /// Gap per [class][rule], filled by CalculateGaps; NaN where the rule is undefined or its level
   /// is NaN.
   /// </summary>
   private Double[][] fGaps;
   private PathGraph fGraph;
   private Int32[][] fTransitive;
   private Int32[] fUnordered;
   private Int32[] fOrderedMask;

   public const Double DefaultSkew = 0.01;

   /// <summary>
   /// Converts the attribute's unordered inputs into their argument indexes, in the order
   /// UnorderedInputs returns them.
   /// </summary>
   protected Int32[] UnorderedAttributes()
   {
     DexiAttribute lAttribute = Funct.Attribute;
     System.Collections.Generic.List<DexiAttribute> inList = lAttribute.UnorderedInputs();
     Int32[] result = Utils.NewIntArray(inList.Count, 0);
     for (Int32 i = 0; i < inList.Count; ++i)
        result[i] = lAttribute.InpIndex(inList[i]);
     return result;
   }  //UnorderedAtts


   /// <summary>
   /// Returns 1 for each ordered argument and 0 for each index in aUnordered; a null list leaves
   /// every argument marked ordered.
   /// </summary>
   protected Int32[] OrderedMask(Int32[] aUnordered)
   {
     Int32[] result = Utils.NewIntArray(this.ArgCount, 1);
     if (aUnordered == null) return result;
     for (Int32 i = 0; i < aUnordered.Length; ++i)
        result[aUnordered[i]] = 0;
     return result;
   }  //OrderedMask


   /// <summary>
   /// Drops the first and last entries and rescales the rest, so the result has two fewer entries
   /// than aLevels. Example: levels {0,1,2,3} with aMaxGap 1 give halfGap 0.5 and maxLevel 2, so
   /// the result is {-0.25, 0.25}.
   /// </summary>
   protected Double[] TransformLevels(Double[] aLevels, Double aMaxGap)
   {
     Double halfGap = aMaxGap / 2;
     Double maxLevel = Values.MaxValue(aLevels) - aMaxGap;
     Double[] result = Utils.NewFltArray((aLevels?.Length ?? 0) - 2, 0);
     for (Int32 i = 0; i < (result?.Length ?? 0); ++i)
        result[i] = (aLevels[i + 1] - halfGap) / maxLevel - 0.5;
     return result;
   }  //TransformLevels


   /// <summary>
   /// Sets up and solves a QP over the subgraph of aRules, then rescales the solution with
   /// TransformLevels so that entry i belongs to aRules[i].
   /// </summary>
   protected Double[] SolveQP(Int32[] aRules)
   {
     ExtendedPathGraph lSubgraph = new ExtendedPathGraph(fGraph, this.OrderedCount, aRules);
     Int32[][] lTransitive = lSubgraph.TransitiveReduction(true);
     Double maxJ = Consts.MinDouble;
     Int32 lJCount = 0;
     // maxJ becomes the largest edge weight in the reduction, and lJCount the number of edges, one
     // constraint column each.
     for (Int32 k = 0; k < (lTransitive?.Length ?? 0); ++k)
     {
       var lFrom = lTransitive[k];
        for (Int32 i = 0; i < lTransitive.Length; ++i)
        {
          maxJ = Math.Max(maxJ, lFrom[i]);
          if (lTransitive[k][i] > 0)
            lJCount += 1;
        }
     }
     Int32 n = lSubgraph.Count;
     Double[][] H = Utils.NewFltMatrix(n, n, 0.0);
     Double[][] J = Utils.NewFltMatrix(n, lJCount, 0.0);
     Double[] c = Utils.NewFltArray(n, 0.0);
     Double[] d_ne = Utils.NewFltArray(lJCount, 0.0);
     Double[][] A_eq = Utils.NewFltMatrix(n, 1, 0.0);
     A_eq[0] = new[] { 1.0 };
     Double[] b_eq = new[] { 0.0 };
     // Each diagonal entry counts the edges touching node k in either direction; the off-diagonal
     // -1 entries below make H a graph Laplacian.
     for (Int32 k = 0; k < n; ++k)
     {
       Int32 count2 = 0;
       for (Int32 i = 0; i < n; ++i)
        if ((lTransitive[k][i] <= 0 && lTransitive[i][k] > 0) || lTransitive[k][i] > 0)
            count2 += 1;
       H[k][k] = count2;
     }
     // The Skew value is added to the first and last diagonal entries only.
     H[0][0] = H[0][0] + im;
     H[n - 1][n - 1] = H[n - 1][n - 1] + im;
     Int32 j = 0;
     // Each edge k->i gets its own column j, with -1 at row k, +1 at row i and bound -weight.
     for (Int32 k = 0; k < n; ++k)
     {
       for (Int32 i = 0; i < n; ++i)
        if (lTransitive[k][i] > 0)
         {
           H[k][i] = -1.0;
           H[i][k] = -1.0;
           J[k][j] = -1.0;
           J[i][j] = 1.0;
           d_ne[j] = -lTransitive[k][i];
           j += 1;
         }
     }
     Double maxGap;
     Int32 errNo;
     Int32[] actSet;
     DualQP.DualOpt(H, J, A_eq, c, d_ne, b_eq, out maxGap, out Double[] xU, out Double[] _, out actSet, out errNo);
     Double[] result = TransformLevels(xU, maxJ);
     return result;
   }  //SolveQP


   /// <summary>
   /// Needs fQP and fTransitive to be filled. Example: a level of 0.2 starts the gap at 0.3; a
   /// neighbor at 0.1 with OrderedCount 2 gives 2*0.1/2 = 0.1, so the gap becomes 0.1.
   /// </summary>
   protected void CalculateGaps()
   {
     Debug.Assert(Funct.Count == fGraph.Count, "(Funct.Count = fGraph.Count)");
     for (Int32 r = 0; r < Funct.Count; ++r)
     {
        if (!Funct.get_RuleDefined(r))
          continue;
        for (Int32 i = Funct.get_RuleValLow(r); i <= Funct.get_RuleValHigh(r); ++i)
        {
          Double lQP = fQP[i][r];
          if (IsNaN(lQP))
            continue;
          Double lGap = 0.5 - Math.Abs(lQP);
          for (Int32 j = 0; j < Funct.Count; ++j)
          {
            if (IsNaN(fQP[i][j]))
              continue;
            if (PathGraph.Neighbor(fTransitive, r, j))
            {
              Double lQD = Math.Abs(lQP - fQP[i][j]);
              lGap = Math.Min(lGap, OrderedCount * lQD / 2);
            }
          }
          fGaps[i][r] = lGap;
        }
     }
   }  //CalculateGaps


   /// <summary>
   /// Levels only the rules of class aClass that match the given argument values. A single matching
   /// rule gets level 0 without solving a QP, and no matching rules leaves fQP unchanged.
   /// </summary>
   protected void MapPartition(Int32 aClass, Int32[] aArgs, Int32[] aArgVals)
   {
     Int32[] lRules = Funct.SelectRules(true, aArgs, aArgVals, aClass);
     if ((lRules?.Length ?? 0) == 0) return;
     Double[] levels = ((lRules?.Length ?? 0) != 1) ? SolveQP(lRules) : new[] { 0.0 };
     for (Int32 i = 0; i < (levels?.Length ?? 0); ++i)
        fQP[aClass][lRules[i]] = levels[i];
   }  //MapPartition


   protected void MapPartitions(Int32[] aArgs, Int32[] aArgVals)
   {
     for (Int32 i = 0; i < ClassCount; ++i)
        MapPartition(i, aArgs, aArgVals);
   }  //MapPartitions


   /// <summary>
   /// With no unordered inputs, one pass covers all rules. Otherwise each pass fixes one vector of
   /// unordered input values, bounded by zero and each input's last scale index. The do/while runs
   /// the first vector before Next is called.
   /// </summary>
   protected void MapClasses()
   {
     Int32[] lUnordered = fUnordered;
     if ((lUnordered?.Length ?? 0) == 0)
     {
       MapPartitions(new Int32[0], new Int32[0]);
     }
     else
     {
       Int32[] lOffMasks = Utils.NewIntArray(lUnordered?.Length ?? 0, 0);
       Int32[] lMaxVals = Utils.NewIntArray(lUnordered?.Length ?? 0, 0);
       for (Int32 i = 0; i < (lUnordered?.Length ?? 0); ++i)
        lMaxVals[i] = Funct.Attribute[fUnordered[i]].Scale.Count - 1;
       Vectors lVectors = new Vectors(lOffMasks, lMaxVals);
       do
          MapPartitions(fUnordered, lVectors.Vector);
       while (lVectors.Next());
     }
   }  //MapClasses


   /// <summary>
   /// The order matters: SolveQP reads fGraph and OrderedCount, which needs fUnordered.
   /// CalculateGaps reads the fQP that MapClasses fills.
   /// </summary>
   public DexiQQ2Model(DexiTabularFunction aFunct) : base(aFunct)
   {
     if (ArgCount < 1)
       throw new EDexiEvaluationError("At least one function argument required for QQ evaluation");
     if (ClassCount <= 1)
       throw new EDexiEvaluationError("At least two output values required for QQ evaluation");
     fQP = Utils.NewFltMatrix(ClassCount, aFunct.Count, NaN);
     fGaps = Utils.NewFltMatrix(ClassCount, aFunct.Count, NaN);
     fGraph = new PathGraph(aFunct, null, null);
     fTransitive = fGraph.TransitiveReduction(true);
     fUnordered = UnorderedAttributes();
     fOrderedMask = OrderedMask(fUnordered);
     MapClasses();
     CalculateGaps();
   }  //constructor


   /// <summary>
   /// The field initializer runs before the constructor body, so the QPs solved during construction
   /// use DefaultSkew. Setting Skew later does not re-solve them.
   /// </summary>
   private Double im = DefaultSkew;

   public Double[][] QP => fQP;
   public Double[][] Gaps => fGaps;
   public PathGraph Graph => fGraph;
   public Int32[][] Transitive => fTransitive;

   public Int32[] Unordered => fUnordered;

   /// <summary>
   /// Number of arguments whose offsets affect FunctionValue; also scales the gaps.
   /// </summary>
   public Int32 OrderedCount => this.ArgCount - (fUnordered?.Length ?? 0);

   public Int32[] OrderedMaskValues => fOrderedMask;

   public Double Skew
   {
     get => im;
     set => im = value;
   }


   /// <summary>
   /// Result is class + level + sum over ordered k of 2*offset*gap/OrderedCount. Example: class 1,
   /// level 0.1, gap 0.2, OrderedCount 2, offsets {0.5, 0} give 1.1 + 0.1 = 1.2.
   /// </summary>
   public Double FunctionValue(Int32 aRule, Double[] aOffs, Int32 aClass)
   {
     Debug.Assert(!(Funct == null), "(Funct <> nil)");
     Debug.Assert(0 <= aRule && aRule < Funct.Count, "0 <= aRule < Funct.Count");
     Debug.Assert(0 <= aClass && aClass < ClassCount, "0 <= aClass < ClassCount");
     Double lQP = QP[aClass][aRule];
     Double lGap = Gaps[aClass][aRule];
     if (IsNaN(lQP) || IsNaN(lGap))
       return NaN;
     Double result = aClass + lQP;
     for (Int32 k = 0; k < (aOffs?.Length ?? 0); ++k)
     {
       if (fOrderedMask[k] > 0)
          result += (2 * aOffs[k] * lGap) / OrderedCount;
     }
     return result;
   }  //FunctionValue


   public Double[] FunctionValue(Int32 aRule, Double[] aOffs)
   {
     Double[] result = Offsets.NewClassOffsets(ClassCount);
     for (Int32 i = 0; i < ClassCount; ++i)
        result[i] = FunctionValue(aRule, aOffs, i);
     return result;
   }  //FunctionValue


   public virtual Double Evaluate(Int32[] aArgs, Double[] aOffs, Int32 aClass)
   {
     Int32 r = Funct.IndexOfRule(aArgs);
     // An unknown rule yields NaN, like an undefined class, whereas the array overload returns null.
     return (r < 0 ? new Nullable<Double>() : new Nullable<Double>(FunctionValue(r, aOffs, aClass))).GetValueOrDefault(NaN);
   }


   public virtual Double[] Evaluate(Int32[] aArgs, Double[] aOffs)
   {
     Int32 r = Funct.IndexOfRule(aArgs);
     return r >= 0 ? FunctionValue(r, aOffs) : null;
   }


   /// <summary>
   /// Integer arguments carry no offsets, so the result is the class plus the rule's level.
   /// </summary>
   public override Double Evaluate(Int32[] aArgs, Int32 aClass)
   {
     Double[] lOffs = Utils.NewFltArray(ArgCount, 0.0);
     return Evaluate(aArgs, lOffs, aClass);
   }


   public override Double Evaluate(Double[] aArgs, Int32 aClass) => Evaluate(aArgs, aClass, OffsetRounding.Down);


   public override Double[] Evaluate(Int32[] aArgs)
   {
     Double[] lOffs = Utils.NewFltArray(ArgCount, 0.0);
     return Evaluate(aArgs, lOffs);
   }


   public override Double[] Evaluate(Double[] aArgs) => Evaluate(aArgs, OffsetRounding.Down);


   /// <summary>
   /// Splits each real argument into an integer value and an offset using aRound, then evaluates
   /// that rule and class.
   /// </summary>
   public virtual Double Evaluate(Double[] aArgs, Int32 aClass, OffsetRounding aRound)
   {
     Int32[] lArgs = Utils.NewIntArray(aArgs?.Length ?? 0, 0);
     Double[] lOffs = Utils.NewFltArray(aArgs?.Length ?? 0, 0.0);
     for (Int32 i = 0; i < (aArgs?.Length ?? 0); ++i)
     {
       IntOffset lIntOff = Values.IntOff(aArgs[i], aRound);
       lArgs[i] = lIntOff.Int;
       lOffs[i] = lIntOff.Off;
     }
     return Evaluate(lArgs, lOffs, aClass);
   }


   /// <summary>
   /// Evaluates each class separately; an unknown rule yields NaN in every slot rather than null.
   /// </summary>
   public virtual Double[] Evaluate(Double[] aArgs, OffsetRounding aRound)
   {
     Double[] lClOffs = Offsets.NewClassOffsets(ClassCount);
     Int32[] lArgs = Utils.NewIntArray(aArgs?.Length ?? 0, 0);
     Double[] lOffs = Utils.NewFltArray(aArgs?.Length ?? 0, 0.0);
     for (Int32 i = 0; i < (aArgs?.Length ?? 0); ++i)
     {
       IntOffset lIntOff = Values.IntOff(aArgs[i], aRound);
       lArgs[i] = lIntOff.Int;
       lOffs[i] = lIntOff.Off;
     }
     for (Int32 i = 0; i < ClassCount; ++i)
        lClOffs[i] = Evaluate(lArgs, lOffs, i);
     return lClOffs;
   }


}  //Class TDexiQQ2Model



public class DexiQQ2Evaluator : DexiQEvaluator
{

  /// <summary>
  /// Creates one QQ2 model for each tabular function the base evaluator asks for.
  /// </summary>
  protected override DexiQModel NewFunctModel(DexiTabularFunction aFunct) => new DexiQQ2Model(aFunct);


  public DexiQQ2Evaluator(DexiModel aModel) : base(aModel)
  {
  }


}  //Class TDexiQQ2Evaluator

}  //Namespace DexiLibrary
