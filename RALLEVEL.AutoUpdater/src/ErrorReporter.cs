using System;
using System.IO;
using System.Linq;
using Ixvizo;

namespace RALLEVEL.AutoUpdater
{
	/// <summary>
	/// Provides static extensions methods to create error reports.
	/// </summary>
	public static class ErrorReporter
	{
		/// <summary>
		/// The URI of the application crash report web service.
		/// </summary>
		public const string ServiceUri = "http://reports.example/?c=report&m=submit&autoReport=1";

		/// <summary>
		/// Gets the RALLEVEL user name from the local disk - or on failure, returns "(Unknown)".
		/// </summary>
		public static string GetRallevelUserName()
		{
			// Profile folders are looked up under the user's Documents folder; each folder name is
			// taken as a user name.
			string profileDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\My Games\RALLEVEL\Profiles";
			if (Directory.Exists(profileDir))
			{
				string nonDefaultProfile = Directory.GetDirectories(profileDir)
					.Select(Path.GetFileName)
					.FirstOrDefault(d => !String.Equals(d, "default", StringComparison.CurrentCultureIgnoreCase));

				if (nonDefaultProfile != null)
				{
					return nonDefaultProfile;
				}
			}

			return "(Unknown)";
		}

		/// <summary>
		/// Shared logic for populating an error report.
		/// </summary>
		private static ErrorReport _PopulateReport(ErrorReport report)
		{
			// Dictionary-style Add is used, so populating the same report twice would fail on
			// duplicate keys.
			report.Data.Add("_submitReport", "1");
			report.Data.Add("reportedBy", GetRallevelUserName());
			return report;
		}

		/// <summary>
		/// Creates an error report from the specified arguments.
		/// </summary>
		public static ErrorReport CreateReport(Exception exception)
		{
			return _PopulateReport(new ErrorReport(ServiceUri, exception));
		}

		/// <summary>
		/// Creates an error report from the specified user comments.
		/// </summary>
		/// <param name="userComments">The user comments for the report.</param>
		public static ErrorReport CreateReport(string userComments)
		{
			return _PopulateReport(new ErrorReport(ServiceUri, userComments));
		}

		/// <summary>
		/// Reports a UI application crash. It simply creates an error report
		/// from the specified causing exception and tries to send it to the master
		/// error receiving server.
		/// </summary>
		public static void ReportCrash(Exception causingException)
		{
			// Create an error report from the crash exception and send it
			CreateReport(causingException).SendReport();
		}
	}
}
