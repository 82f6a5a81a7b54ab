/*
 * Holds a map, its game rules and the server settings for it, converting between typed properties
 * and a settings dictionary of string values. FromSettings starts from the constructor's defaults
 * and overrides only the keys present. GetSettings writes all nine keys back under the same names,
 * so the two methods agree on the key set. MapName and GameRules never enter the dictionary.
 */
using System;
using System.Collections.Generic;
using Ixvizo;

namespace RALLEVEL.Launcher
{
    public class ServerLevel
    {
        #region Static

        /// <summary>
        /// Any parse failure is caught and handed to ThrowAsLauncherException with the original
        /// message. This covers g_timelimit = "abc", a value beyond Int32 range, or a null settings
        /// dictionary.
        /// </summary>
        public static ServerLevel FromSettings(string mapName, string gameRules, Dictionary<string, string> settings)
        {
            ServerLevel level = new ServerLevel(mapName, gameRules);
            try
            {
                string timeLimit;
                if (settings.TryGetValue("g_timelimit", out timeLimit))
                    level.TimeLimit = int.Parse(timeLimit);

                string fragLimit;
                if (settings.TryGetValue("g_fraglimit", out fragLimit))
                    level.FragLimit = int.Parse(fragLimit);

                string ppIncSc;
                // Float values go through Helpers.ParseSingle here and Helpers.SingleToString in
                // GetSettings, so both directions use the same helper pair rather than int.Parse.
                if (settings.TryGetValue("g_pp_scale_income", out ppIncSc))
                    level.PPIncomeScale = Helpers.ParseSingle(ppIncSc);

                string respTime;
                if (settings.TryGetValue("g_revivetime", out respTime))
                    level.RespawnTime = int.Parse(respTime);

                string roundLimit;
                if (settings.TryGetValue("g_roundlimit", out roundLimit))
                    level.RoundLimit = int.Parse(roundLimit);

                string preroundTime;
                if (settings.TryGetValue("g_preroundtime", out preroundTime))
                    level.PreroundTime = int.Parse(preroundTime);

                string teamTickets;
                if (settings.TryGetValue("sv_team_tickets", out teamTickets))
                    level.TeamTickets = int.Parse(teamTickets);

                string playerTickets;
                if (settings.TryGetValue("sv_player_tickets", out playerTickets))
                    level.PlayerTickets = int.Parse(playerTickets);

                string forceSideSpec;
                if(settings.TryGetValue("sv_is_vs_clan", out forceSideSpec))
                    level.ForceSideSpecificVehicles = (forceSideSpec == "1");
            }
            catch (Exception ex)
            { ex.ThrowAsLauncherException("An error has occured loading the current server configuration: {0}", ex.Message); }
            return level;
        }

        #endregion Static

        #region Properties

        public string MapName { get; private set; }
        public string GameRules { get; private set; }
        public int TimeLimit { get; set; }
        public int FragLimit { get; set; }
        public int RoundLimit { get; set; }
        public int PreroundTime { get; set; }
        public float PPIncomeScale { get; set; }
        public int RespawnTime { get; set; }
        public int TeamTickets { get; set; }
        public int PlayerTickets { get; set; }
        public bool ForceSideSpecificVehicles { get; set; }

        #endregion Properties

        /// <summary>
        /// These are the defaults for any key FromSettings does not find: a time limit of 60, a
        /// respawn time of 5, an income scale of 1, and zero or false elsewhere.
        /// </summary>
        public ServerLevel(string mapName, string gameRules)
        {
            MapName = mapName;
            GameRules = gameRules;
            TimeLimit = 60;
            FragLimit = 0;
            RoundLimit = 0;
            PreroundTime = 0;
            PPIncomeScale = 1;
            RespawnTime = 5;
            TeamTickets = 0;
            PlayerTickets = 0;
            ForceSideSpecificVehicles = false;
        }

        public Dictionary<string, string> GetSettings()
        {
            // Always emits every setting, including zero defaults, so the dictionary fully
            // describes the level's settings.
            return new Dictionary<string, string>()
            {
                {"g_timelimit", TimeLimit.ToString()},
                {"g_fraglimit", FragLimit.ToString()},
                {"g_pp_scale_income", Helpers.SingleToString(PPIncomeScale)},
                {"g_revivetime", RespawnTime.ToString()},
                {"g_roundlimit", RoundLimit.ToString()},
                {"g_preroundtime", PreroundTime.ToString()},
                {"sv_team_tickets", TeamTickets.ToString()},
                {"sv_player_tickets", PlayerTickets.ToString()},
                {"sv_is_vs_clan", ForceSideSpecificVehicles ? "1" : "0"}
            };
        }
    }
}
