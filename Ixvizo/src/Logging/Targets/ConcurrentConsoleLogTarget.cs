/*
 * Writes log lines to the console in a colour chosen per thread, so output from different threads
 * can be told apart. Its private formatter prefixes each message with the current thread ID and
 * the time of day, and leaves out the level.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Ixvizo.Logging.Formatters;

namespace Ixvizo.Logging.Targets
{
    public class ConcurrentConsoleLogTarget : LogTarget
    {
        public ConcurrentConsoleLogTarget() : base(new Formatter())
        { }



        private static readonly ConsoleColor[] _colorList = new ConsoleColor[]
        {
            ConsoleColor.Blue,
            ConsoleColor.Yellow,
            ConsoleColor.Gray,
            ConsoleColor.Green,
            ConsoleColor.White,
            ConsoleColor.Cyan,
            ConsoleColor.Red
        };
        private readonly Dictionary<int, ConsoleColor> threadColors = new Dictionary<int, ConsoleColor>();


        protected override void WriteInternal(string formattedMessage)
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            ConsoleColor color;
            lock (threadColors)
            {
                if (!threadColors.TryGetValue(threadID, out color))
                {
                    // Colours are handed out in the order of each thread's first write and cycle
                    // after seven threads, so the eighth thread gets Blue again.
                    color = _colorList[threadColors.Count % _colorList.Length];
                    threadColors.Add(threadID, color);
                }
                Console.ForegroundColor = color;
            }
            Console.WriteLine(formattedMessage);
            Console.ResetColor();
        }


        protected override void DisposeInternal() { }


        private class Formatter : LogFormatter
        {
            public override string FormatMessage(LogMessage message)
            {
                // The thread ID is the writing thread's, because the base Write calls the
                // formatter on the thread that logs.
                return string.Format("[{0}] <{1}> {2}", Thread.CurrentThread.ManagedThreadId, DateTime.Now.TimeOfDay.ToString(), message.MessageBody);
            }
        }
    }
}
