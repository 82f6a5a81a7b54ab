using System.Windows.Forms;
namespace RALLEVEL.Launcher
{
    partial class LevelrotationEditorDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LevelrotationEditorDialog));
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Testgroup", System.Windows.Forms.HorizontalAlignment.Left);
            this.c_lvCurrentLevels = new System.Windows.Forms.ListView();
            this.c_lvCurrentLevels_MapNameColumn = new System.Windows.Forms.ColumnHeader();
            this.c_tbTargetFile = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.c_lblMapSettings = new System.Windows.Forms.Label();
            this.c_pnlMapSettings = new System.Windows.Forms.Panel();
            this.c_tbPlayerTickets = new System.Windows.Forms.TextBox();
            this.c_tbTeamTickets = new System.Windows.Forms.TextBox();
            this.c_cbForceSideOnlyVehicles = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.c_tbLevelPreroundTime = new System.Windows.Forms.TextBox();
            this.c_tbLevelPPIncomeScale = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.c_tbLevelRoundLimit = new System.Windows.Forms.TextBox();
            this.c_tbLevelTimeLimit = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.c_tbLevelFragLimit = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.c_tbLevelRespawnTime = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.c_btnRemoveLevel = new System.Windows.Forms.Button();
            this.c_btnAddLevel = new System.Windows.Forms.Button();
            this.c_lvAllLevels = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.c_btnCancel = new System.Windows.Forms.Button();
            this.c_btnSave = new System.Windows.Forms.Button();
            this.c_pnlMapSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // c_lvCurrentLevels
            // 
            this.c_lvCurrentLevels.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("c_lvCurrentLevels.BackgroundImage")));
            this.c_lvCurrentLevels.BackgroundImageTiled = true;
            this.c_lvCurrentLevels.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_lvCurrentLevels.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.c_lvCurrentLevels_MapNameColumn});
            this.c_lvCurrentLevels.FullRowSelect = true;
            listViewGroup1.Header = "Testgroup";
            listViewGroup1.Name = "listViewGroup1";
            this.c_lvCurrentLevels.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1});
            this.c_lvCurrentLevels.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.c_lvCurrentLevels.HideSelection = false;
            this.c_lvCurrentLevels.Location = new System.Drawing.Point(194, 24);
            this.c_lvCurrentLevels.MultiSelect = false;
            this.c_lvCurrentLevels.Name = "c_lvCurrentLevels";
            this.c_lvCurrentLevels.ShowGroups = false;
            this.c_lvCurrentLevels.Size = new System.Drawing.Size(163, 209);
            this.c_lvCurrentLevels.TabIndex = 0;
            this.c_lvCurrentLevels.UseCompatibleStateImageBehavior = false;
            this.c_lvCurrentLevels.View = System.Windows.Forms.View.Details;
            this.c_lvCurrentLevels.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.c_lvCurrentLevels_ItemSelectionChanged);
            this.c_lvCurrentLevels.Enter += new System.EventHandler(this.c_lvCurrentLevels_Enter);
            // 
            // c_lvCurrentLevels_MapNameColumn
            // 
            this.c_lvCurrentLevels_MapNameColumn.Text = "Map name";
            this.c_lvCurrentLevels_MapNameColumn.Width = 140;
            // 
            // c_tbTargetFile
            // 
            this.c_tbTargetFile.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbTargetFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbTargetFile.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.c_tbTargetFile.ForeColor = System.Drawing.Color.Black;
            this.c_tbTargetFile.Location = new System.Drawing.Point(71, 276);
            this.c_tbTargetFile.Name = "c_tbTargetFile";
            this.c_tbTargetFile.ReadOnly = true;
            this.c_tbTargetFile.Size = new System.Drawing.Size(215, 21);
            this.c_tbTargetFile.TabIndex = 0;
            this.c_tbTargetFile.TabStop = false;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label9.ForeColor = System.Drawing.Color.Peru;
            this.label9.Location = new System.Drawing.Point(8, 279);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(60, 13);
            this.label9.TabIndex = 11;
            this.label9.Text = "Target file:";
            // 
            // c_lblMapSettings
            // 
            this.c_lblMapSettings.AutoSize = true;
            this.c_lblMapSettings.BackColor = System.Drawing.Color.Transparent;
            this.c_lblMapSettings.Enabled = false;
            this.c_lblMapSettings.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.c_lblMapSettings.ForeColor = System.Drawing.Color.Black;
            this.c_lblMapSettings.Location = new System.Drawing.Point(389, 8);
            this.c_lblMapSettings.Name = "c_lblMapSettings";
            this.c_lblMapSettings.Size = new System.Drawing.Size(80, 14);
            this.c_lblMapSettings.TabIndex = 10;
            this.c_lblMapSettings.Text = "Map settings:";
            // 
            // c_pnlMapSettings
            // 
            this.c_pnlMapSettings.BackColor = System.Drawing.Color.Transparent;
            this.c_pnlMapSettings.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_pnlMapSettings.Controls.Add(this.c_tbPlayerTickets);
            this.c_pnlMapSettings.Controls.Add(this.c_tbTeamTickets);
            this.c_pnlMapSettings.Controls.Add(this.c_cbForceSideOnlyVehicles);
            this.c_pnlMapSettings.Controls.Add(this.label11);
            this.c_pnlMapSettings.Controls.Add(this.label10);
            this.c_pnlMapSettings.Controls.Add(this.c_tbLevelPreroundTime);
            this.c_pnlMapSettings.Controls.Add(this.c_tbLevelPPIncomeScale);
            this.c_pnlMapSettings.Controls.Add(this.label8);
            this.c_pnlMapSettings.Controls.Add(this.label3);
            this.c_pnlMapSettings.Controls.Add(this.c_tbLevelRoundLimit);
            this.c_pnlMapSettings.Controls.Add(this.c_tbLevelTimeLimit);
            this.c_pnlMapSettings.Controls.Add(this.label7);
            this.c_pnlMapSettings.Controls.Add(this.label4);
            this.c_pnlMapSettings.Controls.Add(this.c_tbLevelFragLimit);
            this.c_pnlMapSettings.Controls.Add(this.label6);
            this.c_pnlMapSettings.Controls.Add(this.label5);
            this.c_pnlMapSettings.Controls.Add(this.c_tbLevelRespawnTime);
            this.c_pnlMapSettings.Enabled = false;
            this.c_pnlMapSettings.Location = new System.Drawing.Point(379, 24);
            this.c_pnlMapSettings.Name = "c_pnlMapSettings";
            this.c_pnlMapSettings.Size = new System.Drawing.Size(190, 241);
            this.c_pnlMapSettings.TabIndex = 9;
            // 
            // c_tbPlayerTickets
            // 
            this.c_tbPlayerTickets.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbPlayerTickets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbPlayerTickets.ForeColor = System.Drawing.Color.Black;
            this.c_tbPlayerTickets.Location = new System.Drawing.Point(132, 192);
            this.c_tbPlayerTickets.Name = "c_tbPlayerTickets";
            this.c_tbPlayerTickets.Size = new System.Drawing.Size(44, 20);
            this.c_tbPlayerTickets.TabIndex = 17;
            this.c_tbPlayerTickets.Leave += new System.EventHandler(this.c_tbPlayerTickets_Leave);
            // 
            // c_tbTeamTickets
            // 
            this.c_tbTeamTickets.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbTeamTickets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbTeamTickets.ForeColor = System.Drawing.Color.Black;
            this.c_tbTeamTickets.Location = new System.Drawing.Point(132, 165);
            this.c_tbTeamTickets.Name = "c_tbTeamTickets";
            this.c_tbTeamTickets.Size = new System.Drawing.Size(44, 20);
            this.c_tbTeamTickets.TabIndex = 16;
            this.c_tbTeamTickets.Leave += new System.EventHandler(this.c_tbTeamTickets_Leave);
            // 
            // c_cbForceSideOnlyVehicles
            // 
            this.c_cbForceSideOnlyVehicles.AutoSize = true;
            this.c_cbForceSideOnlyVehicles.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.c_cbForceSideOnlyVehicles.ForeColor = System.Drawing.Color.Black;
            this.c_cbForceSideOnlyVehicles.Location = new System.Drawing.Point(10, 221);
            this.c_cbForceSideOnlyVehicles.Name = "c_cbForceSideOnlyVehicles";
            this.c_cbForceSideOnlyVehicles.Size = new System.Drawing.Size(154, 17);
            this.c_cbForceSideOnlyVehicles.TabIndex = 15;
            this.c_cbForceSideOnlyVehicles.Text = "Force side specific vehicles";
            this.c_cbForceSideOnlyVehicles.UseVisualStyleBackColor = true;
            this.c_cbForceSideOnlyVehicles.CheckedChanged += new System.EventHandler(this.c_cbForceSideOnlyVehicles_CheckedChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label11.ForeColor = System.Drawing.Color.Black;
            this.label11.Location = new System.Drawing.Point(7, 195);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(75, 13);
            this.label11.TabIndex = 13;
            this.label11.Text = "Player tickets:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label10.ForeColor = System.Drawing.Color.Black;
            this.label10.Location = new System.Drawing.Point(7, 168);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(71, 13);
            this.label10.TabIndex = 12;
            this.label10.Text = "Team tickets:";
            // 
            // c_tbLevelPreroundTime
            // 
            this.c_tbLevelPreroundTime.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbLevelPreroundTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbLevelPreroundTime.ForeColor = System.Drawing.Color.Black;
            this.c_tbLevelPreroundTime.Location = new System.Drawing.Point(132, 111);
            this.c_tbLevelPreroundTime.Name = "c_tbLevelPreroundTime";
            this.c_tbLevelPreroundTime.Size = new System.Drawing.Size(44, 20);
            this.c_tbLevelPreroundTime.TabIndex = 11;
            this.c_tbLevelPreroundTime.Leave += new System.EventHandler(this.c_tbLevelPreroundTime_Leave);
            // 
            // c_tbLevelPPIncomeScale
            // 
            this.c_tbLevelPPIncomeScale.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbLevelPPIncomeScale.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbLevelPPIncomeScale.ForeColor = System.Drawing.Color.Black;
            this.c_tbLevelPPIncomeScale.Location = new System.Drawing.Point(132, 138);
            this.c_tbLevelPPIncomeScale.Name = "c_tbLevelPPIncomeScale";
            this.c_tbLevelPPIncomeScale.Size = new System.Drawing.Size(44, 20);
            this.c_tbLevelPPIncomeScale.TabIndex = 7;
            this.c_tbLevelPPIncomeScale.Leave += new System.EventHandler(this.c_tbLevelPPIncomeScale_Leave);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label8.ForeColor = System.Drawing.Color.Black;
            this.label8.Location = new System.Drawing.Point(7, 114);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(82, 13);
            this.label8.TabIndex = 10;
            this.label8.Text = "Pre-round time:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(7, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Time limit:";
            // 
            // c_tbLevelRoundLimit
            // 
            this.c_tbLevelRoundLimit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbLevelRoundLimit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbLevelRoundLimit.ForeColor = System.Drawing.Color.Black;
            this.c_tbLevelRoundLimit.Location = new System.Drawing.Point(132, 84);
            this.c_tbLevelRoundLimit.Name = "c_tbLevelRoundLimit";
            this.c_tbLevelRoundLimit.Size = new System.Drawing.Size(44, 20);
            this.c_tbLevelRoundLimit.TabIndex = 9;
            this.c_tbLevelRoundLimit.Leave += new System.EventHandler(this.c_tbLevelRoundLimit_Leave);
            // 
            // c_tbLevelTimeLimit
            // 
            this.c_tbLevelTimeLimit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbLevelTimeLimit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbLevelTimeLimit.ForeColor = System.Drawing.Color.Black;
            this.c_tbLevelTimeLimit.Location = new System.Drawing.Point(132, 3);
            this.c_tbLevelTimeLimit.Name = "c_tbLevelTimeLimit";
            this.c_tbLevelTimeLimit.Size = new System.Drawing.Size(44, 20);
            this.c_tbLevelTimeLimit.TabIndex = 1;
            this.c_tbLevelTimeLimit.Leave += new System.EventHandler(this.c_tbLevelTimeLimit_Leave);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label7.ForeColor = System.Drawing.Color.Black;
            this.label7.Location = new System.Drawing.Point(7, 87);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 8;
            this.label7.Text = "Round limit:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(7, 33);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(54, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Frag limit:";
            // 
            // c_tbLevelFragLimit
            // 
            this.c_tbLevelFragLimit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbLevelFragLimit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbLevelFragLimit.ForeColor = System.Drawing.Color.Black;
            this.c_tbLevelFragLimit.Location = new System.Drawing.Point(132, 30);
            this.c_tbLevelFragLimit.Name = "c_tbLevelFragLimit";
            this.c_tbLevelFragLimit.Size = new System.Drawing.Size(44, 20);
            this.c_tbLevelFragLimit.TabIndex = 3;
            this.c_tbLevelFragLimit.Leave += new System.EventHandler(this.c_tbLevelFragLimit_Leave);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label6.ForeColor = System.Drawing.Color.Black;
            this.label6.Location = new System.Drawing.Point(7, 141);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(86, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "PP income scale:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(7, 60);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(78, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Respawn time:";
            // 
            // c_tbLevelRespawnTime
            // 
            this.c_tbLevelRespawnTime.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(188)))), ((int)(((byte)(180)))));
            this.c_tbLevelRespawnTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_tbLevelRespawnTime.ForeColor = System.Drawing.Color.Black;
            this.c_tbLevelRespawnTime.Location = new System.Drawing.Point(132, 57);
            this.c_tbLevelRespawnTime.Name = "c_tbLevelRespawnTime";
            this.c_tbLevelRespawnTime.Size = new System.Drawing.Size(44, 20);
            this.c_tbLevelRespawnTime.TabIndex = 5;
            this.c_tbLevelRespawnTime.Leave += new System.EventHandler(this.c_tbLevelRespawnTime_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(199, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 14);
            this.label2.TabIndex = 7;
            this.label2.Text = "Levels in the rotation:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(18, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 14);
            this.label1.TabIndex = 6;
            this.label1.Text = "All maps avilable:";
            // 
            // c_btnRemoveLevel
            // 
            this.c_btnRemoveLevel.Enabled = false;
            this.c_btnRemoveLevel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.c_btnRemoveLevel.Location = new System.Drawing.Point(217, 242);
            this.c_btnRemoveLevel.Name = "c_btnRemoveLevel";
            this.c_btnRemoveLevel.Size = new System.Drawing.Size(110, 23);
            this.c_btnRemoveLevel.TabIndex = 5;
            this.c_btnRemoveLevel.Tag = "SkinnedForm_c_btnRemoveLevel";
            this.c_btnRemoveLevel.Text = "<< Remove level";
            this.c_btnRemoveLevel.UseVisualStyleBackColor = true;
            this.c_btnRemoveLevel.Click += new System.EventHandler(this.c_btnRemoveLevel_Click);
            // 
            // c_btnAddLevel
            // 
            this.c_btnAddLevel.Enabled = false;
            this.c_btnAddLevel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.c_btnAddLevel.Location = new System.Drawing.Point(44, 242);
            this.c_btnAddLevel.Name = "c_btnAddLevel";
            this.c_btnAddLevel.Size = new System.Drawing.Size(110, 23);
            this.c_btnAddLevel.TabIndex = 4;
            this.c_btnAddLevel.Tag = "SkinnedForm_c_btnAddLevel";
            this.c_btnAddLevel.Text = "Add level >>";
            this.c_btnAddLevel.UseVisualStyleBackColor = true;
            this.c_btnAddLevel.Click += new System.EventHandler(this.c_btnAddLevel_Click);
            // 
            // c_lvAllLevels
            // 
            this.c_lvAllLevels.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("c_lvAllLevels.BackgroundImage")));
            this.c_lvAllLevels.BackgroundImageTiled = true;
            this.c_lvAllLevels.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_lvAllLevels.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.c_lvAllLevels.FullRowSelect = true;
            this.c_lvAllLevels.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.c_lvAllLevels.HideSelection = false;
            this.c_lvAllLevels.Location = new System.Drawing.Point(11, 24);
            this.c_lvAllLevels.MultiSelect = false;
            this.c_lvAllLevels.Name = "c_lvAllLevels";
            this.c_lvAllLevels.Size = new System.Drawing.Size(163, 209);
            this.c_lvAllLevels.TabIndex = 3;
            this.c_lvAllLevels.UseCompatibleStateImageBehavior = false;
            this.c_lvAllLevels.View = System.Windows.Forms.View.Details;
            this.c_lvAllLevels.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.c_lvAllLevels_ItemSelectionChanged);
            this.c_lvAllLevels.Enter += new System.EventHandler(this.c_lvAllLevels_Enter);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Map name";
            this.columnHeader2.Width = 136;
            // 
            // c_btnCancel
            // 
            this.c_btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.c_btnCancel.Location = new System.Drawing.Point(365, 276);
            this.c_btnCancel.Name = "c_btnCancel";
            this.c_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.c_btnCancel.TabIndex = 2;
            this.c_btnCancel.Tag = "SkinnedForm_c_btnCancel";
            this.c_btnCancel.Text = "Cancel";
            this.c_btnCancel.UseVisualStyleBackColor = true;
            this.c_btnCancel.Click += new System.EventHandler(this.c_btnCancel_Click);
            // 
            // c_btnSave
            // 
            this.c_btnSave.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.c_btnSave.Location = new System.Drawing.Point(446, 276);
            this.c_btnSave.Name = "c_btnSave";
            this.c_btnSave.Size = new System.Drawing.Size(123, 23);
            this.c_btnSave.TabIndex = 1;
            this.c_btnSave.Tag = "SkinnedForm_c_btnSave";
            this.c_btnSave.Text = "Save and close";
            this.c_btnSave.UseVisualStyleBackColor = true;
            this.c_btnSave.Click += new System.EventHandler(this.c_btnSave_Click);
            // 
            // LevelrotationEditorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.ClientSize = new System.Drawing.Size(581, 307);
            this.Controls.Add(this.c_tbTargetFile);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.c_lblMapSettings);
            this.Controls.Add(this.c_pnlMapSettings);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.c_btnRemoveLevel);
            this.Controls.Add(this.c_btnAddLevel);
            this.Controls.Add(this.c_lvAllLevels);
            this.Controls.Add(this.c_btnCancel);
            this.Controls.Add(this.c_btnSave);
            this.Controls.Add(this.c_lvCurrentLevels);
            this.DoubleBuffered = true;
            this.Name = "LevelrotationEditorDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Level rotation editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LevelrotationEditorDialog_FormClosing);
            this.Shown += new System.EventHandler(this.LevelrotationEditorDialog_Shown);
            this.c_pnlMapSettings.ResumeLayout(false);
            this.c_pnlMapSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ListView c_lvCurrentLevels;
        private Button c_btnSave;
        private Button c_btnCancel;
        private ColumnHeader c_lvCurrentLevels_MapNameColumn;
        private ListView c_lvAllLevels;
        private Button c_btnAddLevel;
        private Button c_btnRemoveLevel;
        private Label label1;
        private Label label2;
        private ColumnHeader columnHeader2;
        private Label label3;
        private TextBox c_tbLevelTimeLimit;
        private Label label4;
        private TextBox c_tbLevelFragLimit;
        private Label label5;
        private TextBox c_tbLevelRespawnTime;
        private Label label6;
        private TextBox c_tbLevelPPIncomeScale;
        private Label label7;
        private TextBox c_tbLevelRoundLimit;
        private Label label8;
        private TextBox c_tbLevelPreroundTime;
        private Panel c_pnlMapSettings;
        private Label c_lblMapSettings;
        private Label label9;
        private TextBox c_tbTargetFile;
        private Label label11;
        private Label label10;
        private TextBox c_tbPlayerTickets;
        private TextBox c_tbTeamTickets;
        private CheckBox c_cbForceSideOnlyVehicles;
    }
}
