using System;

namespace DexiLibrary
{
    /// <summary>
    /// Error raised while evaluating alternatives.
    /// </summary>
    public class EDexiEvaluationError : Exception
    {
        public EDexiEvaluationError(string aMessage)
            : base(aMessage)
        {
        }
    }
}
