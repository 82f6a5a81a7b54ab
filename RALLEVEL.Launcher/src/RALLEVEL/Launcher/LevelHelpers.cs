using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvizo;

namespace RALLEVEL.Launcher
{
    /// <summary>
    /// Provides functionality for working with levels.
    /// </summary>
    public static class LevelHelpers
    {
        #region Static

        private static readonly Dictionary<String, String> _GameRules = new Dictionary<String, String>()
        {
            {"SA", "Solaris Arena"},
            {"ToS", "Test Of Strength"},
            {"TC", "Terrain Control"},
            {"FFA", "Free For All"},
            {"TSA", "Team Solaris Arena"},
            {"LMS", "Last Man Standing"},
        };

        private static readonly Dictionary<String, String> _GameRuleCopyMaps = new Dictionary<string, string>()
        {
            {"TSA", "ToS"},
            {"SA", "LMS"},
        };

        public static Dictionary<String, String> GetGameRules()
        {
            return _GameRules;
        }

        public static IEnumerable<KeyValuePair<String, String>> GetLevels()
        {
            List<KeyValuePair<String, String>> levels = new List<KeyValuePair<string, string>>();

            // Made full: Mono maps the backslashes of full paths only.
            String levelsRootDir = Path.GetFullPath(Helpers.CombinePaths("Game", "Levels", "Multiplayer"));

            Dictionary<String, String> gameModes = GetGameRules();

            foreach (String gameModeDir in Directory.GetDirectories(levelsRootDir))
            {
                String gameModeName = Path.GetFileName(gameModeDir);
                if (!gameModes.ContainsKey(gameModeName))
                {
                    Log.Note("Unknown game rule '{0}' found, ignoring.", gameModeName);
                    continue;
                }
                
                foreach (String levelDir in Directory.GetDirectories(gameModeDir))
                {
                    if ((!File.Exists(Helpers.CombinePaths(levelDir, "level.pak"))) || (!Path.GetFileName(levelDir).StartsWith(gameModeName + "_")))
                        continue;

                    String mapName = ("Multiplayer/" + gameModeName + "/" + Path.GetFileName(levelDir));

                    levels.Add(new KeyValuePair<string, string>(mapName, gameModeName));

                    String otherGameMode;
                    if (_GameRuleCopyMaps.TryGetValue(gameModeName, out otherGameMode))
                        levels.Add(new KeyValuePair<string, string>(mapName, otherGameMode));
                }
            }
            return levels;
        }

        public static String GetShortMapName(String mapName)
        {
            if (mapName.Contains("/"))
                return mapName.Substring(mapName.LastIndexOf("/") + 1);
            return mapName;
        }

        /// <summary>
        /// Gets the full map name (e.g. Multiplayer/...) based on a name that might be a partial name (e.g. without the
        /// Multiplayer part and GameMode directory).
        /// </summary>
        public static String GetFullMapName(String mapName)
        {
            if (mapName.Contains("/"))
                return mapName;
            String gameMode = mapName.Substring(0, mapName.IndexOf('_'));
            return "Multiplayer/" + gameMode + "/" + mapName;
        }

        /// <summary>
        /// Turns a GameRule name into a serialized version (e.g. for storing it inside a non-conflicting file name or
        /// pak folder).
        /// </summary>
        public static String SerializeGameRuleName(String gameRuleName)
        {
            return gameRuleName.Replace(" ", "");
        }

        #endregion Static
    }
}
