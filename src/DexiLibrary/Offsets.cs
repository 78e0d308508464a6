using System;
using System.Collections.Generic;
using RemObjects.Elements.RTL;
using GarneBex;

namespace DexiLibrary
{

//-----------------------------------------------------------------------

/// <summary>
/// Class offsets are arrays over the classes (values) of a scale: entry i holds i plus the offset
/// of class i, or NaN when i is not a class of the value.
/// </summary>
public static class Offsets
{

   public static Double[] NewClassOffsets(Int32 aCount)
   {
     return Utils.NewFltArray(aCount, Consts.NaN);
   }  //NewClassOffsets


   public static IntOffset[] ClassToIntOffsets(Double[] aOffsets)
   {
     List<IntOffset> result = new List<IntOffset>();
     for (Int32 i = 0; i < (aOffsets?.Length ?? 0); ++i)
        if (!Consts.IsNaN(aOffsets[i]))
           result.Add(Values.IntOff(i, aOffsets[i] - i));
     return result.ToArray();
   }  //ClassToIntOffsets


}  //Class Offsets



/// <summary>
/// Offset values of one alternative: class offsets (see Offsets) per attribute.
/// </summary>
public class DexiOffAlternative
{

   private Dictionary<DexiAttribute, Double[]> fValues = new Dictionary<DexiAttribute, Double[]>();

   public Double[] this[DexiAttribute aAtt]
   {
     get => fValues.TryGetValue(aAtt, out Double[] lValue) ? lValue : null;
     set => fValues[aAtt] = value;
   }

   public IntOffset[] AsIntOffsets(DexiAttribute aAtt)
   {
     return Offsets.ClassToIntOffsets(this[aAtt]);
   }  //AsIntOffsets


}  //Class DexiOffAlternative

}  //Namespace DexiLibrary
