using System;
using RALLEVEL.AutoUpdater.Installer;

namespace RALLEVEL.AutoUpdater.Common
{
	/// <summary>
	/// Base interface for all installers.
	/// </summary>
	public interface IInstaller : IUpdatePhase
	{
		/// <summary>
		/// Event that's raised when the status of the installer changes.
		/// </summary>
		event EventHandler<InstallerStatusEventArgs> StatusChanged;

		/// <summary>
		/// Event that's raised when the file installation progress changes.
		/// </summary>
		event EventHandler<InstallerProgressEventArgs> ProgressChanged;

		/// <summary>
		/// Event that's raised when an unrecoverable error occured and the installation is stopped.
		/// </summary>
		event EventHandler<UpdaterErrorEventArgs> Error;

		/// <summary>
		/// Gets the current status of the installer.
		/// </summary>
		InstallerStatus Status { get; }

		/// <summary>
		/// Gets the absolute path where the files are beeing installed.
		/// </summary>
		string InstallationFolder { get; }

		/// <summary>
		/// Tries to revert all changes that have been applied by the installer.
		/// </summary>
		void RevertChanges();
	}
}
