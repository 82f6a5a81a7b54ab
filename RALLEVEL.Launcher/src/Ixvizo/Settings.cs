using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;

namespace Ixvizo
{
	/// <summary>
	/// A lightweight XML-based settings class for storing basic data (like userinfo...) with simple API.
	/// </summary>
	/// <remarks>
	/// The structure of the XML settings file is as follows:
	/// <code>
	/// <Settings Version="settings_file_ver">
	///   <Setting Name="setting_name" Type="setting_type">setting_value</Setting>
	/// </Settings>
	/// </code></remarks>
	public class Settings : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// Occurs when a setting value is about to be changed.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;

		/// <summary>
		/// Occurs when a setting value is changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Occurs when any of the properties (keys) in the settings collection was added or modified, or the file version changed.
		/// </summary>
		public event EventHandler SettingsChanged;

		/// <summary>
		/// Occurs when the settings are being saved.
		/// </summary>
		public event EventHandler SettingsSaving;

		/// <summary>
		/// Loads the file from the specified file path.
		/// </summary>
		/// <param name="filePath">The path of the file to load from.</param>
		/// <returns>A new instance of <see cref="Settings"/> class.</returns>
		/// <exception cref="SettingsException">The specified file path was not found, or an exception occured when loading or parsing the settings.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="filePath"/> is null.</exception>
		/// <remarks>The specified local filepath must have read permissions allowed.</remarks>
		public static Settings Load(string filePath)
		{
			if (filePath == null)
				throw new ArgumentNullException("filepath");
			if (!File.Exists(filePath))
				throw new SettingsException(new FileNotFoundException("The settings file cannot be found on path '" + filePath + "'."));

			// _Load turns parse failures, such as a missing Version attribute or two Setting
			// elements with the same Name, into SettingsException.
			var settings = new Settings(filePath);
			settings._Load();
			return settings;
		}

		/// <summary>
		/// Creates a new settings file on the specified file path and returns its new instance.
		/// </summary>
		/// <param name="filePath">The path of the file to create.</param>
		/// <returns>A new instance of <see cref="Settings"/> class.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="filePath"/> is null.</exception>
		/// <remarks>The specified local filepath must have write permissions allowed.</remarks>
		public static Settings Create(string filePath)
		{
			return Create(filePath, new Version(1, 0), null);
		}

		/// <summary>
		/// Creates a new settings file on the specified file path with the specified version and returns its new instance.
		/// </summary>
		/// <param name="filePath">The path of the file to create.</param>
		/// <param name="version">The version of the new settings file.</param>
		/// <returns>A new instance of <see cref="Settings"/> class.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="filePath"/> is null.</exception>
		/// <remarks>The specified local filepath must have write permissions allowed.</remarks>
		public static Settings Create(string filePath, Version version)
		{
			return Create(filePath, version, null);
		}

		/// <summary>
		/// Creates a new settings file on the specified file path with the specified version and returns its new instance.
		/// </summary>
		/// <param name="filePath">The path of the file to create.</param>
		/// <param name="version">The version of the new settings file.</param>
		/// <param name="defaultSettings">The names and values of the settings to add to the new settings file, or <c>null</c>.</param>
		/// <returns>A new instance of <see cref="Settings"/> class.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="filePath"/> is null.</exception>
		/// <remarks>The specified local filepath must have write permissions allowed.</remarks>
		public static Settings Create(string filePath, Version version, IEnumerable<KeyValuePair<string, object>> defaultSettings)
		{
			if (filePath == null)
				throw new ArgumentNullException("filepath");

			var settings = new Settings(filePath);
			// _Create saves once, which replaces the rootless document with one holding a Settings
			// element. Add below needs that root to attach its elements.
			settings._Create();
			
			// Assigned after _Create, so the file first holds version 1.0 and the given version is
			// written by the Save at the end.
			settings.FileVersion = version;

			if (defaultSettings != null)
				foreach (var kvp in defaultSettings)
					settings.Add(kvp.Key, kvp.Value);
			settings.Save();
			return settings;
		}

		/// <summary>
		/// Gets the data file path that this <see cref="Settings"/> instance was created or loaded from.
		/// </summary>
		public string FilePath { get; private set; }

		/// <summary>
		/// Gets or sets the file version of the underlying file.
		/// </summary>
		public Version FileVersion
		{
			get { return version; }
			set
			{
				// Setting the version, including during parsing, raises SettingsChanged. It
				// reaches the file only on Save.
				version = value;
				this._FireSettingsChanged();
			}
		}

