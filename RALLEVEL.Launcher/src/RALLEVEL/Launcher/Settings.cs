/*
 * Keeps the launcher's settings in Settings.config beside the launcher, exposed as typed
 * properties on a single Instance that stays null until Load runs. Load replaces Instance on each
 * call and creates the file with defaults when it is missing or loads it otherwise. Get and Set
 * add any name unknown to the base store on first use, and a read takes its value from the
 * matching property's DefaultValue attribute.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixvizo;

namespace RALLEVEL.Launcher
{
    #region Classes

    public sealed class Settings : Ixvizo.Settings
    {
        #region Static

        public static readonly string SettingsFilePath = Helpers.CombinePaths(Program.Folder, "Settings.config");

        public static Settings Instance { get; private set; }

        public static Settings Load()
        {
            Instance = new Settings();

            if (!File.Exists(SettingsFilePath))
            {
                // FileVersion is stamped only on this create path.
                Instance.FileVersion = Program.Version;
                Instance._CreateWithDefaults<Settings>();
            }
            else
                Instance._Load();

            return Instance;
        }

        #endregion

        #region Constructor

        private Settings() : base(SettingsFilePath)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// If no public property has this name, GetProperty returns null and the resulting
        /// exception is caught and logged, giving default(T). The attribute value is unboxed, so it
        /// must be exactly T, for example DefaultValue(true) for a bool.
        /// </summary>
        private T _GetDefaultValueFor<T>(string propertyName)
        {
            DefaultValueAttribute v = null;

            try
            {
                v = GetType().GetProperty(propertyName).GetCustomAttributes(false).OfType<DefaultValueAttribute>().FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Error("Unable to get the default value attribute for property '" + propertyName + "', error: " + e);
            }

            if (v != null)
                return (T)v.Value;

            Log.Note("No default value for property '" + propertyName + "' was found, returning type default.");
            return default(T);
        }

        /// <summary>
        /// A name the base rejects with UnknownSettingsException is stored with its default, so
        /// later reads find it in the store.
        /// </summary>
        public override T Get<T>(string name)
        {
            try
            {
                return base.Get<T>(name);
            }
            catch (UnknownSettingsException)
            {
                var v = _GetDefaultValueFor<T>(name);
                Add(name, v);

                return v;
            }
        }

        /// <summary>
        /// An unknown name is added with the given value instead of failing.
        /// </summary>
        public override void Set<T>(string name, T value)
        {
            try
            {
                base.Set(name, value);
            }
            catch (UnknownSettingsException)
            {
                Add(name, value);
            }
        }



        #endregion

        #region Properties

        /// <summary>
        /// Each property name equals its setting key, which is what lets _GetDefaultValueFor find
        /// these DefaultValue attributes.
        /// </summary>
        [DefaultValue(true)]
        public bool Use64BitExecutable
        {
            get { return Get<bool>("Use64BitExecutable"); }
            set { Set("Use64BitExecutable", value); }
        }

        [DefaultValue(false)]
        public bool ForceDx9
        {
            get { return Get<bool>("ForceDx9"); }
            set { Set("ForceDx9", value); }
        }

        [DefaultValue(true)]
        public bool ServerUse64BitExecutable
        {
            get { return Get<bool>("ServerUse64BitExecutable"); }
            set { Set("ServerUse64BitExecutable", value); }
        }

        /// <summary>
        /// Caches the decoded value so the stored long is converted once, and the setter keeps it
        /// in step with the store.
        /// </summary>
        private DateTime? lastCheckForUpdateCache;

        /// <summary>
        /// The value is stored as ToBinary under LastCheckForUpdateBin, which has no matching
        /// property. A missing entry therefore reads as default long 0, and FromBinary(0) gives
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LastCheckForUpdate
        {
            get
            {
                if (!lastCheckForUpdateCache.HasValue)
                    lastCheckForUpdateCache = DateTime.FromBinary(Get<long>("LastCheckForUpdateBin"));

                return lastCheckForUpdateCache.Value;
            }
            set
            {
                lastCheckForUpdateCache = value;
                Set("LastCheckForUpdateBin", value.ToBinary());
            }
        }

        [DefaultValue(true)]
        public bool AutoCheckForUpdates
        {
            get { return Get<bool>("AutoCheckForUpdates"); }
            set { Set("AutoCheckForUpdates", value); }
        }

        #endregion
    }

    #endregion
}
