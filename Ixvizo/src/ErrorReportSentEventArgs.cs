/*
 * Carries the response text received after an error report was sent.
 */
using System;

namespace Ixvizo
{

    public class ErrorReportSentEventArgs : EventArgs
    {
        public string ResponseText { get; private set; }

        public ErrorReportSentEventArgs(string responseText)
        {
            ResponseText = responseText;
        }
    }

}
