using System.Windows.Forms;
namespace RALLEVEL.Launcher
{
    partial class ServerConfigDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.c_tlpOptions = new System.Windows.Forms.TableLayoutPanel();
            this.c_tbTargetFile = new System.Windows.Forms.TextBox();
            this.c_tbDriver = new System.Windows.Forms.TextBox();
            this.c_tbServerName = new System.Windows.Forms.TextBox();
            this.c_nudServerPort = new System.Windows.Forms.NumericUpDown();
            this.c_tbServerPassword = new System.Windows.Forms.TextBox();
            this.c_nudMaxPlayers = new System.Windows.Forms.NumericUpDown();
            this.c_nudRoundTimelimit = new System.Windows.Forms.NumericUpDown();
            this.c_nudMinPlayerLimitPerTeam = new System.Windows.Forms.NumericUpDown();
            this.c_nudRespawnTime = new System.Windows.Forms.NumericUpDown();
            this.c_cbAutoTeamBalance = new System.Windows.Forms.CheckBox();
            this.c_cbTeamkillPunish = new System.Windows.Forms.CheckBox();
            this.c_nudTeamkillPunishAfter = new System.Windows.Forms.NumericUpDown();
            this.c_nudBanTimeout = new System.Windows.Forms.NumericUpDown();
            this.c_nudConsoleLogVerbosity = new System.Windows.Forms.NumericUpDown();
            this.c_nudFileLogVerbosity = new System.Windows.Forms.NumericUpDown();
            this.c_nudHttpPort = new System.Windows.Forms.NumericUpDown();
            this.c_tbHttpPassword = new System.Windows.Forms.TextBox();
            this.c_cbDoAutoLoadLevel = new System.Windows.Forms.CheckBox();
            this.c_btnCancel = new System.Windows.Forms.Button();
            this.c_btnSave = new System.Windows.Forms.Button();
            this.c_tlpOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // c_tlpOptions
            // 
            this.c_tlpOptions.BackColor = System.Drawing.Color.Transparent;
            this.c_tlpOptions.ColumnCount = 2;
            this.c_tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.c_tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Target file", AutoSize = true }, 0, 0);
            this.c_tlpOptions.Controls.Add(this.c_tbTargetFile, 1, 0);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Renderer driver", AutoSize = true }, 0, 1);
            this.c_tlpOptions.Controls.Add(this.c_tbDriver, 1, 1);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Server name", AutoSize = true }, 0, 2);
            this.c_tlpOptions.Controls.Add(this.c_tbServerName, 1, 2);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Server port", AutoSize = true }, 0, 3);
            this.c_tlpOptions.Controls.Add(this.c_nudServerPort, 1, 3);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Server password", AutoSize = true }, 0, 4);
            this.c_tlpOptions.Controls.Add(this.c_tbServerPassword, 1, 4);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Max players", AutoSize = true }, 0, 5);
            this.c_tlpOptions.Controls.Add(this.c_nudMaxPlayers, 1, 5);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Round time limit", AutoSize = true }, 0, 6);
            this.c_tlpOptions.Controls.Add(this.c_nudRoundTimelimit, 1, 6);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Min. players per team", AutoSize = true }, 0, 7);
            this.c_tlpOptions.Controls.Add(this.c_nudMinPlayerLimitPerTeam, 1, 7);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Respawn time", AutoSize = true }, 0, 8);
            this.c_tlpOptions.Controls.Add(this.c_nudRespawnTime, 1, 8);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Auto team balance", AutoSize = true }, 0, 9);
            this.c_tlpOptions.Controls.Add(this.c_cbAutoTeamBalance, 1, 9);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Punish teamkills", AutoSize = true }, 0, 10);
            this.c_tlpOptions.Controls.Add(this.c_cbTeamkillPunish, 1, 10);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Punish after teamkills", AutoSize = true }, 0, 11);
            this.c_tlpOptions.Controls.Add(this.c_nudTeamkillPunishAfter, 1, 11);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Ban timeout (s)", AutoSize = true }, 0, 12);
            this.c_tlpOptions.Controls.Add(this.c_nudBanTimeout, 1, 12);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Console log verbosity", AutoSize = true }, 0, 13);
            this.c_tlpOptions.Controls.Add(this.c_nudConsoleLogVerbosity, 1, 13);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "File log verbosity", AutoSize = true }, 0, 14);
            this.c_tlpOptions.Controls.Add(this.c_nudFileLogVerbosity, 1, 14);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "HTTP port", AutoSize = true }, 0, 15);
            this.c_tlpOptions.Controls.Add(this.c_nudHttpPort, 1, 15);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "HTTP password", AutoSize = true }, 0, 16);
            this.c_tlpOptions.Controls.Add(this.c_tbHttpPassword, 1, 16);
            this.c_tlpOptions.Controls.Add(new System.Windows.Forms.Label() { Text = "Auto load level", AutoSize = true }, 0, 17);
            this.c_tlpOptions.Controls.Add(this.c_cbDoAutoLoadLevel, 1, 17);
            this.c_tlpOptions.Location = new System.Drawing.Point(12, 12);
            this.c_tlpOptions.Name = "c_tlpOptions";
            this.c_tlpOptions.RowCount = 18;
            this.c_tlpOptions.Size = new System.Drawing.Size(420, 468);
            this.c_tlpOptions.TabIndex = 0;
            // 
            // c_tbTargetFile
            // 
            this.c_tbTargetFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_tbTargetFile.Name = "c_tbTargetFile";
            this.c_tbTargetFile.ReadOnly = true;
            // 
            // c_tbDriver
            // 
            this.c_tbDriver.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_tbDriver.Name = "c_tbDriver";
            // 
            // c_tbServerName
            // 
            this.c_tbServerName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_tbServerName.Name = "c_tbServerName";
            // 
            // c_nudServerPort
            // 
            this.c_nudServerPort.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudServerPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudServerPort.Name = "c_nudServerPort";
            // 
            // c_tbServerPassword
            // 
            this.c_tbServerPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_tbServerPassword.Name = "c_tbServerPassword";
            // 
            // c_nudMaxPlayers
            // 
            this.c_nudMaxPlayers.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudMaxPlayers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudMaxPlayers.Name = "c_nudMaxPlayers";
            // 
            // c_nudRoundTimelimit
            // 
            this.c_nudRoundTimelimit.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudRoundTimelimit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudRoundTimelimit.Name = "c_nudRoundTimelimit";
            // 
            // c_nudMinPlayerLimitPerTeam
            // 
            this.c_nudMinPlayerLimitPerTeam.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudMinPlayerLimitPerTeam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudMinPlayerLimitPerTeam.Name = "c_nudMinPlayerLimitPerTeam";
            // 
            // c_nudRespawnTime
            // 
            this.c_nudRespawnTime.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudRespawnTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudRespawnTime.Name = "c_nudRespawnTime";
            // 
            // c_cbAutoTeamBalance
            // 
            this.c_cbAutoTeamBalance.AutoSize = true;
            this.c_cbAutoTeamBalance.Name = "c_cbAutoTeamBalance";
            // 
            // c_cbTeamkillPunish
            // 
            this.c_cbTeamkillPunish.AutoSize = true;
            this.c_cbTeamkillPunish.Name = "c_cbTeamkillPunish";
            // 
            // c_nudTeamkillPunishAfter
            // 
            this.c_nudTeamkillPunishAfter.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudTeamkillPunishAfter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudTeamkillPunishAfter.Name = "c_nudTeamkillPunishAfter";
            // 
            // c_nudBanTimeout
            // 
            this.c_nudBanTimeout.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudBanTimeout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudBanTimeout.Name = "c_nudBanTimeout";
            // 
            // c_nudConsoleLogVerbosity
            // 
            this.c_nudConsoleLogVerbosity.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudConsoleLogVerbosity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudConsoleLogVerbosity.Name = "c_nudConsoleLogVerbosity";
            // 
            // c_nudFileLogVerbosity
            // 
            this.c_nudFileLogVerbosity.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudFileLogVerbosity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudFileLogVerbosity.Name = "c_nudFileLogVerbosity";
            // 
            // c_nudHttpPort
            // 
            this.c_nudHttpPort.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this.c_nudHttpPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_nudHttpPort.Name = "c_nudHttpPort";
            // 
            // c_tbHttpPassword
            // 
            this.c_tbHttpPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_tbHttpPassword.Name = "c_tbHttpPassword";
            // 
            // c_cbDoAutoLoadLevel
            // 
            this.c_cbDoAutoLoadLevel.AutoSize = true;
            this.c_cbDoAutoLoadLevel.Name = "c_cbDoAutoLoadLevel";
            // 
            // c_btnCancel
            // 
            this.c_btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.c_btnCancel.Location = new System.Drawing.Point(228, 488);
            this.c_btnCancel.Name = "c_btnCancel";
            this.c_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.c_btnCancel.TabIndex = 2;
            this.c_btnCancel.Text = "Cancel";
            this.c_btnCancel.UseVisualStyleBackColor = true;
            this.c_btnCancel.Click += new System.EventHandler(this.c_btnCancel_Click);
            // 
            // c_btnSave
            // 
            this.c_btnSave.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.c_btnSave.Location = new System.Drawing.Point(309, 488);
            this.c_btnSave.Name = "c_btnSave";
            this.c_btnSave.Size = new System.Drawing.Size(123, 23);
            this.c_btnSave.TabIndex = 1;
            this.c_btnSave.Text = "Save and close";
            this.c_btnSave.UseVisualStyleBackColor = true;
            this.c_btnSave.Click += new System.EventHandler(this.c_btnSave_Click);
            // 
            // ServerConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.ClientSize = new System.Drawing.Size(444, 523);
            this.Controls.Add(this.c_tlpOptions);
            this.Controls.Add(this.c_btnCancel);
            this.Controls.Add(this.c_btnSave);
            this.DoubleBuffered = true;
            this.Name = "ServerConfigDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Server configuration";
            this.Shown += new System.EventHandler(this.ServerConfigDialog_Shown);
            this.c_tlpOptions.ResumeLayout(false);
            this.c_tlpOptions.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private TableLayoutPanel c_tlpOptions;
        private TextBox c_tbTargetFile;
        private TextBox c_tbDriver;
        private TextBox c_tbServerName;
        private NumericUpDown c_nudServerPort;
        private TextBox c_tbServerPassword;
        private NumericUpDown c_nudMaxPlayers;
        private NumericUpDown c_nudRoundTimelimit;
        private NumericUpDown c_nudMinPlayerLimitPerTeam;
        private NumericUpDown c_nudRespawnTime;
        private CheckBox c_cbAutoTeamBalance;
        private CheckBox c_cbTeamkillPunish;
        private NumericUpDown c_nudTeamkillPunishAfter;
        private NumericUpDown c_nudBanTimeout;
        private NumericUpDown c_nudConsoleLogVerbosity;
        private NumericUpDown c_nudFileLogVerbosity;
        private NumericUpDown c_nudHttpPort;
        private TextBox c_tbHttpPassword;
        private CheckBox c_cbDoAutoLoadLevel;
        private Button c_btnSave;
        private Button c_btnCancel;
    }
}
