namespace RALLEVEL.Launcher.Repair
{
    partial class RepairDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("ListViewGroup", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "info.xml",
            "Reinstall",
            "Pending..."}, -1);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
            "Game\\GameData.pak",
            "Install",
            "Repaired"}, -1);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepairDialog));
            this.panel1 = new System.Windows.Forms.Panel();
            this.c_lblInfo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.c_lblWarning = new System.Windows.Forms.Label();
            this.c_btnRepair = new System.Windows.Forms.Button();
            this.c_btnCancel = new System.Windows.Forms.Button();
            this.c_pbProgress = new System.Windows.Forms.ProgressBar();
            this.c_lvCorruptedFiles = new Ixvizo.WinForms.ListViewNF();
            this.c_chFileName = new System.Windows.Forms.ColumnHeader();
            this.c_chStatus = new System.Windows.Forms.ColumnHeader();
            this.c_chAction = new System.Windows.Forms.ColumnHeader();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.c_lblInfo);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(534, 40);
            this.panel1.TabIndex = 0;
            // 
            // c_lblInfo
            // 
            this.c_lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_lblInfo.Location = new System.Drawing.Point(0, 0);
            this.c_lblInfo.Name = "c_lblInfo";
            this.c_lblInfo.Size = new System.Drawing.Size(534, 40);
            this.c_lblInfo.TabIndex = 0;
            this.c_lblInfo.Text = "Some critical files of your RALLEVEL build have been corrupted.\r\nThe program can download and reinstall them, repairing your game installation.";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label2.Location = new System.Drawing.Point(12, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Corrupted files";
            // 
            // c_lblWarning
            // 
            this.c_lblWarning.AutoSize = true;
            this.c_lblWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.c_lblWarning.ForeColor = System.Drawing.Color.Red;
            this.c_lblWarning.Location = new System.Drawing.Point(11, 320);
            this.c_lblWarning.Name = "c_lblWarning";
            this.c_lblWarning.Size = new System.Drawing.Size(364, 13);
            this.c_lblWarning.TabIndex = 3;
            this.c_lblWarning.Text = "You most likely won't be able to play RALLEVEL with an invalid (corrupted) build.";
            // 
            // c_btnRepair
            // 
            this.c_btnRepair.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.c_btnRepair.Location = new System.Drawing.Point(438, 345);
            this.c_btnRepair.Name = "c_btnRepair";
            this.c_btnRepair.Size = new System.Drawing.Size(108, 23);
            this.c_btnRepair.TabIndex = 4;
            this.c_btnRepair.Text = "Repair build";
            this.c_btnRepair.UseVisualStyleBackColor = true;
            this.c_btnRepair.Click += new System.EventHandler(this.c_btnRepair_Click);
            // 
            // c_btnCancel
            // 
            this.c_btnCancel.Location = new System.Drawing.Point(357, 345);
            this.c_btnCancel.Name = "c_btnCancel";
            this.c_btnCancel.Size = new System.Drawing.Size(75, 23);
            this.c_btnCancel.TabIndex = 5;
            this.c_btnCancel.Text = "Cancel";
            this.c_btnCancel.UseVisualStyleBackColor = true;
            this.c_btnCancel.Click += new System.EventHandler(this.c_btnCancel_Click);
            // 
            // c_pbProgress
            // 
            this.c_pbProgress.Location = new System.Drawing.Point(14, 345);
            this.c_pbProgress.Name = "c_pbProgress";
            this.c_pbProgress.Size = new System.Drawing.Size(337, 23);
            this.c_pbProgress.TabIndex = 6;
            // 
            // c_lvCorruptedFiles
            // 
            this.c_lvCorruptedFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.c_chFileName,
            this.c_chAction,
            this.c_chStatus});
            this.c_lvCorruptedFiles.FullRowSelect = true;
            listViewGroup1.Header = "ListViewGroup";
            listViewGroup1.Name = "Corrupted files";
            this.c_lvCorruptedFiles.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1});
            this.c_lvCorruptedFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.c_lvCorruptedFiles.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
            this.c_lvCorruptedFiles.Location = new System.Drawing.Point(12, 68);
            this.c_lvCorruptedFiles.MultiSelect = false;
            this.c_lvCorruptedFiles.Name = "c_lvCorruptedFiles";
            this.c_lvCorruptedFiles.ShowGroups = false;
            this.c_lvCorruptedFiles.Size = new System.Drawing.Size(534, 237);
            this.c_lvCorruptedFiles.TabIndex = 1;
            this.c_lvCorruptedFiles.UseCompatibleStateImageBehavior = false;
            this.c_lvCorruptedFiles.View = System.Windows.Forms.View.Details;
            // 
            // c_chFileName
            // 
            this.c_chFileName.Text = "File path";
            this.c_chFileName.Width = 381;
            // 
            // c_chStatus
            // 
            this.c_chStatus.Text = "Status";
            this.c_chStatus.Width = 66;
            // 
            // c_chAction
            // 
            this.c_chAction.Text = "Action";
            this.c_chAction.Width = 75;
            // 
            // RepairDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(558, 380);
            this.Controls.Add(this.c_pbProgress);
            this.Controls.Add(this.c_btnCancel);
            this.Controls.Add(this.c_btnRepair);
            this.Controls.Add(this.c_lblWarning);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.c_lvCorruptedFiles);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RepairDialog";
            this.Tag = "{0} - Repair build";
            this.Text = "Repair build";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RepairDialog_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RepairDialog_FormClosed);
            this.Shown += new System.EventHandler(this.RepairDialog_Shown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label c_lblInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ColumnHeader c_chFileName;
        private System.Windows.Forms.Label c_lblWarning;
        private System.Windows.Forms.Button c_btnRepair;
        private System.Windows.Forms.Button c_btnCancel;
        private System.Windows.Forms.ColumnHeader c_chStatus;
        private System.Windows.Forms.ProgressBar c_pbProgress;
        private Ixvizo.WinForms.ListViewNF c_lvCorruptedFiles;
        private System.Windows.Forms.ColumnHeader c_chAction;
    }
}
