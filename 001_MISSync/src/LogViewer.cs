/*
 * Lists the *.txt files in Constants.LogFilePath when the form loads and shows the whole text of
 * the selected file. The list is filled once, at load. Each selection reads its file again, so a
 * log that is still being written shows its text as of that click.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MISSyncCore.Configuration;

namespace MISSync
{
	/// <summary>
	/// Lists the log files in the data folder's Logs folder, newest first, and shows the chosen one.
	/// </summary>
	public class LogViewer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox logFilesListBox;
		private System.Windows.Forms.TextBox logTextBox;

		public LogViewer()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.logFilesListBox = new System.Windows.Forms.ListBox();
			this.logTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// logFilesListBox
			// 
			this.logFilesListBox.Dock = System.Windows.Forms.DockStyle.Left;
			this.logFilesListBox.Name = "logFilesListBox";
			this.logFilesListBox.Size = new System.Drawing.Size(200, 342);
			this.logFilesListBox.TabIndex = 0;
			this.logFilesListBox.SelectedIndexChanged += new System.EventHandler(this.logFilesListBox_SelectedIndexChanged);
			// 
			// logTextBox
			// 
			this.logTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.logTextBox.Multiline = true;
			this.logTextBox.Name = "logTextBox";
			this.logTextBox.ReadOnly = true;
			this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.logTextBox.WordWrap = false;
			this.logTextBox.TabIndex = 1;
			// 
			// LogViewer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(672, 342);
			this.Controls.Add(this.logTextBox);
			this.Controls.Add(this.logFilesListBox);
			this.Name = "LogViewer";
			this.Text = "Log files";
			this.Load += new System.EventHandler(this.LogViewer_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void LogViewer_Load(object sender, System.EventArgs e)
		{
			// A missing folder just leaves the list empty instead of letting GetFiles throw.
			if (!Directory.Exists(Constants.LogFilePath))
				return;
			string[] files = Directory.GetFiles(Constants.LogFilePath, "*.txt");
			Array.Sort(files);
			// The order is reverse name order: a.txt, c.txt, b.txt become c.txt, b.txt, a.txt.
			Array.Reverse(files);
			foreach (string file in files)
			{
				// Only the bare name is kept, and the path is later rebuilt by plain
				// concatenation, so LogFilePath must end with a separator.
				logFilesListBox.Items.Add(Path.GetFileName(file));
			}
		}

		private void logFilesListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (logFilesListBox.SelectedItem == null)
				return;
			// The running program's own log is still open for appending, so it is read shared.
			using (FileStream fs = new FileStream(Constants.LogFilePath + logFilesListBox.SelectedItem.ToString(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader sr = new StreamReader(fs))
			{
				logTextBox.Text = sr.ReadToEnd();
			}
		}
	}
}
