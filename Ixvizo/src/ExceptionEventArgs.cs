/*
 * Event data carrying one exception, set at construction and read-only afterwards.
 */
using System;

namespace Ixvizo
{
    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }
        public ExceptionEventArgs(Exception exception) { this.Exception = exception; }
    }
}
