/*
 * An exception for a settings item that isn't known, holding the item's name alongside the
 * message.
 */
namespace Ixvizo
{
    public class UnknownSettingsException : SettingsException
    {
        public string ItemName { get; private set; }

        public UnknownSettingsException(string settingsItemName, string message)
            : base(message)
        {
            ItemName = settingsItemName;
        }
    }

}
