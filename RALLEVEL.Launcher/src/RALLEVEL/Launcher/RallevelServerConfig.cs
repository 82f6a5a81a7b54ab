/*
 * Typed view of the dedicated server's config file, server.cfg, resolved against the current
 * working directory. Initialize parses the existing file's lines through the base class, or starts
 * from no lines plus defaults when the file is missing, without writing anything. Each property
 * reads or writes one named key through GetOption<T> and the indexer, except DoAutoLoadLevel,
 * which is expressed by whether a key exists at all. A fixed set of options is forced both when
 * defaults are applied and again before every Save.
 */
using System;
using System.IO;

namespace RALLEVEL.Launcher {
	public sealed class RallevelServerConfig : ServerConfig {
		/// <summary>
		/// Resolved once, when the type is initialized, against the working directory at that
		/// moment; a later change of directory does not move it.
		/// </summary>
		public static readonly String ConfigFilePath = Path.GetFullPath("server.cfg");

		public static RallevelServerConfig Initialize() {
			RallevelServerConfig c;
			// Building defaults does not write the file; it exists on disk only once Save is
			// called.
			if(!File.Exists(ConfigFilePath)) { //not yet, start making a fresh one
				c = new RallevelServerConfig(ConfigFilePath, new String[] { });
				c._SetDefaults();
			}
			else {
				c = new RallevelServerConfig(ConfigFilePath, File.ReadAllLines(ConfigFilePath));
			}
			return c;
		}

		private RallevelServerConfig(String filePath, String[] lines)
			: base(filePath, lines) {
	
		}

		/// <summary>
		/// These four keys are overwritten with fixed values on every Save, so any other value set
		/// for them through the indexer is lost when saving.
		/// </summary>
		void _SetInvariantOptions() {
			this["g_useProfile"] = true;
			this["r_ShadersAsyncCompiling"] = true;
			this["net_pb_sv_enable"] = false;
			this["sv_cheatprotection"] = false;
		}

		/// <summary>
		/// HttpPort and HttpPassword get no default here and stay unset; setting DoAutoLoadLevel to
		/// true adds the g_nextlevel key.
		/// </summary>
		void _SetDefaults() {
			this._SetInvariantOptions();
			this.Driver = "DX9";
			this.ServerName = "";
			this.ServerPort = 64087;
			this.ServerPassword = "";
			this.MaxPlayers = 24;
			this.RoundTimelimit = 60;
			this.MinPlayerLimitPerTeam = 1;
			this.RespawnTime = 5;
			this.AutoTeamBalance = true;
			this.TeamkillPunish = true;
			this.TeamkillPunishAfter = 5;
			this.BanTimeout = 604800;
			this.ConsoleLogVerbosity = 1;
			this.FileLogVerbosity = 1;
			this.DoAutoLoadLevel = true;
		}

		public override void Save() {
			// Applied before base.Save so the forced values are part of what the base class
			// writes.
			this._SetInvariantOptions();
			base.Save();
		}

		public String Driver {
			get {
				return this.GetOption<String>("r_driver");
			}
			set {
				this["r_driver"] = value;
			}
		}

		public String ServerName {
			get {
				return this.GetOption<String>("sv_servername");
			}
			set {
				this["sv_servername"] = value;
			}
		}

		public int ServerPort {
			get {
				return this.GetOption<int>("sv_port");
			}
			set {
				this["sv_port"] = value;
			}
		}

		public String ServerPassword {
			get {
				return this.GetOption<String>("sv_password");
			}
			set {
				this["sv_password"] = value;
			}
		}

		public int MaxPlayers {
			get {
				return this.GetOption<int>("sv_maxplayers");
			}
			set {
				this["sv_maxplayers"] = value;
			}
		}

		public int RoundTimelimit {
			get {
				return this.GetOption<int>("g_timelimit");
			}
			set {
				this["g_timelimit"] = value;
			}
		}

		public int MinPlayerLimitPerTeam {
			get {
				return this.GetOption<int>("g_minteamlimit");
			}
			set {
				this["g_minteamlimit"] = value;
			}
		}

		public int RespawnTime {
			get {
				return this.GetOption<int>("g_revivetime");
			}
			set {
				this["g_revivetime"] = value;
			}
		}

		public bool AutoTeamBalance {
			get {
				return this.GetOption<bool>("g_autoteambalance");
			}
			set {
				this["g_autoteambalance"] = value;
			}
		}

		public bool TeamkillPunish {
			get {
				return this.GetOption<bool>("g_tk_punish");
			}
			set {
				this["g_tk_punish"] = value;
			}
		}

		public int TeamkillPunishAfter {
			get {
				return this.GetOption<int>("g_tk_punish_limit");
			}
			set {
				this["g_tk_punish_limit"] = value;
			}
		}

		public int BanTimeout {
			get {
				return this.GetOption<int>("ban_timeout");
			}
			set {
				this["ban_timeout"] = value;
			}
		}

		public int ConsoleLogVerbosity {
			get {
				return this.GetOption<int>("log_verbosity");
			}
			set {
				this["log_verbosity"] = value;
			}
		}

		public int FileLogVerbosity {
			get {
				return this.GetOption<int>("log_fileverbosity");
			}
			set {
				this["log_fileverbosity"] = value;
			}
		}

		public int HttpPort {
			get {
				return this.GetOption<int>("http_startserver port");
			}
			set {
				this["http_startserver port"] = value;
			}
		}

		public String HttpPassword {
			get {
				return this.GetOption<String>("http_password");
			}
			set {
				this["http_password"] = value;
			}
		}

		/// <summary>
		/// The value stored under g_nextlevel is never read; only the key's presence counts, so
		/// true adds it with a null value and false removes it.
		/// </summary>
		public bool DoAutoLoadLevel {
			get {
				return this.ContainsKey("g_nextlevel");
			}
			set {
				// Returning early when unchanged means Add is only called while the key is absent
				// and Remove only while it is present.
				if(this.DoAutoLoadLevel == value) {
					return;
				}

				if(value) {
					this.Add("g_nextlevel", null);
				}
				else {
					this.Remove("g_nextlevel");
				}
			}
		}
	}
}
