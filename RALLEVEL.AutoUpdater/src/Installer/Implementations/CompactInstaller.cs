using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using Ixvizo;
using Ionic.Zip;
using RALLEVEL.AutoUpdater.Common;

namespace RALLEVEL.AutoUpdater.Installer.Implementations
{
	/// <summary>An installer implementation that installs the update from the ZIP archive located in the
	/// update's download folder.</summary>
	public sealed class CompactInstaller : InstallerBase
	{
		#region Local constants, files

		/// <summary>The file extensions of files that are to be ignored while installing.</summary>
		public const string ExcludeFileNamesContaining = ".updinf.";

		/// <summary>The suffix used on the extracted original files so they can be restored when cancelling the update.</summary>
		public const string BackupFileExtension = "updbak";

		/// <summary>The expected file extension of the update's archive.</summary>
		public const string ArchiveFileExtension = "zip";

		#endregion

		#region Local variables

		private Thread workingThread;
		private UpdateControl controlFile;

		private string currentFileName;
		private int allFileCount, doneFileCount;
		private ulong totalSizeToExtract;
		private ulong totalExtractedSize, currentEntryExtractedSize;
		private ZipFile archive;

		private Action onCancelledCallback;

		/// <summary>The private list of full path file names of updated (that exist already on the disk) files.</summary>
		private readonly List<string> updatedFiles = new List<string>();

		/// <summary>The private list of added only file names that should be removed in case of an update cancel.</summary>
		private readonly List<string> addedOnlyFiles = new List<string>();

		/// <summary>The private list of added only new directory paths that should be removed in case of an update cancel.</summary>
		private readonly List<string> addedOnlyDirs = new List<string>();

		#endregion

		#region Constructor

		/// <summary>Initializes a new instance of the <see cref="CompactInstaller"/> class.</summary>
		/// <param name="update">Information of the update.</param>
		public CompactInstaller(UpdateInfo update) : base(update) { }

		#endregion

		#region Properties

		/// <summary>The installer is working while it extracts; only then can it be cancelled.</summary>
		public override bool IsWorking
		{
			get { return Status == InstallerStatus.Installing; }
		}

		#endregion

		#region Abstract method implementations

		public override void Start()
		{
			// If this is an installer that has been started before, clear internal data so stale data won't harm us.
			updatedFiles.Clear();
			addedOnlyFiles.Clear();
			addedOnlyDirs.Clear();

			// Find out the ZIP archive in the update's folder.
			// Only the first *.zip at the top level of the download folder is used; FirstOrDefault
			// gives null when there is none, and File.Exists(null) returns false, so the exception
			// below is thrown.
			string archivePath = Directory.GetFiles(Update.DownloadPath, "*.zip", SearchOption.TopDirectoryOnly).FirstOrDefault();
			if (!File.Exists(archivePath))
				throw new UpdaterException("The downloaded update is invalid or corrupt: no archive file could be located with extension 'zip'.");

			// The archive file may be locked for relatively long while other programs scan it on file change.
			archive = Helpers.TryInvoke<ZipFile>(() => ZipFile.Read(archivePath), 3);

			// Installation runs on its own thread; Start returns as soon as the archive has been
			// opened.
			workingThread = new Thread(_DoInstall);
			workingThread.Name = "RALLEVEL.AutoUpdater.UpdateInstall";
			workingThread.Start();
			Log.Trace("Installation thread started successfully.");
		}

