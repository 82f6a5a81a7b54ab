namespace RALLEVEL.AutoUpdater
{
	/// <summary>
	/// Enumeration of possible updater / updating states.
	/// </summary>
	public enum UpdaterPhase
	{
		/// <summary>
		/// The updater is currently idle.
		/// </summary>
		Idle,
		/// <summary>
		/// Checking for updates is in progress.
		/// </summary>
		Checking,
		/// <summary>
		/// A torrent is being downloaded.
		/// </summary>
		Downloading,
		/// <summary>
		/// An archived (ZIP) is being extracted.
		/// </summary>
		Extracting,
		/// <summary>
		/// An update is being installed.
		/// </summary>
		Installing,
		/// <summary>
		/// Process completed successfully.
		/// </summary>
		Completed,
	}

	/// <summary>
	/// Privilages checking phase enumeration.
	/// Listed in the order in which privileges are checked, from None through Completed.
	/// </summary>
	public enum PrivilagesCheckPhase
	{
		None,
		FileWrite,
		FileMove,
		FileDelete,
		Completed
	}

	/// <summary>
	/// Predefined exit codes.
	/// </summary>
	public enum ExitCode
	{
		/// <summary>
		/// Normal and successful termination.
		/// </summary>
		Success = 0,
		/// <summary>
		/// No update available.
		/// </summary>
		NoUpdateAvailable = 1,
		/// <summary>
		/// User declined update prompt.
		/// </summary>
		UserDeclinedUpdate = 2,
		/// <summary>
		/// Error during application initialization.
		/// </summary>
		ErrorInitializing = -1,
		/// <summary>
		/// Error during update process.
		/// </summary>
		ErrorUpdating = -2
	}

	/// <summary>
	/// Enumeration of possible updated targets.
	/// </summary>
	public enum UpdateTarget
	{
		/// <summary>
		/// No special target.
		/// </summary>
		None,
		/// <summary>
		/// RALLEVEL is the target.
		/// </summary>
		RALLEVEL,
		/// <summary>
		/// The launcher is the target.
		/// </summary>
		AutoUpdater
	}
}
