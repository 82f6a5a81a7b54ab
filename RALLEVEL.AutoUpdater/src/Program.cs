/*
 * Entry point of the auto updater, which runs in two roles. A direct run checks the RALLEVEL
 * folder and privileges, checks for an update and asks the user. It then copies the executable and
 * its libraries to application data, starts that copy with --strtupd, its own process ID and the
 * RALLEVEL folder, and sleeps for the copy to kill it. The copy, the worker, kills its parent,
 * waits for it to exit, checks the folder it was given and shows UpdaterForm in a message loop. A
 * global mutex keyed by ApplicationGuid lets one instance run at a time, and unhandled exceptions
 * go to a handler that logs and reports them and offers a restart.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RALLEVEL.AutoUpdater.Properties;
using Ixvizo;
using Ixvizo.IO;
using Ixvizo.Logging.Targets;

namespace RALLEVEL.AutoUpdater
{
    static class Program
    {
        #region Constants
        /// <summary>
        /// Marks the worker role: Main reads the parent ID and the folder that follow it, and
        /// _StartProgram passes it when it starts the copy.
        /// </summary>
        const string StartUpdateCommandArg = "--strtupd";
        /// <summary>
        /// Files copied to application data before the worker starts, and any missing file is
        /// skipped with a warning. The executable must stay first, because the worker is started
        /// from copyPaths[0].
        /// </summary>
        static readonly string[] CopyFileList =
        {
            Application.ExecutablePath,
            Helpers.CombinePaths(Application.StartupPath, "dorsanor.dll"),
            Helpers.CombinePaths(Application.StartupPath, "DorsaNor.dll"),
            Helpers.CombinePaths(Application.StartupPath, "DotNetZip.dll"),
            Helpers.CombinePaths(Application.StartupPath, "libdorsanor.so"),
            Helpers.CombinePaths(Application.StartupPath, "Ixvizo.dll"),
        };
        #endregion

        #region Properties
        public static string[] Arguments { get; private set; }
        /// <summary>
        /// Set to the form in _RunMessageLoop, so it stays null until the worker's window is
        /// created.
        /// </summary>
        public static ISynchronizeInvoke GuiSyncObject { get; private set; }
        /// <summary>
        /// When true, most message boxes in _StartProgram are skipped and the result is left to the
        /// exit code.
        /// </summary>
        public static bool IsInvokedByLauncher { get; private set; }
        public static bool DidReceiveStartCommand { get; private set; }
        /// <summary>
        /// The worker and the direct run write separate logs, e.g.
        /// RALLEVEL.AutoUpdater.Worker.exe.log for the worker.
        /// </summary>
        public static string LogFilePath { get; private set; }
        public static bool IsDebugMode { get; private set; }
        #endregion

        #region Static fields
        /// <summary>
        /// Set only in the worker role, from the argument after the parent ID; it replaces
        /// StartupPath as the RALLEVEL folder.
        /// </summary>
        static string knownRallevelPath;
        public static readonly Guid ApplicationGuid = new Guid("4a3b19c8-9c99-4959-82d7-d6858b518d45");
        public static readonly Version Version = Assembly.GetExecutingAssembly().GetName().Version;
        public static readonly string OldDocsFolder = Helpers.CombinePaths(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            "My Games", "Crysis", "RALLEVEL", "Launcher");
        /// <summary>
        /// Holds the logs and the transaction file; Main creates it first and exits with -1 if that
        /// fails.
        /// </summary>
        public static readonly string DocsFolder = Helpers.CombinePaths(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            "My Games", "RALLEVEL", "Launcher");
        #endregion

        #region Methods
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                // Created before logging is enabled, because the log file lives in this folder; a
                // failure here can only be shown in a message box.
                if (!Directory.Exists(DocsFolder))
                {
                    Helpers.CreatePath(DocsFolder);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("The Auto Updater could not create a folder on the following path:\n"
                                + DocsFolder
                                + "\n\nPlease try creating it manually and then running the program again.",
                    "Initialization error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return -1;
            }

            Arguments = args;

            // Arguments are compared as whole strings, so a flag only counts when it is passed
            // exactly.
            IsInvokedByLauncher = Arguments.Contains("--launcherinvoke");
            DidReceiveStartCommand = Arguments.Contains(StartUpdateCommandArg);
            // Either flag adds console logging, and the direct run passes -d on to the worker.
            IsDebugMode = (Arguments.Contains("-d")
                           || Arguments.Contains("--debug"));

            LogFilePath = Helpers.CombinePaths(
                DocsFolder,
                "RALLEVEL.AutoUpdater" + (DidReceiveStartCommand ? ".Worker" : "") + ".exe.log"
            );

            Log.Enable(new FileLogTarget(LogFilePath, 32768));

            if (IsDebugMode)
                Log.Targets.Add(new ConsoleLogTarget());

            Log.Trace("Program started up from path '{0}' with arguments '{1}'.", Application.ExecutablePath, String.Join(" ", args));
            Log.Trace("Program version: {0}", Version.ToString(3));
            Log.Trace("The current UTC datetime is: {0}", DateTime.UtcNow.ToString());

            if (DidReceiveStartCommand)
            {
                // The first argument that parses as an Int32 is taken as the parent's ID; the
                // direct run puts it right after --strtupd, and -d does not parse.
                int parentPid = -1;
                foreach (var number in Arguments)
                {
                    if (Int32.TryParse(number, out parentPid))
                        break;
                }

                if (parentPid == -1)
                {
                    Helpers.ShowError("Invalid process ID passed, full args: '{0}'. Terminating.", "Initialization error",
                                      String.Join(" ", Arguments));
                    return -1;
                }

                Log.Note("Received parent updater process' ID: {0}", parentPid);

                Process parentProcess = Process.GetProcessById(parentPid);

                // The worker runs from application data, so the parent hands over its RALLEVEL folder
                // after its process ID.
                knownRallevelPath = Arguments[Array.IndexOf(Arguments, StartUpdateCommandArg) + 2];
                // E.g. with the arguments -d --strtupd 1234 "…\Mods\RALLEVEL", --strtupd is at
                // index 1 and the quoted folder, received as one argument, is at index 3.
                Log.Note("Detected RALLEVEL path: {0}", knownRallevelPath);

                Log.Trace("Killing parent process...");

                // The parent still holds the single-instance mutex while it sleeps; killing it
                // lets this process take that mutex below as an abandoned one.
                parentProcess.Kill();
                Log.Trace("Waiting for the parent process to exit...");
                // Waits at most 1.5 seconds; a parent that is still alive aborts the worker. The exit
                // is polled, as Mono's WaitForExit can return at once for a process that is not a child.
                for (int waited = 0; waited < 1500 && !parentProcess.HasExited; waited += 100)
                    Thread.Sleep(100);
                if (!parentProcess.HasExited)
                {
                    Helpers.ShowError("The parent Auto Updater process did not exit in time. It is possible that it is frozen.\nThe updater will now exit.",
                        "Initialization error");
                    return -1;
                }
                Log.Note("Parent process killed successfully.");
            }

            // Stays at 0 when _StartProgram throws and the handler returns.
            ExitCode exitCode = 0;
            // The Global\ prefix puts the mutex in the machine-wide namespace, so instances in
            // other sessions see it too.
            string mutexName = @"Global\" + ApplicationGuid;
            {
                bool isAnotherInstanceRunning = true;
                using (var mutex = new Mutex(false, mutexName))
                {
                    try
                    {
                        try
                        {
                            // Waits at most 100 ms. A worker whose parent was just killed gets
                            // AbandonedMutexException here rather than a timeout.
                            isAnotherInstanceRunning = !mutex.WaitOne(100, false);
                        }
                        catch (AbandonedMutexException)
                        {
                            // The previous owner ended without releasing the mutex; it is owned now.
                            isAnotherInstanceRunning = false;
                        }

                        if (isAnotherInstanceRunning)
                        {
                            Helpers.ShowError("Another instance of the Auto Updater is already running. If you can't see its window, check your system tray icons.\nThe application will now terminate.",
                                "Auto Updater already running");
                            return -1;
                        }
                        else
                        {
                            exitCode = _StartProgram();
                        }

                    }
                    catch (Exception ex)
                    {
                        _HandleGlobalException(ex);
                    }
                    finally
                    {
                        // Released only when it was acquired, since releasing a mutex this thread
                        // does not own throws; the early return above also passes through here.
                        if (isAnotherInstanceRunning == false)
                        {
                            mutex.ReleaseMutex();
                        }
                    }

                    return (int)exitCode;
                }
            }
        }

        /// <summary>
        /// Runs while the mutex is held and returns the exit code for Main. In the worker role it
        /// shows the updater window; in a direct run it hands the update to a copied worker.
        /// </summary>
        static ExitCode _StartProgram()
        {
            // A direct run must be from a folder named "rallevel"; the worker skips this check because
            // it runs from application data.
            if (!DidReceiveStartCommand && !string.Equals(
                Path.GetFileName(Application.StartupPath), "rallevel", StringComparison.InvariantCultureIgnoreCase))
            {
                Helpers.ShowError("The RALLEVEL Auto Updater must be run from the RALLEVEL folder (that is, the containing folder must be named 'rallevel').\nThe program will now terminate.",
                    "Updater startup error");
                return ExitCode.ErrorInitializing;
            }

            // The worker runs from application data, so StartupPath cannot give it the RALLEVEL
            // folder.
            string rallevelPath = DidReceiveStartCommand
                                  ? knownRallevelPath
                                  : Application.StartupPath;

            Log.Trace("RALLEVEL folder: {0}", rallevelPath);
            // A failed validation ends the run; the error box is shown only when the launcher did
            // not start the program.
            if (!Rallevel.InitializeValidate(rallevelPath))
            {
                if (!IsInvokedByLauncher)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                    Helpers.ShowError("An error has occured while initializing the Auto Updater. The program will now terminate.\nIf the problem persists, please report the issue to the developer.",
                        "Initialization error");
                    if (Debugger.IsAttached) Debugger.Break();
                }

                return ExitCode.ErrorInitializing;
            }

            // Rallevel reports 0.0.0 when info.xml is missing, which marks a folder with no build
            // installed; this only changes the wording of the messages below.
            bool isDefaultVersion = Rallevel.Version.ToString(3) == "0.0.0";

            // Check privilages
            var privilages = new PrivilagesCheck();
            // A failed check names the phase it stopped in, and any other phase leaves the text as
            // "unknown cause".
            if (!privilages.Perform())
            {
                string reason = "unknown cause";
                switch (privilages.Phase)
                {
                    case PrivilagesCheckPhase.FileWrite:
                        reason = "failed to create or to write to file";
                        break;

                    case PrivilagesCheckPhase.FileMove:
                        reason = "failed to rename or move file";
                        break;

                    case PrivilagesCheckPhase.FileDelete:
                        reason = "failed to delete file";
                        break;
                }

                Helpers.ShowError("It appears that the program has insufficient privilages (" + reason + ") to perform its task properly.\nMake sure that you are running the program with administrator rights and that your anti-virus program doesn't consider it as a threat.\nIf you don't know what the problem could be, please contact the developers.\n\nThe program will now exit.",
                    "Privilages required");

                return ExitCode.ErrorInitializing;
            }

            // Operate on updates
            UpdateInfo update;
            try
            {
                // Any exception while checking is logged and ends the run with ErrorInitializing.
                update = Updater.CheckForUpdate();
            }
            catch (Exception ex)
            {
                Log.Error("Failed to check for updates, due to exception.");
                Log.LogException(ex);

                if (!IsInvokedByLauncher)
                {
                    MessageBox.Show("Could not check for updates. Please check your internet connection.\nThe program will now exit.\n\nError message: "
                                    + ex.Message,
                        "Failed to check for updates",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                return ExitCode.ErrorInitializing;
            }

            // An update with IsDefault set is treated as no update found.
            if (update.IsDefault)
            {
                if (!IsInvokedByLauncher)
                {
                    if (isDefaultVersion)
                        Helpers.ShowInfo("No full RALLEVEL builds were found to be downloaded. Check the RALLEVEL website (http://www.gamemod.example) for download links.",
                            "No available builds");
                    else
                        Helpers.ShowInfo("Your RALLEVEL installation is up-to-date: no relevant updates were found.", "RALLEVEL up-to-date");
                }

                return ExitCode.NoUpdateAvailable;
            }

            // The worker skips the question, since the user already agreed in the direct run, and
            // returns Success once the window's message loop ends.
            if (DidReceiveStartCommand)
            {
                Log.Note("Received update start command.");

                _RunMessageLoop(() => new UpdaterForm(update));

                return ExitCode.Success;
            }

            string caption;
            string message;
            if (isDefaultVersion)
            {
                caption = "RALLEVEL build available";
                message = "An RALLEVEL build " + update.VersionTo.ToString(3) + " is available.\nDo you want to start downloading now?";
            }
            else
            {
                caption = "Update available";
                message = "An update for " + Helpers.ToDescrStr(update.Target) + " to version " + update.VersionTo.ToString(3)
                          + " is available.\nDo you want to start downloading now?";
            }

            if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                == DialogResult.No)
            {
                Log.Note("User doesn't want the update. Exiting...");
                return ExitCode.UserDeclinedUpdate;
            }

            // If the user agrees for the launch right now)
            Log.Trace("Copying application files to the ApplicationData...");

            // Files go straight into the application data folder, and the copy started from there
            // is the worker.
            string dirName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var copyPaths = new string[CopyFileList.Length];

            int counter = 0;
            var wrktransFile = new PersistentFileTransaction(
                Helpers.CombinePaths(DocsFolder, "autoupdater.wrktrans.dat")
            );

            foreach (string srcPath in CopyFileList)
            {
                if (!File.Exists(srcPath))
                {
                    Log.Warn("Cannot copy file '{0}': file does not exist.", srcPath);
                    continue;
                }

                // The destination keeps the source's file name, and any existing copy is deleted
                // first. counter advances only for copied files, so skipped files leave unused
                // slots at the end of copyPaths.
                copyPaths[counter] = Helpers.CombinePaths(dirName, Path.GetFileName(srcPath));
                if (File.Exists(copyPaths[counter]))
                    File.Delete(copyPaths[counter]);

                wrktransFile.CopyFile(srcPath, copyPaths[counter], true);

                ++counter;
            }

            Log.Warn("The wrk tmpfile transaction HAS NOT BEEN SAVED!");
            Log.Trace("Copy completed.");

            var copyProcess = new Process();
            // Passes this process's ID so that the worker can end this process, and the RALLEVEL
            // folder that the worker works on.
            copyProcess.StartInfo.Arguments = (IsDebugMode ? "-d " : "") + StartUpdateCommandArg + " " + Process.GetCurrentProcess().Id + " \"" + Rallevel.Folder + "\"";
            // copyPaths[0] is the copied executable, because the executable is first in
            // CopyFileList.
            copyProcess.StartInfo.FileName = copyPaths[0];
            copyProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(copyProcess.StartInfo.FileName);
            copyProcess.Start();

            Log.Trace(
                "Invoked the copied child process with arguments '{0}'.",
                copyProcess.StartInfo.Arguments
            );

            Log.Trace("All done, waiting to be killed...");
            // Sleeps while still holding the mutex; the worker kills this process during this
            // time, and if it does not, the run ends with Success.
            Thread.Sleep(5000);
            Log.Trace("Exiting after sleep...");

            return ExitCode.Success;
        }
        /// <summary>
        /// Visual styles, text rendering and the exception mode must be set before any window is
        /// created, so they come before formProvider runs. CatchException sends UI-thread
        /// exceptions to Application_ThreadException.
        /// </summary>
        static void _RunMessageLoop(Func<Form> formProvider)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += Application_ThreadException;
            Application.ThreadExit += Application_ThreadExit;

            var form = formProvider();
            // Set before Run, so the object is in place once the message loop starts.
            GuiSyncObject = form;

            Application.Run(form);
        }
        /// <summary>
        /// On No, Environment.Exit ends the process, with the exception's hash code as the exit
        /// code. On Yes, Application.Restart starts a new instance and returns, so control goes
        /// back to the caller.
        /// </summary>
        static void _HandleGlobalException(Exception ex)
        {
            if (Debugger.IsAttached) Debugger.Break();
            Log.LogException(ex);
            ErrorReporter.ReportCrash(ex);

            var result = MessageBox.Show(
                "An unexpected runtime error occured while running the updater. The program will now terminate to prevent data corruption.\n"
                + "The issue has been automatically reported to the developer. Sorry for the inconvenience.\n\n"
                + "Do you want to restart the updater?",
                "Runtime error",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Error
            );

            if (result == DialogResult.Yes)
            {
                Log.Trace("Restarting the program (user request upon error)...");
                Application.Restart();
            }
            else
            {
                Environment.Exit(ex.GetHashCode());
            }
        }
        #endregion

        #region Threading
        /// <summary>
        /// Releases the log and detaches both handlers when the UI thread ends, so they do not stay
        /// attached after its message loop.
        /// </summary>
        static void Application_ThreadExit(object sender, EventArgs e)
        {
            Log.Release();

            Application.ThreadExit -= Application_ThreadExit;
            Application.ThreadException -= Application_ThreadException;
        }
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            _HandleGlobalException(e.Exception);
        }
        #endregion
    }
}
