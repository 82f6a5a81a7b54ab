/*
 * Error raised around update control, whose message the UpdaterException base formats with the
 * given arguments, optionally wrapping a cause.
 */
using System;

namespace RALLEVEL.AutoUpdater.Installer
{
  public class UpdateControlException : UpdaterException
  {
    public UpdateControlException(string message, params object[] args) : base(message, args) { }

    public UpdateControlException(string message, Exception innerException, params object[] args) : base(message, innerException, args) { }
  }
}
