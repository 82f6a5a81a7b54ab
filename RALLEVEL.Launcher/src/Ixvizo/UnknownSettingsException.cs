namespace Ixvizo
{
	/// <summary>
	/// An exception that is thrown when a settings item name is not found.
	/// </summary>
	/// <seealso cref="Ixvizo.SettingsException" />
	public class UnknownSettingsException : SettingsException
	{
		/// <summary>
		/// Gets the name of the non-existant settings item found.
		/// </summary>
		public string ItemName { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="UnknownSettingsException"/> class.
		/// </summary>
		/// <param name="settingsItemName">The name of the non-existant settings item that caused the exception.</param>
		/// <param name="message">The message to set to this instance.</param>
		public UnknownSettingsException(string settingsItemName, string message)
			: base(message)
		{
			// ItemName holds the name as passed, which is null when the failed lookup was made
			// with a null name.
			this.ItemName = settingsItemName;
		}
	}
}
