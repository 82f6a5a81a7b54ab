namespace Ixvizo.Logging.Formatters
{
    /// <summary>
    /// Turns a log message into the text that a log target writes.
    /// </summary>
    public abstract class LogFormatter
    {
        public abstract string FormatMessage(LogMessage message);
    }
}
