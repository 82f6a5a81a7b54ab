using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Ixvizo;

namespace RALLEVEL.Launcher
{
    /// <summary>
    /// Exposes generic public static helper methods.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Opens a dialog that lets the user browse for a directory.
        /// </summary>
        /// <param name="descr">Dialog description.</param>
        /// <param name="initialPath">Path to preselect (may be null).</param>
        /// <returns>The path to the selected directory, or null if cancelled.</returns>
        public static string BrowseForDir(string descr, string initialPath)
        {
            using (var folderBrowser = new FolderBrowserDialog {Description = descr})
            {
                if (initialPath != null)
                {
                    folderBrowser.SelectedPath = initialPath;
                }
                folderBrowser.ShowNewFolderButton = false;
                if (folderBrowser.ShowDialog() == DialogResult.Cancel)
                {
                    return null;
                }
                return folderBrowser.SelectedPath;
            }
        }

        /// <summary>
        /// Combines the specified paths into a single corrected string.
        /// </summary>
        /// <param name="paths">The paths to combine.</param>
        /// <returns>The combined path string.</returns>
        public static string CombinePaths(params string[] paths)
        {
            var separator = Path.DirectorySeparatorChar;
            return string.Join(separator.ToString(), paths).Replace("\\\\", "\\").Replace('/', '\\');
        }

        /// <summary>
        /// Shows the specified message as an error.
        /// </summary>
        /// <param name="message">The message string.</param>
        /// <param name="args">Optional formatting parameters.</param>
        public static void ShowError(string message, params object[] args)
        {
            ShowError(message, "Launcher error", args);
        }

