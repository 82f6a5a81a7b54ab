/*
 * Groups file operations so they can be undone together. Each successful step registers a rollback
 * task that reverses it and, where a backup is made, a finalize task that deletes the backup.
 * Every operation runs through Try, which on an exception rolls back everything registered and
 * then rethrows or raises Error, depending on ThrowExceptions. Commit runs and clears the finalize
 * tasks and marks the transaction committed, which makes Rollback throw until another operation
 * clears the flag. Rollback runs and clears the undo tasks newest first, and both lists are locked
 * while being changed or run.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixvizo.IO
{
    public class FileTransaction
    {
        /// <summary>
        /// When true, Try rethrows a failed operation's exception after rolling back; when false,
        /// it reports through Error and returns false.
        /// </summary>
        public bool ThrowExceptions { get; set; }
        /// <summary>
        /// Undo steps, run by Rollback from the last registered to the first; guarded by a lock on
        /// the list itself.
        /// </summary>
        protected readonly List<Task> rollbackTasks = new List<Task>();
        /// <summary>
        /// Cleanup steps such as deleting backups, run only by Commit and in registration order.
        /// </summary>
        protected readonly List<Task> finalizeTasks = new List<Task>();
        public bool IsCommited { get; private set; }

        public event EventHandler<ExceptionEventArgs> Error;



        public FileTransaction()
        {
        }


        protected virtual void RegisterRollbackTask(Task task)
        {
            lock (rollbackTasks)
            {
                rollbackTasks.Add(task);
            }
        }


        protected virtual void RegisterFinalizeTask(Task task)
        {
            lock (finalizeTasks)
            {
                finalizeTasks.Add(task);
            }
        }


        /// <summary>
        /// Backups sit beside the file with '.bak' appended, so 'a.txt' backs up to 'a.txt.bak'. A
        /// file already at that path makes the backup move fail.
        /// </summary>
        protected virtual string GetBackupFilePath(string filePath)
        {
            return filePath + ".bak";
        }


        /// <summary>
        /// Moving the file out also goes through MoveFile, so rollback moves the backup back into
        /// place. Returns null when the file could not be moved.
        /// </summary>
        protected virtual string BackupFile(string filePath)
        {
            string backupPath = GetBackupFilePath(filePath);
            return MoveFile(filePath, backupPath) ? backupPath : null;
        }


        protected virtual void OnError(ExceptionEventArgs args)
        {
            Error.RaiseEvent(this, args);
        }


        [System.Diagnostics.DebuggerHidden]
        protected virtual bool Try(Action action)
        {
            // Starting any operation clears the committed flag, so Rollback is allowed again after
            // a Commit.
            IsCommited = false;
            try
            {
                action();
                return true;
            }
            catch (Exception ouch)
            {
                // Out-of-memory and stack-overflow exceptions pass straight through with no
                // rollback.
                if (ouch is OutOfMemoryException || ouch is StackOverflowException)
                {
                    throw;
                }
                // This undoes every step registered so far in the transaction, not only this
                // action, and it runs before the exception is rethrown or reported.
                Rollback();
                if (ThrowExceptions) { throw; }
                OnError(new ExceptionEventArgs(ouch));
                return false;
            }
        }


        public void CopyFile(string sourceFile, string destinationPath, bool overwrite)
        {
            string backupFile = null;
            if (File.Exists(destinationPath))
            {
                // A refused overwrite throws directly rather than through Try, so nothing is
                // rolled back.
                if (!overwrite) { throw new IOException(string.Format("A file already exists on path '{0}'.", destinationPath)); }
                backupFile = BackupFile(destinationPath);
                // If moving the existing file aside failed, Try has already rolled back and
                // reported, so the copy is skipped.
                if (backupFile == null) { return; }
            }

            // The rollback and finalize steps below are registered only when the copy succeeded.
            if (!Try(() => File.Copy(sourceFile, destinationPath, overwrite))) { return; }
            // Rollback undoes the copy before the backup's own step moves the backup back.
            RegisterRollbackTask(Task.Create(() => File.Delete(destinationPath)));
            // The backup is deleted only at Commit, so until then a rollback can still move it
            // back.
            if (backupFile != null) RegisterFinalizeTask(Task.Create(() => File.Delete(backupFile)));
        }


        public void ReplaceFile(string sourceFile, string replacementFile)
        {
            // With no existing file to replace, this is a plain move that is undone by moving the
            // file back.
            if (!File.Exists(sourceFile)) { MoveFile(replacementFile, sourceFile); return; }

            string backupFile = GetBackupFilePath(sourceFile);
            Log.Trace("Replacing: {0} with {1}", sourceFile, replacementFile);
            // File.Replace puts the replacement's content at sourceFile, removes replacementFile,
            // and keeps the old content at the backup path.
            if (!Try(() => File.Replace(replacementFile, sourceFile, backupFile))) { return; }

            // The undo first moves the new content back to the replacement's name, then moves the
            // backup into place. The second move needs sourceFile to be free, which is why this
            // order is required.
            RegisterRollbackTask(Task.Create(() => {
                Log.Trace("Rolling back: {0} => {1}", sourceFile, replacementFile);
                File.Move(sourceFile, replacementFile);
                Log.Trace("Rolling back: {0} => {1}", backupFile, sourceFile);
                File.Move(backupFile, sourceFile);
            }));
            RegisterFinalizeTask(Task.Create(() => File.Delete(backupFile)));
        }


        public bool MoveFile(string sourceFile, string destinationPath)
        {
            if (!Try(() => File.Move(sourceFile, destinationPath))) { return false; }
            // The undo is registered only after the move succeeds, and it moves the file from
            // destination back to source.
            RegisterRollbackTask(Task.Create(() => File.Move(destinationPath, sourceFile)));
            return true;
        }


        public void DeleteFile(string filePath)
        {
            string backupFile = GetBackupFilePath(filePath);
            // Deleting is a move to the backup path, so Rollback moves the file back, and the
            // backup is removed only at Commit.
            if (MoveFile(filePath, backupFile)) { RegisterFinalizeTask(Task.Create(() => File.Delete(backupFile))); }
        }


        public void CreatePath(string path)
        {
            // Forward slashes are treated as backslashes, so 'C:/a/b' splits into 'C:', 'a' and
            // 'b'.
            var parts = path.Replace('/', '\\').Split('\\');
            string createRangeDeletePath = null;
            string fullPathSoFar = null;
            foreach (var part in parts)
            {
                if (fullPathSoFar == null) { fullPathSoFar = part; }
                else { fullPathSoFar += @"\" + part; }
                // Only the first missing level is recorded; everything below it is also new. An
                // empty first part is the root of a path that starts with a separator.
                if (fullPathSoFar != "" && !Directory.Exists(fullPathSoFar)) { createRangeDeletePath = fullPathSoFar; break; }
            }
            if (createRangeDeletePath == null) { return; } // The whole path already exists.

            // This creates each missing directory in turn, starting from the first missing level.
            Try(() => {
                fullPathSoFar = null;
                foreach (var part in parts)
                {
                    if (fullPathSoFar == null) { fullPathSoFar = part; }
                    else { fullPathSoFar += @"\" + part; }
                    if (fullPathSoFar != "" && !Directory.Exists(fullPathSoFar)) { Directory.CreateDirectory(fullPathSoFar); }
                }
            });
            // Deleting the first missing level recursively removes everything this call created.
            // For 'C:\a\b\c' where only 'C:\a' exists, 'C:\a\b' is recorded, 'C:\a\b' and
            // 'C:\a\b\c' are created, and rollback deletes 'C:\a\b' with its contents.
            RegisterRollbackTask(Task.Create((string crd) => Directory.Delete(crd, true), createRangeDeletePath));
        }


        public virtual void Commit()
        {
            lock (finalizeTasks)
            {
                // A failing finalize task is reported through Error, and the rest still run.
                foreach (var task in finalizeTasks)
                {
                    try
                    {
                        task.Execute();
                    }
                    catch (Exception ouch)
                    {
                        OnError(new ExceptionEventArgs(ouch));
                    }
                }
                finalizeTasks.Clear();
            }
            IsCommited = true;
        }


        public virtual void Rollback()
        {
            if (IsCommited) { throw new InvalidOperationException("The transaction has already been committed, unable to roll back."); }
            lock (rollbackTasks)
            {
                // Reversing the list in place runs the undo steps newest first, and the list is
                // cleared afterwards.
                rollbackTasks.Reverse();
                foreach (var task in rollbackTasks)
                {
                    try
                    {
                        task.Execute();
                    }
                    catch (Exception ouch)
                    {
                        // A failing undo step is reported through Error, and the remaining steps
                        // still run.
                        OnError(new ExceptionEventArgs(ouch));
                    }
                }
                rollbackTasks.Clear();
            }
        }
    }
}
