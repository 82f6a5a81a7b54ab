using System;

namespace Ixvizo
{
    /// <summary>
    /// The application has failed to obtain a Guid from the specified assembly.
    /// </summary>
    public sealed class UnresolvableApplicationGuidException : Exception
    {
        /// <summary>
        /// Initializes a new instance of type <see cref="UnresolvableApplicationGuidException"/>
        /// with the specified message.
        /// </summary>
        /// <param name="message">
        ///     The exception message.
        /// </param>
        public UnresolvableApplicationGuidException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of type <see cref="UnresolvableApplicationGuidException"/>
        /// with the specified message and inner exception.
        /// </summary>
        /// <param name="message">
        ///     The exception message.
        /// </param>
        /// <param name="innerException">
        ///     The inner exception.
        /// </param>
        public UnresolvableApplicationGuidException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