        /// <summary>
        /// Shows the specified message as an error.
        /// </summary>
        /// <param name="message">The message string.</param>
        /// <param name="title">MessageBox title.</param>
        /// <param name="args">Optional formatting parameters.</param>
        public static void ShowError(string message, string title, params object[] args)
        {
            MessageBox.Show(string.Format(message, args), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows the specified message as an information.
        /// </summary>
        /// <param name="message">The message string.</param>
        /// <param name="args">Optional formatting parameters.</param>
        public static void ShowInfo(string message, params object[] args)
        {
            ShowInfo(message, "Launcher information", args);
        }

        /// <summary>
        /// Shows the specified message as an information.
        /// </summary>
        /// <param name="message">The message string.</param>
        /// <param name="title">MessageBox title.</param>
        /// <param name="args">Optional formatting parameters.</param>
        public static void ShowInfo(string message, string title, params object[] args)
        {
            MessageBox.Show(string.Format(message, args), title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Safely invoke the specified action onto the synchronizing object if required.
        /// </summary>
        /// <param name="target">The synchronizing object (a control, for example).</param>
        /// <param name="action">The action to invoke (a delegate, for example).</param>
        [DebuggerHidden]
        public static void SafeInvoke(this ISynchronizeInvoke target, Action action)
        {
            if (target.InvokeRequired)
            {
                target.Invoke(action, new object[0]);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Attempts to invoke the specified action, displaying a dialog in case of failure.
        /// </summary>
        /// <param name="action">The action to invoke.</param>
        [DebuggerHidden]
        public static bool TryInvoke(this Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (LauncherException ex)
            {
                Log.LogException(ex);
                Helpers.ShowError("{0}", "Launcher error", ex.Message);
                return false;
            }
        }

        private static NumberFormatInfo _GetNumberFormat()
        {
            var decimalSeparator = ".";
            return new NumberFormatInfo
            {
                NumberDecimalSeparator = decimalSeparator,
                CurrencyDecimalSeparator = decimalSeparator,
                PercentDecimalSeparator = decimalSeparator
            };
        }

        /// <summary>
        /// Parses the specified string to a single.
        /// </summary>
        /// <param name="str">The string to be parsed.</param>
        /// <returns>The parsed float value.</returns>
        public static float ParseSingle(string str)
        {
            return float.Parse(str, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
                _GetNumberFormat());
        }

        /// <summary>
        /// Formats the specified sigle-precision floating point number to a string using invariant culture.
        /// </summary>
        /// <param name="num">The number to format.</param>
        /// <returns>The formatted number.</returns>
        public static string SingleToString(this float num)
        {
            return num.ToString(_GetNumberFormat());
        }

        /// <summary>
        /// Tries to perform the specified action and returns the exception thrown if any.
        /// </summary>
        /// <param name="action">The action to invoke.</param>
        /// <returns>The exception thrown during the action, if any.</returns>
        [DebuggerHidden]
        public static Exception TryIgnore(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Copies the directory at the specified source folder to the specified destination folder.
        /// </summary>
        /// <param name="sourceFolder">The source folder.</param>
        /// <param name="destinationFolder">The destination folder.</param>
        public static void CopyDirectory(string sourceFolder, string destinationFolder)
        {
            CopyDirectory(sourceFolder, destinationFolder, false);
        }

        /// <summary>
        /// Copies the directory at the specified source folder to the specified destination folder.
        /// </summary>
        /// <param name="sourceFolder">The source folder.</param>
        /// <param name="destinationFolder">The destination folder.</param>
        /// <param name="doBackup">When true, creates a backup of the directory and restores it upon failure.</param>
        public static void CopyDirectory(string sourceFolder, string destinationFolder, bool doBackup)
        {
            if(!Directory.Exists(sourceFolder))
            {
                Log.Warn("The source folder does not exist on path '{0}', cannot be copied.", sourceFolder);
                return;
            }
            var backupFolderPath = destinationFolder + "-backup";
            var mustDeleteDestinationFolder = false;
            try
            {
                if (doBackup && Directory.Exists(backupFolderPath))
                {
                    Directory.Delete(backupFolderPath, true);
                }
                if (!Directory.Exists(destinationFolder))
                {
                    Directory.CreateDirectory(destinationFolder);
                    mustDeleteDestinationFolder = true;
                }
                else if (doBackup)
                {
                    Directory.Move(destinationFolder, backupFolderPath);
                    Directory.CreateDirectory(destinationFolder);
                }

                foreach (var file in Directory.GetFiles(sourceFolder))
                {
                    var destFile = Helpers.CombinePaths(destinationFolder, Path.GetFileName(file));
                    File.Copy(file, destFile, true);
                }

                foreach (var folder in Directory.GetDirectories(sourceFolder))
                {
                    var destFolder = Helpers.CombinePaths(destinationFolder, Path.GetFileName(folder));
                    CopyDirectory(folder, destFolder, false);
                }
            }
            catch
            {
                if (doBackup)
                {
                    if (Directory.Exists(backupFolderPath))
                    {
                        try
                        {
                            if (Directory.Exists(destinationFolder))
                            {
                                Directory.Delete(destinationFolder, true);
                            }
                            Directory.Move(backupFolderPath, destinationFolder);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Error restoring backup directory after failed copy from '{0}' to '{1}', exception below (swallowed).",
                                sourceFolder, destinationFolder);
                            Log.LogException(ex);
                        }
                    }
                    else if (mustDeleteDestinationFolder)
                    {
                        Directory.Delete(destinationFolder, true);
                    }
                }
                throw;
            }

            if (doBackup && Directory.Exists(backupFolderPath))
            {
                try
                {
                    Directory.Delete(backupFolderPath, true);
                }
                catch (Exception ex)
                {
                    Log.Error("Error deleting backup directory after successful directory copy from '{0}' to '{1}', exception below (swallowed).",
                                sourceFolder, destinationFolder);
                    Log.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Deletes the specified directory.
        /// </summary>
        /// <param name="dir">The full path to the directory to be deleted.</param>
        public static void DeleteDirectory(string dir)
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Formats the specified size to something readable (ie "32 bytes", "3 Gb")
        /// </summary>
        /// <param name="bytesSize">Size in bytes.</param>
        /// <returns>Formatted size.</returns>
        public static string FormatSize(long bytesSize)
        {
            string[] formatSizes = { "bytes", "Kb", "Mb", "Gb", "Tb" };

            var sizeIndex = 0;
            var size = (double)bytesSize;
            while (size >= 1024 && sizeIndex < formatSizes.Length - 1)
            {
                size /= 1024;
                sizeIndex++;
            }

            return string.Format("{0} {1}", size.ToString("N", CultureInfo.InvariantCulture), formatSizes[sizeIndex]);
        }

        /// <summary>
        /// Creates the specified directory path, in case it does not exist.
        /// </summary>
        /// <param name="path">The path to create.</param>
        public static void CreatePath(string path)
        {
            var currentPath = new StringBuilder();
            var directories = path.Split('\\');
            bool firstDirectory = true;
            foreach (var directory in directories)
            {
                if (firstDirectory)
                {
                    currentPath.Append(directory);
                    firstDirectory = false;
                }
                else
                {
                    currentPath.Append(@"\" + directory);
                    var currentDirectory = currentPath.ToString();
                    if (!Directory.Exists(currentDirectory))
                    {
                        Directory.CreateDirectory(currentDirectory);
                    }
                }
            }
        }
    }
}
