/*
 * Declares an exception type with no state or behavior of its own, handing each message, inner
 * exception and serialization argument to the base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace VLabInteractiveAbility
{
    public class ParseEnumException : Exception
    {
        public ParseEnumException()
        {
        }

        public ParseEnumException(string message) : base(message)
        {
        }

        public ParseEnumException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected, so only derived types can call it; the base class restores the exception's
        /// state from the serialized data.
        /// </summary>
        protected ParseEnumException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
