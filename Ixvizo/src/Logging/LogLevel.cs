using System.Linq;

namespace Ixvizo.Logging
{
    /// <summary>
    /// Specifies the level of importance of a log message. Only messages with the
    /// minimumal log level (the enum constants are ordered by increasing importance)
    /// will be logged.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Nothing will be logged.
        /// </summary>
        None,
        /// <summary>
        /// For tracing execution flow for debugging purposes.
        /// </summary>
        Trace,
        /// <summary>
        /// These messages can be ignored under normal operations, and should
        /// mostly be logged for later review or statistics.
        /// </summary>
        Notice,
        /// <summary>
        /// Information about normal operations of the application.
        /// </summary>
        Information,
        /// <summary>
        /// Messages about anticipeted but faulty behavior that can be recovered from.
        /// </summary>
        Warning,
        /// <summary>
        /// Message about an failed operation that could not be recovered from.
        /// </summary>
        Error
    }
}
