using System;

namespace RALLEVEL.AutoUpdater
{
    /// <summary>
    /// An update from the update list: its target, its from- and to-versions, the mirrors of its
    /// torrent file and its release notes.
    /// </summary>
    public class UpdateInfo
    {
        #region Static
        /// <summary>
        /// Stands for "no update": it has no versions.
        /// </summary>
        public static readonly UpdateInfo Default = new UpdateInfo(UpdateTarget.None, null, null, new string[0], null);
        #endregion

        #region Properties
        public UpdateTarget Target { get; private set; }
        public Version VersionFrom { get; private set; }
        public Version VersionTo { get; private set; }
        public string[] DownloadMirrors { get; private set; }
        public Ixvizo.Lazy<string> ReleaseNotes { get; private set; }

        public bool IsDefault
        {
            get { return ReferenceEquals(this, Default); }
        }

        /// <summary>
        /// A full release installs over any version; its from-version is 0.0.0.
        /// </summary>
        public bool IsFullRelease
        {
            get { return VersionFrom != null && VersionFrom.ToString(3) == "0.0.0"; }
        }

        /// <summary>
        /// A full release over an installed build goes into a new build folder, which replaces the
        /// current one once the update is completed.
        /// </summary>
        public bool IsNewBuild
        {
            get { return IsFullRelease && Rallevel.Version.ToString(3) != "0.0.0"; }
        }

        public string VersionString
        {
            get { return VersionTo.ToString(3); }
        }

        /// <summary>
        /// The folder of this update's downloaded files: its own folder in the Updates folder, or
        /// for a new build, the Updates folder inside the new build's folder beside the current one.
        /// </summary>
        public string DownloadPath
        {
            get
            {
                if (IsNewBuild)
                    return Helpers.CombinePaths(Rallevel.ModsFolder, "rallevel-v" + VersionString, Rallevel.UpdatesFolderName);

                return Helpers.CombinePaths(Rallevel.UpdatesFolder, string.Format("{0}-{1}-{2}", Target, VersionFrom.ToString(3), VersionString));
            }
        }
        #endregion

        #region Constructor
        public UpdateInfo(UpdateTarget target, Version versionFrom, Version versionTo, string[] downloadMirrors, Ixvizo.Lazy<string> releaseNotes)
        {
            Target = target;
            VersionFrom = versionFrom;
            VersionTo = versionTo;
            DownloadMirrors = downloadMirrors;
            ReleaseNotes = releaseNotes;
        }
        #endregion

        public override string ToString()
        {
            if (IsDefault)
                return "(no update)";

            return string.Format("{0} {1} -> {2} ({3} mirrors)", Target, VersionFrom.ToString(3), VersionTo.ToString(3), DownloadMirrors.Length);
        }
    }
}
