/*
 * Captures a snapshot of a group of IUndoable objects as a dictionary from each object to the
 * state it returned from GetUndoState. Given an earlier snapshot, the constructor reuses that
 * snapshot's state for objects whose EqualStateAs reports no change, so unchanged objects share
 * state instances between snapshots. CompareWith sorts objects into equal, different, added and
 * deleted relative to another snapshot, and Apply restores every stored state through
 * SetUndoState. UndoUtils builds the object lists, dropping non-undoable items and duplicates.
 */
namespace GarneBex
{
    using System;
    using System.Collections.Generic;

    public class UndoState
    {
        private Dictionary<IUndoable, IUndoable> fState;

        public UndoState(List<IUndoable> aObjects, UndoState aCompareWith = null)
        {
            fState = new Dictionary<IUndoable, IUndoable>();
            if (aObjects != null)
                foreach (IUndoable o in aObjects)
                {
                    // An object missing from aCompareWith gets null here and so gets a fresh
                    // state; a repeated object in aObjects overwrites its earlier entry.
                    var so = aCompareWith == null ? null : aCompareWith[o];
                    if (so == null || !o.EqualStateAs(so))
                        so = o.GetUndoState();
                    fState[o] = so;
                }
        }

        public Dictionary<IUndoable, IUndoable> State
        {
            get { return fState; }
        }

        /// <summary>
        /// IndexerName names the indexer StateOf instead of the default Item for languages that see
        /// it as a property; an object not in the snapshot yields null.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("StateOf")]
        public IUndoable this[IUndoable aObject]
        {
            get
            {
                IUndoable lState;
                return fState.TryGetValue(aObject, out lState) ? lState : null;
            }
        }

        public UndoStateComparison CompareWith(UndoState aState)
        {
            UndoStateComparison result = new UndoStateComparison();
            result.Equal = new List<IUndoable>();
            result.Different = new List<IUndoable>();
            result.Added = new List<IUndoable>();
            result.Deleted = new List<IUndoable>();
            var lList = new List<IUndoable>(fState.Keys);
            foreach (IUndoable l in lList)
            {
                var s = this[l];
                IUndoable ss = null;
                if (aState != null)
                    ss = aState[l];
                // Example: if this snapshot holds a and b and aState holds b and c, then a is
                // Added, b is Equal or Different, and c is Deleted. The reference check catches
                // states the constructor reused, before EqualStateAs is called.
                if (ss == null)
                    result.Added.Add(l);
                else if ((object)s == (object)ss)
                    result.Equal.Add(l);
                else if (s.EqualStateAs(ss))
                    result.Equal.Add(l);
                else
                    result.Different.Add(l);
            }
            if (aState != null)
            {
                lList = new List<IUndoable>(aState.State.Keys);
                foreach (IUndoable l in lList)
                    if (!fState.ContainsKey(l))
                        result.Deleted.Add(l);
            }
            return result;
        }

        public void Apply()
        {
            // Iterating over a copy of the keys keeps the loop valid even if SetUndoState changes
            // the dictionary reached through State.
            var lList = new List<IUndoable>(fState.Keys);
            foreach (IUndoable l in lList)
            {
                l.SetUndoState(this[l]);
            }
        }
    }

    public static class UndoUtils
    {
        public static List<IUndoable> UndoableList(List<object> aList)
        {
            var result = new List<IUndoable>();
            if (aList != null)
                foreach (object l in aList)
                    if (l is IUndoable)
                    {
                        result.Add(l as IUndoable);
                    }
            return result;
        }

        public static void Include(List<IUndoable> aList, object aObject)
        {
            if (aObject != null && aObject is IUndoable)
            {
                var lUndoable = aObject as IUndoable;
                if (aList.IndexOf(lUndoable) < 0)
                    aList.Add(lUndoable);
            }
        }

        public static void Include(List<IUndoable> aList, IEnumerable<object> aObjects)
        {
            if (aObjects != null)
                foreach (var o in aObjects)
                    UndoUtils.Include(aList, o);
        }

        public static void IncludeRecursive(List<IUndoable> aList, object aObject)
        {
            if (aObject != null && aObject is IUndoable)
            {
                var lUndoable = aObject as IUndoable;
                if (aList.IndexOf(lUndoable) < 0)
                {
                    aList.Add(lUndoable);
                    lUndoable.CollectUndoableObjects(aList);
                }
            }
        }

        public static void IncludeRecursive(List<IUndoable> aList, IEnumerable<object> aObjects)
        {
            if (aObjects != null)
                foreach (var o in aObjects)
                    UndoUtils.IncludeRecursive(aList, o);
        }

        public static List<IUndoable> UndoStates(List<IUndoable> aList)
        {
            var result = new List<IUndoable>();
            if (aList != null)
                foreach (var u in aList)
                {
                    // The result is positional: one state per input object, in the same order.
                    result.Add(u.GetUndoState());
                }
            return result;
        }
    }
}
