namespace RALLEVEL.AutoUpdater.Installer
{
	/// <summary>
	/// Enumerates all possible states of the installer.
	/// </summary>
	public enum InstallerStatus
	{
		/// <summary>
		/// The installer is idle.
		/// </summary>
		Idle,
		/// <summary>
		/// Files are beeing extracted.
		/// </summary>
		Installing,
		/// <summary>
		/// The installation process is finalizing (cleaning up).
		/// </summary>
		Finalizing,
		/// <summary>
		/// The installation process completed.
		/// </summary>
		Completed,
		/// <summary>
		/// The installation is currently being cancelled.
		/// </summary>
		Cancelling,
		/// <summary>
		/// The installation was cancelled by the user.
		/// </summary>
		Cancelled
	}
}
