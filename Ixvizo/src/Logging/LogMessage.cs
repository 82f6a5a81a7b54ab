/*
 * Immutable log entry that pairs a level with a message body. It has value equality over both
 * fields, a hash that tolerates a null body, and a '[Level] body' text form.
 */
using System;

namespace Ixvizo.Logging
{
    public struct LogMessage
    {
        public LogLevel Level { get; private set; }
        public string MessageBody { get; private set; }


        /// <summary>
        /// Same as the (level, message) constructor, with the arguments in the other order.
        /// </summary>
        public LogMessage(string message, LogLevel level) : this(level, message) { }
        public LogMessage(LogLevel level, string message) : this()
        {
            this.Level = level;
            this.MessageBody = message;
        }


        public override bool Equals(object obj)
        {
            if (!(obj is LogMessage)) { return false; }
            try { return Equals((LogMessage)obj); }
            catch (InvalidCastException) { return false; }
        }


        public bool Equals(LogMessage other)
        {
            return this.Level == other.Level && this.MessageBody == other.MessageBody;
        }


        public override int GetHashCode()
        {
            // A null body hashes as 0, so only the level contributes.
            return (this.MessageBody == null ? 0 : this.MessageBody.GetHashCode()) ^ this.Level.GetHashCode();
        }


        public override string ToString()
        {
            return string.Format("[{0}] {1}", Level, MessageBody);
        }
    }
}
