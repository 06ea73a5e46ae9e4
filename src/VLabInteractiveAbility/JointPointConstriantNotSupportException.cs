/*
 * Defines an exception type that adds no state of its own and hands every argument to the matching
 * base Exception constructor.
 */
using System;

namespace VLabInteractiveAbility
{
    public class JointPointConstriantNotSupportException : Exception
    {
        public JointPointConstriantNotSupportException()
        {
        }

        public JointPointConstriantNotSupportException(string message) : base(message)
        {
        }

        public JointPointConstriantNotSupportException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data by passing info and context unchanged to the
        /// base constructor.
        /// </summary>
        protected JointPointConstriantNotSupportException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
