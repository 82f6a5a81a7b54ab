/*
 * Extension helpers that show an exception's message to the user, or rethrow it wrapped in a
 * LauncherException with a formatted message.
 */
using System;

namespace RALLEVEL.Launcher {
	public static class ExceptionExt {
		public static void NotifyUser(this Exception ex) {
			Helpers.ShowError(ex.Message, "Launcher error");
		}

		public static void ThrowAsLauncherException(this Exception ex, string message, params object[] args) {
			throw new LauncherException(String.Format(message, args), ex);
		}
	}
}
