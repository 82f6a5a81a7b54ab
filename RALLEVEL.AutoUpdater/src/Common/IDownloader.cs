using System;
using RALLEVEL.AutoUpdater.Downloader;

namespace RALLEVEL.AutoUpdater.Common
{
	/// <summary>
	/// Interface for the torrent downloader component.
	/// </summary>
	public interface IDownloader : IUpdatePhase
	{
		/// <summary>
		/// Gets the current downloader status.
		/// </summary>
		DownloaderStatus Status { get; }

		/// <summary>
		/// The total size of the torrent.
		/// </summary>
		long TotalSize { get; }

		/// <summary>
		/// Event that's raised when the downloader status changes.
		/// </summary>
		event EventHandler<DownloaderStatusEventArgs> StatusChanged;
		/// <summary>
		/// Event that's raised when the amount of downloaded bytes changes.
		/// </summary>
		event EventHandler<DownloaderProgressEventArgs> ProgressChanged;
		/// <summary>
		/// Event that's raised when the download or upload speed changes.
		/// </summary>
		event EventHandler<DownloaderSpeedEventArgs> DownloadSpeedChanged;
		/// <summary>
		/// Event that's raised when the amount of connected peers changes.
		/// </summary>
		event EventHandler<DownloaderPeerEventArgs> PeerCountChanged;

		/// <summary>
		/// The bittorrent download path.
		/// </summary>
		string TorrentPath { get; }

		/// <summary>
		/// Gets if this instance is currently able to seed files to other peers.
		/// </summary>
		bool IsSeeding { get; }

		/// <summary>
		/// Starts to swarm the file that was downloaded by this downloader instance.
		/// </summary>
		void StartSeeding();
	}
}