        /// <summary>Worker method that handles all the installation.</summary>
		private void _DoInstall()
		{
			// Filter the list to only files, as with some settings, the archive may contain folders as well.
			var archiveFiles = from e in archive where !e.IsDirectory select e;

			// Progress will show progress as a percentage of total installation size, so we need that as well.
			archive.ExtractProgress += archive_ExtractProgress;
			// Totals are summed before any extraction so Progress has a fixed denominator; two
			// entries of 300 and 700 bytes give 1000, and 300 extracted bytes show as 30%.
			foreach (var entry in archiveFiles)
			{
				totalSizeToExtract += (ulong)entry.UncompressedSize;
				allFileCount++;
			}

			// When installing, extraction phase can always be cancelled, as the game will not yet load updated binaries.
			CanCancel = true;
			// The entry list is a deferred LINQ query, so the loop below enumerates the archive
			// again.
			ChangeStatus(InstallerStatus.Installing);

			// Load the control file and execute pre-installation actions, if any.
			controlFile = UpdateControl.Initialize(this);
			if (controlFile != null)
				controlFile.OnBeforeInstall();

			// Go through all the files in the ZIP, backing up the existing ones, remembering the new ones and extracting them.
			// A null entry follows the last one, so a cancel during the last extraction is seen too.
			foreach (var entry in archiveFiles.Concat(new ZipEntry[] { null }))
			{
				// Cancelling must notify the thread and not jump right to cancel, as this method
				// must be able to handle the cancellation itself in case it was started while installing.
				if (Status == InstallerStatus.Cancelling)
				{
					// Cancel only changes the status; rollback happens here on the worker thread,
					// between entries, never in the middle of an extraction.
					Log.Note("Cancelling notification received and acknowladged.");

					try
					{
						// Rollback errors are reported, but the status still ends as Cancelled and
						// the callback still runs.
						RevertChanges();
					}
					catch (UpdaterException e)
					{
						RaiseError(e.Message, e.InnerException ?? e);
					}

					// We make sure callback is to be informed about finished operation only when we have really finished and reverted stuff.
					if (onCancelledCallback != null)
					{
						// The callback is cleared after use so it cannot be invoked twice.
						onCancelledCallback();
						onCancelledCallback = null;
					}

					ChangeStatus(InstallerStatus.Cancelled);
					return;
				}
				if (entry == null)
					break;

				// Skipped entries still count as done and add their size, so progress reaches 100%
				// even though they are never written.
				if (entry.FileName.Contains(ExcludeFileNamesContaining))
				{
					Log.Note("Ignored file '{0}'.", entry.FileName);
					doneFileCount++;
					totalExtractedSize += (ulong)entry.UncompressedSize;
					Progress = (totalExtractedSize / (double)totalSizeToExtract) * 100;
					RaiseProgressChanged(allFileCount, doneFileCount);
					continue;
				}
				// Set before Extract so the BeforeExtractEntry progress event can report this
				// entry's name.
				currentFileName = entry.FileName;

				// Find out the absolute path of the item to be extracted and see if it exists.
				// This is required for us to be able to decide if the update file is new or not.
				string fullPath = Helpers.CombinePaths(InstallationFolder, entry.FileName);

				try 
				{
					// Every entry has to end up inside the RALLEVEL folder.
					if (!_IsInsideFolder(InstallationFolder, entry.FileName))
						throw new UpdaterException("The update archive contains an entry pointing outside of the RALLEVEL folder.");

					// If item is a file that exists, it will be replaced - we'll back it up before.
					if (File.Exists(fullPath))
					{
						// If there was a problem during extracting, we revert to the older (= existing) file.
						string fileBackup = fullPath + '.' + BackupFileExtension;
						// The backup is written before the entry is listed, so RevertChanges only
						// restores files whose backup copy succeeded.
						File.Copy(fullPath, fileBackup, true);
						updatedFiles.Add(fullPath);
					}
					else
					{
						// It's a file/folder that did not exist before - remember it for deletion in case of cancel.
						_DiscoverNewDirs(InstallationFolder, entry.IsDirectory ? entry.FileName : System.IO.Path.GetDirectoryName(entry.FileName));
						// New directories are recorded while they still do not exist; once Extract
						// has created them, _DiscoverNewDirs would no longer see them as new.
						if (entry.IsDirectory)
						{
							addedOnlyDirs.Add(fullPath);
							_DiscoverNewDirs(InstallationFolder, entry.FileName);
						}
						else
						{
							addedOnlyFiles.Add(fullPath);
							_DiscoverNewDirs(InstallationFolder, System.IO.Path.GetDirectoryName(entry.FileName));
						}
					}

					// Extract writes under InstallationFolder using the entry's own relative path,
					// which was checked by _IsInsideFolder above.
					entry.Extract(InstallationFolder, ExtractExistingFileAction.OverwriteSilently);
				}
				catch (Exception e)
				{
					Log.Error("Unable to extract updated file to '{0}' due to exception.", entry.FileName);
					Log.LogException(e);

					// Critical exceptions (StackOverflow, OutOfMemory, ThreadAbort) are not handled here.
					if (e is StackOverflowException || e is OutOfMemoryException || e is ThreadAbortException)
						throw;

					// Report failed installation with the appropriate message.
					string errorMessage = "Unable to extract update file '" + entry.FileName + "' to your RALLEVEL folder.";

					// Automatically revert the progress (= restore original files).
					try
					{
						RevertChanges();
					}
					catch (Exception ex)
					{
						Log.Error("Could not revert changes, due to exception.");
						Log.LogException(ex);
						errorMessage += " Also could not revert changes!";
					}

					// Yeah, done here.
					RaiseError(errorMessage, e);
					ChangeStatus(InstallerStatus.Cancelled);
					return;
				}
			}

			// From here on the installed files stay in place, so cancelling is no longer allowed.
			CanCancel = false;
			ChangeStatus(InstallerStatus.Finalizing);

			// Next, do post-installation tasks.
			if (controlFile != null)
				controlFile.OnAfterInstall();

			// Go through the installation directory and delete files containing the update backup file suffix.
			try
			{
				// We can provide no progress here - it would be a waste of CPU power.
				foreach (string file in Directory.GetFiles(InstallationFolder, "*." + BackupFileExtension, SearchOption.AllDirectories))
					File.Delete(file);
			}
			catch (Exception e)
			{
				Log.Error("Error deleting the backup files, exception below.");
				Log.LogException(e);
				RaiseError("Failed to delete the backup files.", e);
			}

			// Clean up any stray configuration and files left over from the "old" install system.
			_CleanupOldInstall();

			// If we have a different build that can be used on Crysis Wars, we should now go on and activate it as well.
			_BuildActivationLogics();

			// This will trigger any other possible actions (ie: window state changes), so it must be called as last.
			ChangeStatus(InstallerStatus.Completed);
		}

