/*
 * Tests whether the process may write, rename and delete a file in its current working directory,
 * using a temporary file. Perform runs the three steps in order and stops at the first failure,
 * leaving Phase at the failed step and Exception set. Phase reads Completed only after all three
 * steps succeed.
 */
using System;
using System.IO;

namespace RALLEVEL.AutoUpdater
{
	public sealed class PrivilagesCheck
	{
        /// <summary>
        /// The tick count is read once per process, so repeated checks reuse the same name, and the
        /// relative name resolves against the current directory.
        /// </summary>
        public static readonly string TestFileName = "RALLEVEL.AutoUpdater.AuthTest-" + DateTime.Now.Ticks + ".tmp";
        public static readonly string TestFileMovedName = TestFileName + "-mov";
        public PrivilagesCheckPhase Phase { get; private set; }
        public Exception Exception { get; private set; }

        private bool _TryExec(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                // These exceptions are rethrown rather than recorded as a failed phase; any other
                // exception is stored and makes the step return false.
                if (ex is StackOverflowException || ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException)
                {
                    throw;
                }
                Exception = ex;
                Ixvizo.Log.Error("AuthCheck phase {0} failed due to exception.", Phase);
                Ixvizo.Log.LogException(ex);
                return false;
            }
        }

        public bool Perform()
		{
            Ixvizo.Log.Trace("Beginning authorization check (test file: {0}, exists: {1})...", TestFileName, File.Exists(TestFileName));
            Phase = PrivilagesCheckPhase.FileWrite;
            if (!_TryExec(() =>
            {
                File.WriteAllText(TestFileName, "Testing file write rights...");
            })) {
                return false;
            }
            Phase = PrivilagesCheckPhase.FileMove;
            if (!_TryExec(() =>
            {
                File.Move(TestFileName, TestFileMovedName);
            })) {
                return false;
            }
            Phase = PrivilagesCheckPhase.FileDelete;
            if (!_TryExec(() =>
            {
                File.Delete(TestFileMovedName);
            })) {
                return false;
            }
            Phase = PrivilagesCheckPhase.Completed;
            return true;
        }
	}
}
