using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Ixvizo;
using Ixvizo.Threading;
using System.Security.Cryptography;
using EvtArgs = Ixvizo.ValueEventArgs<RALLEVEL.Launcher.Repair.CorruptedFileInfo>;

namespace RALLEVEL.Launcher.Repair
{
    /// <summary>
    /// Verifies the build to detect missing or corrupted files.
    /// </summary>
    public sealed class BuildVerifier : AsyncOperation
    {
        public const string FileHashListUri = @"http://updates.gamemod.example/filehashlist.xml";
        private const int ExtraFilesSearchProgressMargin = 5;
        /// <summary>
        /// A list with files to ignore.
        /// </summary>
        private static readonly string[] _IgnoreList = {
            "uninstall.exe",
            "RALLEVEL.Launcher.exe",
            "Ixvizo.dll"            
        };
        private readonly ManualResetEvent pauseWaitEvent = new ManualResetEvent(true);
        private readonly string rallevelPath;
        private readonly string rallevelVersion;
        
        /// <summary>
        /// Initializes a new build verifier using installed arguments.
        /// </summary>
        /// <returns>A build verifier.</returns>
        public static BuildVerifier Initialize()
        {
            return new BuildVerifier(Launcher.RallevelRootFolder, Launcher.RallevelVersion);
        }

