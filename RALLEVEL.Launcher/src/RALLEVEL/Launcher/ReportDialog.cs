/*
 * A dialog that asks the user to describe a problem and sends the description through
 * ErrorReporter. Submitting disables the button until the report raises Sent, which thanks the
 * user and closes, or Error, which offers retry or close. Closing the form detaches its handlers
 * from the last report.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Ixvizo;


namespace RALLEVEL.Launcher
{
	public class ReportDialog : Form
	{
		public ReportDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Holds only the latest report, so the FormClosed handler can detach its events.
		/// </summary>
		private ErrorReport report;

		private IContainer components;
		private TextBox c_tbDescription;
		private Button c_btnSubmit;
		private Button c_btnCancel;
		private Label label1;

		private void c_btnSubmit_Click(object sender, EventArgs e)
		{
			string desc = c_tbDescription.Text;
			// Text made only of whitespace passes this check.
			if (String.IsNullOrEmpty(desc))
			{
				MessageBox.Show("Please fill in the description field to submit your report.",
					"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			report = ErrorReporter.CreateReport(desc);
			report.Error += report_Error;
			report.Sent += report_Sent;
			report.SendReport();

			// Disabling the button blocks a second submit while this one is pending.
			c_btnSubmit.Enabled = false;
			c_btnSubmit.Text = "Submitting...";
		}

		private void report_Sent(object sender, EventArgs e)
		{
			MessageBox.Show("Your report has been submitted successfully. Thank you very much!",
				"Report sent", MessageBoxButtons.OK, MessageBoxIcon.Information);
			this.SafeClose();
		}

		private void report_Error(object sender, ErrorEventArgs e)
		{
			var res = MessageBox.Show("Sorry, could not submit your report.\n" +
				"Error message: " + e.GetException().Message,
				"Error sending report", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);

			if (res == DialogResult.Retry)
			{
				// Retry builds a new report from the current text, and the earlier report keeps
				// its handlers.
				c_btnSubmit_Click(this, EventArgs.Empty);
			}
			else
			{
				this.SafeClose();
			}
		}

		private void c_btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ReportDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (report != null)
			{
				report.Error -= report_Error;
				report.Sent -= report_Sent;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.c_tbDescription = new TextBox();
			this.c_btnSubmit = new Button();
			this.c_btnCancel = new Button();
			this.label1 = new Label();
			this.SuspendLayout();
			// 
			// c_tbDescription
			// 
			this.c_tbDescription.Location = new Point(12, 47);
			this.c_tbDescription.Multiline = true;
			this.c_tbDescription.Name = "c_tbDescription";
			this.c_tbDescription.Size = new Size(259, 107);
			this.c_tbDescription.TabIndex = 0;
			// 
			// c_btnSubmit
			// 
			this.c_btnSubmit.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
			this.c_btnSubmit.Location = new Point(29, 160);
			this.c_btnSubmit.Name = "c_btnSubmit";
			this.c_btnSubmit.Size = new Size(100, 23);
			this.c_btnSubmit.TabIndex = 1;
			this.c_btnSubmit.Text = "Submit";
			this.c_btnSubmit.UseVisualStyleBackColor = true;
			this.c_btnSubmit.Click += new EventHandler(this.c_btnSubmit_Click);
			// 
			// c_btnCancel
			// 
			this.c_btnCancel.Location = new Point(153, 160);
			this.c_btnCancel.Name = "c_btnCancel";
			this.c_btnCancel.Size = new Size(100, 23);
			this.c_btnCancel.TabIndex = 2;
			this.c_btnCancel.Text = "Cancel";
			this.c_btnCancel.UseVisualStyleBackColor = true;
			this.c_btnCancel.Click += new EventHandler(this.c_btnCancel_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new Size(207, 26);
			this.label1.TabIndex = 3;
			this.label1.Text = "Please describe your problem below.\r\nYour log file will be attached to your report.";
			// 
			// ReportDialog
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(284, 195);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.c_btnCancel);
			this.Controls.Add(this.c_btnSubmit);
			this.Controls.Add(this.c_tbDescription);
			this.FormBorderStyle = FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.Name = "ReportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Submit a report";
			this.FormClosed += new FormClosedEventHandler(this.ReportDialog_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
