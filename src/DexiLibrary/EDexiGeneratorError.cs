using System;
using System.Runtime.Serialization;

namespace DexiLibrary
{
    /// <summary>
    /// Exception raised by DexiGenerator when a hierarchy, attribute or alternative cannot be
    /// searched. It carries the usual set of Exception constructors.
    /// </summary>
    public class EDexiGeneratorError : Exception
    {

        public EDexiGeneratorError(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public EDexiGeneratorError(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        public EDexiGeneratorError(String message)
            : base(message)
        {
        }

        public EDexiGeneratorError()
            : base()
        {
        }

    }
}
