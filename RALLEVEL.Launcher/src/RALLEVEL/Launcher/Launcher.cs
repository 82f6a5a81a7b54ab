/*
 * Finds the game installation two levels above the working directory, detects once on first use
 * what is installed, and starts the game, its dedicated server and helper tools as separate
 * processes. The static constructor fills the detection properties, and Initialize turns a
 * misplaced launcher into LauncherOutOfPlaceException, so it should run before other members are
 * relied on. Every start goes through _StartProcess, which runs the program from its own folder.
 * The launch helpers catch, log and show their errors. Profile backup and restore wrap failures in
 * LauncherException, and InvokeAutoUpdater lets its errors reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Ixvizo;
using Process = System.Diagnostics.Process;

namespace RALLEVEL.Launcher
{
    #region Classes

    public static class Launcher
    {
        #region Public static variables

        /// <summary>
        /// Resolved against the process working directory at type load, so this assumes the
        /// launcher is started from its own folder two levels below the game root, such as
        /// Mods\RALLEVEL.
        /// </summary>
        public static readonly string CrysisBasePath = Path.GetFullPath(Helpers.CombinePaths("..", ".."));
        /// <summary>
        /// X86Exe must exist for the launcher to count as in place, while X64Exe only decides
        /// Is64BitSupported.
        /// </summary>
        private static readonly string X86Exe = Helpers.CombinePaths(CrysisBasePath, "Bin32", "Crysis.exe");
        private static readonly string X64Exe = Helpers.CombinePaths(CrysisBasePath, "Bin64", "Crysis.exe");
        /// <summary>
        /// Assigned only in the static constructor, choosing between the two My Games profile
        /// folders by IsCrysisWars. It stays null when the launcher is out of place.
        /// </summary>
        public static readonly string ProfilesFolder;
        public static string RallevelRootFolder { get; private set; }
        /// <summary>
        /// Backup lives beside the launcher in Program.Folder. Its presence drives
        /// DoesProfilesBackupExist, and its write time seeds LastProfilesBackupDate.
        /// </summary>
        private static readonly string ProfilesBackupDir = Helpers.CombinePaths(Program.Folder, "ProfilesBackup");
        /// <summary>
        /// These paths are resolved against the working directory at type load, like
        /// CrysisBasePath, so later working-directory changes do not move them.
        /// </summary>
        private static readonly string ActionmapperPath = Path.GetFullPath(Helpers.CombinePaths("Actionmapper", "dist", "Actionmapper.exe"));
        private static readonly string JoystickPath = Path.GetFullPath("Joystick.exe");
        private static readonly string AutoUpdaterPath = Path.GetFullPath("RALLEVEL.AutoUpdater.exe");

        public static bool IsLauncherInPlace { get; private set; }

        public static bool IsRallevelLaunchable { get; private set; }

        public static bool Is64BitSupported { get; private set; }

        /// <summary>
        /// Checked on every read, so a tool added while the launcher runs is found.
        /// StartActionmapper returns silently while this is false.
        /// </summary>
        public static bool IsActionmapperAvailable
        {
            get
            {
                return !string.IsNullOrEmpty(ActionmapperPath) && File.Exists(ActionmapperPath);
            }
        }

        /// <summary>
        /// Null until a backup folder is found at startup or BackupProfiles succeeds. After a
        /// backup it holds the local clock time rather than the folder's write time.
        /// </summary>
        public static DateTime? LastProfilesBackupDate { get; private set; }

        public static bool DoesProfilesBackupExist { get { return Directory.Exists(ProfilesBackupDir); } }

        public static string CrysisVersion { get; private set; }

        public static string RallevelVersion { get; private set; }

        public static bool IsCrysisWars { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once on first use of the class. If the executable and bin32\rallevel.dll are not both
        /// found it returns early, leaving the version strings, ProfilesFolder and RallevelRootFolder
        /// unset.
        /// </summary>
        static Launcher()
        {
            // Relative path, so this is checked against the working directory and not against
            // StartupPath. It is made full first: Mono maps the backslashes of full paths only.
            IsLauncherInPlace = File.Exists(X86Exe) && File.Exists(Path.GetFullPath("bin32\\rallevel.dll"));

            if (!IsLauncherInPlace)
            {
                Log.Warn("Launcher initialization aborted: launcher is not recognised to be in its desired location.");
                return;
            }

            // The root comes from StartupPath, whereas the in-place check used the working
            // directory, so the two agree only when the launcher is started from its own folder.
            RallevelRootFolder = Application.StartupPath;
            // The mod argument is always "-mod RALLEVEL", so launching is only reported as possible
            // when the startup folder is named rallevel, in any letter case.
            IsRallevelLaunchable = string.Equals(Path.GetFileName(RallevelRootFolder), "rallevel", StringComparison.InvariantCultureIgnoreCase);
            // Presence of the Wars dedicated server in Bin32 selects the Wars profile folder, the
            // Wars server executable and the " WARS" suffix on CrysisVersion.
            IsCrysisWars = File.Exists(Helpers.CombinePaths(CrysisBasePath, "Bin32", "CrysisWarsDedicatedServer.exe"));
            Is64BitSupported = File.Exists(X64Exe);
            ProfilesFolder = Helpers.CombinePaths(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Games", "Crysis", "Profiles");

            if (IsCrysisWars)
                ProfilesFolder = Helpers.CombinePaths(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Games", "Crysis Wars", "Profiles");

            LastProfilesBackupDate = null;

            if (Directory.Exists(ProfilesBackupDir))
                LastProfilesBackupDate = Directory.GetLastWriteTime(ProfilesBackupDir);

            CrysisVersion = "N/A";
            string supportDir = Helpers.CombinePaths(CrysisBasePath, "Support");

            if (Directory.Exists(supportDir))
            {
                // The tests below run in order and the first match wins, so "Patch 2.1" must be
                // tested before "Patch 2", which it also matches. For example, files "Patch 2.1
                // notes.txt" and "Patch 1.txt" give 1.2.1. A Support folder with no match gives
                // 1.0.0, and with no Support folder the version stays N/A (or "N/A WARS").
                string[] supportFiles = Directory.GetFiles(supportDir, "*.txt").Select(Path.GetFileNameWithoutExtension).ToArray();

                if (supportFiles.Any(f => f.StartsWith("Patch 2.1")))
                    CrysisVersion = "1.2.1";

                else if (supportFiles.Any(f => f.StartsWith("Patch 2")))
                    CrysisVersion = "1.2.0";

                else if (supportFiles.Any(f => f.StartsWith("Patch 1")))
                    CrysisVersion = "1.1.0";

                else if (supportFiles.Any(f => f.StartsWith("Readme_patch1.5.")))
                    CrysisVersion = "1.5.0";

                else
                    CrysisVersion = "1.0.0";
            }

            if (IsCrysisWars) CrysisVersion += " WARS";

            Log.Note("Crysis version: {0}", CrysisVersion);
            // RALLEVEL version detection by info.xml
            RallevelVersion = "N/A";
            // Only a Version attribute on the root element is used. Any read or parse error is
            // logged and leaves "N/A".
            string infoXml = Helpers.CombinePaths(RallevelRootFolder, "info.xml");

            if (File.Exists(infoXml))
            {
                try
                {
                    XDocument doc = XDocument.Parse(File.ReadAllText(infoXml));

                    if (doc.Root != null)
                    {
                        XAttribute version = doc.Root.Attribute("Version");

                        if (version != null)
                            RallevelVersion = version.Value;
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Error parsing the info.xml file at '{0}', exception below.", infoXml);
                    Log.LogException(e);
                }
            }

            Log.Note("RALLEVEL version: {0}", RallevelVersion);
        }

        #endregion

        #region Core: Public static methods

        /// <summary>
        /// Reading IsLauncherInPlace runs the static constructor if it has not yet run, so
        /// detection happens here at the latest.
        /// </summary>
        public static void Initialize()
        {
            if (!IsLauncherInPlace)
                throw new LauncherOutOfPlaceException();
        }

        /// <summary>
        /// Bin64 is used only when the caller allows it and X64Exe exists, otherwise Bin32. For
        /// example, canUseX64 and forceDx9 both true on a system with Bin64 give X64Exe with "-mod
        /// RALLEVEL -dx9". Start failures are caught, logged and shown in a dialog, not thrown.
        /// </summary>
        public static void LaunchRallevel(bool canUseX64, bool forceDx9)
        {
            string exePath, args;

            exePath = X86Exe;

            if (canUseX64 && Is64BitSupported)
                exePath = X64Exe;

            args = "-mod RALLEVEL";

            if (forceDx9)
                args += " -dx9";

            try
            {
                Log.Trace("Launching RALLEVEL on path '{0}' with args '{1}'.", exePath, args);
                // Disposing releases only the Process object; the started game keeps running.
                _StartProcess(exePath, args).Dispose();

                Log.Note("RALLEVEL started successfully.");
            }
            catch (Exception e)
            {
                Log.Warn("Error starting RALLEVEL, exception below.");
                Log.LogException(e);
                Helpers.ShowError("An error has occured while starting RALLEVEL: {0}", "Launch error", e.Message);
            }
        }

        /// <summary>
        /// The working directory is set to the executable's folder so the program resolves its
        /// relative files from there. Exceptions from Start reach the caller, and the caller owns
        /// and must dispose the returned Process.
        /// </summary>
        private static Process _StartProcess(string exePath, string args)
        {
            var p = new Process();
            p.StartInfo.FileName = exePath;
            p.StartInfo.WorkingDirectory = Path.GetDirectoryName(exePath);
            p.StartInfo.Arguments = args;
            p.Start();

            return p;
        }

        private static Process _StartProcess(string exePath)
        {
            return _StartProcess(exePath, "");
        }

        /// <summary>
        /// Fatal runtime exceptions and LauncherException pass through unchanged, and anything else
        /// is wrapped in a LauncherException carrying its message. LastProfilesBackupDate changes
        /// only after the copy returns.
        /// </summary>
        public static void BackupProfiles()
        {
            Log.Trace("Creating Profiles backup from '{0}' to '{1}...", ProfilesFolder, ProfilesBackupDir);

            try
            {
                Helpers.CopyDirectory(ProfilesFolder, ProfilesBackupDir, true);
            }
            catch (Exception e)
            {
                if (e is LauncherException || e is StackOverflowException || e is OutOfMemoryException || e is ThreadAbortException) throw;
                throw new LauncherException("Unable to create a backup of your Profiles folder, error: " + e.Message, e);
            }

            LastProfilesBackupDate = DateTime.Now;
            Log.Note("The backup process has been completed.");
        }

        /// <summary>
        /// Both folders must exist before anything is copied, otherwise LauncherException is thrown
        /// and the profile folder is untouched. The copy runs in the opposite direction to
        /// BackupProfiles.
        /// </summary>
        public static void RestoreProfiles()
        {
            Log.Trace("Restoring Profiles backup from '{0}' to '{1}'...", ProfilesBackupDir, ProfilesFolder);
            if (!DoesProfilesBackupExist)
                throw new LauncherException("The backup folder does not exist.");

            if (!Directory.Exists(ProfilesFolder))
                throw new LauncherException("The profiles directory does not exist!");

            Log.Trace("Copying backup files...");

            try
            {
                Helpers.CopyDirectory(ProfilesBackupDir, ProfilesFolder, true);
            }
            catch (Exception e)
            {
                if (e is LauncherException || e is StackOverflowException || e is OutOfMemoryException || e is ThreadAbortException) throw;
                throw new LauncherException("Unable to restore the backup of your Profiles folder, error: " + e.Message, e);
            }

            Log.Note("The restoration process has been completed.");
        }

        public static void LaunchServer(bool use64Bit, string configFilePath)
        {
            Log.Trace("Launching dedicated server... use 64 bit: {0}, configuration file: '{1}'.", use64Bit, configFilePath);

            // The same server file name is used for Bin32 and Bin64. The 64-bit choice checks
            // Is64BitSupported, which tests the game executable, not the server one.
            string serverExe = IsCrysisWars ? "CrysisWarsDedicatedServer.exe" : "CrysisDedicatedServer.exe";
            string serverPath = Helpers.CombinePaths(CrysisBasePath, "Bin32", serverExe);

            if (use64Bit && Is64BitSupported)
                serverPath = Helpers.CombinePaths(CrysisBasePath, "Bin64", serverExe);

            // The config is split into a root directory and a file name. For example,
            // C:\cfg\srv.cfg gives -root "C:\cfg" -mod RALLEVEL +exec "srv.cfg".
            string args = string.Format("-root \"{0}\" -mod RALLEVEL +exec \"{1}\"",
                Path.GetDirectoryName(configFilePath), Path.GetFileName(configFilePath));

            Log.Note("Launching executable at '{0}' with arguments '{1}'...", serverPath, args);

            try
            {
                _StartProcess(serverPath, args).Dispose();
                Log.Note("Dedicated server launched successfully.");
            }
            catch (Exception e)
            {
                Log.LogException(e);
                Helpers.ShowError("Error launching dedicated server: {0}", "Launcher error", e.Message);
            }
        }

        public static void StartActionmapper()
        {
            if (!IsActionmapperAvailable) return;

            try
            {
                Log.Trace("Starting actionmapper on path '{0}'...", ActionmapperPath);
                _StartProcess(ActionmapperPath).Dispose();
                Log.Note("Actionmapper started successfully.");
            }
            catch (Exception e)
            {
                Log.LogException(e);
                Helpers.ShowError("Error starting Actionmapper: {0}", "Launcher error", e.Message);
            }
        }

        /// <summary>
        /// Unlike StartActionmapper there is no existence check, so a missing file shows up as the
        /// caught start error in the dialog.
        /// </summary>
        public static void StartJoystick()
        {
            try
            {
                Log.Trace("Starting joystick tester on path '{0}'...", JoystickPath);
                _StartProcess(JoystickPath).Dispose();
                Log.Note("Joystick tester started successfully.");
            }
            catch (Exception e)
            {
                Log.LogException(e);
                Helpers.ShowError("Error starting joystick tester: {0}", "Launcher error", e.Message);
            }
        }

        /// <summary>
        /// Settings.Load must have run first, because Settings.Instance is read here. Nothing
        /// starts when update checks are disabled or the updater file is missing. With a callback,
        /// the Process is kept until the updater exits and is then disposed by the handler; without
        /// one, it is disposed at once.
        /// </summary>
        public static void AutoInvokeAutoUpdater(Action<int> onExitCallback)
        {
            if (!Settings.Instance.AutoCheckForUpdates)
            {
                Log.Note("Skipped check for updates: disabled by user settings.");
                return;
            }

            Log.Trace("Auto-invoking the auto updater...");

            if (!File.Exists(AutoUpdaterPath))
            {
                Log.Error("The Auto Updater cannot be found on path '" + AutoUpdaterPath + "'.");
                return;
            }

            Process p = _StartProcess(AutoUpdaterPath, (Program.IsDebugMode ? "-d " : "") + "--launcherinvoke");

            if (onExitCallback != null)
            {
                // ReSharper disable once ConvertToLocalFunction
                EventHandler onExitHandler = null;
                // The handler unsubscribes itself so it runs once, and it reads ExitCode before
                // Dispose, because the exit code cannot be read from a disposed Process.
                onExitHandler = (s, e) =>
                {
                    p.Exited -= onExitHandler;
                    onExitCallback(p.ExitCode);
                    p.Dispose();
                };
                p.Exited += onExitHandler;

                // Exited is raised only when EnableRaisingEvents is true, and also for an updater
                // that has already exited, so the handler is attached first. It runs on a
                // thread-pool thread, not the UI thread.
                p.EnableRaisingEvents = true;
            }
            else
                p.Dispose();

            Log.Trace("Auto updater invoked.");
        }

        /// <summary>
        /// Unlike AutoInvokeAutoUpdater, this ignores AutoCheckForUpdates, omits
        /// "--launcherinvoke", and throws instead of logging when the updater is missing.
        /// </summary>
        public static void InvokeAutoUpdater()
        {
            Log.Trace("Invoking the auto updater...");

            if (!File.Exists(AutoUpdaterPath))
            {
                throw new LauncherException("The Auto Updater cannot be found on path '" + AutoUpdaterPath + "'.");
            }

            _StartProcess(AutoUpdaterPath, Program.IsDebugMode ? "-d" : "").Dispose();
            Log.Trace("Auto updater invoked successfully.");
        }

        #endregion
    }
}
#endregion