        /// <summary>Deletes any files associated with the old install system - this method ignores exceptions.</summary>
		private void _CleanupOldInstall()
		{
			Log.Trace("Attempting to clean up the old docs folder at '{0}'...", Program.OldDocsFolder);

			Exception cleanupFailed = Helpers.TryIgnore(() =>
			{
				if (Directory.Exists(Program.OldDocsFolder))
					Directory.Delete(Program.OldDocsFolder, true);
			});

			if (cleanupFailed != null)
			{
				Log.Error("Cleanup failed, exception below.");
				Log.LogException(cleanupFailed);
				return;
			}

			Log.Info("Cleanup completed successfully.");
		}

        /// <summary>Activate a different build, if any is found. Crysis Wars can use a different build, different than
        /// from the one the official launcher installs. This method will ignore errors.</summary>
		private void _BuildActivationLogics()
		{
			Log.Trace("Activating the Crysis or Crysis Wars build...");
			// The active build sits in bin32 and bin64; the variant folders are copied over it
			// depending on the host game.
			string bin32 = Helpers.CombinePaths(InstallationFolder, "bin32", "rallevel.dll");
			string bin64 = Helpers.CombinePaths(InstallationFolder, "bin64", "rallevel.dll");

			if (Rallevel.IsCrysisWarsHosted)
			{
				Helpers.TryCopyFile(Helpers.CombinePaths(InstallationFolder, "bin32wars", "rallevel.dll"), bin32);
				Helpers.TryCopyFile(Helpers.CombinePaths(InstallationFolder, "bin64wars", "rallevel.dll"), bin64);
				Log.Info("Crysis Wars build activated successfully.");
				return;
			}

			Helpers.TryCopyFile(Helpers.CombinePaths(InstallationFolder, "bin32crysis", "rallevel.dll"), bin32);
			Helpers.TryCopyFile(Helpers.CombinePaths(InstallationFolder, "bin64crysis", "rallevel.dll"), bin64);
			Log.Info("Crysis build activated successfully.");
		}