		private Version version = new Version(1, 0);
		/// <summary>
		/// The dictionary is what Save writes; the XML tree in doc is rebuilt from it each time.
		/// </summary>
		private readonly Dictionary<string, SettingInfo> settings = new Dictionary<string, SettingInfo>();

		/// <summary>
		/// Gets the last suppressed exception when some of the set or get methods was called and the method returned false.
		/// </summary>
		protected Exception _SuppressedException { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Settings"/> class.
		/// </summary>
		/// <param name="filePath">The local file path to load settings from or save settings to.</param>
		protected Settings(string filePath)
		{
			FilePath = filePath;
		}

		/// <summary>
		/// Loads an instance of <see cref="Settings"/> from the specified local file path.
		/// </summary>
		/// <exception cref="SettingsException">An error occured while parsing or loading the settings from the definition file.</exception>
		protected void _Load()
		{
			try
			{
				doc = XDocument.Load(FilePath);
			}
			catch (System.Xml.XmlException ex)
			{
				throw new SettingsException("Error parsing settings file from path '" + FilePath + "': " + ex.Message, ex);
			}
			this._Parse();
		}

		/// <summary>
		/// Creates a new data file at the local file path specified upon this class's construction.
		/// </summary>
		protected void _Create()
		{
			doc = new XDocument();
			Save();
		}

		/// <summary>
		/// Creates a new data file at the local file path specified upon this class's construction
		/// and initializes its content to the type with specified default value properties.
		/// </summary>
		/// <typeparam name="T">The type to initialize the default settings with.</typeparam>
		protected void _CreateWithDefaults<T>()
		{
			// The root is created first because Add attaches each new element to doc.Root.
			doc = new XDocument(new XElement("Settings", new XAttribute("Version", FileVersion.ToString())));
			// Only public instance properties declared on T itself are used. Inherited ones and
			// those without DefaultValue are skipped.
			PropertyInfo[] infos = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
			foreach (var info in infos)
			{
				var atr = info.GetCustomAttributes(false).OfType<DefaultValueAttribute>().FirstOrDefault();
				if (atr != null)
				{
					var value = atr.Value;
					var valueStr = value as string;

					if (valueStr != null)
					{
						// Placeholders expand to this machine's folders, e.g.
						// "{MyDocuments}\Saves" becomes the user's Documents path followed by
						// "\Saves". Non-string defaults are stored as they are.
						value = valueStr.Replace("{ProgramFiles}", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
							.Replace("{MyDocuments}", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
					}

					// value is typed object here, so every default is stored with Type "Object".
					// _Deserialize only checks for "Null", so reading still converts to the
					// requested type.
					this.Add(info.Name, value);
				}
			}

			Save();
		}

		/// <summary>
		/// Serializes the specified setting value to a string and returns it.
		/// </summary>
		/// <typeparam name="T">The type of the setting value being serialized.</typeparam>
		/// <param name="value">The value of the setting to serialize.</param>
		/// <param name="typeName">A reference to the custom or primitive type name of the setting value for serialization and deserialization purposes. Store this name with the serialized setting value. This name will also be used to store the setting value to setting file.</param>
		/// <returns>The string serialization of the <paramref name="value"/> value.</returns>
		/// <remarks>Overriders of this method should invoke the base class method first when the <typeparamref name="T"/>
		/// generic type is not a known primitive .NET type.</remarks>
		protected virtual string _Serialize<T>(T value, ref string typeName)
		{
			try
			{
				// Any exception from the conversion, including one from a null value, stores the
				// setting as type "Null" with text "NULL". The text does not depend on the culture.
				return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
			}
			catch
			{
				typeName = "Null";
				return "NULL";
			}
		}

		/// <summary>
		/// Deserializes the specified setting value serialized to a string and returns the deserialized value.
		/// </summary>
		/// <typeparam name="T">The type of the setting value to deserialize to.</typeparam>
		/// <param name="serValue">The string serialized value of the setting to deserialize.</param>
		/// <param name="storedTypeName">The type name of the serialized value used when the value was serialized.</param>
		/// <returns>The deserialized value, <paramref name="serValue"/>, of the setting.</returns>
		/// <remarks>Overriders of this method should invoke the base class method first when the <paramref name="storedTypeName"/>
		/// argument is not a known primitive .NET type.</remarks>
		protected virtual T _Deserialize<T>(string serValue, string storedTypeName)
		{
			// A "Null" type reads back as default(T), whatever the stored text.
			if (storedTypeName == "Null")
				return default(T);

			// Conversion follows the requested T, not the stored type name, and no culture; its
			// converter also reads enums, nullables, Guid and TimeSpan. E.g. "True" read as bool
			// gives true, while "abc" read as int throws.
			return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(serValue);
		}

		/// <summary>
		/// Parses the loaded XML document into this settings file.
		/// </summary>
		/// <exception cref="SettingsException">An error occured while parsing the settings.</exception>
		protected virtual void _Parse()
		{
			try
			{
				XElement root = doc.Root;
				this.FileVersion = new Version(root.Attribute("Version").Value);
				foreach (var element in root.Elements("Setting"))
				{
					var setting = SettingInfo.Parse(element);
					// Duplicate Name attributes make Dictionary.Add throw, so such a file fails to
					// load.
					settings.Add(setting.Name, setting);
				}
			}
			catch (Exception ex)
			{
				throw new SettingsException("Error parsing settings file from path '" + FilePath + "': " + ex.Message,
					ex);
			}
		}

		/// <summary>
		/// Fires the <see cref="Settings.SettingsChanged"/> event.
		/// </summary>
		protected void _FireSettingsChanged()
		{
			// Copying the delegate first avoids a race with a handler being removed between the
			// check and the call.
			var eventHandler = SettingsChanged;
			if (eventHandler != null)
				eventHandler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Fires the <see cref="Settings.SettingsSaving"/> event.
		/// </summary>
		protected void _FireSettingsSaving()
		{
			var eventHandler = SettingsSaving;
			if (eventHandler != null)
				eventHandler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Fires the <see cref="Settings.PropertyChanging"/> event.
		/// </summary>
		protected void _FirePropertyChanging(string settingName)
		{
			var eventHandler = PropertyChanging;
			if (eventHandler != null)
			{
				var info = new PropertyChangingEventArgs(settingName);
				eventHandler(this, info);
			}
		}

		/// <summary>
		/// Fires the <see cref="Settings.PropertyChanged"/> event.
		/// </summary>
		protected void _FirePropertyChanged(string settingName)
		{
			var eventHandler = PropertyChanged;
			if (eventHandler != null)
			{
				var info = new PropertyChangedEventArgs(settingName);
				eventHandler(this, info);
			}
		}

		/// <summary>
		/// Adds a new setting to this settings file.
		/// </summary>
		/// <typeparam name="T">The type of the setting value.</typeparam>
		/// <param name="name">The name of the new setting. Unique names only, duplicate name will throw.</param>
		/// <param name="value">The value to store in the new setting.</param>
		/// <exception cref="ArgumentException">The key already exists in the settings.</exception>
		public void Add<T>(string name, T value)
		{
			// typeName is the static type of T, e.g. "Int32" for an int or "Object" for a boxed
			// value. _Serialize may change it to "Null".
			string typeName = typeof(T).Name;
			string sValue = _Serialize(value, ref typeName);
			// Dictionary.Add throws ArgumentException for a duplicate name. The element already
			// attached to doc is not saved, because Save writes only dictionary entries.
			settings.Add(name, SettingInfo.Create(doc, name, typeName, sValue));
			_FireSettingsChanged();
		}

		/// <summary>
		/// Retrieves the value of the specified setting.
		/// </summary>
		/// <typeparam name="T">The type of the value to retrieve.</typeparam>
		/// <param name="name">The name of the setting to retrieve value from.</param>
		/// <returns>The vlaue of the setting.</returns>
		/// <exception cref="UnknownSettingsException">There is not such setting as <paramref name="name"/>.</exception>
		public virtual T Get<T>(string name)
		{
			SettingInfo info;
			try
			{
				// Any lookup failure, including a null name, becomes UnknownSettingsException.
				// Conversion errors from _Deserialize below are not wrapped.
				info = settings[name];
			}
			catch (Exception)
			{
				throw new UnknownSettingsException(name, "Error getting item '" + name + "': no item with the specified name exists.");
			}

			return _Deserialize<T>(info.Value, info.TypeName);
		}

		/// <summary>
		/// Tries to retrieve the value of the specified setting.
		/// </summary>
		/// <typeparam name="T">The type of the value to retrieve.</typeparam>
		/// <param name="name">The name of the setting to retrieve value from.</param>
		/// <param name="value">The value that was retrieved. If this function returns true, this parameter is the value retrieved. If this function returns false, this parameter is the default for type <typeparamref name="T"/>.</param>
		/// <returns><c>true</c> if the value of the setting was retrieved successfully, otherwise <c>false</c>.</returns>
		/// <remarks>This sets <see cref="Settings._SuppressedException"/> to the exception that caused the retrieval to fail.</remarks>
		public bool TryGet<T>(string name, out T value)
		{
			try
			{
				value = this.Get<T>(name);
				return true;
			}
			catch (Exception ex)
			{
				// Conversion errors are caught here as well, so false can mean a missing setting
				// or a value that did not convert.
				_SuppressedException = ex;
				value = default(T);
				return false;
			}
		}

		/// <summary>
		/// Checks whether the specified setting exists.
		/// </summary>
		/// <param name="name">The name of the setting.</param>
		/// <returns><c>true</c> if the setting exists, otherwise <c>false</c>.</returns>
		public bool Exists(string name)
		{
			return settings.ContainsKey(name);
		}

		/// <summary>
		/// Sets the specified setting to the specified value.
		/// </summary>
		/// <typeparam name="T">The type of the value to set.</typeparam>
		/// <param name="name">The name of the setting to retrieve value from.</param>
		/// <param name="value">The new value of the setting.</param>
		/// <exception cref="UnknownSettingsException">The setting could not be stored.</exception>
		public virtual void Set<T>(string name, T value)
		{
			// PropertyChanging fires before anything is stored, so handlers still read the old
			// value.
			_FirePropertyChanging(name);

			string typeName = typeof(T).Name;
			string sValue = _Serialize<T>(value, ref typeName);
			var newSetting = SettingInfo.Create(doc, name, typeName, sValue);
			try
			{
				settings[name] = newSetting;
			}
			catch (Exception)
			{
				throw new UnknownSettingsException(name,
					"Error setting item '" + name + "' to value '" + (value as string) + "': no item with the specified name exists.");
			}

			_FirePropertyChanged(name);
			_FireSettingsChanged();
		}

		/// <summary>
		/// Tries to assign the specified setting with the specified value.
		/// </summary>
		/// <typeparam name="T">The type of the value to assign.</typeparam>
		/// <param name="name">The name of the setting to assign value to.</param>
		/// <param name="value">The value to assign the setting to.</param>
		/// <returns><c>true</c> if the value of the setting was set successfully, otherwise <c>false</c>.</returns>
		/// <remarks>This sets <see cref="Settings._SuppressedException"/> to the exception that caused the assignment to fail.</remarks>
		public bool TrySet<T>(string name, T value)
		{
			try
			{
				this.Set<T>(name, value);
				return true;
			}
			catch (Exception ex)
			{
				_SuppressedException = ex;
				return false;
			}
		}

		/// <summary>
		/// Saves the settings collection to the file.
		/// </summary>
		public virtual void Save()
		{
			// Raised before the snapshot is taken, so changes made by handlers are included in the
			// written file.
			this._FireSettingsSaving();

			// The document is rebuilt from the dictionary, so elements of replaced settings left
			// in the old tree are dropped. Elements that still have a parent are copied into the
			// new tree by LINQ to XML.
			var newDoc = new XDocument(new XElement("Settings",
				new XAttribute("Version", FileVersion.ToString()),
				settings.Select(kvp => kvp.Value.Element).ToArray()));

			newDoc.Save(FilePath);

			// doc is switched only after the write succeeds. If saving to disk throws, the
			// previous tree stays in use.
			doc = newDoc;
		}


		XDocument doc;
        /// <summary>
        /// Pairs a setting's name, type name and text with the XML element that represents it.
        /// </summary>
        protected struct SettingInfo
        {
            public static SettingInfo Parse(XElement source)
            {
                // A Setting element without a Name or Type attribute throws NullReferenceException
                // here. Value is the element's whole text content.
                return new SettingInfo
                {
                    Element = source,
                    Name = source.Attribute("Name").Value,
                    TypeName = source.Attribute("Type").Value,
                    Value = source.Value
                };
            }

            public static SettingInfo Create(XDocument doc, string name, string typeName, string value)
            {
                var element = new XElement("Setting");
                element.Add(new XAttribute("Name", name));
                element.Add(new XAttribute("Type", typeName));
                element.SetValue(value);
                // Requires doc to have a root element; a rootless document throws here.
                doc.Root.Add(element);
                return new SettingInfo { Name = name, TypeName = typeName, Value = value, Element = element };
            }

            public string Name { get; private set; }
            public string TypeName { get; private set; }
            public string Value { get; private set; }
            public XElement Element { get; private set; }
        }
    }
}
