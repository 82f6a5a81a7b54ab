/*
 * Launcher entry point: the static constructor makes sure the per-user data folder exists before
 * Main runs. Main then parses command-line flags into shared static properties, starts file
 * logging and takes a named mutex so only one instance runs. Inside the mutex, _RunProgram rolls
 * back a leftover auto-updater transaction after an update, loads settings with one user-approved
 * reset attempt, configures Windows Forms and runs MainForm on this thread. Exceptions escaping
 * _RunProgram and unhandled AppDomain exceptions both go through _HandleGlobalException, and
 * Main's finally releases the mutex, detaches that handler and releases the log.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Ixvizo;
using Ixvizo.IO;
using Ixvizo.Logging.Targets;

namespace RALLEVEL.Launcher {
	internal static class Program {
		/// <summary>
		/// Fixed identifier from which the single-instance mutex name is built, so every copy of
		/// the launcher competes for the same mutex.
		/// </summary>
		private static readonly Guid ApplicationGuid = new Guid("6b8818b6-aa6e-497e-94ae-0c6f7f0ada9e");

		// shared
		public static Version Version { get; private set; }

		public static string Folder { get; private set; }

		/// <summary>
		/// Set to the main form in _RunProgram just before the message loop starts and null until
		/// then, so marshalling onto the GUI thread is only possible once the form exists.
		/// </summary>
		public static ISynchronizeInvoke GuiThreadSyncObject { get; private set; }

		public static string[] Arguments { get; private set; }

		public static bool IsAutoRepairMode { get; private set; }

		public static bool IsPostUpdate { get; private set; }

		public static bool IsDebugMode { get; private set; }

		//locals
		private static Mutex mutex;

		/// <summary>
		/// True only when this process owns the mutex; the finally block in Main releases it only
		/// then, because releasing a mutex the thread does not own throws.
		/// </summary>
		private static bool haveMutexHandle = false;

		/// <summary>
		/// Runs before Main, so Folder is ready when Main builds the log path, e.g.
		/// &lt;Documents&gt;\My Games\RALLEVEL\Launcher. If the folder can't be created, the user
		/// is told and the process exits with -100.
		/// </summary>
		static Program() {
			Folder = Helpers.CombinePaths(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Games", "RALLEVEL", "Launcher");
			if(!Directory.Exists(Folder)) {
				try {
					Helpers.CreatePath(Folder);
				}
				catch(Exception err) {
					Log.Trace("Error creating own folder at '{0}', exception below.", Folder);
					Log.LogException(err);
					Helpers.ShowError("Unable to create the launcher folder on path '{0}'. Please make sure that you're running this program as an administrator and restart the program.\nIf nothing helps, try creating the folder manually.\nError message: {1}", "Launcher error", Folder, err.Message);
					Environment.Exit(-100);
				}
			}
			Version = Assembly.GetExecutingAssembly().GetName().Version;
		}

		[STAThread()]
		private static void Main(string[] args) {
			Arguments = args;
			// Flags match only as whole, exact arguments, so "--Repair" or "--repair=1" are not
			// recognised.
			IsPostUpdate = Arguments.Contains("--postupdate");
			IsAutoRepairMode = Arguments.Contains("--repair");
			IsDebugMode = (Arguments.Contains("-d") || Arguments.Contains("--debug"));

			// The log file sits in Folder and is named after the executable, e.g. Launcher.exe
			// writes Launcher.exe.log.
			Log.Enable(new FileLogTarget(Helpers.CombinePaths(Folder, Path.GetFileName(Application.ExecutablePath) + ".log"), 32768));
			if(IsDebugMode) {
				Log.Targets.Add(new ConsoleLogTarget());
			}
			Log.Note("Program started at {0} with arguments '{1}'.", DateTime.Now.ToString(), String.Join(" ", args));
			Log.Note("Executable path: {0}", Application.ExecutablePath);

			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			
			// The Global\ prefix puts the mutex in the global kernel namespace, so instances
			// started in other user sessions see it too.
			String mutexName = "Global\\" + ApplicationGuid.ToString();
			using(mutex = new Mutex(false, mutexName)) {
				try {
					try {
						try {
							// Waits at most 100 ms for ownership; false means another instance
							// holds the mutex.
							haveMutexHandle = mutex.WaitOne(100, false);
							if(!haveMutexHandle) {
								MessageBox.Show("An instance of this application is already running, please use that one. If you can't see it, check your system tray icons.", "Already running", MessageBoxButtons.OK, MessageBoxIcon.Error);
								// Returning here still runs the outer finally, which skips the
								// release because haveMutexHandle is false but still detaches the
								// handler and releases the log.
								return;
							}
						}
						catch(AbandonedMutexException) {
							// An abandoned mutex still grants ownership, so the finally block
							// releases it.
							haveMutexHandle = true;
						}

						_RunProgram();
					}
					catch(Exception err) {
						// Any exception escaping _RunProgram is reported and shown here, after
						// which Main falls through to cleanup instead of crashing.
						_HandleGlobalException(err);
					}
				}
				finally {
					if(haveMutexHandle) {
						try {
							// A failed release is swallowed so the handler is still detached and
							// the log still released below.
							mutex.ReleaseMutex();
						}
						catch { }
					}

					AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
					Log.Release();
				}
			}
		}

		/// <summary>
		/// ExceptionObject is typed as object and need not be an Exception; non-Exception objects
		/// are ignored.
		/// </summary>
		private static void CurrentDomain_UnhandledException(Object sender, UnhandledExceptionEventArgs e) {
			if(e.ExceptionObject is Exception)
				_HandleGlobalException((Exception)e.ExceptionObject);
		}

		private static void _RunProgram() {
			// check if we should clear up the transaction from the auto updater
			if(Program.IsPostUpdate) {
				var workTransFile = Helpers.CombinePaths(Folder, "autoupdater.wrktrans.dat");
				if(File.Exists(workTransFile)) {
					Ixvizo.Log.Trace("Clearing up the working file transaction after the Auto Updater...");
					try {
						// The file is deleted only after a successful rollback; if rollback
						// throws, the error is logged, the file stays for the next post-update
						// start, and startup continues.
						PersistentFileTransaction.Load(workTransFile).Rollback();
						Helpers.TryIgnore(() => File.Delete(workTransFile));
						Ixvizo.Log.Info("Transaction rolled back successfully.");
					}
					catch(Exception err) {
						Ixvizo.Log.Error("Failed to rollback transaction, exception below.");
						Ixvizo.Log.LogException(err);
					}
				}
			}

			//load the settings or load the defaults if we get lost (settings are autosaved)
			Log.Note("Loading settings from path '{0}'...", Settings.SettingsFilePath);
			try {
				// Settings must load before the main form is created; on failure the user chooses
				// between one reset attempt (delete the file, then reload) and exiting.
				Settings.Load();
			}
			catch(Exception err) {
				Log.Error("Error loading settings, exception below.");
				Log.LogException(err);
				if(MessageBox.Show("Unable to create or load the file containing your settings. It is possible that the file has become corrupted.\n\nPress OK to attempt to re-create your settings file.\nPress Cancel to exit.", "Settings file error", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel) {
					Log.Trace("The user refused to reset the settings file, exiting...");
					// Returning ends _RunProgram without showing a form, so Main goes straight to
					// cleanup.
					return;
				}
				try {
					File.Delete(Settings.SettingsFilePath);
					Settings.Load();
				}
				catch(Exception err2) {
					ErrorReporter.ReportCrash(err2);
					Helpers.ShowError("Could not reset your settings file. The developer will be notified of the issue. The program will now terminate.\nError: {0}", "Launcher error", err2.Message);
					return;
				}
			}
			Log.Note("Settings loaded successfully.");

			//...we want pretty looking Windows forms, right?
			Application.EnableVisualStyles();
			// Visual styles, the text rendering default and the exception mode must be set before
			// any window or control is created, which is why they come before new MainForm().
			Application.SetCompatibleTextRenderingDefault(false);
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			// With CatchException mode, exceptions on the GUI thread arrive here rather than at
			// _HandleGlobalException; this handler reports, logs, shows the full details and then
			// terminates the process.
			Application.ThreadException += (s,e) => {
				ErrorReporter.ReportCrash(e.Exception);
				Log.LogException(e.Exception);
				Helpers.ShowError("The launcher detected a runtime error. Please notify the developer of the issue.\nError details: {0}", "Runtime error", e.Exception.ToString());
				Environment.Exit(-100 + e.Exception.GetHashCode());
			};

			var form = new MainForm();
			GuiThreadSyncObject = form;
			// Blocks running the message loop until the form closes.
			Application.Run(form);
		}

		/// <summary>
		/// Shared by Main's catch and the AppDomain handler; it reports, logs and informs the user
		/// but does not end the process itself.
		/// </summary>
		private static void _HandleGlobalException(Exception ex) {
			ErrorReporter.ReportCrash(ex);
			Log.Warn("Unexpected runtime exception occured, details below.");
			Log.LogException(ex);
			Helpers.ShowError("The launcher detected a runtime error. Please notify the developer of the issue.\nError details: " + ex.ToString(), "Launcher error");
		}
	}



}