		#endregion

		#region Helpers

		/// <summary>Determines whether the relative entry path resolves to a location inside the base folder.</summary>
		/// <param name="baseFolder">The folder the entry is extracted into.</param>
		/// <param name="relativePath">The entry path as stored in the archive.</param>
		private static bool _IsInsideFolder(string baseFolder, string relativePath)
		{
			// A trailing separator is appended so that a sibling such as "Game2" does not pass the
			// prefix test for "Game".
			string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				root += System.IO.Path.DirectorySeparatorChar;

			// GetFullPath resolves ".." segments, so an entry like "..\x" ends up outside the root
			// and the check returns false.
			string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, relativePath));
			return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Goes through all directories in the path provided and adds any new ones to the list to be removed in case of cancel.</summary>
		/// <param name="guaranteedPath">Path that should be deemed as valid and not be touched.</param>
		/// <param name="relativePath">The relative path that the calling method believes is new.</param>
		private void _DiscoverNewDirs(string guaranteedPath, string relativePath)
		{
			// If the (absolute) path itself exists, do nothing to it.
			if (Directory.Exists(Helpers.CombinePaths(guaranteedPath, relativePath)))
				return;

			StringBuilder fullPath = new StringBuilder(guaranteedPath);
			// Only backslashes are split, and each prefix that does not exist is recorded in order
			// from parent to child.
			var folders = relativePath.Split('\\');
			foreach (string folder in folders)
			{
				fullPath.Append('\\' + folder);
				string p = fullPath.ToString();
				if (!Directory.Exists(p))
					addedOnlyDirs.Add(p);
			}
		}

		#endregion

		#region Events

		private void archive_ExtractProgress(object sender, ExtractProgressEventArgs e)
		{
			// Computed before the switch, so the bytes of the entry currently being written are
			// included in the percentage.
			Progress = ((totalExtractedSize + currentEntryExtractedSize) / (double)totalSizeToExtract) * 100;

			switch(e.EventType)
			{
			case ZipProgressEventType.Extracting_BeforeExtractEntry:
				// The current file name is reported only when an entry starts; byte updates leave
				// it out.
				RaiseProgressChanged(allFileCount, doneFileCount, currentFileName);
				break;
			case ZipProgressEventType.Extracting_EntryBytesWritten:
				currentEntryExtractedSize = (ulong)e.BytesTransferred;
				RaiseProgressChanged(allFileCount, doneFileCount);
				break;
			case ZipProgressEventType.Extracting_AfterExtractEntry:
				// The entry's final written byte count is added to the running total and the
				// per-entry counter is reset for the next entry.
				totalExtractedSize += currentEntryExtractedSize;
				currentEntryExtractedSize = 0;
				doneFileCount++;
				break;
			}
		}

		#endregion

		#region Pausing and cancelling

		public override void Pause()
		{
			throw new NotSupportedException("This operation is not supported by the current update phase.");
		}

		public override void Resume()
		{
			throw new NotSupportedException("This operation is not supported by the current update phase.");
		}

