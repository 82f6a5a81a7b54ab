/*
 * Tracks which launcher version last prepared the user profiles by keeping a marker Attr element
 * in each profile's attributes.xml. GetCurrentVersion reads that marker from the default profile
 * only. UpdateProfiles walks every folder under Launcher.ProfilesFolder, overwrites its
 * actionmaps.xml with default_actionmaps.xml and then rewrites the marker to
 * Launcher.RallevelVersion. Both public methods reach the marker through _GetVersionAttribute, so
 * a change to the marker's shape must keep reading and writing in step.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixvizo;

namespace RALLEVEL.Launcher
{
    /// <summary>
    /// Provides functionality for updating profile settings.
    /// </summary>
    public static class ProfileUpdater
    {
        #region Static

        public static readonly String DefaultProfileFolder = Helpers.CombinePaths(Launcher.ProfilesFolder, "default");

        /// <summary>
        /// Value of the name attribute that identifies the marker element;
        /// _UpdateProfileAttributeFile writes exactly this name, so GetCurrentVersion finds what
        /// UpdateProfiles stored.
        /// </summary>
        private const String AttributeName = "Multiplayer.RALLEVEL.Launcher.ProfileVersion";

        /// <summary>
        /// Returns the value attribute of the first root-level Attr element whose name equals
        /// AttributeName, or null when the document has no root, no such element, or the element
        /// has no value attribute.
        /// </summary>
        private static XAttribute _GetVersionAttribute(XDocument doc)
        {
            if (doc.Root == null)
            {
                Log.Warn("No XML document root element found in supplied document.");
                return null;
            }

            XElement attributeElem =
                doc.Root.Elements("Attr").Where(e => (e.Attribute("name") != null) && (e.Attribute("name").Value == AttributeName)).FirstOrDefault();

            XAttribute attribute = null;
            if (attributeElem != null)
                attribute = attributeElem.Attribute("value");
            return attribute;
        }

        /// <summary>
        /// Gets the current file version of the default profile's attributes file. If it is zero (meaning no version
        /// attribute available), returns "0.2.0" (last version before profile version adding was implemented).
        /// </summary>
        public static String GetCurrentVersion()
        {
            String filePath = Helpers.CombinePaths(DefaultProfileFolder, "attributes.xml");
            Log.Trace("Determining current profile file version based on file at '{0}'...", filePath);
            if (!File.Exists(filePath))
            {
                Log.Note("File does not exists, version information not avilable.");
                // Null here means there is no default profile file, unlike the "0.2.0" returned
                // for a file without a marker.
                return null;
            }

            XAttribute versionAttr = _GetVersionAttribute(XDocument.Load(filePath));
            String version = (versionAttr != null) ? versionAttr.Value : "0.2.0";
            Log.Note("Profiles files version number acquired: {0}", version);
            return version;
        }

        /// <summary>
        /// Updates all users profiles to work with the current RALLEVEL version.
        /// </summary>
        public static void UpdateProfiles()
        {
            Log.Trace("Updating all profiles avilable with the new actionmaps...");
            // Resolved against the current working directory; the check throws before any profile
            // is touched.
            String sourceActionMaps = Path.GetFullPath("default_actionmaps.xml");
            if (!File.Exists(sourceActionMaps))
                throw new LauncherException("Unable to update profile actionmaps: the default actionmaps file cannot be found on path '" + sourceActionMaps + "'.");
            foreach (String dir in Directory.GetDirectories(Launcher.ProfilesFolder))
            {
                Log.Trace("Updating '{0}'...", dir);
                String attrFilePath = Helpers.CombinePaths(dir, "attributes.xml");
                String actionMapsDestFilePath = Helpers.CombinePaths(dir, "actionmaps.xml");
                // The copy overwrites any existing actionmaps.xml and happens before the
                // attributes check, so a folder without attributes.xml still gets the new
                // actionmaps.
                File.Copy(sourceActionMaps, actionMapsDestFilePath, true);
                
                _UpdateProfileAttributeFile(attrFilePath);
                Log.Trace("Directory updated.");
            }
            Log.Trace("Update complete.");
        }

        private static void _UpdateProfileAttributeFile(String filePath)
        {
            if (!File.Exists(filePath))
            {
                Log.Warn("Unable to update profile attribute file '{0}': the file does not exist.", filePath);
                return;
            }
            XDocument doc = XDocument.Load(filePath);
            if (doc.Root == null)
            {
                Log.Warn("Unable to update profile attribute file '{0}': invalid XML document (no root).", filePath);
                return;
            }
            XAttribute versionAttr = _GetVersionAttribute(doc);
            // Removing the old marker element before adding the new one keeps a single marker
            // rather than appending another on every update.
            if (versionAttr != null)
                versionAttr.Parent.Remove();
            doc.Root.Add(new XElement("Attr",
            new XAttribute("name", AttributeName),
            new XAttribute("value", Launcher.RallevelVersion)));

            doc.Save(filePath);
        }

        #endregion Static
    }
}
