using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Ixvizo;

namespace RALLEVEL.AutoUpdater
{
	/// <summary>
	/// Provides general purpose helper functions and extension methods.
	/// </summary>
	public static class Helpers
	{
		/// <summary>
		/// Opens a standard folder browser dialog with the specified description and initial path.
		/// </summary>
		/// <param name="descr">The description that's displayed in the dialog.</param>
		/// <param name="initialPath">The initial path that gets selected in the folder browser dialog or null to initially select 'My Computer'.</param>
		/// <returns>The selected path or null if no path was selected (i.e. user clicked 'cancel').</returns>
		public static string BrowseForDir(string descr, string initialPath)
		{
			using (FolderBrowserDialog d = new FolderBrowserDialog())
			{
				d.Description = descr;

				if (initialPath != null)
				{
					d.SelectedPath = initialPath;
				}

				// Only existing folders can be picked, so the returned path always refers to a
				// folder that existed when it was chosen.
				d.ShowNewFolderButton = false;

				// Cancel is the only result treated as "no selection"; any other dialog result
				// returns the selected path.
				if (d.ShowDialog() == DialogResult.Cancel)
				{
					return null;
				}

				return d.SelectedPath;
			}
		}

		/// <summary>
		/// Combines the specified path elements into a single filesystem path. Double slashes
		/// will automatically be replaced by single slashes.
		/// </summary>
		/// <param name="paths">The path elements to combine.</param>
		/// <returns>The combined path.</returns>
		public static string CombinePaths(params string[] paths)
		{
			char ds = Path.DirectorySeparatorChar;
			// Every doubled backslash is collapsed, except the leading pair of a UNC path. For
			// example, "C:\a\" and "b" join to "C:\a\\b" and become "C:\a\b".
			string path = String.Join(ds.ToString(), paths);
			return path.StartsWith(@"\\") ? @"\" + path.Substring(1).Replace(@"\\", @"\") : path.Replace(@"\\", @"\");
		}

		/// <summary>
		/// Parses the specified version string; a version of only major and minor parts gets the
		/// build number 0, so that it can be written with three fields.
		/// </summary>
		public static Version ParseVersion(string version)
		{
			var parsed = new Version(version);
			return parsed.Build < 0 ? new Version(parsed.Major, parsed.Minor, 0) : parsed;
		}

		/// <summary>
		/// Shows a standardized error message from the specified format string and arguments.
		/// </summary>
		/// <param name="message">The error message format string.</param>
		/// <param name="args">The optional format string arguments.</param>
		public static void ShowError(string message, params object[] args)
		{
			ShowError(message, "Launcher error", args);
		}

