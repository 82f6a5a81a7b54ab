namespace RALLEVEL.Launcher
{
    #region Classes

    /// <summary>
    /// Thrown by Launcher.Initialize when the game executable or bin32\rallevel.dll is not found
    /// relative to the working directory.
    /// </summary>
    public sealed class LauncherOutOfPlaceException : LauncherException
    {
        #region Constructor

        public LauncherOutOfPlaceException()
            : base("The launcher appears to be outside of its desired folder. Please move the file to the RALLEVEL root directory.")
        {
        }

        public LauncherOutOfPlaceException(string message)
            : base(message)
        {
        }

        #endregion
    }

    #endregion
}
