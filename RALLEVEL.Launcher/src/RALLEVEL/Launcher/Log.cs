using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;

namespace RALLEVEL.Launcher
{
	/// <summary>
	/// Represents a logging service for logging program events to a log file.
	/// </summary>
	public static class Log
	{
		// Log levels
		private enum LogLevel
		{
			/// <summary>
			/// None marks unprefixed lines such as the session separator; they go to the file only,
			/// never to the console.
			/// </summary>
			None,
			Trace,
			Notice,
			Inspection,
			Information,
			Warning,
			Error
		}

		#region Win32 imports
		/// <summary>
		/// AllocConsole gives this GUI process a console window so Console writes become visible.
		/// The return values are ignored.
		/// </summary>
		private static class Win32
		{
			[DllImport("kernel32.dll")]
			public static extern bool AllocConsole();

			[DllImport("kernel32.dll")]
			public static extern bool FreeConsole();
		}
		#endregion

		/// <summary>
		/// Serializes file appends, since the reporter thread logs alongside the UI thread. Console
		/// output is written outside this lock.
		/// </summary>
		private static readonly object lockObject = new object();

		/// <summary>
		/// Gets the log file path.
		/// </summary>
		public static string FilePath
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value denoting whether logging is enabled.
		/// </summary>
		public static bool IsEnabled
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value denoting whether console logging is enabled.
		/// </summary>
		/// <remarks>If the console log is enabled, each log statement will also be printed to the console.</remarks>
		public static bool IsConsoleLogEnabled
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the maximum log file size in bytes.
		/// </summary>
		/// <remarks>If the log file exceeds this size, it will be deleted next time the logging is enabled (without appending).
		/// If this value is zero, the log file is always appended to.</remarks>
		public static long MaxFileSize { get; set; }

		static Log()
		{
			// The default log sits next to the executable, e.g. "C:\Game\Launcher.exe" logs to
			// "C:\Game\Launcher.exe.log".
			FilePath = Application.ExecutablePath + ".log";
			// 100 * 1024 = 102400 bytes.
			MaxFileSize = 100 * 1024; // 100 KiB
		}

		/// <summary>
		/// Enables logging to the default file.
		/// </summary>
		/// <remarks>In order to access and modify the log file path, use <see cref="Log.FilePath"/>. In order to turn off existing logging
		/// on a previous log file path, first turn off logging with <see cref="Log.Disable"/>.</remarks>
		public static void Enable()
		{
			if (IsEnabled)
				return;
			
			var fInfo = new FileInfo(FilePath);
			// The size is checked only here, when logging starts. A file that passes the limit
			// during a run keeps growing until the next Enable. Zero turns deletion off.
			if (fInfo.Exists && fInfo.Length >= MaxFileSize && MaxFileSize != 0)
				File.Delete(FilePath);

			IsEnabled = true;
			// A line of 50 dashes marks the start of each session in the appended file.
			_Write(new string('-', 50), LogLevel.None);
		}

		/// <summary>
		/// Enables logging to the specified file.
		/// </summary>
		/// <param name="logFilePath">The path of the log file to log to.</param>
		/// <remarks>If logging is already enabled, this function does nothing. In order to change the log file path when logging is already enabled,
		/// use <see cref="Log.Disable"/> first and then call this method.</remarks>
		public static void Enable(string logFilePath)
		{
			if (IsEnabled)
				return;

			FilePath = logFilePath;
			Enable();
		}

		/// <summary>
		/// Disables logging.
		/// </summary>
		public static void Disable()
		{
			if (!IsEnabled)
				return;

			// Turning off file logging also releases the console.
			DisableConsoleLog();
			IsEnabled = false;
		}

		/// <summary>
		/// Allocates a new console window to use for the current instance and log to.
		/// </summary>
		/// <seealso cref="Log.DisableConsoleLog"/>
		/// <remarks>If the console log is already enabled, this does nothing.</remarks>
		public static void EnableConsoleLog()
		{
			if (IsConsoleLogEnabled)
				return;

			Win32.AllocConsole();
			// Title and cursor can only be set once a console is attached, hence after
			// AllocConsole.
			Console.Title = Assembly.GetExecutingAssembly().GetName().Name + " - Log trace";
			Console.CursorVisible = false;

			IsConsoleLogEnabled = true;
		}

		/// <summary>
		/// Deallocates the attached console window.
		/// </summary>
		/// <seealso cref="Log.EnableConsoleLog"/>
		/// <remarks>If there is no console already allocated, this does nothing.</remarks>
		public static void DisableConsoleLog()
		{
			if (!IsConsoleLogEnabled)
				return;

			Win32.FreeConsole();
			IsConsoleLogEnabled = false;
		}

		/// <summary>
		/// Shared writer for all levels. The message always goes through string.Format, even with
		/// no args, so a literal brace such as "{x}" throws and the line is dropped without notice.
		/// </summary>
		private static void _Write(string message, LogLevel level, params object[] args)
		{
			string logMsg;
			try
			{
				logMsg = string.Format(message, args);
			}
			catch (Exception)
			{
				return;
			}

			bool writeToConsole = false;
			if (level != LogLevel.None)
			{
				// E.g. Warn("Disk low") becomes "<Warning> Disk low".
				logMsg = '<' + level.ToString() + "> " + logMsg;
				// Console output follows IsConsoleLogEnabled alone, so it still works while file
				// logging is off.
				writeToConsole = IsConsoleLogEnabled;
			}

			if (IsEnabled)
			{
				try
				{
					lock (lockObject)
					{
						// Each line opens, appends and closes the file, so the file is not held
						// open between lines.
						File.AppendAllText(FilePath, logMsg + Environment.NewLine);
					}
				}
				catch { } // Don't fail completely if this does not works
			}
			if (writeToConsole)
				Console.WriteLine(logMsg);
		}

