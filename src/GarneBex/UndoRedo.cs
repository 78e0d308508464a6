/*
 * Snapshot-based undo and redo: fState is the current snapshot, the undo stack holds earlier ones
 * and the redo stack holds those stepped back over. A subclass supplies GetObjectState to capture
 * the object and SetObjectState to restore it. Record the starting point with SetState and call
 * AddState after each change; Undo and Redo then move snapshots between the stacks and reapply
 * them. While inactive, recording is ignored, and CanUndo and CanRedo are false.
 */
namespace GarneBex
{
    using System.Collections.Generic;

    public abstract class UndoRedo<Tstate> : IUndoRedo<Tstate>
        where Tstate : class
    {
        private Stack<Tstate> fUndoStack = new Stack<Tstate>();
        private Stack<Tstate> fRedoStack = new Stack<Tstate>();
        private Tstate fState;
        private bool fActive;

        public Tstate State
        {
            get { return fState; }
            set { SetState(value); }
        }

        public int UndoCount
        {
            get { return fUndoStack.Count; }
        }

        public int RedoCount
        {
            get { return fRedoStack.Count; }
        }

        public bool CanUndo
        {
            get { return this.GetCanUndo(); }
        }

        public bool CanRedo
        {
            get { return this.GetCanRedo(); }
        }

        public bool Active
        {
            get { return GetActive(); }
            set { SetActive(value); }
        }

        public abstract Tstate GetObjectState();

        public abstract void SetObjectState(Tstate aState = null);

        protected virtual bool GetActive()
        {
            return fActive;
        }

        protected virtual void SetActive(bool aActive)
        {
            // Toggling Active always discards history and the current state, so states recorded
            // before a switch can never be replayed.
            if (aActive == fActive)
                return;
            fActive = aActive;
            Clear();
            fState = null;
        }

        protected bool GetCanUndo()
        {
            return fActive && (this.UndoCount > 0);
        }

        protected bool GetCanRedo()
        {
            return fActive && (this.RedoCount > 0);
        }

        public UndoRedo()
        {
            fActive = true;
        }

        public virtual void Clear()
        {
            // Only the stacks are emptied; fState stays as the current snapshot.
            fUndoStack.Clear();
            fRedoStack.Clear();
        }

        public virtual void Undo()
        {
            if (!this.CanUndo)
                return;
            // Example: with undo stack [A] and current B, Undo pushes B onto the redo stack, makes
            // A current and restores it, so Redo can return to B.
            if (fState != null)
                fRedoStack.Push(fState);
            var lS = fUndoStack.Pop();
            fState = lS;
            SetObjectState(lS);
        }

        public virtual void Redo()
        {
            if (!this.CanRedo)
                return;
            if (fState != null)
                fUndoStack.Push(fState);
            var lS = fRedoStack.Pop();
            fState = lS;
            SetObjectState(lS);
        }

        public virtual void AddState(Tstate aState = null)
        {
            if (!fActive)
                return;
            // The old current snapshot becomes undoable, and SetState then clears the redo stack,
            // so recording after an undo discards the undone branch.
            if (fState != null)
                fUndoStack.Push(fState);
            SetState(aState);
        }

        public virtual void SetState(Tstate aState = null)
        {
            if (!fActive)
                return;
            // A null argument captures a fresh snapshot from the object; unlike AddState, this
            // replaces the previous current snapshot without pushing it.
            if (aState == null)
                aState = GetObjectState();
            fState = aState;
            fRedoStack.Clear();
        }

        public virtual Tstate PeekUndoState()
        {
            return this.UndoCount == 0 ? null : fUndoStack.Peek();
        }

        public virtual Tstate PeekRedoState()
        {
            return this.RedoCount == 0 ? null : fRedoStack.Peek();
        }
    }
}
