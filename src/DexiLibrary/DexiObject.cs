/*
 * Holds the name and description shared by model objects and compares them for undo state. A
 * nested MetaClass gives one shared instance that reports the type it describes, reached through
 * the virtual GetMetaClass.
 */
using System;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// Base of the named model objects (attributes, scales, functions, models). EqualStateAs
    /// compares the name and description; descendants extend it with their own state.
    /// </summary>
    public abstract class DexiObject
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

        public virtual bool EqualStateAs(IUndoable aObj)
        {
            // A null aObj, or one that is not a DexiObject, fails the cast and gives false. Names
            // and descriptions compare by string value, so two nulls count as equal.
            DexiObject lObj = aObj as DexiObject;
            return (lObj != null) && (lObj.fName == fName) && (lObj.fDescription == fDescription);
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

            /// <summary>
            /// Creates the single Instance before its first use. The protected constructor lets
            /// only this class and its descendants make more instances.
            /// </summary>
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
