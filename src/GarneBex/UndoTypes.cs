using System;
using System.Collections.Generic;

namespace GarneBex
{
  /// <summary>An object whose state can be saved and restored by UndoState.</summary>
  public interface IUndoable
  {
    void CollectUndoableObjects(List<IUndoable> aList);
    Boolean EqualStateAs(IUndoable aObj);
    IUndoable GetUndoState();
    void SetUndoState(IUndoable aState);
  }

  public interface IUndoRedo<Tstate>
    where Tstate : class
  {
    Tstate State { get; }
    Int32 UndoCount { get; }
    Int32 RedoCount { get; }
    Boolean CanUndo { get; }
    Boolean CanRedo { get; }
    Tstate GetObjectState();
    void SetObjectState(Tstate aState = null);
    void Clear();
    void Undo();
    void Redo();
    void AddState(Tstate aState = null);
    void SetState(Tstate aState = null);
  }

  /// <summary>Objects of one UndoState classified against another's.</summary>
  public struct UndoStateComparison
  {
    public List<IUndoable> Equal;
    public List<IUndoable> Different;
    public List<IUndoable> Added;
    public List<IUndoable> Deleted;
  }
}
