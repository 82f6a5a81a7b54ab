/*
 * Supplies one lazily created shared formatter that renders a log message as its level in angle
 * brackets, then its body.
 */
using System;

namespace Ixvizo.Logging.Formatters
{
    public class DefaultGlobalFormatter : LogFormatter
    {

        private static LogFormatter _instance;

        public static LogFormatter Instance
        {
            get { 
                if (_instance == null)
                {
                    _instance = new DefaultGlobalFormatter();
                }
                
                return _instance; 
            }
           
        }

        /// <summary>
        /// Private, so instances come only through Instance.
        /// </summary>
        DefaultGlobalFormatter()
            : base()
        {

        }

        public override string FormatMessage(LogMessage message)
        {
            // For example, level Error and body "Disk full" give "<Error> Disk full".
            return String.Format("<{0}> {1}", message.Level, message.MessageBody);
        }
    }
}
