using System;

namespace Ixvizo
{
	/// <summary>
	/// Represents the exception that is thrown when an error occurs while handling settings.
	/// </summary>
	/// <seealso cref="System.Exception" />
	public class SettingsException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsException"/> class.
		/// </summary>
		/// <param name="message">The message to set to this instance.</param>
		public SettingsException(string message)
			: base(message)
		{ }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsException"/> class.
		/// </summary>
		/// <param name="cause">The exception that caused this instance to be thrown.</param>
		public SettingsException(Exception cause)
			: base(cause.Message, cause)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsException"/> class.
		/// </summary>
		/// <param name="message">The message to set to this instance.</param>
		/// <param name="innerException">The exception that caused this instance to be thrown.</param>
		public SettingsException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