		/// <summary>
		/// Logs a tracing information to the log file.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The format arguments.</param>
		/// <remarks>If the log is not enabled, this does nothing.</remarks>
		public static void Trace(string message, params object[] args)
		{
			_Write(message, LogLevel.Trace, args);
		}

		/// <summary>
		/// Logs a notice message to the log file.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The format arguments.</param>
		/// <remarks>If the log is not enabled, this does nothing.</remarks>
		public static void Note(string message, params object[] args)
		{
			_Write(message, LogLevel.Notice, args);
		}

		/// <summary>
		/// Logs an information message to the log file.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The format arguments.</param>
		/// <remarks>If the log is not enabled, this does nothing.</remarks>
		public static void Info(string message, params object[] args)
		{
			_Write(message, LogLevel.Information, args);
		}

		/// <summary>
		/// Logs a warning information message to the log file.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The format arguments.</param>
		/// <remarks>If the log is not enabled, this does nothing.</remarks>
		public static void Warn(string message, params object[] args)
		{
			_Write(message, LogLevel.Warning, args);
		}

		/// <summary>
		/// Logs an error information message to the log file.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The format arguments.</param>
		/// <remarks>If the log is not enabled, this does nothing.</remarks>
		public static void Error(string message, params object[] args)
		{
			_Write(message, LogLevel.Error, args);
		}

		/// <summary>
		/// Logs the specified error message to the file and also shows it to the user.
		/// </summary>
		/// <param name="message">The message to be logged and displayed to the user.</param>
		/// <param name="args">The format arguments.</param>
		/// <seealso cref="Log.Error"/>
		public static void ShowError(string message, params object[] args)
		{
			var errMessage = string.Format(message, args);

			Error("{0}", errMessage);
			MessageBox.Show(errMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Logs an assertion to this log, throws an assertion failed exception if the specified condition is false.
		/// </summary>
		/// <param name="condition">The condition to check.</param>
		/// <param name="message">The message to be displayed when the condition fails.</param>
		/// <param name="args">The format arguments.</param>
		/// <remarks>If logging is not enabled, this behaves just like a standard assertion.</remarks>
		public static void Assert(bool condition, string message, params object[] args)
		{
			if (!condition)
			{
				var errMessage = string.Format(message, args);

				// Logged before asserting so the failure is in the file even if the process is
				// ended from the assertion dialog.
				Error("[Assertion failed]{0}", errMessage);
				System.Diagnostics.Trace.Assert(false, errMessage);
			}
		}

		private static void _InspectInternal(Type t, object instance)
		{
			var s = new StringBuilder();

			BindingFlags flags = BindingFlags.Public;
			// A null instance selects static members. Only public members are listed in either
			// case.
			if (instance != null) // If 'instance' is null, then this is a static class
			{
				s.AppendLine("Object of type " + t.FullName);
				s.AppendLine("ToString(): " + instance.ToString());
				flags |= BindingFlags.Instance;
			}
			else
			{
				s.AppendLine("Class " + t.FullName);
				flags |= BindingFlags.Static;
			}

			var properties = t.GetProperties(flags);
			var fields = t.GetFields(flags);

			// Write the field values
			s.AppendLine("Fields (" + fields.Length.ToString() + "):");
			foreach (var field in fields)
			{
				s.AppendLine(" - " + field.Name + " = '" + field.GetValue(instance) + "'");
			}

			// Write the property values
			s.AppendLine("Properties (" + properties.Length.ToString() + "):");
			foreach (var property in properties)
			{
				// Indexers are skipped because GetValue without index arguments would throw for
				// them. Any other getter that throws aborts the whole report.
				if (!property.GetIndexParameters().Any()) // If the property has indexer parameters - skip it, the property is an indexer
					s.AppendLine(" - " + property.Name + " = '" + property.GetValue(instance, null) + "'");
			}

			// Inspection is a real level, so the report is also printed to the console when that
			// is enabled.
			_Write("{0}", LogLevel.Inspection, s.ToString());
		}

		/// <summary>
		/// Creates a detail inspection report of the specified <typeparamref name="T"/> type and write it to the log.
		/// </summary>
		/// <remarks>This always calls the inspection regardless of the current log enabled state.</remarks>
		public static void Inspect<T>()
		{
			_InspectInternal(typeof(T), null);
		}

		/// <summary>
		/// Creates a detail inspection report of the specified object instance and write it to the log.
		/// </summary>
		/// <param name="instance">A non-null reference of an object instance to create the inspection report from.</param>
		/// <remarks>This always calls the inspection regardless of the current log enabled state.</remarks>
		public static void Inspect<T>(T instance)
		{
			if (ReferenceEquals(instance, null))
				throw new ArgumentNullException("instance");

			// The runtime type is inspected, not T, so members declared on derived types are
			// included.
			_InspectInternal(instance.GetType(), instance);
		}

		/// <summary>
		/// Logs the current exception instance.
		/// </summary>
		/// <typeparam name="T">The exact type of the exception.</typeparam>
		/// <seealso cref="Log.Error"/>
		public static void LogException<T>(this T exception)
			where T : Exception
		{
			// Extension method, so callers can write ex.LogException(). The full ToString text,
			// stack trace included, is logged.
			Error("{0}", exception.ToString());
		}
	}
}
