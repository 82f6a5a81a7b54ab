/*
 * Loads an optional control assembly from a downloaded update and calls its static hook methods
 * around installation. Initialize looks for the file in the update's download folder and returns
 * null when it is absent, so callers must check the result before calling OnBeforeInstall or
 * OnAfterInstall. Each hook is found by name on one type in that assembly and invoked with no
 * arguments. A missing hook is silently skipped, and any other exception is logged rather than
 * thrown to the caller.
 */
namespace RALLEVEL.AutoUpdater.Installer
{
    using System;
    using System.IO;
    using System.Reflection;

    using Ixvizo;

    using Common;

    public sealed class UpdateControl
    {
        private const string FileName = "UpdateControl.updinf.dll";
        private const string ControlTypeName = "RALLEVEL.AutoUpdater.UpdateControl";
    
        private readonly IInstaller installer;
        private readonly Assembly updateControlAssembly;
        private readonly Type updateControlType;

        public static UpdateControl Initialize(IInstaller installer)
        {
            if (installer == null)
            {
                throw new ArgumentNullException("installer");
            }

            var path = Helpers.CombinePaths(installer.Update.DownloadPath, FileName);
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                return new UpdateControl(path, installer);
            }
            catch (Exception ex)
            {
                // Already-wrapped and critical runtime exceptions are rethrown unchanged. Anything
                // else, such as a load failure, is wrapped together with the file path.
                if (ex is UpdateControlException || ex is System.Threading.ThreadAbortException
                    || ex is StackOverflowException || ex is OutOfMemoryException)
                {
                    throw;
                }
                
                throw new UpdateControlException("Failed to attach the control file on path '{0}'.", ex, path);
            }
        }

        public string FilePath { get; private set; }

        private UpdateControl(string filePath, IInstaller installer)
        {
            Log.Trace("Attaching update control file '{0}'...", filePath);
            FilePath = filePath;
            this.installer = installer;

            updateControlAssembly = Assembly.LoadFile(filePath);
            // The type is looked up by its full name and kept for every later hook call.
            updateControlType = updateControlAssembly.GetType(ControlTypeName);
            Log.Trace("Update control file initialization completed.");
        }

        private void _Invoke(string methodName)
        {
            try
            {
                // Only a public static parameterless method matches. The binder and target are
                // null because no instance is ever created.
                updateControlType.InvokeMember(methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, new object[] { });
            }
            catch (MissingMethodException)
            {
            }
            catch (Exception ex)
            {
                Log.Error("Unexpected error invoking {0} update-control method, exception below.", methodName);
                Log.LogException(ex);
            }
        }

        public void OnBeforeInstall()
        {
            _Invoke("OnBeforeInstall");
        }

        public void OnAfterInstall()
        {
            _Invoke("OnAfterInstall");
        }
    }
}