		/// <summary>Undoes all activities, rolling back to original state. On prompt, deletes files that were newly
		/// added by the install and recovers updated files.</summary>
		/// <exception cref="UpdaterException">If an error occured whilst changes were being reverted.</exception>
		public override void RevertChanges()
		{
			Log.Trace("Reverting changes...");

			CanCancel = false;

			// For feedback - tells GUI and error handler what we did when exception occured.
			string fail = null;

			try
			{
				// Restore any updated files, swapping them with their backup files.
				foreach (string updatedFile in updatedFiles)
				{
					string backup = updatedFile + '.' + BackupFileExtension;

					fail = "restoring backup file '" + backup + "'";

					// A missing backup is skipped so the remaining files can still be restored.
					if (!File.Exists(backup))
					{
						Log.Error("Cannot find backup file on path '{0}' - unable to restore file.", backup);
						continue; // we can continue with the others.
					}

					try
					{
						// Delete, then Move, because File.Move on .NET Framework fails when the
						// target already exists.
						File.Delete(updatedFile);
						File.Move(backup, updatedFile);
					}
					catch (Exception e)
					{
						Log.Trace("Failed to restore backup file '{0}' due to exception.", backup);
						Log.LogException(e);
						throw;
					}
				}

				// Remove any "new" files
				foreach (string newFile in addedOnlyFiles)
				{
					fail = "deleting file '" + newFile + '\'';
					// A failure here stops the revert and becomes an UpdaterException; the lists
					// are then not cleared.
					File.Delete(newFile);
				}

				// And delete any newly added directories.
				foreach (string newDir in addedOnlyDirs)
				{
					// Strip a trailing separator from the folder path.
					string dirPath = newDir;
					// Entry paths for directories may end with '/' or '\', so both are trimmed
					// before the existence check.
					if (newDir.Substring(newDir.Length - 1).Replace('/', '\\') == "\\")
						dirPath = newDir.Substring(0, newDir.Length - 1);

					// Parents are listed before their children, so a child may already be gone
					// after its parent was deleted recursively.
					if (Directory.Exists(dirPath))
					{
						fail = "deleting folder '" + dirPath + '\'';
						Directory.Delete(dirPath, true);
					}
				}

				// The lists are cleared only after a complete revert, so a second call does not
				// repeat work that has already been done.
				updatedFiles.Clear();
				addedOnlyFiles.Clear();
				addedOnlyDirs.Clear();
			}
			catch (Exception e)
			{
				if (e is StackOverflowException || e is OutOfMemoryException || e is ThreadAbortException)
					throw;

				Log.Error("Error reverting changes.");
				Log.LogException(e);
				throw new UpdaterException("Unable to revert changes: an error occured while {0}.", e, fail);
			}

			Log.Trace("Changes reverted successfully.");
		}

		/// <summary>Aborts the update process and deletes all files associated with the operation.</summary>
		public override void Cancel()
		{
			if (Status == InstallerStatus.Cancelling || Status == InstallerStatus.Cancelled)
				return;

			// We just invoke the other method without a callback and wait for the working thread to finish.
			Cancel(null);
			// Waits at most 10 seconds for the worker thread to revert and exit; it may still be
			// running when this returns.
			workingThread.Join(10000);
		}

		/// <summary>Aborts the update process and deletes all files associated with the operation.</summary>
		/// <param name="callback">The callback to invoke once the cancel operation is completed. Can be
		/// <see langword="null" />.</param>
		public override void Cancel(Action callback)
		{
			if (Status == InstallerStatus.Cancelling || Status == InstallerStatus.Cancelled)
				return;

			// Throws once finalization has started, and also before Start, because CanCancel is
			// then still false.
			if (!CanCancel)
				throw new UpdaterException("The operation cannot be aborted at this point.");

			Log.Trace("Cancelling operation...");

			// If a callback is provided, remember it for later.
			onCancelledCallback = callback;

			// The callback is invoked by the installation thread once it has reverted the changes.
			ChangeStatus(InstallerStatus.Cancelling);
		}

		#endregion

		#region Dispose and other methods

		public override void Dispose()
		{
			// Before closing the archive, we disable event handlers.
			Helpers.TryIgnore(() => archive.ExtractProgress -= archive_ExtractProgress);

			Helpers.TryIgnore(() => archive.Dispose());
		}

		#endregion
	}
}
