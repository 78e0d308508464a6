using System;
using System.Collections.Generic;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// Base of the named model objects (attributes, scales, functions, models). Its undo state is
    /// the name and description; descendants extend EqualStateAs with their own state.
    /// </summary>
    public abstract class DexiObject : IUndoable
    {
        private string fName;
        private string fDescription;

        public DexiObject(string aName = "", string aDescription = "")
        {
            fName = aName;
            fDescription = aDescription;
        }

        public string Name { get { return fName; } set { fName = value; } }
        public string Description { get { return fDescription; } set { fDescription = value; } }

        // IUndoable

        public virtual void CollectUndoableObjects(List<IUndoable> aList)
        {
            if (!aList.Contains(this))
                aList.Add(this);
        }

        public virtual bool EqualStateAs(IUndoable aObj)
        {
            DexiObject lObj = aObj as DexiObject;
            return (lObj != null) && (lObj.fName == fName) && (lObj.fDescription == fDescription);
        }

        /// <summary>
        /// The state is a shallow copy, so it holds the same references as the object.
        /// </summary>
        public virtual IUndoable GetUndoState()
        {
            return (IUndoable)MemberwiseClone();
        }

        public virtual void SetUndoState(IUndoable aState)
        {
            DexiObject lState = (DexiObject)aState;
            fName = lState.fName;
            fDescription = lState.fDescription;
        }

        // metaclass

        public virtual DexiObject.MetaClass GetMetaClass()
        {
            return DexiObject.MetaClass.Instance;
        }

        public class MetaClass
        {
            public static readonly DexiObject.MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new DexiObject.MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(DexiObject);
            }
        }
    }
}
