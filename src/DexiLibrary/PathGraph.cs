using System;
using GarneBex;

namespace DexiLibrary
{

//-----------------------------------------------------------------------

/// <summary>
/// Dominance graph of a tabular function's rules. Graph[i][j] > 0 when node j dominates node i
/// (it is at least as good in every compared argument and better in some); the value is the
/// number of arguments in which the two differ.
/// </summary>
public class PathGraph
{

   internal Int32[][] fGraph;

   protected static Int32[][] NewGraph(Int32 aCount)
   {
     Int32[][] result = new Int32[aCount][];
     for (Int32 i = 0; i < aCount; ++i)
        result[i] = Utils.NewIntArray(aCount, 0);
     return result;
   }  //NewGraph


   protected PathGraph(Int32 aCount)
   {
     fGraph = NewGraph(aCount);
   }


   /// <summary>
   /// aRules are the rules taken as nodes (null takes all rules), aArgs the compared arguments
   /// (null compares all). An unordered argument makes two rules incomparable when they differ in it.
   /// </summary>
   public PathGraph(DexiTabularFunction aFunct, Int32[] aRules, Int32[] aArgs)
   {
     Int32[] lRules = aRules ?? Utils.RangeArray(aFunct.Count, 0, 1);
     Int32[] lArgs = aArgs ?? Utils.RangeArray(aFunct.ArgCount, 0, 1);
     fGraph = NewGraph(lRules.Length);
     for (Int32 i = 0; i < lRules.Length; ++i)
        for (Int32 j = 0; j < lRules.Length; ++j)
           foreach (Int32 a in lArgs)
           {
             Int32 d = aFunct[a, lRules[j]] - aFunct[a, lRules[i]];
             if (d == 0)
                continue;
             DexiOrder lOrder = aFunct.Attribute[a].Scale.Order;
             if (lOrder == DexiOrder.None || (lOrder == DexiOrder.Ascending) != (d > 0))
             {
               fGraph[i][j] = 0;
               break;
             }
             fGraph[i][j] += 1;
           }
   }  //constructor


   public Int32 Count => fGraph.Length;


   /// <summary>
   /// Keeps the edges i->j that no path i->k->j implies (dominance is transitive, so two steps
   /// suffice). With aWeights the kept edges keep their values, otherwise they are 1.
   /// </summary>
   public Int32[][] TransitiveReduction(Boolean aWeights)
   {
     Int32[][] result = NewGraph(Count);
     for (Int32 i = 0; i < Count; ++i)
        for (Int32 j = 0; j < Count; ++j)
        {
          if (fGraph[i][j] <= 0)
             continue;
          Boolean lImplied = false;
          for (Int32 k = 0; k < Count && !lImplied; ++k)
             lImplied = fGraph[i][k] > 0 && fGraph[k][j] > 0;
          if (!lImplied)
             result[i][j] = aWeights ? fGraph[i][j] : 1;
        }
     return result;
   }  //TransitiveReduction


   public static Boolean Neighbor(Int32[][] aGraph, Int32 aNode1, Int32 aNode2)
   {
     return aGraph[aNode1][aNode2] > 0 || aGraph[aNode2][aNode1] > 0;
   }  //Neighbor


}  //Class PathGraph



/// <summary>
/// The subgraph of aGraph on aNodes (node i + 1 stands for aNodes[i]), extended by a bottom node 0
/// dominated by all the others and a top node Count - 1 that dominates them, with edges of value aCount.
/// </summary>
public class ExtendedPathGraph : PathGraph
{

  public ExtendedPathGraph(PathGraph aGraph, Int32 aCount, Int32[] aNodes) : base(aNodes.Length + 2)
  {
    for (Int32 i = 1; i < Count; ++i)
    {
      fGraph[0][i] = aCount;
      fGraph[i - 1][Count - 1] = aCount;
    }
    for (Int32 i = 0; i < aNodes.Length; ++i)
       for (Int32 j = 0; j < aNodes.Length; ++j)
          fGraph[i + 1][j + 1] = aGraph.fGraph[aNodes[i]][aNodes[j]];
  }


}  //Class ExtendedPathGraph

}  //Namespace DexiLibrary
