using System;

namespace DexiLibrary
{
    /// <summary>
    /// Exception raised by DexiGenerator when a hierarchy, attribute or alternative cannot be
    /// searched.
    /// </summary>
    public class EDexiGeneratorError : Exception
    {
        public EDexiGeneratorError(string aMessage)
            : base(aMessage)
        {
        }
    }
}