        /// <summary>
        /// Gets a collection of corrupted files.
        /// </summary>
        public CorruptedFileInfo[] CorruptedFileList { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the build has passed.
        /// </summary>
        public bool DidPass { get; private set; }

        /// <summary>
        /// Raised when a corrupted file is found.
        /// </summary>
        public event EventHandler<EvtArgs> CorruptedFileFound;

        /// <summary>
        /// Raised when a file access error occurs.
        /// </summary>
        public event EventHandler<FileAccessErrorEventArgs> FileAccessError;

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildVerifier"/> class.
        /// </summary>
        /// <param name="rallevelPath">The path to the base RALLEVEL folder.</param>
        /// <param name="rallevelVersion">The RALLEVEL version to check against.</param>
        public BuildVerifier(string rallevelPath, string rallevelVersion)
            : base(null, AsyncOperationOptions.PreserveOperationState)
        {
            this.rallevelPath = rallevelPath;
            this.rallevelVersion = rallevelVersion;            
        }

        /// <summary>
        /// Raises the <see cref="CorruptedFileFound"/> event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void _RaiseCorruptedFileFound(EvtArgs args)
        {
            var handler = CorruptedFileFound;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        
        /// <summary>
        /// Gets the verified file hash list from an online XML file parsed into a dictionary.
        /// The dictionary keys contain the file path and the values contain the MD5 hash.
        /// </summary>
        /// <returns>A dictionary containing the verified file hashes to check against.</returns>
        private Dictionary<string, string> _GetVerifiedFileHashList()
        {
            try
            {
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = true };
                XDocument doc;
                using (var reader = XmlReader.Create(FileHashListUri, settings))
                {
                    doc = XDocument.Load(reader);
                }
                var rootNode = doc.Root;

                // compare RALLEVEL versions before continuing
                var versionAttribute = rootNode.Attribute("ProgramVersion") ?? rootNode.Attribute("ProgamVersion");
                var rallevelHashListVersion = versionAttribute.Value;
                if (rallevelHashListVersion != rallevelVersion)
                {
                    if (rallevelVersion == "N/A")
                    {
                        Log.Warn("Current RALLEVEL version is '{0}', but will let the repair progress pass.", rallevelVersion);
                    }
                    else
                    {
                        throw new LauncherException(
                            "RALLEVEL version mismatch: it appears that the RALLEVEL build is outdated. " +
                            "Please update to version " + rallevelHashListVersion + " before performing this check.");
                    }
                    
                }

                return rootNode.Elements("File").ToDictionary(fileNode => fileNode.Attribute("Name").Value,
                    fileNode => fileNode.Attribute("Hash").Value);
                    
            }
            catch (Exception ex)
            {
                if (
                    ex is LauncherException ||
                    ex is StackOverflowException ||
                    ex is OutOfMemoryException)
                {
                    throw;
                }
                throw new LauncherException(@"Failed to retrieve the file containing the correct hashes from URI '" + FileHashListUri + @"'.", ex);
            }            
        }

        /// <summary>
        /// Gather a list of extra files that are not known to the launcher.
        /// </summary>
        /// <param name="knownFiles">An enumerable object with known file names (or relative paths).</param>
        /// <returns>An enumerable object with the file paths to be deleted.</returns>
        private IEnumerable<string> _GatherExtraFilesToDelete(IEnumerable<string> knownFiles)
        {
            IEnumerable<string> filesToDelete = Directory.GetFiles(Launcher.RallevelRootFolder);
            var gameFolderPath = Helpers.CombinePaths(Launcher.RallevelRootFolder, "Game");
            if (Directory.Exists(gameFolderPath))
            {
                filesToDelete = filesToDelete.Concat(Directory.GetFiles(gameFolderPath, "*", SearchOption.AllDirectories));
            }

            // The found files take the separators of Helpers.CombinePaths, as the known ones do.
            return (from file in filesToDelete.Select(f => Helpers.CombinePaths(f))
                    where !file.StartsWith(Helpers.CombinePaths(gameFolderPath, "Levels") + @"\")
                    where !file.EndsWith(".downloadtemp.tmp")
                    where !_IgnoreList.Contains(RepairHelpers.GetRelativePath(file))
                    select file).Except(from knownFile in knownFiles
                                        select Helpers.CombinePaths(Launcher.RallevelRootFolder, knownFile));
        }
        
        /// <summary>
        /// Waits while this operation is paused.
        /// </summary>
        protected void WaitIfPaused()
        {
            pauseWaitEvent.WaitOne();
        }

        /// <summary>
        /// Trys to open the specified file stream in read-only mode.
        /// If an error occurs, the <see cref="FileAccessError"/> event is raised. 
        /// </summary>
        /// <param name="filePath">The full path to the file to open.</param>
        /// <returns>A file stream pointing to the target file. Can be null.</returns>
        private FileStream _TryOpenFile(string filePath)
        {
            try
            {
                return new FileStream(filePath, FileMode.Open, FileAccess.Read);
            }
            catch (IOException ex)
            {
                Log.Error("File access error opening '{0}', exception below.", filePath);
                Log.LogException(ex);
                Pause();
                var errorArgs = new FileAccessErrorEventArgs(filePath);
                FileAccessError.RaiseEvent(this, errorArgs);
                switch (errorArgs.WaitFeedback())
                {
                    case FileAccessErrorAction.Abort:
                        throw new AsyncOperationCancelException();
                    case FileAccessErrorAction.Ignore:
                        Resume();
                        break;
                    case FileAccessErrorAction.Retry:
                        Resume();
                        return _TryOpenFile(filePath);                        
                }
            }
            return null;
        }

        /// <summary>
        /// Begins the verification process. This includes a known listing based on website-held XML
        /// and a check on the local folder to remove extraneous files from the build.
        /// </summary>
        protected override void RunOperation(AsyncOperationState operationState, object userState)
        {
            Log.Trace("Beginning build verification...");
            var corruptedFileList = new List<CorruptedFileInfo>();
            var verifiedFileHashList = _GetVerifiedFileHashList();
            using (var md5 = new MD5CryptoServiceProvider())
            {
                operationState.SetProgress(0, verifiedFileHashList.Count + ExtraFilesSearchProgressMargin);
                
                // check against our current known file hash list (verifiedFileHashList)
                foreach (var entry in verifiedFileHashList)
                {
                    // wait until this operation is resumed (if paused)
                    WaitIfPaused();

                    // check if operation has been cancelled
                    operationState.ThrowIfCancelled();

                    if (_IgnoreList.Contains(entry.Key))
                    {
                        operationState.ReportProgress(1);
                        continue;
                    }

                    var filePath = Helpers.CombinePaths(rallevelPath, entry.Key);
                    var action = CorruptedFileAction.None;
                    operationState.ReportProgress(0, filePath);
                 
                    if (!File.Exists(filePath))
                    {
                        Log.Note("Verifier: critical file missing - '{0}'.", filePath);
                        action = CorruptedFileAction.Install;
                    }
                    else
                    {
                        // file exists - check if the file is corrupted
                        
                        using (var fs = _TryOpenFile(filePath))
                        {
                            if (fs != null)
                            {
                                var localHash = BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
                                if (!string.Equals(localHash, entry.Value, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    Log.Note("Verifier: file hash mismatch: '{0}' (stored) != '{1}' (local) - '{2}'", entry.Value, localHash, filePath);
                                    action = CorruptedFileAction.Reinstall;
                                }
                            }
                        }
                    }
                    
                    operationState.ReportProgress(1);                                
                    if (action != CorruptedFileAction.None)
                    {                        
                        var cfi = new CorruptedFileInfo(filePath, action);
                        corruptedFileList.Add(cfi);
                        _RaiseCorruptedFileFound(new EvtArgs(cfi));
                        
                    }                    
                }
            }

            // check if there's anything to delete from our 'unaccounted for files' list
            Log.Trace("Gathering extra files to delete...");
            foreach (var file in _GatherExtraFilesToDelete(verifiedFileHashList.Keys))
            {
                // wait until this operation is resumed (if paused)
                WaitIfPaused();

                // check if operation has been cancelled
               operationState.ThrowIfCancelled();

                var cfi = new CorruptedFileInfo(file, CorruptedFileAction.Delete);
                corruptedFileList.Add(cfi);
                _RaiseCorruptedFileFound(new EvtArgs(cfi));
            }
            operationState.ReportProgress(ExtraFilesSearchProgressMargin);

            CorruptedFileList = corruptedFileList.ToArray();
            DidPass = !CorruptedFileList.Any();

            Log.Info("Verification has completed successfully.");
            // operation has finished successfully at this point
        }

        /// <summary>
        /// Pauses the verification process.
        /// </summary>
        public override void Pause()
        {
            pauseWaitEvent.Reset();
        }

        /// <summary>
        /// Resumes the verification process.
        /// </summary>
        public override void Resume()
        {
            pauseWaitEvent.Set();
        }
    }
}
