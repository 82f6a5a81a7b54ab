/*
 * Builds error reports aimed at the fixed ServiceUri and tags each one with a submit flag and the
 * detected profile user name before returning it. ReportCrash does both steps for an exception and
 * sends the result at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvizo;

namespace RALLEVEL.Launcher
{
    #region Classes

    public static class ErrorReporter
    {
        #region Constants

        public const string ServiceUri = "http://reports.example/?c=report&m=submit&autoReport=1";

        #endregion

        #region Public static methods

        /// <summary>
        /// Takes the first subdirectory of the Personal folder's My Games\RALLEVEL\Profiles whose
        /// name is not "default" (ignoring case), in the order GetDirectories returns them. Returns
        /// "(Unknown)" when the folder is missing or holds only a default folder.
        /// </summary>
        public static string GetRallevelUserName()
        {
            string profilesDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My Games\\RALLEVEL\\Profiles";

            if (Directory.Exists(profilesDir))
            {
                string userName = Directory.GetDirectories(profilesDir).Select(Path.GetFileName)
                    .FirstOrDefault(d => !string.Equals(d, "default", StringComparison.CurrentCultureIgnoreCase));

                if (userName != null)
                    return userName;
            }

            return "(Unknown)";
        }

        /// <summary>
        /// Every public factory passes its new report through here exactly once, right after
        /// construction, so both keys are added to a fresh Data dictionary.
        /// </summary>
        private static ErrorReport _PopulateReport(ErrorReport report)
        {
            ((IDictionary<string, object>)report.Data).Add("_submitReport", "1");
            ((IDictionary<string, object>)report.Data).Add("reportedBy", GetRallevelUserName());
            return report;
        }

        public static ErrorReport CreateReport(Exception exception)
        {
            return _PopulateReport(new ErrorReport(ServiceUri, exception));
        }

        public static ErrorReport CreateReport(string userComments)
        {
            return _PopulateReport(new ErrorReport(ServiceUri, userComments));
        }

        public static void ReportCrash(Exception causingException)
        {
            ErrorReport report = CreateReport(causingException);
            report.SendReport();
        }

        #endregion
    }

    #endregion
}
