/*
 * Carries the previous and the new InstallerStatus to handlers of an installer status change; the
 * constructor is the only place that sets them.
 */
using System;

namespace RALLEVEL.AutoUpdater.Installer
{
    public class InstallerStatusEventArgs : EventArgs
    {
        #region Properties
        public InstallerStatus OldStatus { get; private set; }
        public InstallerStatus NewStatus { get; private set; }
        #endregion

        #region Constructor
        public InstallerStatusEventArgs(InstallerStatus oldStatus, InstallerStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
        #endregion
    }
}
