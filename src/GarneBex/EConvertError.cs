/*
 * An internal exception type that adds nothing to Exception: its four constructors pass a message,
 * an inner exception or serialization data straight to the base class.
 */
namespace GarneBex
{
    using System;
    using System.Runtime.Serialization;

    internal class EConvertError : Exception
    {
        public EConvertError(SerializationInfo aSerInfo, StreamingContext aContext)
            : base(aSerInfo, aContext)
        {
        }

        public EConvertError(string msg, Exception iex)
            : base(msg, iex)
        {
        }

        public EConvertError(string msg)
            : base(msg)
        {
        }

        public EConvertError()
            : base()
        {
        }
    }
}
