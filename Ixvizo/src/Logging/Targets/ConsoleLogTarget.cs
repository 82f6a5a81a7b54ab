using System;
using Ixvizo.Logging.Formatters;

namespace Ixvizo.Logging.Targets
{
    public class ConsoleLogTarget : LogTarget
    {
        private readonly bool allocatedConsole;

        public int IndentLevel { get; set; }
        public int IndentSize { get; set; }


        public ConsoleLogTarget() : this(null) { }
        public ConsoleLogTarget(LogFormatter format) : base(format)
        {
            IndentSize = 3;
            // AllocConsole fails when the process already has a console; that console is then used
            // and not freed.
            this.allocatedConsole = Win32.AllocConsole();
        }


        public void IncreaseIndent() { IndentLevel += 1; }
        public void DecreaseIndent() { IndentLevel -= 1; }
        public void ResetIndent() { IndentLevel = 0; }

        public override void Write(LogMessage message)
        {
            string msg = message.MessageBody;

            /// Indent if necessary.
            if (message.Level != LogLevel.Information)
            {
                int indnt = IndentLevel * IndentSize;
                // A negative indent counts as none. Level 2 at size 3 gives '<Warning>', six
                // spaces, a separating space, then the body.
                msg = string.Format("<{0}>{1} {2}", message.Level, new string(' ', indnt > 0 ? indnt : 0), message.MessageBody);
            }

            ConsoleColor curColor = Console.ForegroundColor;
            // Any level other than Information, Warning and Error prints in gray.
            ConsoleColor color = ConsoleColor.Gray;
            switch (message.Level)
            {
                case LogLevel.Information:
                    color = ConsoleColor.White;
                    break;
                case LogLevel.Warning:
                    color = ConsoleColor.Yellow;
                    break;
                case LogLevel.Error:
                    color = ConsoleColor.Red;
                    break;
            }
            Console.ForegroundColor = color;
            Console.WriteLine(msg);
            Console.ForegroundColor = curColor;
        }


        protected override void WriteInternal(string formattedMessage)
        {
            Console.WriteLine(formattedMessage);
        }


        protected override void DisposeInternal()
        {
            if (allocatedConsole) { Win32.FreeConsole(); }
        }


        private static class Win32
        {
            [System.Runtime.InteropServices.DllImport("kernel32.dll")]
            public static extern bool AllocConsole();

            [System.Runtime.InteropServices.DllImport("kernel32.dll")]
            public static extern bool FreeConsole();
        }
    }
}
