/*
 * Drives the generic UndoRedo history through a test Editor whose state is an UndoState, a
 * snapshot of a list of IUndoable objects. Counter is a minimal IUndoable holding one int. Each
 * AddState snapshots the tracked objects, passing the current State so snapshots of unchanged
 * objects can be reused; Undo and Redo hand a stored state back through SetObjectState, which
 * calls Apply. The tests step through the history, check that a new state drops redo, that
 * toggling Active clears everything, and how UndoState shares and compares snapshots.
 */
using System.Collections.Generic;
using GarneBex;
using Xunit;

namespace DexiLibrary.Tests
{
  public class UndoRedoTests
  {
    private class Counter : IUndoable
    {
      public int Value;
      public void CollectUndoableObjects(List<IUndoable> aList) { }
      /// <summary>
      /// UndoState relies on this to tell an unchanged object from a changed one when deciding
      /// whether to reuse a snapshot.
      /// </summary>
      public bool EqualStateAs(IUndoable aObj) { return aObj is Counter c && c.Value == Value; }
      /// <summary>
      /// The snapshot is a separate Counter, so later edits to Value do not alter it.
      /// </summary>
      public IUndoable GetUndoState() { return new Counter { Value = Value }; }
      public void SetUndoState(IUndoable aState) { Value = ((Counter)aState).Value; }
    }

    // The caller's subclass: its state is an UndoState over the tracked objects.
    private class Editor : UndoRedo<UndoState>
    {
      public List<IUndoable> Objects = new List<IUndoable>();
      /// <summary>
      /// Passing the current State lets objects with equal state share their earlier snapshot.
      /// </summary>
      public override UndoState GetObjectState() { return new UndoState(Objects, State); }
      /// <summary>
      /// A null state has nothing to restore.
      /// </summary>
      public override void SetObjectState(UndoState aState = null) { aState?.Apply(); }
    }

    private static Editor ThreeStates(Counter aA, Counter aB)
    {
      // The initializer adds both counters to the existing Objects list.
      var lEditor = new Editor { Objects = { aA, aB } };
      // The first state (1,10) alone gives nothing to undo to; the helper then records (2,10) and
      // (2,20).
      lEditor.AddState();
      Assert.False(lEditor.CanUndo);
      aA.Value = 2; lEditor.AddState();
      aB.Value = 20; lEditor.AddState();
      return lEditor;
    }

    [Fact]
    public void EditorStepsBackAndForth()
    {
      var lA = new Counter { Value = 1 };
      var lB = new Counter { Value = 10 };
      var lEditor = ThreeStates(lA, lB);

      lEditor.Undo();
      Assert.Equal((2, 10), (lA.Value, lB.Value));
      lEditor.Undo();
      Assert.Equal((1, 10), (lA.Value, lB.Value));
      Assert.False(lEditor.CanUndo);
      // With the history at its first state, Undo leaves the values unchanged.
      lEditor.Undo(); // nothing left: no change
      Assert.Equal(1, lA.Value);
      lEditor.Redo();
      lEditor.Redo();
      Assert.Equal((2, 20), (lA.Value, lB.Value));
      Assert.False(lEditor.CanRedo);
    }

    [Fact]
    public void NewStateDropsRedoAndSwitchingActiveDropsAll()
    {
      var lA = new Counter { Value = 1 };
      var lB = new Counter { Value = 10 };
      var lEditor = ThreeStates(lA, lB);
      lEditor.Undo();
      // Recording after an undo discards the (2,20) state; the history is (1,10), (2,10), (5,10),
      // so UndoCount is 2 and nothing can be redone.
      lA.Value = 5; lEditor.AddState();
      Assert.False(lEditor.CanRedo);
      Assert.Equal(2, lEditor.UndoCount);
      lEditor.Undo();
      Assert.Equal((2, 10), (lA.Value, lB.Value));

      // switching Active discards the history, and an inactive editor records nothing
      lEditor.Active = false;
      lEditor.AddState();
      Assert.Equal((0, 0), (lEditor.UndoCount, lEditor.RedoCount));
      Assert.False(lEditor.CanUndo);
      // nor does a state from before the switch come back once it is on again
      lEditor.Active = true;
      // After reactivation this is the only recorded state, so there is still nothing to undo.
      lEditor.AddState();
      Assert.False(lEditor.CanUndo);
    }

    [Fact]
    public void UndoStateSharesUnchangedSnapshotsAndComparesStates()
    {
      var lA = new Counter { Value = 1 };
      var lB = new Counter { Value = 2 };
      var lC = new Counter { Value = 3 };
      // lOld snapshots A=1 and B=2; C is not tracked in it.
      var lOld = new UndoState(new List<IUndoable> { lA, lB });
      lB.Value = 7;
      // A is unchanged, so its old snapshot is reused; B changed to 7, so it gets a new one; C has
      // no entry in lOld, which reads as null.
      var lNew = new UndoState(new List<IUndoable> { lA, lB, lC }, lOld);
      Assert.Same(lOld[lA], lNew[lA]);
      Assert.NotSame(lOld[lB], lNew[lB]);
      Assert.Null(lOld[lC]);

      // Objects are sorted into Equal, Different, Added (only in the receiver) and Deleted (only
      // in the argument).
      var lCmp = lNew.CompareWith(lOld);
      Assert.Equal(new IUndoable[] { lA }, lCmp.Equal);
      Assert.Equal(new IUndoable[] { lB }, lCmp.Different);
      Assert.Equal(new IUndoable[] { lC }, lCmp.Added);
      Assert.Empty(lCmp.Deleted);
      lCmp = lOld.CompareWith(lNew);
      Assert.Equal(new IUndoable[] { lC }, lCmp.Deleted);
      // Against null every tracked object counts as added.
      Assert.Equal(3, lNew.CompareWith(null).Added.Count);

      // Applying lOld sets B back to 2; C, absent from lOld, keeps 3.
      lOld.Apply();
      Assert.Equal((1, 2, 3), (lA.Value, lB.Value, lC.Value));
    }
  }
}
