using System;

namespace Ixvizo
{
    /// <summary>
    /// The application is already running.
    /// </summary>
    public sealed class ApplicationAlreadyRunningException : Exception
    {
        /// <summary>
        /// Initializes a new instance of type <see cref="ApplicationAlreadyRunningException"/>
        /// with the specified message.
        /// </summary>
        /// <param name="message">
        ///     The exception message.
        /// </param>
        public ApplicationAlreadyRunningException(string message)
            : base(message)
        {

        }
    }
}
