/*
 * Holds the RALLEVEL installation's paths and version as static state that the rest of the updater
 * reads. InitializeValidate checks that the folder exists and sits directly in a folder named
 * Mods, then calls _Initialize. _Initialize derives the launcher, Updates, Mods and game root
 * paths, checks for the Crysis Wars dedicated server and reads the version from info.xml. Failures
 * are logged and returned as false, except fatal runtime exceptions, which are rethrown.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Ixvizo;

namespace RALLEVEL.AutoUpdater
{
    public static class Rallevel
    {
        #region Constants
        public const string UpdatesFolderName = "Updates";
        #endregion

        #region Public members
        public static string ModsFolder { get; private set; }
        public static string CrysisRoot { get; private set; }
        public static string Folder { get; private set; }
        public static Version Version { get; private set; }
        public static string UpdatesFolder { get; private set; }
        public static string LauncherPath { get; private set; }
        public static bool IsCrysisWarsHosted { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Sets every property from the folder; e.g. for C:\Games\Crysis\Mods\RALLEVEL, ModsFolder
        /// is C:\Games\Crysis\Mods and CrysisRoot is C:\Games\Crysis.
        /// </summary>
        static void _Initialize(string rallevelFolder)
        {
            Folder = rallevelFolder;
            LauncherPath = Helpers.CombinePaths(Folder, "RALLEVEL.Launcher.exe");
            UpdatesFolder = Helpers.CombinePaths(Folder, UpdatesFolderName);
            // The parent of the RALLEVEL folder is the Mods folder, and its parent is taken as the
            // game root, so these two lines depend on that nesting.
            ModsFolder = Path.GetDirectoryName(rallevelFolder);
            CrysisRoot = Path.GetDirectoryName(ModsFolder);
            IsCrysisWarsHosted = File.Exists(Helpers.CombinePaths(CrysisRoot, "Bin32", "CrysisWarsDedicatedServer.exe"));
            
            string versionPath = Helpers.CombinePaths(Folder, "info.xml");
            if (File.Exists(versionPath))
            {
                try
                {
                    // When the root element has no Version attribute, Attribute returns null and
                    // .Value throws, which is wrapped below like any other parse error.
                    Version = Helpers.ParseVersion(XDocument.Load(versionPath).Root.Attribute("Version").Value);
                }
                catch (Exception ex)
                {
                    // An UpdaterException is rethrown as it is rather than wrapped again.
                    if (ex is UpdaterException || ex is System.Threading.ThreadAbortException
                        || ex is StackOverflowException || ex is OutOfMemoryException)
                        throw;

                    throw new UpdaterException("The RALLEVEL info file on path '{0}' is corrupt.", ex, versionPath);
                }
            }
            else
            {
                Log.Warn("The info.xml file could not be found on path '{0}', version resolved as 0.0.0.", versionPath);
                // A missing info.xml yields 0.0.0, which Program takes as a folder with no build
                // installed.
                Version = new Version(0, 0, 0);
            }

            Log.Note("RALLEVEL version: {0}", Version.ToString(3));
        }

        /// <summary>
        /// A null folder throws; every other failure returns false, so callers only need to check
        /// the result.
        /// </summary>
        public static bool InitializeValidate(string rallevelFolder)
        {
            if (rallevelFolder == null)
                throw new ArgumentNullException("rallevelFolder");

            Log.Trace("Validating RALLEVEL folder '{0}'...", rallevelFolder);

            if (!Directory.Exists(rallevelFolder))
            {
                Log.Error("The RALLEVEL folder cannot be found on path '{0}'.", rallevelFolder);
                return false;
            }

            // Resolved Mods folder
            if (!String.Equals(Path.GetFileName(Path.GetDirectoryName(rallevelFolder)),
                "mods", StringComparison.InvariantCultureIgnoreCase))
            {
                // Reached when the parent folder is not named mods, in any letter case; e.g.
                // …\Games\RALLEVEL fails and …\MODS\RALLEVEL passes.
                Log.Error("The RALLEVEL folder must be in the Mods directory.");
                return false;
            }

            try
            {
                _Initialize(rallevelFolder);
            }
            catch (Exception ex)
            {
                // Any other exception, including UpdaterException for a corrupt info.xml, is
                // logged and turned into false.
                if (ex is System.Threading.ThreadAbortException
                    || ex is StackOverflowException 
                    || ex is OutOfMemoryException)
                    throw;

                Log.Error("Error determining RALLEVEL-related values.");
                Log.LogException(ex);
                return false;
            }

            Log.Note("Validation passed, RALLEVEL-related values' initialization completed.");
            return true;
        }
        #endregion
    }
}
