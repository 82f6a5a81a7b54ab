namespace RALLEVEL.AutoUpdater.Downloader
{
	/// <summary>
	/// Enumerates all possible states of the Downloader.
	/// </summary>
	public enum DownloaderStatus
	{
		/// <summary>
		/// None of the following
		/// </summary>
		Idle,

		/// <summary>
		/// The downloader is working on initializing
		/// </summary>
		Hashing,

		/// <summary>
		/// The downloader is fully initiated and the state is Downloading
		/// </summary>
		Downloading,

		/// <summary>
		/// The downloader has completed the task and the state is Complete
		/// </summary>
		Completed,

		/// <summary>
		/// The downloader has been paused by the user
		/// </summary>
		Paused,

		/// <summary>
		/// The downloader is currently listening for ClientEngine.StopAll() to complete
		/// </summary>
		Stopping,

		/// <summary>
		/// The downloader has finished listening for ClientEngine.StopAll() to complete
		/// </summary>
		Stopped,
	}
}
