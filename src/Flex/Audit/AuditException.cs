/*
 * Exception type for audit failures. It has the usual constructor set: none, a message, a message
 * with an inner exception, and the protected serialization constructor that Serializable needs.
 */
using System;

namespace Flex.Audit
{
    [Serializable]
    public class AuditException : Exception
    {
        public AuditException()
        {
        }

        public AuditException(string message) : base(message)
        {
        }

        public AuditException(string message, Exception inner) : base(message, inner)
        {
        }

        protected AuditException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
