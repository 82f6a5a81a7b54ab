/*
 * Main launcher window: it initializes the Launcher backend, builds the skinned controls, fills
 * them from Settings.Instance and Launcher state, and routes each button, checkbox and link to a
 * Launcher call, a dialog or an external process. Checkbox handlers only write Settings.Instance
 * properties, and a static handler saves the whole settings object whenever it raises
 * PropertyChanged. The launch handlers read their options back from Settings.Instance rather than
 * from the checkboxes. Startup order matters: Launcher.Initialize must succeed before any control
 * is created, and the update check and optional auto-repair run only once the window is shown.
 * Closing the form detaches every event handler, including the one on the settings instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Ixvizo;
using RALLEVEL.Launcher.Repair;
using System.Drawing.Text;
using System.Drawing;
using System.ComponentModel;

namespace RALLEVEL.Launcher
{
    public class MainForm : SkinnedForm
    {
        /// <summary>
        /// Designer component container, disposed together with the form in Dispose when it is
        /// non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.LinkLabel c_llRallevelNet;
        private System.Windows.Forms.Button c_btnDxDiag;
        private System.Windows.Forms.Label c_lblCrysisVersion;
        private System.Windows.Forms.Label c_lblRallevelVersion;
        private System.Windows.Forms.Label c_lblLastProfilesBackupDate;
        private System.Windows.Forms.Button c_btnProfileBackup;
        private System.Windows.Forms.Button c_btnProfileRestore;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button c_btnServerLaunch;
        private System.Windows.Forms.Button c_btnServerConfig;
        private System.Windows.Forms.CheckBox c_cbForceDx9;
        private System.Windows.Forms.CheckBox c_cbUse64Bit;
        private System.Windows.Forms.Button c_btnLaunchRallevel;
        private System.Windows.Forms.Button c_btnConfigActionmaps;
        private System.Windows.Forms.Button c_btnExit;
        private System.Windows.Forms.Panel c_pnlSettings;
        private System.Windows.Forms.CheckBox c_cbServerUse64bit;
        private System.Windows.Forms.Button c_btnLevelRotation;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button c_btnTestJoystick;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel c_llSubmitReport;
        private System.Windows.Forms.LinkLabel c_llCheckForUpdates;
        private System.Windows.Forms.CheckBox c_cbAutoCheckForUpdates;
        private System.Windows.Forms.Button c_btnVerifyBuild;
        private System.Windows.Forms.LinkLabel c_llWiki;

        public MainForm( )
            : base( )
        {
            // Launcher.Initialize runs before InitializeComponent, so a failure ends the process
            // before any control exists.
            try
            {
                Launcher.Initialize( );
            }
            catch (Exception ex)
            {
                // An out-of-place launcher that has the updater executable beside it gets an offer
                // to download a build; any other failure is reported through NotifyUser. The
                // relative path is resolved against the current working directory.
                if (ex is LauncherOutOfPlaceException
                    && File.Exists( "RALLEVEL.AutoUpdater.exe" ))
                {
                    if (MessageBox.Show( "The Launcher could not detect an RALLEVEL build in its current folder, and therefore cannot start.\nWould you like to run the Auto Updater to download the latest RALLEVEL build?", "Launcher error", MessageBoxButtons.OKCancel, MessageBoxIcon.Error ) == DialogResult.OK)
                    {
                        Launcher.InvokeAutoUpdater( );

                        // After starting the updater, the process exits with -101. If the user
                        // cancels the prompt, control falls through to the -102 exit below, so the
                        // form is never built after a failed initialize.
                        Environment.Exit( -101 );
                    }
                }
                else
                {
                    ex.NotifyUser( );
                }

                Environment.Exit( -102 );
            }

            InitializeComponent( );

            // The report link is created and wired by the designer but removed from the form here,
            // so it is not displayed.
            this.Controls.Remove( this.c_llSubmitReport );

            // Each version label keeps its format template in Tag and only Text is overwritten.
            // With a template "X v{0}" and version 1.2 the label reads "X v1.2", and the template
            // stays available for reformatting.
            this.c_lblCrysisVersion.Text = string.Format( this.c_lblCrysisVersion.Tag.ToString(), Launcher.CrysisVersion );
            this.c_lblRallevelVersion.Text = string.Format( this.c_lblRallevelVersion.Tag.ToString( ), Launcher.RallevelVersion );

            this.c_btnLaunchRallevel.Enabled = Launcher.IsRallevelLaunchable;
            this.c_btnServerLaunch.Enabled = Launcher.IsRallevelLaunchable;
            this.c_btnConfigActionmaps.Enabled = Launcher.IsActionmapperAvailable;

            this.c_cbAutoCheckForUpdates.Checked = Settings.Instance.AutoCheckForUpdates;

            // The 64-bit checkboxes load the saved choice only when 64-bit is supported; otherwise
            // they stay disabled and unchecked as designed. If the saved value is true, assigning
            // Checked raises CheckedChanged, which writes that same value back into
            // Settings.Instance.
            this.c_cbUse64Bit.Enabled = Launcher.Is64BitSupported;
            if (this.c_cbUse64Bit.Enabled)
            {
                this.c_cbUse64Bit.Checked = Settings.Instance.Use64BitExecutable;
            }

            this.c_cbServerUse64bit.Enabled = Launcher.Is64BitSupported;
            if (this.c_cbServerUse64bit.Enabled)
            {
                this.c_cbServerUse64bit.Checked = Settings.Instance.ServerUse64BitExecutable;
            }

            this.c_cbForceDx9.Checked = Settings.Instance.ForceDx9;

            this._UpdateProfileBackupInfos( );

            // This subscription is made last, so the settings writes caused by the checkbox
            // assignments above happen before any save handler is attached.
            Settings.Instance.PropertyChanged += _SettingsInstance_PropertyChanged;
        }
        static void _ExecuteCheckForUpdates( )
        {
            // This limits automatic checks to one per 12 hours. With the last check at 08:00, a
            // start at 19:00 gives 20:00 >= 19:00 and is skipped, while a start at 20:30 proceeds.
            if (Settings.Instance.LastCheckForUpdate.AddHours( 12 ) >= DateTime.Now)
            {
                Log.Note( "Last check for update was at '{0}' (now is: '{1}') - skipping check for update.", Settings.Instance.LastCheckForUpdate, DateTime.Now );

                return;
            }

            // The timestamp is stored before the updater is invoked, so the next 12-hour window
            // counts from this attempt regardless of the updater's result.
            Settings.Instance.LastCheckForUpdate = DateTime.Now;

            // The method is static, so the callback finds the window through Application.OpenForms
            // by the Name "MainForm" set in InitializeComponent; renaming the form would make that
            // lookup fail. Exit code 0 closes the launcher, and any other code leaves it open.
            Launcher.AutoInvokeAutoUpdater ( exitCode =>
            {
                    if (exitCode == 0)
                    {
                        Log.Info( "Auto Updater has been detected to have began an update, closing..." );

                        Application.OpenForms[ "MainForm" ].SafeClose( );
                    }
            } );
        }
        /// <summary>
        /// Saves the whole settings object on every PropertyChanged the instance raises, whichever
        /// property changed.
        /// </summary>
        static void _SettingsInstance_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            Settings.Instance.Save( );
        }

        private unsafe void _LoadCustomFont( )
        {
            // The embedded font resource is copied into a managed buffer and pinned with fixed, so
            // its address stays valid for the AddMemoryFont call. The collection is then disposed.
            var fontCollection = new PrivateFontCollection( );
            using (Stream fontStream = new MemoryStream( Properties.Resources.Font_Tahoma ))
            {
                var buffer = new byte[ fontStream.Length ];
                fontStream.Read( buffer, 0, (int)fontStream.Length );
                fixed (byte* pBuffer = buffer)
                {
                    fontCollection.AddMemoryFont( (IntPtr)pBuffer, buffer.Length );
                }
            }
            fontCollection.Dispose( );
        }
        void _UpdateProfileBackupInfos( )
        {
            // A stored backup date is shown with the invariant "g" pattern, which is short date
            // plus short time independent of the user's culture; no backup shows "Never". Restore
            // is enabled only while a backup exists.
            this.c_lblLastProfilesBackupDate.Text = string.Format( this.c_lblLastProfilesBackupDate.Tag.ToString( ), (Launcher.LastProfilesBackupDate.HasValue ? Launcher.LastProfilesBackupDate.Value.ToString( "g", System.Globalization.DateTimeFormatInfo.InvariantInfo ) : "Never") );
            this.c_btnProfileRestore.Enabled = Launcher.DoesProfilesBackupExist;
        }

        private void MainForm_Load( object sender, EventArgs e )
        {
            _LoadCustomFont( );
        }
        private void MainForm_Shown( object sender, EventArgs e )
        {
            // The warning is shown once the window is visible; the constructor has already
            // disabled the launch buttons from the same flag.
            if (!Launcher.IsRallevelLaunchable)
            {
                MessageBox.Show( "In order to be able to launch RALLEVEL or host a dedicated server, the name of your RALLEVEL folder must be 'rallevel'.", "Launcher warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }

            // The automatic update check runs before the repair dialog. Auto-repair mode reuses
            // the repair button's handler rather than taking a separate path.
            _ExecuteCheckForUpdates( );
            if (Program.IsAutoRepairMode)
            {
                this.c_btnRepairBuild_Click( this, EventArgs.Empty );
            }
        }

        void c_btnLaunchRallevel_Click( object sender, EventArgs e )
        {
            // The options come from Settings.Instance, which the checkbox handlers keep in step,
            // and the launcher closes right after starting the game.
            Launcher.LaunchRallevel( Settings.Instance.Use64BitExecutable, Settings.Instance.ForceDx9 );

            Close( );
        }
        void c_btnActionmapsConfig_Click( object sender, EventArgs e )
        {
            Launcher.StartActionmapper( );
        }
        void c_btnConfigJoystick_Click( object sender, EventArgs e )
        {
            Launcher.StartJoystick( );
        }
        void c_btnExit_Click( object sender, EventArgs e )
        {
            this.Close( );
        }
        void c_cbUse64Bit_CheckedChanged( object sender, EventArgs e )
        {
            Settings.Instance.Use64BitExecutable = this.c_cbUse64Bit.Checked;
        }
        void c_cbForceDx9_CheckedChanged( object sender, EventArgs e )
        {
            Settings.Instance.ForceDx9 = this.c_cbForceDx9.Checked;
        }
        void c_cbServerUse64bit_CheckedChanged( object sender, EventArgs e )
        {
            Settings.Instance.ServerUse64BitExecutable = this.c_cbServerUse64bit.Checked;
        }
        void c_cbAutoCheckForUpdates_CheckedChanged( object sender, EventArgs e )
        {
            Settings.Instance.AutoCheckForUpdates = this.c_cbAutoCheckForUpdates.Checked;
        }
        void c_btnDxDiag_Click( object sender, EventArgs e )
        {
            Log.Note( "Starting dxdiag." );

            // The process is started by bare name, so the shell resolves the executable through
            // the system search path.
            Process.Start( "dxdiag" );
        }
        void c_btnProfileBackup_Click( object sender, EventArgs e )
        {
            // TryInvoke's boolean result gates the follow-up. The label and Restore button refresh
            // only after a successful backup, which is what can first enable Restore.
            if(Helpers.TryInvoke( Launcher.BackupProfiles ))
            {
                this._UpdateProfileBackupInfos( );

                Helpers.ShowInfo( "A backup of your Profiles folder has been created successfully.", "Profiles backup successful" );
            }
        }
        void c_btnProfileRestore_Click( object sender, EventArgs e )
        {
            if (Helpers.TryInvoke( Launcher.RestoreProfiles ))
            {
                Helpers.ShowInfo( "The backup of your Profiles folder has been restored successfully.", "Profiles restored successfully" );
            }
        }
        void c_btnLevelRotation_Click( object sender, EventArgs e )
        {
            new LevelrotationEditorDialog( ).ShowDialog( );
        }
        void c_btnServerConfig_Click( object sender, EventArgs e )
        {
            new ServerConfigDialog( ).ShowDialog( );
        }
        void c_btnServerLaunch_Click( object sender, EventArgs e )
        {
            // Either missing file triggers the prompt. Answering Yes launches anyway and still
            // passes the config path, whether or not that file exists.
            if ((!File.Exists( RallevelServerConfig.ConfigFilePath )) ||
                (!File.Exists( ServerLevelrotation.FilePath )))
            {
                if (MessageBox.Show( "You have not set either the server configuration, or the level rotation.\nAre you sure you still want to start a dedicated server?", "Server start warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.No)
                {
                    return;
                }
            }

            Launcher.LaunchServer( Settings.Instance.ServerUse64BitExecutable, RallevelServerConfig.ConfigFilePath );
        }
        void c_btnRepairBuild_Click( object sender, EventArgs e )
        {
            new RepairDialog( true ).ShowDialog( );
        }

        void c_llRallevelNet_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            Process.Start( "http://www.game-portal.example" );
        }
        void c_llWiki_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            Process.Start( "http://wiki.game-portal.example/index.php?title=Main_Page" );
        }
        void c_llCheckForUpdates_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            // A manual check skips the 12-hour throttle and leaves LastCheckForUpdate unchanged.
            Helpers.TryInvoke( Launcher.InvokeAutoUpdater );
        }
        void c_llSubmitReport_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
        }

        void MainForm_FormClosing( object sender, FormClosingEventArgs e )
        {
            // This detaches every handler attached in InitializeComponent and the constructor. The
            // Settings.Instance subscription is the only one made on an object outside this form.
            this.Load -= MainForm_Load;
            this.Shown -= MainForm_Shown;
            this.FormClosing -= MainForm_FormClosing;

            this.c_btnLaunchRallevel.Click -= c_btnLaunchRallevel_Click;
            this.c_btnConfigActionmaps.Click -= c_btnActionmapsConfig_Click;
            this.c_btnTestJoystick.Click -= c_btnConfigJoystick_Click;
            this.c_btnDxDiag.Click -= c_btnDxDiag_Click;
            this.c_btnExit.Click -= c_btnExit_Click;
            this.c_btnProfileBackup.Click -= c_btnProfileBackup_Click;
            this.c_btnProfileRestore.Click -= c_btnProfileRestore_Click;
            this.c_btnLevelRotation.Click -= c_btnLevelRotation_Click;
            this.c_btnServerConfig.Click -= c_btnServerConfig_Click;
            this.c_btnServerLaunch.Click -= c_btnServerLaunch_Click;
            this.c_btnVerifyBuild.Click -= c_btnRepairBuild_Click;

            this.c_cbAutoCheckForUpdates.CheckedChanged -= c_cbAutoCheckForUpdates_CheckedChanged;
            this.c_cbUse64Bit.CheckedChanged -= c_cbUse64Bit_CheckedChanged;
            this.c_cbForceDx9.CheckedChanged -= c_cbForceDx9_CheckedChanged;
            this.c_cbServerUse64bit.CheckedChanged -= c_cbServerUse64bit_CheckedChanged;

            this.c_llRallevelNet.LinkClicked -= c_llRallevelNet_LinkClicked;
            this.c_llWiki.LinkClicked -= c_llWiki_LinkClicked;
            this.c_llCheckForUpdates.LinkClicked -= c_llCheckForUpdates_LinkClicked;
            this.c_llSubmitReport.LinkClicked -= c_llSubmitReport_LinkClicked;

            Settings.Instance.PropertyChanged -= _SettingsInstance_PropertyChanged;
        }

        protected override void Dispose( bool disposing )
        {
            // components is disposed only when disposing is true, meaning the call came from
            // Dispose() rather than from finalization.
            if (disposing && (components != null))
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer layout. The version labels and the backup label carry "{0}" format templates in
        /// Tag, which the constructor and _UpdateProfileBackupInfos read. The Restore button starts
        /// disabled, and the report link is added here but removed again in the constructor.
        /// </summary>
        private void InitializeComponent( )
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MainForm ) );
            this.c_llSubmitReport = new System.Windows.Forms.LinkLabel( );
            this.c_btnTestJoystick = new System.Windows.Forms.Button( );
            this.c_pnlSettings = new System.Windows.Forms.Panel( );
            this.label1 = new System.Windows.Forms.Label( );
            this.panel1 = new System.Windows.Forms.Panel( );
            this.c_btnDxDiag = new System.Windows.Forms.Button( );
            this.label7 = new System.Windows.Forms.Label( );
            this.panel2 = new System.Windows.Forms.Panel( );
            this.c_btnProfileBackup = new System.Windows.Forms.Button( );
            this.c_btnProfileRestore = new System.Windows.Forms.Button( );
            this.c_lblLastProfilesBackupDate = new System.Windows.Forms.Label( );
            this.panel4 = new System.Windows.Forms.Panel( );
            this.c_btnLevelRotation = new System.Windows.Forms.Button( );
            this.c_cbServerUse64bit = new System.Windows.Forms.CheckBox( );
            this.c_btnServerLaunch = new System.Windows.Forms.Button( );
            this.c_btnServerConfig = new System.Windows.Forms.Button( );
            this.label8 = new System.Windows.Forms.Label( );
            this.label6 = new System.Windows.Forms.Label( );
            this.panel3 = new System.Windows.Forms.Panel( );
            this.c_cbAutoCheckForUpdates = new System.Windows.Forms.CheckBox( );
            this.c_cbForceDx9 = new System.Windows.Forms.CheckBox( );
            this.c_cbUse64Bit = new System.Windows.Forms.CheckBox( );
            this.c_btnExit = new System.Windows.Forms.Button( );
            this.c_btnConfigActionmaps = new System.Windows.Forms.Button( );
            this.c_btnLaunchRallevel = new System.Windows.Forms.Button( );
            this.c_lblRallevelVersion = new System.Windows.Forms.Label( );
            this.c_lblCrysisVersion = new System.Windows.Forms.Label( );
            this.c_llRallevelNet = new System.Windows.Forms.LinkLabel( );
            this.c_llCheckForUpdates = new System.Windows.Forms.LinkLabel( );
            this.c_btnVerifyBuild = new System.Windows.Forms.Button( );
            this.c_llWiki = new System.Windows.Forms.LinkLabel( );
            this.c_pnlSettings.SuspendLayout( );
            this.panel1.SuspendLayout( );
            this.panel2.SuspendLayout( );
            this.panel4.SuspendLayout( );
            this.panel3.SuspendLayout( );
            this.SuspendLayout( );
            // 
            // c_llSubmitReport
            // 
            this.c_llSubmitReport.AutoSize = true;
            this.c_llSubmitReport.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.c_llSubmitReport.LinkColor = System.Drawing.Color.Red;
            this.c_llSubmitReport.Location = new System.Drawing.Point( 324, 313 );
            this.c_llSubmitReport.Name = "c_llSubmitReport";
            this.c_llSubmitReport.Size = new System.Drawing.Size( 78, 13 );
            this.c_llSubmitReport.TabIndex = 31;
            this.c_llSubmitReport.TabStop = true;
            this.c_llSubmitReport.Text = "Submit a report";
            this.c_llSubmitReport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.c_llSubmitReport_LinkClicked );
            // 
            // c_btnTestJoystick
            // 
            this.c_btnTestJoystick.BackColor = System.Drawing.Color.Transparent;
            this.c_btnTestJoystick.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnTestJoystick.FlatAppearance.BorderSize = 0;
            this.c_btnTestJoystick.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnTestJoystick.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnTestJoystick.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnTestJoystick.Location = new System.Drawing.Point( 8, 200 );
            this.c_btnTestJoystick.Name = "c_btnTestJoystick";
            this.c_btnTestJoystick.Size = new System.Drawing.Size( 112, 23 );
            this.c_btnTestJoystick.TabIndex = 30;
            this.c_btnTestJoystick.Tag = "SkinnedForm_c_btnTestJoystick";
            this.c_btnTestJoystick.Text = "Test joystick";
            this.c_btnTestJoystick.UseVisualStyleBackColor = false;
            this.c_btnTestJoystick.Click += new System.EventHandler( this.c_btnConfigJoystick_Click );
            // 
            // c_pnlSettings
            // 
            this.c_pnlSettings.BackColor = System.Drawing.Color.Transparent;
            this.c_pnlSettings.Controls.Add( this.label1 );
            this.c_pnlSettings.Controls.Add( this.panel1 );
            this.c_pnlSettings.Controls.Add( this.label7 );
            this.c_pnlSettings.Controls.Add( this.panel2 );
            this.c_pnlSettings.Controls.Add( this.panel4 );
            this.c_pnlSettings.Controls.Add( this.label8 );
            this.c_pnlSettings.Controls.Add( this.label6 );
            this.c_pnlSettings.Controls.Add( this.panel3 );
            this.c_pnlSettings.Location = new System.Drawing.Point( 140, 96 );
            this.c_pnlSettings.Name = "c_pnlSettings";
            this.c_pnlSettings.Size = new System.Drawing.Size( 452, 214 );
            this.c_pnlSettings.TabIndex = 29;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font( "Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)) );
            this.label1.ForeColor = System.Drawing.Color.MistyRose;
            this.label1.Location = new System.Drawing.Point( 237, 148 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 92, 14 );
            this.label1.TabIndex = 26;
            this.label1.Text = "Diagnostic tools";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add( this.c_btnDxDiag );
            this.panel1.Location = new System.Drawing.Point( 241, 165 );
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size( 200, 35 );
            this.panel1.TabIndex = 25;
            // 
            // c_btnDxDiag
            // 
            this.c_btnDxDiag.BackColor = System.Drawing.Color.Transparent;
            this.c_btnDxDiag.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnDxDiag.FlatAppearance.BorderSize = 0;
            this.c_btnDxDiag.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnDxDiag.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnDxDiag.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnDxDiag.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnDxDiag.ForeColor = System.Drawing.Color.Black;
            this.c_btnDxDiag.Location = new System.Drawing.Point( 42, 3 );
            this.c_btnDxDiag.Name = "c_btnDxDiag";
            this.c_btnDxDiag.Size = new System.Drawing.Size( 126, 23 );
            this.c_btnDxDiag.TabIndex = 8;
            this.c_btnDxDiag.Tag = "SkinnedForm_c_btnDxDiag";
            this.c_btnDxDiag.Text = "DirectX Diagnostics";
            this.c_btnDxDiag.UseVisualStyleBackColor = false;
            this.c_btnDxDiag.Click += new System.EventHandler( this.c_btnDxDiag_Click );
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Font = new System.Drawing.Font( "Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)) );
            this.label7.ForeColor = System.Drawing.Color.MistyRose;
            this.label7.Location = new System.Drawing.Point( 12, 7 );
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size( 84, 14 );
            this.label7.TabIndex = 22;
            this.label7.Text = "Client settings";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add( this.c_btnProfileBackup );
            this.panel2.Controls.Add( this.c_btnProfileRestore );
            this.panel2.Controls.Add( this.c_lblLastProfilesBackupDate );
            this.panel2.Location = new System.Drawing.Point( 15, 133 );
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size( 204, 67 );
            this.panel2.TabIndex = 19;
            // 
            // c_btnProfileBackup
            // 
            this.c_btnProfileBackup.BackColor = System.Drawing.Color.Transparent;
            this.c_btnProfileBackup.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnProfileBackup.FlatAppearance.BorderSize = 0;
            this.c_btnProfileBackup.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnProfileBackup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnProfileBackup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnProfileBackup.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnProfileBackup.ForeColor = System.Drawing.Color.Black;
            this.c_btnProfileBackup.Location = new System.Drawing.Point( 8, 34 );
            this.c_btnProfileBackup.Name = "c_btnProfileBackup";
            this.c_btnProfileBackup.Size = new System.Drawing.Size( 75, 23 );
            this.c_btnProfileBackup.TabIndex = 12;
            this.c_btnProfileBackup.Tag = "SkinnedForm_c_btnProfileBackup";
            this.c_btnProfileBackup.Text = "Backup";
            this.c_btnProfileBackup.UseVisualStyleBackColor = false;
            this.c_btnProfileBackup.Click += new System.EventHandler( this.c_btnProfileBackup_Click );
            // 
            // c_btnProfileRestore
            // 
            this.c_btnProfileRestore.BackColor = System.Drawing.Color.Transparent;
            this.c_btnProfileRestore.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnProfileRestore.Enabled = false;
            this.c_btnProfileRestore.FlatAppearance.BorderSize = 0;
            this.c_btnProfileRestore.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnProfileRestore.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnProfileRestore.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnProfileRestore.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnProfileRestore.ForeColor = System.Drawing.Color.Black;
            this.c_btnProfileRestore.Location = new System.Drawing.Point( 118, 34 );
            this.c_btnProfileRestore.Name = "c_btnProfileRestore";
            this.c_btnProfileRestore.Size = new System.Drawing.Size( 75, 23 );
            this.c_btnProfileRestore.TabIndex = 13;
            this.c_btnProfileRestore.Tag = "SkinnedForm_c_btnProfileRestore";
            this.c_btnProfileRestore.Text = "Restore";
            this.c_btnProfileRestore.UseVisualStyleBackColor = false;
            this.c_btnProfileRestore.Click += new System.EventHandler( this.c_btnProfileRestore_Click );
            // 
            // c_lblLastProfilesBackupDate
            // 
            this.c_lblLastProfilesBackupDate.AutoSize = true;
            this.c_lblLastProfilesBackupDate.BackColor = System.Drawing.Color.Transparent;
            this.c_lblLastProfilesBackupDate.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_lblLastProfilesBackupDate.ForeColor = System.Drawing.Color.Black;
            this.c_lblLastProfilesBackupDate.Location = new System.Drawing.Point( 5, 8 );
            this.c_lblLastProfilesBackupDate.Name = "c_lblLastProfilesBackupDate";
            this.c_lblLastProfilesBackupDate.Size = new System.Drawing.Size( 114, 13 );
            this.c_lblLastProfilesBackupDate.TabIndex = 11;
            this.c_lblLastProfilesBackupDate.Tag = "Last backup date: {0}";
            this.c_lblLastProfilesBackupDate.Text = "Last backup date: N/A";
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.Transparent;
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Controls.Add( this.c_btnLevelRotation );
            this.panel4.Controls.Add( this.c_cbServerUse64bit );
            this.panel4.Controls.Add( this.c_btnServerLaunch );
            this.panel4.Controls.Add( this.c_btnServerConfig );
            this.panel4.Location = new System.Drawing.Point( 240, 28 );
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size( 201, 108 );
            this.panel4.TabIndex = 24;
            // 
            // c_btnLevelRotation
            // 
            this.c_btnLevelRotation.BackColor = System.Drawing.Color.Transparent;
            this.c_btnLevelRotation.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnLevelRotation.FlatAppearance.BorderSize = 0;
            this.c_btnLevelRotation.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnLevelRotation.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnLevelRotation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnLevelRotation.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnLevelRotation.ForeColor = System.Drawing.Color.Black;
            this.c_btnLevelRotation.Location = new System.Drawing.Point( 13, 39 );
            this.c_btnLevelRotation.Name = "c_btnLevelRotation";
            this.c_btnLevelRotation.Size = new System.Drawing.Size( 95, 23 );
            this.c_btnLevelRotation.TabIndex = 3;
            this.c_btnLevelRotation.Tag = "SkinnedForm_c_btnLevelRotation";
            this.c_btnLevelRotation.Text = "Level rotation";
            this.c_btnLevelRotation.UseVisualStyleBackColor = false;
            this.c_btnLevelRotation.Click += new System.EventHandler( this.c_btnLevelRotation_Click );
            // 
            // c_cbServerUse64bit
            // 
            this.c_cbServerUse64bit.AutoSize = true;
            this.c_cbServerUse64bit.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_cbServerUse64bit.ForeColor = System.Drawing.Color.Black;
            this.c_cbServerUse64bit.Location = new System.Drawing.Point( 12, 7 );
            this.c_cbServerUse64bit.Name = "c_cbServerUse64bit";
            this.c_cbServerUse64bit.Size = new System.Drawing.Size( 112, 17 );
            this.c_cbServerUse64bit.TabIndex = 2;
            this.c_cbServerUse64bit.Text = "Use 64 bit version";
            this.c_cbServerUse64bit.UseVisualStyleBackColor = true;
            this.c_cbServerUse64bit.CheckedChanged += new System.EventHandler( this.c_cbServerUse64bit_CheckedChanged );
            // 
            // c_btnServerLaunch
            // 
            this.c_btnServerLaunch.BackColor = System.Drawing.Color.Transparent;
            this.c_btnServerLaunch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnServerLaunch.FlatAppearance.BorderSize = 0;
            this.c_btnServerLaunch.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnServerLaunch.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnServerLaunch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnServerLaunch.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnServerLaunch.ForeColor = System.Drawing.Color.Black;
            this.c_btnServerLaunch.Location = new System.Drawing.Point( 42, 75 );
            this.c_btnServerLaunch.Name = "c_btnServerLaunch";
            this.c_btnServerLaunch.Size = new System.Drawing.Size( 104, 23 );
            this.c_btnServerLaunch.TabIndex = 1;
            this.c_btnServerLaunch.Tag = "SkinnedForm_c_btnServerLaunch";
            this.c_btnServerLaunch.Text = "Launch server";
            this.c_btnServerLaunch.UseVisualStyleBackColor = false;
            this.c_btnServerLaunch.Click += new System.EventHandler( this.c_btnServerLaunch_Click );
            // 
            // c_btnServerConfig
            // 
            this.c_btnServerConfig.BackColor = System.Drawing.Color.Transparent;
            this.c_btnServerConfig.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnServerConfig.FlatAppearance.BorderSize = 0;
            this.c_btnServerConfig.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnServerConfig.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnServerConfig.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnServerConfig.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnServerConfig.ForeColor = System.Drawing.Color.Black;
            this.c_btnServerConfig.Location = new System.Drawing.Point( 113, 39 );
            this.c_btnServerConfig.Name = "c_btnServerConfig";
            this.c_btnServerConfig.Size = new System.Drawing.Size( 75, 23 );
            this.c_btnServerConfig.TabIndex = 0;
            this.c_btnServerConfig.Tag = "SkinnedForm_c_btnServerConfig";
            this.c_btnServerConfig.Text = "Configure";
            this.c_btnServerConfig.UseVisualStyleBackColor = false;
            this.c_btnServerConfig.Click += new System.EventHandler( this.c_btnServerConfig_Click );
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font( "Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)) );
            this.label8.ForeColor = System.Drawing.Color.MistyRose;
            this.label8.Location = new System.Drawing.Point( 237, 7 );
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size( 99, 14 );
            this.label8.TabIndex = 23;
            this.label8.Text = "Dedicated server";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Font = new System.Drawing.Font( "Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)) );
            this.label6.ForeColor = System.Drawing.Color.MistyRose;
            this.label6.Location = new System.Drawing.Point( 12, 115 );
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size( 81, 14 );
            this.label6.TabIndex = 20;
            this.label6.Text = "Player profiles";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add( this.c_cbAutoCheckForUpdates );
            this.panel3.Controls.Add( this.c_cbForceDx9 );
            this.panel3.Controls.Add( this.c_cbUse64Bit );
            this.panel3.Location = new System.Drawing.Point( 15, 28 );
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size( 204, 84 );
            this.panel3.TabIndex = 21;
            // 
            // c_cbAutoCheckForUpdates
            // 
            this.c_cbAutoCheckForUpdates.AutoSize = true;
            this.c_cbAutoCheckForUpdates.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_cbAutoCheckForUpdates.ForeColor = System.Drawing.Color.Black;
            this.c_cbAutoCheckForUpdates.Location = new System.Drawing.Point( 8, 7 );
            this.c_cbAutoCheckForUpdates.Name = "c_cbAutoCheckForUpdates";
            this.c_cbAutoCheckForUpdates.Size = new System.Drawing.Size( 179, 17 );
            this.c_cbAutoCheckForUpdates.TabIndex = 11;
            this.c_cbAutoCheckForUpdates.Text = "Automatically check for updates";
            this.c_cbAutoCheckForUpdates.UseVisualStyleBackColor = true;
            this.c_cbAutoCheckForUpdates.CheckedChanged += new System.EventHandler( this.c_cbAutoCheckForUpdates_CheckedChanged );
            // 
            // c_cbForceDx9
            // 
            this.c_cbForceDx9.AutoSize = true;
            this.c_cbForceDx9.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_cbForceDx9.ForeColor = System.Drawing.Color.Black;
            this.c_cbForceDx9.Location = new System.Drawing.Point( 8, 30 );
            this.c_cbForceDx9.Name = "c_cbForceDx9";
            this.c_cbForceDx9.Size = new System.Drawing.Size( 128, 17 );
            this.c_cbForceDx9.TabIndex = 10;
            this.c_cbForceDx9.Text = "Force DirectX 9 mode";
            this.c_cbForceDx9.UseVisualStyleBackColor = true;
            this.c_cbForceDx9.CheckedChanged += new System.EventHandler( this.c_cbForceDx9_CheckedChanged );
            // 
            // c_cbUse64Bit
            // 
            this.c_cbUse64Bit.AutoSize = true;
            this.c_cbUse64Bit.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_cbUse64Bit.ForeColor = System.Drawing.Color.Black;
            this.c_cbUse64Bit.Location = new System.Drawing.Point( 7, 53 );
            this.c_cbUse64Bit.Name = "c_cbUse64Bit";
            this.c_cbUse64Bit.Size = new System.Drawing.Size( 112, 17 );
            this.c_cbUse64Bit.TabIndex = 9;
            this.c_cbUse64Bit.Text = "Use 64 bit version";
            this.c_cbUse64Bit.UseVisualStyleBackColor = true;
            this.c_cbUse64Bit.CheckedChanged += new System.EventHandler( this.c_cbUse64Bit_CheckedChanged );
            // 
            // c_btnExit
            // 
            this.c_btnExit.BackColor = System.Drawing.Color.Transparent;
            this.c_btnExit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnExit.FlatAppearance.BorderSize = 0;
            this.c_btnExit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnExit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnExit.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnExit.ForeColor = System.Drawing.Color.Black;
            this.c_btnExit.Location = new System.Drawing.Point( 8, 273 );
            this.c_btnExit.Name = "c_btnExit";
            this.c_btnExit.Size = new System.Drawing.Size( 112, 23 );
            this.c_btnExit.TabIndex = 28;
            this.c_btnExit.Tag = "SkinnedForm_c_btnExit";
            this.c_btnExit.Text = "Exit launcher";
            this.c_btnExit.UseVisualStyleBackColor = false;
            this.c_btnExit.Click += new System.EventHandler( this.c_btnExit_Click );
            // 
            // c_btnConfigActionmaps
            // 
            this.c_btnConfigActionmaps.BackColor = System.Drawing.Color.Transparent;
            this.c_btnConfigActionmaps.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnConfigActionmaps.FlatAppearance.BorderSize = 0;
            this.c_btnConfigActionmaps.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnConfigActionmaps.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnConfigActionmaps.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnConfigActionmaps.ForeColor = System.Drawing.Color.Black;
            this.c_btnConfigActionmaps.Location = new System.Drawing.Point( 8, 168 );
            this.c_btnConfigActionmaps.Name = "c_btnConfigActionmaps";
            this.c_btnConfigActionmaps.Size = new System.Drawing.Size( 112, 23 );
            this.c_btnConfigActionmaps.TabIndex = 26;
            this.c_btnConfigActionmaps.Tag = "SkinnedForm_c_btnConfigActionmaps";
            this.c_btnConfigActionmaps.Text = "Config actionmaps";
            this.c_btnConfigActionmaps.UseVisualStyleBackColor = false;
            this.c_btnConfigActionmaps.Click += new System.EventHandler( this.c_btnActionmapsConfig_Click );
            // 
            // c_btnLaunchRallevel
            // 
            this.c_btnLaunchRallevel.BackColor = System.Drawing.Color.Transparent;
            this.c_btnLaunchRallevel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnLaunchRallevel.FlatAppearance.BorderSize = 0;
            this.c_btnLaunchRallevel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnLaunchRallevel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnLaunchRallevel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnLaunchRallevel.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnLaunchRallevel.ForeColor = System.Drawing.Color.Black;
            this.c_btnLaunchRallevel.Location = new System.Drawing.Point( 8, 115 );
            this.c_btnLaunchRallevel.Name = "c_btnLaunchRallevel";
            this.c_btnLaunchRallevel.Size = new System.Drawing.Size( 112, 23 );
            this.c_btnLaunchRallevel.TabIndex = 25;
            this.c_btnLaunchRallevel.Tag = "SkinnedForm_c_btnLaunchRallevel";
            this.c_btnLaunchRallevel.Text = "Launch RALLEVEL";
            this.c_btnLaunchRallevel.UseVisualStyleBackColor = false;
            this.c_btnLaunchRallevel.Click += new System.EventHandler( this.c_btnLaunchRallevel_Click );
            // 
            // c_lblRallevelVersion
            // 
            this.c_lblRallevelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.c_lblRallevelVersion.AutoSize = true;
            this.c_lblRallevelVersion.BackColor = System.Drawing.Color.Transparent;
            this.c_lblRallevelVersion.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_lblRallevelVersion.ForeColor = System.Drawing.Color.PeachPuff;
            this.c_lblRallevelVersion.Location = new System.Drawing.Point( 516, 313 );
            this.c_lblRallevelVersion.Name = "c_lblRallevelVersion";
            this.c_lblRallevelVersion.Size = new System.Drawing.Size( 60, 13 );
            this.c_lblRallevelVersion.TabIndex = 10;
            this.c_lblRallevelVersion.Tag = "RALLEVEL v{0}";
            this.c_lblRallevelVersion.Text = "RALLEVEL v{0}";
            // 
            // c_lblCrysisVersion
            // 
            this.c_lblCrysisVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.c_lblCrysisVersion.AutoSize = true;
            this.c_lblCrysisVersion.BackColor = System.Drawing.Color.Transparent;
            this.c_lblCrysisVersion.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_lblCrysisVersion.ForeColor = System.Drawing.Color.PeachPuff;
            this.c_lblCrysisVersion.Location = new System.Drawing.Point( 408, 313 );
            this.c_lblCrysisVersion.Name = "c_lblCrysisVersion";
            this.c_lblCrysisVersion.Size = new System.Drawing.Size( 61, 13 );
            this.c_lblCrysisVersion.TabIndex = 9;
            this.c_lblCrysisVersion.Tag = "Crysis v{0}";
            this.c_lblCrysisVersion.Text = "Crysis v{0}";
            // 
            // c_llRallevelNet
            // 
            this.c_llRallevelNet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.c_llRallevelNet.AutoSize = true;
            this.c_llRallevelNet.BackColor = System.Drawing.Color.Transparent;
            this.c_llRallevelNet.DisabledLinkColor = System.Drawing.Color.Blue;
            this.c_llRallevelNet.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_llRallevelNet.ForeColor = System.Drawing.Color.Black;
            this.c_llRallevelNet.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.c_llRallevelNet.LinkColor = System.Drawing.Color.PeachPuff;
            this.c_llRallevelNet.Location = new System.Drawing.Point( 5, 313 );
            this.c_llRallevelNet.Name = "c_llRallevelNet";
            this.c_llRallevelNet.Size = new System.Drawing.Size( 141, 13 );
            this.c_llRallevelNet.TabIndex = 6;
            this.c_llRallevelNet.TabStop = true;
            this.c_llRallevelNet.Text = "www.game-portal.example";
            this.c_llRallevelNet.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.c_llRallevelNet_LinkClicked );
            // 
            // c_llCheckForUpdates
            // 
            this.c_llCheckForUpdates.AutoSize = true;
            this.c_llCheckForUpdates.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.c_llCheckForUpdates.LinkColor = System.Drawing.Color.FromArgb( 255, 255, 192 );
            this.c_llCheckForUpdates.Location = new System.Drawing.Point( 224, 313 );
            this.c_llCheckForUpdates.Name = "c_llCheckForUpdates";
            this.c_llCheckForUpdates.Size = new System.Drawing.Size( 94, 13 );
            this.c_llCheckForUpdates.TabIndex = 32;
            this.c_llCheckForUpdates.TabStop = true;
            this.c_llCheckForUpdates.Text = "Check for updates";
            this.c_llCheckForUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.c_llCheckForUpdates_LinkClicked );
            // 
            // c_btnVerifyBuild
            // 
            this.c_btnVerifyBuild.BackColor = System.Drawing.Color.Transparent;
            this.c_btnVerifyBuild.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.c_btnVerifyBuild.FlatAppearance.BorderSize = 0;
            this.c_btnVerifyBuild.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.c_btnVerifyBuild.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.c_btnVerifyBuild.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_btnVerifyBuild.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_btnVerifyBuild.ForeColor = System.Drawing.Color.Black;
            this.c_btnVerifyBuild.Location = new System.Drawing.Point( 8, 229 );
            this.c_btnVerifyBuild.Name = "c_btnVerifyBuild";
            this.c_btnVerifyBuild.Size = new System.Drawing.Size( 112, 23 );
            this.c_btnVerifyBuild.TabIndex = 33;
            this.c_btnVerifyBuild.Tag = "";
            this.c_btnVerifyBuild.Text = "Repair build";
            this.c_btnVerifyBuild.UseVisualStyleBackColor = false;
            this.c_btnVerifyBuild.Click += new System.EventHandler( this.c_btnRepairBuild_Click );
            // 
            // c_llWiki
            // 
            this.c_llWiki.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.c_llWiki.AutoSize = true;
            this.c_llWiki.BackColor = System.Drawing.Color.Transparent;
            this.c_llWiki.DisabledLinkColor = System.Drawing.Color.Blue;
            this.c_llWiki.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.c_llWiki.ForeColor = System.Drawing.Color.Black;
            this.c_llWiki.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.c_llWiki.LinkColor = System.Drawing.Color.PeachPuff;
            this.c_llWiki.Location = new System.Drawing.Point( 152, 313 );
            this.c_llWiki.Name = "c_llWiki";
            this.c_llWiki.Size = new System.Drawing.Size( 57, 13 );
            this.c_llWiki.TabIndex = 34;
            this.c_llWiki.TabStop = true;
            this.c_llWiki.Text = "RALLEVEL Wiki";
            this.c_llWiki.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.c_llWiki_LinkClicked );
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size( 604, 335 );
            this.Controls.Add( this.c_llWiki );
            this.Controls.Add( this.c_btnVerifyBuild );
            this.Controls.Add( this.c_llCheckForUpdates );
            this.Controls.Add( this.c_llSubmitReport );
            this.Controls.Add( this.c_btnTestJoystick );
            this.Controls.Add( this.c_pnlSettings );
            this.Controls.Add( this.c_btnExit );
            this.Controls.Add( this.c_btnConfigActionmaps );
            this.Controls.Add( this.c_btnLaunchRallevel );
            this.Controls.Add( this.c_lblRallevelVersion );
            this.Controls.Add( this.c_lblCrysisVersion );
            this.Controls.Add( this.c_llRallevelNet );
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject( "$this.Icon" )));
            this.Name = "MainForm";
            this.Text = "MechWarrior: Living Legends Beta";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.MainForm_FormClosing );
            this.Load += new System.EventHandler( this.MainForm_Load );
            this.Shown += new System.EventHandler( this.MainForm_Shown );
            this.c_pnlSettings.ResumeLayout( false );
            this.c_pnlSettings.PerformLayout( );
            this.panel1.ResumeLayout( false );
            this.panel2.ResumeLayout( false );
            this.panel2.PerformLayout( );
            this.panel4.ResumeLayout( false );
            this.panel4.PerformLayout( );
            this.panel3.ResumeLayout( false );
            this.panel3.PerformLayout( );
            this.ResumeLayout( false );
            this.PerformLayout( );
        }
    }
}
