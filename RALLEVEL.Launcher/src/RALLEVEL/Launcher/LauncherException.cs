using System;

namespace RALLEVEL.Launcher
{
	/// <summary>
	/// Thrown when a non-recoverable, critical error occurs within the launcher that
	/// needs to be reported.
	/// </summary>
	public class LauncherException : Exception
	{
		public LauncherException(string message)
			: base(message)
		{ }

		/// <summary>
		/// Keeps the original failure as InnerException, preserving its cause for reporting.
		/// </summary>
		public LauncherException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
