/*
 * Error event data that adds a readable message to the exception held by the base ErrorEventArgs.
 */
namespace RALLEVEL.AutoUpdater
{
    using System;
    using System.IO;

    public class UpdaterErrorEventArgs : ErrorEventArgs
    {
        public string ErrorMessage { get; private set; }

        public UpdaterErrorEventArgs(string message, Exception ex)
            : base(ex)
        {
            ErrorMessage = message;
        }
    }
}
