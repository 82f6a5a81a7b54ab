/*
 * Keeps named, typed settings in an XML file: a Settings root with a Version attribute and one
 * Setting element per entry, holding Name and Type attributes and the serialized value as text.
 * Load reads the file through _Load and _Parse into a name-keyed dictionary, while Create and
 * _CreateWithDefaults build a fresh document, add entries and write it. Add and Set serialize
 * through the overridable _Serialize and append an element to the current document's root, so a
 * rooted document must exist first; Get converts back through _Deserialize. Save rebuilds the
 * whole file from the dictionary after raising SettingsSaving, and changes raise SettingsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
namespace Ixvizo
{
    public class Settings : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public static Settings Load(string filePath)
        {
            if (filePath == null)
                throw new System.ArgumentNullException("filepath");

            // A missing file is reported as a SettingsException wrapping FileNotFoundException,
            // the same exception type _Load and _Parse throw for bad content.
            if (!File.Exists(filePath))
                throw new SettingsException(new FileNotFoundException("The settings file cannot be found on path '" + filePath + "'."));

            var result = new Settings(filePath);
            result._Load();
            return result;
        }

        public static Settings Create(string filePath)
        {
            // Defaults to version 1.0 and no initial entries.
            return Create(filePath, new Version(1, 0), null);
        }
        public static Settings Create(string filePath, Version version)
        {
            return Create(filePath, version, null);
        }
        public static Settings Create(string filePath, Version version, IEnumerable<KeyValuePair<string, object>> defaultSettings)
        {
            if (filePath == null)
                throw new ArgumentNullException("filepath");

            var result = new Settings(filePath);
            // _Create must run before FileVersion and Add, because its Save gives doc the Settings
            // root that SettingInfo.Create appends to; the Save at the end rewrites the file with
            // the given version and defaults.
            result._Create();
            result.FileVersion = version;
            if (defaultSettings != null)
            {
                foreach (var kvp in defaultSettings)
                {
                    result.Add(kvp.Key, kvp.Value);
                }
            }
            result.Save();
            return result;
        }
        public string FilePath { get; private set; }
        public Version FileVersion
        {
            get { return version; }
            // Raises SettingsChanged on every assignment, even of an equal version, including the
            // one made while parsing a loaded file.
            set
            {
                version = value;
                _FireSettingsChanged();
            }
        }
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler SettingsChanged;
        public event EventHandler SettingsSaving;
        protected Exception _SuppressedException { get; private set; }
        /// <summary>
        /// Used until Create or a loaded file's Version attribute replaces it; Save writes it as
        /// the root's attribute.
        /// </summary>
        Version version = new Version(1, 0);
        /// <summary>
        /// Current document; Add and Set append elements to its root, and Save replaces it with the
        /// document just written.
        /// </summary>
        XDocument doc;
        /// <summary>
        /// Entries keyed by name with the default case-sensitive comparison; this dictionary, not
        /// doc, is what Save writes.
        /// </summary>
        readonly Dictionary<string, SettingInfo> settings = new Dictionary<string, SettingInfo>();
        protected Settings(string filePath)
        {
            // This ctor is protected to allow subclasses to hide everything:
            // Implement a Load and Create function on your secure settings,
            // and have them reference _Load, _CreateWithDefaults<TSettings>, _Create,
            // and then the function to create your settings.
            FilePath = filePath;
        }
        protected void _Load()
        {
            try { doc = XDocument.Load(FilePath); }
            catch (System.Xml.XmlException ex) { throw new SettingsException("Error parsing settings file from path '" + FilePath + "': " + ex.Message, ex); }
            _Parse();
        }
        protected void _Create()
        {
            // The empty document has no root; Save replaces it with one holding the Settings root,
            // which later Add calls need.
            doc = new XDocument();
            Save();
        }
        protected void _CreateWithDefaults<T>()
        {
            doc = new XDocument(new XElement("Settings", new XAttribute("Version", FileVersion.ToString())));
            // Only public instance properties declared on T itself count, and only those carrying
            // DefaultValueAttribute become entries.
            var properties = typeof(T).GetProperties(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            foreach (var prop in properties)
            {
                var attributes = prop.GetCustomAttributes(false);
                var defVal = attributes.OfType<DefaultValueAttribute>().FirstOrDefault();
                if (defVal != null)
                {
                    var value = defVal.Value;
                    if (value is string)
                    {
                        // Placeholders expand once at creation, so a default of
                        // "{MyDocuments}\Logs" is stored with the user's documents folder path in
                        // place of the token.
                        value = (value as string).Replace("{ProgramFiles}", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)).
                            Replace("{MyDocuments}", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    }
                    // value is typed object here, so Add<object> runs and the stored Type
                    // attribute is "Object"; Get still converts by its caller's type argument.
                    Add(prop.Name, value);
                }
            }
            Save();
        }
        /// <summary>
        /// A null value makes ToString throw; the catch turns that, or any other ToString failure,
        /// into the text "NULL" with type name "Null", which _Deserialize maps back to default(T).
        /// </summary>
        protected virtual string _Serialize<T>(T value, ref string typeName)
        {
            // Default implementation - you can use this as the basis for a different serialization mechanic
            try { return value.ToString(); }
            catch { typeName = "Null";  return "NULL"; }
        }
        protected virtual T _Deserialize<T>(string serValue, string storedTypeName)
        {
            // Default implementation - you can use this as the basis for a different deserialization mechanic
            if (storedTypeName == "Null") return default(T);
            // The stored type name is used only to detect "Null"; the conversion target is the
            // caller's T, read by its converter, which also reads enums, nullables, Guid and
            // TimeSpan. The converter and ToString both follow the current culture, so a double
            // written as "1,5" reads back only under a culture with the same decimal separator.
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(serValue);
        }
        protected virtual void _Parse()
        {
            // Wraps a missing root or Version attribute, an unparsable version, a Setting without
            // Name or Type, and duplicate names. Malformed XML is wrapped earlier, in _Load.
            try
            {
                var root = doc.Root;
                // Assigning through the property raises SettingsChanged during loading.
                FileVersion = new Version(root.Attribute("Version").Value);
                foreach (var element in root.Elements("Setting"))
                {
                    var setting = SettingInfo.Parse(element);
                    settings.Add(setting.Name, setting);
                }
            }
            catch (Exception ex) { throw new SettingsException("Error parsing settings file from path '" + FilePath + "': " + ex.Message, ex); }
        }
        protected void _FireSettingsChanged()
        {
            // Copying the delegate first means a handler removed after the null check cannot leave
            // a null to invoke; every raiser below uses the same pattern.
            var del = SettingsChanged;
            if (del != null)
                del(this, System.EventArgs.Empty);
        }
        protected void _FireSettingsSaving()
        {
            var del = SettingsSaving;
            if (del != null)
                del(this, System.EventArgs.Empty);
        }
        protected void _FirePropertyChanging(string settingName)
        {
            var del = PropertyChanging;
            if (del != null)
            {
                var args = new PropertyChangingEventArgs(settingName);
                del(this, args);
            }
        }
        protected void _FirePropertyChanged(string settingName)
        {
            var del = PropertyChanged;
            if (del != null)
            {
                var args = new PropertyChangedEventArgs(settingName);
                del(this, args);
            }
        }
        public void Add<T>(string name, T value)
        {
            // The type name comes from the static type argument, so Add("Port", 8080) stores
            // "Int32"; _Serialize may change it to "Null".
            var typeName = typeof(T).Name;
            var serName = _Serialize(value, ref typeName);
            // Dictionary.Add throws ArgumentException for a name already present; Set is the way
            // to change an existing entry.
            settings.Add(name, SettingInfo.Create(doc, name, typeName, serName));
            _FireSettingsChanged();
        }
        public virtual T Get<T>(string name)
        {
            SettingInfo setting;
            // A missing name is reported as UnknownSettingsException; conversion errors from
            // _Deserialize propagate unchanged.
            try { setting = settings[name]; }
            catch (Exception)
            {
                throw new UnknownSettingsException(name, "Error getting item '" + name + "': no item with the specified name exists.");
            }
            return _Deserialize<T>(setting.Value, setting.TypeName);
        }
        public bool TryGet<T>(string name, out T value)
        {
            try
            {
                value = Get<T>(name);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, missing name or failed conversion, is kept here; it is overwritten
                // by the next failing TryGet or TrySet and not cleared on success.
                _SuppressedException = ex;
                value = default(T);
                return false;
            }
        }
        public bool Exists(string name)
        {
            return settings.ContainsKey(name);
        }
        public virtual void Set<T>(string name, T value)
        {
            // PropertyChanging fires before the new value is serialized or stored, so handlers
            // still read the old value through Get.
            _FirePropertyChanging(name);
            var typeName = typeof(T).Name;
            var serName = _Serialize(value, ref typeName);
            // Each call appends a new element to doc without removing the earlier one; Save writes
            // only the element the dictionary holds.
            var setting = SettingInfo.Create(doc, name, typeName, serName);
            try
            {
                settings[name] = setting;
            }
            catch (Exception)
            {
                throw new UnknownSettingsException(name, "Error setting item '" + name + "' to value '" + (value as string) + "': no item with the specified name exists.");
            }
            // PropertyChanged and then SettingsChanged fire only once the dictionary holds the new
            // value.
            _FirePropertyChanged(name);
            _FireSettingsChanged();
        }
        public bool TrySet<T>(string name, T value)
        {
            try
            {
                Set(name, value);
                return true;
            }
            catch (System.Exception ex)
            {
                _SuppressedException = ex;
                return false;
            }
        }
        public virtual void Save()
        {
            // SettingsSaving is raised before the document is built, so values a handler sets here
            // are included in this write.
            _FireSettingsSaving();
            // The file is rebuilt from the dictionary, one Setting element per entry in
            // enumeration order, under a root carrying the current FileVersion.
            var newDoc = new XDocument(
                            new XElement("Settings",
                                new XAttribute("Version", FileVersion.ToString()),
                                settings.Select((kvp) => kvp.Value.Element).ToArray()
                            )
                         );
            newDoc.Save(FilePath);
            // doc is replaced only after the write succeeds, so if saving throws the previous
            // document stays current.
            doc = newDoc;
        }
        /// <summary>
        /// One entry: its name, stored type name, serialized text and the XML element that Save
        /// writes.
        /// </summary>
        protected struct SettingInfo
        {
            /// <summary>
            /// A missing Name or Type attribute throws NullReferenceException here, which _Parse
            /// wraps; Value is the element's whole text content.
            /// </summary>
            public static SettingInfo Parse(XElement source)
            {
                return new SettingInfo
                {
                    Element = source,
                    Name = source.Attribute("Name").Value,
                    TypeName = source.Attribute("Type").Value,
                    Value = source.Value
                };
            }
            /// <summary>
            /// Appends the new element to doc.Root, so doc must already have a root; the returned
            /// struct keeps that element for Save.
            /// </summary>
            public static SettingInfo Create(XDocument doc, string name, string typeName, string value)
            {
                var element = new XElement("Setting");
                element.Add(new XAttribute("Name", name), new XAttribute("Type", typeName));
                element.SetValue(value);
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
