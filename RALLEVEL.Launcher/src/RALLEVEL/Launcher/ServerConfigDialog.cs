/*
 * Edits the dedicated server's configuration: it loads the configuration when the dialog is first
 * shown and copies each option into its control. On save it copies every control back and writes
 * the file. The Shown handler must run before a save, because it is the only place that assigns
 * the configuration. If loading fails, the dialog logs the error and closes. If saving fails, it
 * stays open with the entered values.
 */
using Ixvizo;
using System;
using System.Windows.Forms;

namespace RALLEVEL.Launcher
{
    /// <summary>
    /// Edits the dedicated server's configuration file, one control per option.
    /// </summary>
    public partial class ServerConfigDialog : SkinnedForm
    {
        #region Fields

        /// <summary>
        /// Assigned only in the Shown handler and read by the Save handler.
        /// </summary>
        private RallevelServerConfig config;

        #endregion

        #region Ctors & Dtors

        public ServerConfigDialog()
        {
            InitializeComponent();
        }

        #endregion
        #region Event handlers

        private void ServerConfigDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                Log.Trace("Initializing the server configuration...");
                // Any exception from loading, or from filling a control below, goes to the catch
                // block.
                config = RallevelServerConfig.Initialize();

                c_tbTargetFile.Text = config.FilePath;
                c_tbDriver.Text = config.Driver;
                c_tbServerName.Text = config.ServerName;
                // NumericUpDown.Value throws when the value is outside Minimum..Maximum. Minimum
                // keeps its default of 0, so a negative value from the configuration ends in the
                // catch block.
                c_nudServerPort.Value = config.ServerPort;
                c_tbServerPassword.Text = config.ServerPassword;
                c_nudMaxPlayers.Value = config.MaxPlayers;
                c_nudRoundTimelimit.Value = config.RoundTimelimit;
                c_nudMinPlayerLimitPerTeam.Value = config.MinPlayerLimitPerTeam;
                c_nudRespawnTime.Value = config.RespawnTime;
                c_cbAutoTeamBalance.Checked = config.AutoTeamBalance;
                c_cbTeamkillPunish.Checked = config.TeamkillPunish;
                c_nudTeamkillPunishAfter.Value = config.TeamkillPunishAfter;
                c_nudBanTimeout.Value = config.BanTimeout;
                c_nudConsoleLogVerbosity.Value = config.ConsoleLogVerbosity;
                c_nudFileLogVerbosity.Value = config.FileLogVerbosity;
                c_nudHttpPort.Value = config.HttpPort;
                c_tbHttpPassword.Text = config.HttpPassword;
                c_cbDoAutoLoadLevel.Checked = config.DoAutoLoadLevel;
                Log.Trace("Server configuration initialized successfully.");
            }
            catch (Exception ex)
            {
                Log.Warn("Error initializing the server configuration file.");
                Log.LogException(ex);
                ex.NotifyUser();
                // Closes the dialog, since there is no loaded configuration to edit.
                Close();
            }
        }

        private void c_btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                config.Driver = c_tbDriver.Text;
                config.ServerName = c_tbServerName.Text;
                // The int casts stay in range because each control's Maximum is int.MaxValue and
                // its Minimum is 0.
                config.ServerPort = (int)c_nudServerPort.Value;
                config.ServerPassword = c_tbServerPassword.Text;
                config.MaxPlayers = (int)c_nudMaxPlayers.Value;
                config.RoundTimelimit = (int)c_nudRoundTimelimit.Value;
                config.MinPlayerLimitPerTeam = (int)c_nudMinPlayerLimitPerTeam.Value;
                config.RespawnTime = (int)c_nudRespawnTime.Value;
                config.AutoTeamBalance = c_cbAutoTeamBalance.Checked;
                config.TeamkillPunish = c_cbTeamkillPunish.Checked;
                config.TeamkillPunishAfter = (int)c_nudTeamkillPunishAfter.Value;
                config.BanTimeout = (int)c_nudBanTimeout.Value;
                config.ConsoleLogVerbosity = (int)c_nudConsoleLogVerbosity.Value;
                config.FileLogVerbosity = (int)c_nudFileLogVerbosity.Value;
                config.HttpPort = (int)c_nudHttpPort.Value;
                config.HttpPassword = c_tbHttpPassword.Text;
                config.DoAutoLoadLevel = c_cbDoAutoLoadLevel.Checked;
                Log.Trace("Saving the server configuration file...");
                // All options are assigned first, so Save writes the whole set of edits at once.
                config.Save();
                Log.Trace("The server configuration file has been saved successfully.");
            }
            catch (Exception ex)
            {
                Log.Warn("Error saving the server configuration file.");
                Log.LogException(ex);
                ex.NotifyUser();

                // Skips Close, so the user can change the values and try again.
                return;
            }

            Close();
        }

        private void c_btnCancel_Click(object sender, EventArgs e)
        {
            // Closes without copying the controls back, so the configuration and its file are left
            // unchanged.
            Close();
        }

        #endregion
    }
}
