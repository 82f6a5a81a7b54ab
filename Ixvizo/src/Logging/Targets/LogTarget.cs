/*
 * Base for log targets: Write formats a message and hands the text to the subclass's
 * WriteInternal, and Dispose runs the subclass cleanup once.
 */
using System;

namespace Ixvizo.Logging.Targets
{
    public abstract class LogTarget : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public virtual Logging.Formatters.LogFormatter Format { get; set; }

        protected LogTarget() : this(null) { }
        protected LogTarget(Logging.Formatters.LogFormatter format)
        {
            this.Format = format;
        }


        public virtual void Write(LogMessage message)
        {
            // A missing formatter is replaced by the shared global default on the first write, and
            // that choice is kept in Format.
            if (Format == null) { Format = Logging.Formatters.DefaultGlobalFormatter.Instance; }
            WriteInternal(Format.FormatMessage(message));
        }


        protected abstract void WriteInternal(string formattedMessage);


        protected virtual void DisposeInternal() { }


        public void Dispose()
        {
            if (IsDisposed) { return; }
            DisposeInternal();
            IsDisposed = true;
        }
    }
}
