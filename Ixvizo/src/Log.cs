using System;
using System.Collections.Generic;
using Ixvizo.Logging;
using Ixvizo.Logging.Targets;

namespace Ixvizo
{
    /// <summary>
    /// The application-wide log: each message is formatted and written to every target, one
    /// message at a time.
    /// </summary>
    public static class Log
    {
        private static readonly List<LogTarget> targets = new List<LogTarget>();

        public static ICollection<LogTarget> Targets { get { return targets; } }


        public static void Enable(LogTarget target)
        {
            lock (targets) { targets.Add(target); }
        }

        /// <summary>
        /// Disposes and removes every target.
        /// </summary>
        public static void Release()
        {
            lock (targets)
            {
                foreach (var target in targets) { target.Dispose(); }
                targets.Clear();
            }
        }


        public static void Trace(string format, params object[] args) { Write(LogLevel.Trace, format, args); }
        public static void Note(string format, params object[] args) { Write(LogLevel.Notice, format, args); }
        public static void Info(string format, params object[] args) { Write(LogLevel.Information, format, args); }
        public static void Warn(string format, params object[] args) { Write(LogLevel.Warning, format, args); }
        public static void Error(string format, params object[] args) { Write(LogLevel.Error, format, args); }

        public static void LogException(Exception exception)
        {
            Write(LogLevel.Error, exception.ToString(), null);
        }


        /// <summary>
        /// A message without arguments is written as it is, so braces in it need no escaping.
        /// </summary>
        private static void Write(LogLevel level, string format, object[] args)
        {
            var message = new LogMessage(level, args == null || args.Length == 0 ? format : string.Format(format, args));
            lock (targets)
            {
                foreach (var target in targets) { target.Write(message); }
            }
        }
    }
}
