/*
 * Loads and saves a server's level rotation as XML at a fixed path. Initialize reads the root's
 * randomize flag and turns each level element into a ServerLevel via ServerLevel.FromSettings,
 * logging and skipping malformed entries. A missing file yields an empty rotation with randomize
 * off. Save writes the same layout back, so a loaded rotation can be edited through Levels and
 * Randomize and then stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;

namespace RALLEVEL.Launcher
{
    public sealed class ServerLevelrotation : IEnumerable<ServerLevel>
    {
        #region Public/private methods

        public static ServerLevelrotation Initialize()
        {
            List<ServerLevel> serverLevels = new List<ServerLevel>();
            bool randomize = false;

            if (File.Exists(FilePath))
            {
                Ixvizo.Log.Trace("Parsing level rotation file '{0}'...", FilePath);

                // Only a missing file is handled above; a file that is not well-formed XML makes
                // XDocument.Load throw out of Initialize.
                XDocument doc = XDocument.Load(FilePath);
                if (doc.Root != null)
                {
                    var randomizeAttr = doc.Root.Attribute("randomize");
                    if (randomizeAttr != null)
                        randomize = randomizeAttr.Value == "1";

                    // _ParseLevels is a lazy iterator, so AddRange is what actually runs the
                    // parsing and its log notes.
                    serverLevels.AddRange(_ParseLevels(doc.Root));
                    Ixvizo.Log.Trace("Parsing completed successfully, loaded {0} levels (randomize: {1}).", serverLevels.Count, randomize);
                }
                else
                    Ixvizo.Log.Note("The level rotation file seems to be empty.");
            }
            return new ServerLevelrotation(randomize, serverLevels);
        }

        private static IEnumerable<ServerLevel> _ParseLevels(XElement root)
        {
            // Only direct children named level are read; the root element's own name is not
            // checked.
            foreach (var levelElement in root.Elements("level"))
            {
                XAttribute nameAttr = levelElement.Attribute("name");
                XAttribute gameRuleAttr = levelElement.Attribute("gameRules");
                if (nameAttr == null || gameRuleAttr == null)
                {
                    Ixvizo.Log.Note("Discarded a <level> element: either the 'name' or 'gameRules' attribute is missing.");
                    continue;
                }
                string mapName = nameAttr.Value;
                Dictionary<string, string> settings = new Dictionary<string, string>();

                foreach (var settingElement in levelElement.Elements("setting"))
                {
                    XAttribute settingAttr = settingElement.Attribute("setting");
                    if (settingAttr == null)
                    {
                        Ixvizo.Log.Note("Discarded a setting for level '{0}': the 'setting' attribute is missing.", mapName);
                        continue;
                    }

                    string settingStr = settingAttr.Value;
                    if (!settingStr.Contains(" "))
                    {
                        Ixvizo.Log.Note("Discarded a setting for level '{0}': the 'setting' attribute value '{1}' is of invalid format.", mapName, settingStr);
                        continue;
                    }
                    // Split in name / value and insert it in our dictionary.
                    string[] settingStr2 = settingStr.Split(' ');
                    // For "timelimit 20" this adds timelimit → 20. In "a b c" the extra part c is
                    // dropped. A repeated setting name makes Add throw outside the try below,
                    // which ends Initialize.
                    settings.Add(settingStr2[0], settingStr2[1]);
                }

                ServerLevel resultLevel;
                try
                {
                    // Any exception from FromSettings drops just this level, so the rest of the
                    // rotation still loads.
                    resultLevel = ServerLevel.FromSettings(nameAttr.Value, gameRuleAttr.Value, settings);
                }
                catch (Exception e)
                {
                    Ixvizo.Log.Note("Error parsing the level settings for map '{0}', causing exception below. The level will be ignored.", mapName);
                    Ixvizo.Log.LogException(e);
                    continue;
                }

                yield return resultLevel;
            }
        }

        public bool Randomize { get; set; }
        /// <summary>
        /// Holds the list built by Initialize, and Save writes whatever it contains at the time of
        /// the call.
        /// </summary>
        public IList<ServerLevel> Levels { get; private set; }

        private ServerLevelrotation(bool randomize, IList<ServerLevel> levels)
        {
            this.Randomize = randomize;
            this.Levels = levels;
        }

        private IEnumerable<XElement> _GetLevelsAsXml()
        {
            foreach (ServerLevel level in Levels)
            {
                var levelElement = new XElement("level",
                    new XAttribute("name", level.MapName),
                    new XAttribute("gameRules", LevelHelpers.SerializeGameRuleName(level.GameRules)));

                foreach (var setting in level.GetSettings())
                    levelElement.Add(new XElement("setting", new XAttribute("setting", setting.Key + " " + setting.Value)));

                yield return levelElement;
            }
        }

        /// <summary>
        /// Saves the currently loaded rotation to FilePath
        /// </summary>
        public void Save()
        {
            Ixvizo.Log.Trace("Saving the level rotation on path '{0}'...", FilePath);

            XDocument doc = new XDocument(
                new XElement("levelRotation",
                    new XAttribute("randomize", (Randomize ? "1" : "0")),
                    _GetLevelsAsXml()
                )
            );
            // Replaces any existing file at FilePath.
            doc.Save(FilePath);

            Ixvizo.Log.Trace("The level rotation has been saved successfully.");
        }

        public IEnumerator<ServerLevel> GetEnumerator()
        {
            return Levels.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
        #region Public fields

        /// <summary>
        /// Resolved against the working directory when the class is first used, so changing the
        /// directory later does not move the file.
        /// </summary>
        public static readonly string FilePath = Path.GetFullPath("levelrotation.xml");

        #endregion
    }
}
