using System;

namespace Ixvizo
{
    /// <summary>
    /// Represents a failed assertion.
    /// </summary>
    public class AssertionFailureException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssertionFailureException" /> class.
        /// </summary>
        public AssertionFailureException()
            : this("An assertion has failed!")
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssertionFailureException" /> class
        /// with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error. </param>
        public AssertionFailureException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssertionFailureException" /> class
        /// for an exception thrown by a critical invocation.
        /// </summary>
        /// <param name="exception">The exception thrown by the critical invocation.</param>
        public AssertionFailureException(Exception exception)
            : base("A critical invocation has failed.", exception)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssertionFailureException" /> class
        /// with a specified error message and a reference to the inner exception that is the cause
        /// of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public AssertionFailureException(string message, System.Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
