/*
 * Four exception types that report authentication and configuration outcomes. Each has the usual
 * four constructors, so it can carry a message, wrap an inner exception and be rebuilt after
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace PolynomEquipment
{
    /// <summary>
    /// AuthenticationManager throws this when an attempt ends Closed with an empty state
    /// description, which it reads as the user cancelling rather than as an error.
    /// </summary>
    [Serializable]
    public class AuthenticationCancelledException : Exception
    {
        public AuthenticationCancelledException()
        { }

        public AuthenticationCancelledException(string message)
            : base(message)
        { }

        public AuthenticationCancelledException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Serialization constructor, so the exception can be rebuilt from SerializationInfo after
        /// crossing a serialization boundary.
        /// </summary>
        protected AuthenticationCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// AuthenticationManager throws this when opening throws or ends in a non-active state with a
    /// description. The message carries the underlying error text or that description.
    /// </summary>
    [Serializable]
    public class AuthenticationException : Exception
    {
        public AuthenticationException()
        { }

        public AuthenticationException(string message)
            : base(message)
        { }

        public AuthenticationException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected AuthenticationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// Same shape as the other types here: a message, an optional inner exception and a
    /// serialization constructor.
    /// </summary>
    [Serializable]
    public class AuthenticationRequiredException : Exception
    {
        public AuthenticationRequiredException()
        { }

        public AuthenticationRequiredException(string message)
            : base(message)
        { }

        public AuthenticationRequiredException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected AuthenticationRequiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// Same constructor set as the authentication exceptions, kept as a separate type so callers
    /// can catch it on its own.
    /// </summary>
    [Serializable]
    public class ConfigurationRepositoryException : Exception
    {
        public ConfigurationRepositoryException()
        { }
        public ConfigurationRepositoryException(string message)
            : base(message)
        { }
        public ConfigurationRepositoryException(string message, Exception innerException)
            : base(message, innerException)
        { }
        protected ConfigurationRepositoryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
