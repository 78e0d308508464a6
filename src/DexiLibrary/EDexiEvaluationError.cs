using System;

namespace DexiLibrary
{
    /// <summary>
    /// Raised when a model or function cannot be evaluated as asked.
    /// </summary>
    public class EDexiEvaluationError : Exception
    {
        public EDexiEvaluationError(String message)
            : base(message)
        {
        }
    }
}
