using System.Collections.Generic;

namespace DexiLibrary
{
    /// <summary>
    /// Direction of a DexiGenerator search: toward better or toward worse goal values.
    /// </summary>
    public enum DexiGenDirection
    {
        Improve,
        Degrade
    }

    /// <summary>
    /// Answer of OnEmitCheck for an assignment about to be emitted: emit it, drop it, or stop
    /// the whole search.
    /// </summary>
    public enum DexiGenCheck
    {
        Proceed,
        Skip,
        Terminate
    }

    /// <summary>
    /// Called for each complete assignment before it is emitted; aFound holds the assignments
    /// kept so far.
    /// </summary>
    public delegate DexiGenCheck OnEmitCheckMethod(int[] aAssignment, List<int[]> aFound);

    /// <summary>
    /// Replaces DexiGenerator.DoEmit in storing an emitted assignment into aFound.
    /// </summary>
    public delegate void OnEmitMethod(int[] aAssignment, List<int[]> aFound);

    /// <summary>
    /// Replaces the distance check that decides whether a partial assignment is searched further.
    /// </summary>
    public delegate bool OnCanContinueMethod(int[] aAssignment, List<int[]> aFound);
}
