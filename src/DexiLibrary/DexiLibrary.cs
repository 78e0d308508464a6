namespace DexiLibrary
{
    /// <summary>
    /// Library-wide functions.
    /// </summary>
    public static class DexiLibrary
    {
        /// <summary>
        /// Name and version of this library, as written into document headers.
        /// </summary>
        public static string LibraryString()
        {
            var lName = typeof(DexiLibrary).Assembly.GetName();
            return lName.Name + " " + lName.Version.ToString();
        }
    }
}
