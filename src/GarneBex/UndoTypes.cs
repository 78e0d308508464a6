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
