/*
 * Exception type for JSON-related errors, offering the four usual Exception constructors, each
 * passing its arguments straight to the base, including the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace DexiLibrary
{
    public class DexiJsonException : Exception
    {

        public DexiJsonException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public DexiJsonException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        public DexiJsonException(String message)
            : base(message)
        {
        }

        public DexiJsonException()
            : base()
        {
        }

    }
}
