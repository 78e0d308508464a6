/*
 * A plain exception type whose four constructors pass straight to Exception: no arguments, a
 * message, a message with an inner exception, or serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace GarneBex
{
    public class EQPError : Exception
    {
        public EQPError(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public EQPError(string message, Exception innerException) : base(message, innerException)
        {
        }

        public EQPError(string message) : base(message)
        {
        }

        public EQPError()
        {
        }
    }
}
