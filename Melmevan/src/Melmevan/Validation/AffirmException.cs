/*
 * Declares an exception type that adds nothing of its own: every constructor passes straight to
 * Exception, which keeps the message, inner cause and serialized state.
 */
using System;
using System.Runtime.Serialization;

namespace Melmevan.Validation
{
    public class AffirmException : Exception
    {
        public AffirmException()
            : base()
        {
        }

        public AffirmException(string message)
            : base(message)
        {
        }

        public AffirmException(string message,
            Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Runs during deserialization; since the class declares no fields, restoring the base
        /// state is enough.
        /// </summary>
        protected AffirmException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