		/// <summary>
		/// Shows a standardized error message from the specified format string and arguments.
		/// </summary>
		/// <param name="message">The error message format string.</param>
		/// <param name="title">The custom message box title.</param>
		/// <param name="args">The optional format string arguments.</param>
		public static void ShowError(string message, string title, params object[] args)
		{
			// The message is always used as a format string, so literal braces in it must be
			// doubled even when no arguments are passed.
			string msg = String.Format(message, args);
			Log.Error("Displayed error: {0}", msg);
			MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Shows a standardized info message from the specified format string and arguments.
		/// </summary>
		/// <param name="message">The info message format string.</param>
		/// <param name="args">The optional format string arguments.</param>
		public static void ShowInfo(string message, params object[] args)
		{
			ShowInfo(message, "Launcher information", args);
		}

		/// <summary>
		/// Shows a standardized info message from the specified format string and arguments.
		/// </summary>
		/// <param name="message">The info message format string.</param>
		/// <param name="title">The custom message box title.</param>
		/// <param name="args">The optional format string arguments.</param>
		public static void ShowInfo(string message, string title, params object[] args)
		{
			string msg = String.Format(message, args);
			// Info messages are written to the log at error level, the same as ShowError.
			Log.Error("Displayed information: {0}", msg);
			MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/// <summary>
		/// Same as Invoke, but able to 'swallow' exceptions that are caused by the target
		/// control already being disposed.
		/// </summary>
		/// <param name="target">The invocation target (i.e. the control).</param>
		/// <param name="action">The action to invoke in the context of the target (ie. thread).</param>
		public static void SafeInvoke(this System.ComponentModel.ISynchronizeInvoke target, Action action)
		{
			try
			{
				// The call is made synchronously on the target's thread, or directly when the
				// caller is already on that thread.
				if (target.InvokeRequired)
				{
					target.Invoke(action, new object[0]);
				}
				else
				{
					action();
				}
			}
			catch (ObjectDisposedException)
			{
				// Swallow, because this exception occurs when the window is already closed; 
				// thereby making it pointless to report it to the user (the user will only
				// see it if the window is still open).
				Log.Error("Attempted to safe-invoke on disposed control '{0}'; exception swallowed.", target.ToString());
			}
		}

		/// <summary>
		/// Convenience method that will invoke the specified action and if no exception is thrown, report success.
		/// On failure, it will report failure and log/show an error message to the user.
		/// </summary>
		/// <param name="action">The action to try.</param>
		/// <returns>True if the action was invoked successully or false if an exception of type 'UpdaterException' occurred.</returns>
		public static bool TryInvoke(this Action action)
		{
			// Only UpdaterException is caught and shown; every other exception type propagates to
			// the caller.
			try
			{
				action();
				return true;
			}
			catch (UpdaterException e)
			{
				Log.LogException(e);
				ShowError("{0}", "Launcher error", e.Message);
				return false;
			}
		}

		/// <summary>
		/// Tries to invoke the specified action and if any exception occurs, ignor it by returning the
		/// exception itself instead.
		/// </summary>
		public static Exception TryIgnore(Action action)
		{
			// Returns null on success, so callers test the result for null to detect failure.
			try
			{
				action();
				return null;
			}
			catch (Exception e)
			{
				return e;
			}
		}

		/// <summary>
		/// Copies one directory to another directory. Existing files are replaced silently.
		/// </summary>
		/// <param name="sourceFolder">The source directory.</param>
		/// <param name="destinationFolder">The destination directory.</param>
		public static void CopyDirectory(string sourceFolder, string destinationFolder)
		{
			CopyDirectory(sourceFolder, destinationFolder, false);
		}

		/// <summary>
		/// Copies one directory to another directory. Existing files are replaced silently.
		/// </summary>
		/// <param name="sourceFolder">The source directory.</param>
		/// <param name="destinationFolder">The destination directory.</param>
		/// <param name="doBackup">True of an backup should first be made of the destination directory.</param>
		public static void CopyDirectory(string sourceFolder, string destinationFolder, bool doBackup)
		{
			// The backup sits next to the destination with the same name plus "-backup", so it
			// must be on the same volume for Directory.Move.
			var backupDirName = destinationFolder + "-backup";
			try
			{
				if (doBackup)
				{
					if (Directory.Exists(backupDirName))
					{
						// A stale backup is removed first because Directory.Move fails when its
						// target already exists.
						Directory.Delete(backupDirName, true);
					}
					// This throws if the destination does not exist yet, so a backup copy requires
					// an existing destination folder.
					Directory.Move(destinationFolder, backupDirName);
				}

				//Now Create all of the directories
				if (!Directory.Exists(destinationFolder))
				{
					Directory.CreateDirectory(destinationFolder);
				}

				//Copy all the files & Replaces any files with the same name
				foreach (string file in Directory.GetFiles(sourceFolder))
				{
					string destFile = CombinePaths(destinationFolder, Path.GetFileName(file));
					File.Copy(file, destFile, true);
				}

				//Copy all the sub-directories by recursively calling this same routine
				foreach (string folder in Directory.GetDirectories(sourceFolder))
				{
					string destDir = CombinePaths(destinationFolder, Path.GetFileName(folder));
					if (!Directory.Exists(destDir))
					{
						Directory.CreateDirectory(destDir);
					}

					// Nested folders are copied without backups; only the top-level destination is
					// backed up and restored as one unit.
					CopyDirectory(folder, destDir, false);
				}
			}
			catch
			{
				// restore backup
				if (doBackup && Directory.Exists(backupDirName))
				{
					try
					{
						if (Directory.Exists(destinationFolder))
						{
							Directory.Delete(destinationFolder, true);
						}

						Directory.Move(backupDirName, destinationFolder);
					}
					catch (Exception ex)
					{
						Log.Error("Error restoring backup directory after failed copy from '{0}' to '{1}', exception below (swallowed).", sourceFolder, destinationFolder);
						Log.LogException(ex);
					}
				}

				throw;
			}

			// delete backup
			if (doBackup && Directory.Exists(backupDirName))
			{
				try
				{
					Directory.Delete(backupDirName, true);
				}
				catch (Exception ex)
				{
					Log.Error("Error deleting backup directory after successful directory copy from '{0}' to '{1}', exception below (swallowed).", sourceFolder, destinationFolder);
					Log.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Deletes the specified directory recursively.
		/// </summary>
		/// <param name="dir">The directory to delete.</param>
		public static void DeleteDirectory(String dir)
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Formats the specified byte size into a human-readable byte size string.
		/// </summary>
		/// <param name="bytesSize">The byte size to convert.</param>
		/// <returns>The human-readable string representation.</returns>
		public static string FormatSize(long bytesSize)
		{
			var unit = new[] { "bytes", "Kb", "Mb", "Gb", "Tb" };

			var j = 0;
			var converted = (double)bytesSize;
			// The divisor is 1024, and j < unit.Length can still step j past "Tb" for values of
			// 1024 Tb or more. For example, 1536 becomes "1.50 Kb" and 1023 stays "1,023.00
			// bytes".
			for (; converted >= 1024 && j < unit.Length; converted /= 1024, j++)
			{
			}

			// The invariant culture keeps the output the same on every system locale: "N" gives
			// two decimals and a comma group separator.
			return converted.ToString("N", System.Globalization.NumberFormatInfo.InvariantInfo) + " " + unit[j];
		}

		/// <summary>
		/// Create's the following path if it doesn't exist already. Sub directories
		/// are created depending on if they already exist or not. Therefore this method
		/// will only create the path if it doesn't exist already.
		/// </summary>
		/// <param name="path">The path to create.</param>
		public static void CreatePath(String path)
		{
			StringBuilder sb = new StringBuilder();
			// Backslash and slash are separators. The first segment, for example a drive "C:", is
			// taken as existing and is never created.
			string[] pathSplit = path.Split('\\', '/');
			bool first = true;
			foreach (string subPath in pathSplit)
			{
				if (first)
				{
					sb.Append(subPath);
					first = false;
				}
				else
				{
					// Each prefix is created in order, so "C:\a\b" checks "C:\a" and then
					// "C:\a\b".
					sb.Append("\\" + subPath);
					string dirCheckPath = sb.ToString();

					if (!Directory.Exists(dirCheckPath))
					{
						Directory.CreateDirectory(dirCheckPath);
					}
				}
			}
		}

		/// <summary>
		/// Converts the specified 'UpdateTarget' enum into a human-readable string.
		/// </summary>
		/// <param name="target">The enum value.</param>
		/// <returns>&quot;RALLEVEL&quot; or &quot;RALLEVEL Launcher&quot; or &quot;(Unknown)&quot;</returns>
		public static string ToDescrStr(this UpdateTarget target)
		{
			switch (target)
			{
				case UpdateTarget.RALLEVEL:          return "RALLEVEL";
				case UpdateTarget.AutoUpdater:   return "RALLEVEL Launcher";
				default:                         return "(Unknown)";
			}
		}

		/// <summary>
		/// Tries to copy a file to another location, but instead of
		/// throwing an exception, it simply returns false if there's
		/// an IO exception.
		/// </summary>
		/// <param name="sourcePath">The source file.</param>
		/// <param name="destPath">The dest file.</param>
		public static bool TryCopyFile(string sourcePath, string destPath)
		{
			try
			{
				File.Copy(sourcePath, destPath, true);
				return true;
			}
			catch (IOException ex)
			{
				Log.Error("Failed to copy file from '{0}' to '{1}', exception below.", sourcePath, destPath);
				Log.LogException(ex);
				return false;
			}
		}

		/// <summary>
		/// Try to invoke an action, maximum of 'retryCount' times.
		/// </summary>
		public static void TryInvoke(Action action, int retryCount)
		{
			if (action == null) { throw new ArgumentNullException("action"); }

			// Overload that calls the function overload
			TryInvoke(() => { action(); return Unit.Value; }, retryCount);
		}

		/// <summary>
		/// Try to invoke a function, maximum of 'retryCount' times. Rethrow's
		/// if the last try fails.
		/// </summary>
		public static TResult TryInvoke<TResult>(Func<TResult> action, int retryCount)
		{
			if (action == null) { throw new ArgumentNullException("action"); }

			// A retryCount of zero or less never invokes the action at all and returns
			// default(TResult).
			for (int tries = 0; tries < retryCount; tries++)
			{
				try
				{
					// Try to invoke and if it succeeds, we're done
					return action();
				}
				catch (Exception e)
				{
					// Failed, log and retry (or rethrow if no more retries)
					if (tries < retryCount - 1)
					{
						Log.Error("Try-invoke failed, exception below.");
						Log.LogException(e);
					}
					else
					{
						throw;
					}
				}
			}

			return default(TResult);
		}
	}
}
