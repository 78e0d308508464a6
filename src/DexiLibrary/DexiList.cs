using System.Collections.Generic;

namespace DexiLibrary
{
    /// <summary>
    /// List of model objects that can be filled without duplicates.
    /// </summary>
    public class DexiList<T> : List<T>
    {
        /// <summary>
        /// Adds aItem unless the list already contains it.
        /// </summary>
        public void Include(T aItem)
        {
            GarneBex.ListExtensions<T>.AddUnique(this, aItem);
        }
    }
}
