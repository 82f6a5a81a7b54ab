using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace RALLEVEL.Launcher
{
	/// <summary>
	/// A class containing information about the automatic launcher reporting and reporting utilities.
	/// </summary>
	public static class LauncherReporter
	{
		/// <summary>
		/// The URI of the REST API service to post the reports to.
		/// </summary>
		public const string ServiceUri = "http://reports.example/?c=main&m=report";

		private static void _ReportInternal(string description, bool throwAsLauncherError)
		{
			// The hex tick count keeps each copy's name distinct.
			string logPath = Helpers.CombinePaths(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
												  "RALLEVEL.Launcher.Log" + DateTime.Now.Ticks.ToString("x") + ".tmp");
			Log.Assert(!File.Exists(logPath),
					   "The temporary log file already exists on path '{0}'!", logPath);
			// Copying on the caller's thread freezes the log at report time, so the upload reads a
			// fixed file while logging goes on. A missing log file throws here, before any thread
			// starts.
			File.Copy(Log.FilePath, logPath);

			Action action = () =>
				{
					Log.Note("Beginning to upload the launcher log file...");
					
					try
					{
						string modPackName = "(Unknown)";
						if (Directory.Exists(Launcher.ProfilesFolder))
						{
							// The first profile folder whose path does not end in "default" (any
							// case) names the reporter, else "(Unknown)".
							var profDir = Directory.GetDirectories(Launcher.ProfilesFolder).Where(pd => !pd.EndsWith("default", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
							if (profDir != null)
								modPackName = Path.GetFileName(profDir);
						}

						var wReq = new Ixvizo.ComplexHttpRequest(ServiceUri);

						wReq.PostData.Add("_submitReport", "1");
						wReq.PostData.Add("_programReport", "1");
						wReq.PostData.Add("reportedBy", modPackName);
						wReq.PostData.Add("description", "[BetaLauncher] " + description);
						wReq.PostData.Add("programVersion", Program.Version.ToString());
						wReq.PostData.Add("programName", "Beta Launcher");
						wReq.Files.Add("logFile", logPath);

						wReq.Send();

						Log.Info("The launcher log file has been successfully uploaded.");
						Log.Note("Response: {0}", wReq.ResponseText);

						// The temporary copy is deleted only after a successful upload.
						File.Delete(logPath);
					}
					catch (Exception ex)
					{
						Log.Info("Failed to upload the launcher log, due to exception.");
						ex.LogException();
						Helpers.TryIgnore(() => File.Delete(logPath));

						// Nothing catches an exception on the upload thread, so the failure is shown
						// from here.
						if (throwAsLauncherError)
							Helpers.ShowError("Failed to submit your report. Sorry for the inconvenience.\nError: {0}", "Launcher error", ex.ToString());
					}
				};

			// A new Thread is a foreground thread by default, so the process waits for the upload
			// before exiting.
			new Thread(new ThreadStart(action)) { Priority = ThreadPriority.BelowNormal }.Start();
		}

		/// <summary>
		/// Reports the specified launcher crash to the web API service.
		/// </summary>
		/// <param name="causingException">An exception caused by the launcher to be reported.</param>
		public static void ReportCrash(Exception causingException)
		{
			// The posted description reads "[BetaLauncher] [AutoReport] " followed by the
			// exception text.
			_ReportInternal("[AutoReport] " + causingException.ToString(), false);
		}

		/// <summary>
		/// Reports the specified issue with the specified user comment.
		/// </summary>
		/// <param name="userComments">The comments specified by the user.</param>
		public static void ReportIssue(string userComments)
		{
			_ReportInternal(userComments, true);
		}
	}
}
