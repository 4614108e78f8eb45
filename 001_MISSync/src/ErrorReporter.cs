/*
 * Crash dialog that lists the given error lines in a read-only, resizable text box. The user can
 * copy the text to the clipboard or close the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MISSync
{
	/// <summary>
	/// Summary description for ErrorReporter.
	/// </summary>
	public class ErrorReporter : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button copyButton;
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.TextBox errorMessageTextBox;
	
		// Required designer variable.
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Each entry is appended with a trailing CRLF, so the text always ends in a line break. An
		/// empty array leaves the box empty.
		/// </summary>
		public ErrorReporter(String[] errorText)
		{
			
			InitializeComponent();

			// Lines are added after InitializeComponent, which first sets the box to an empty
			// string.
			foreach (string line in errorText)
				errorMessageTextBox.Text += line + "\r\n";

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>

		/// <exclude/>
		private void InitializeComponent()
		{
			this.errorMessageTextBox = new System.Windows.Forms.TextBox();
			this.copyButton = new System.Windows.Forms.Button();
			this.infoLabel = new System.Windows.Forms.Label();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// errorMessageTextBox
			// 
			this.errorMessageTextBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.errorMessageTextBox.Location = new System.Drawing.Point(8, 56);
			this.errorMessageTextBox.Multiline = true;
			this.errorMessageTextBox.Name = "errorMessageTextBox";
			this.errorMessageTextBox.ReadOnly = true;
			this.errorMessageTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.errorMessageTextBox.Size = new System.Drawing.Size(348, 176);
			this.errorMessageTextBox.TabIndex = 0;
			this.errorMessageTextBox.Text = "";
			// 
			// copyButton
			// 
			this.copyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.copyButton.Location = new System.Drawing.Point(28, 248);
			this.copyButton.Name = "copyButton";
			this.copyButton.Size = new System.Drawing.Size(112, 23);
			this.copyButton.TabIndex = 1;
			this.copyButton.Text = "Copy to clipboard";
			this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
			// 
			// infoLabel
			// 
			this.infoLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.infoLabel.Location = new System.Drawing.Point(8, 8);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(344, 40);
			this.infoLabel.TabIndex = 2;
			this.infoLabel.Text = "There has been a critical failure within MIS:Sync. Please copy and paste this inf" +
				"ormation in an email to support@helpdesk.example when you are  reporting this error" +
				".";
			// 
			// closeButton
			// 
			this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.closeButton.Location = new System.Drawing.Point(196, 248);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(112, 23);
			this.closeButton.TabIndex = 3;
			this.closeButton.Text = "Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// ErrorReporter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(360, 278);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.copyButton);
			this.Controls.Add(this.errorMessageTextBox);
			this.MinimumSize = new System.Drawing.Size(328, 168);
			this.Name = "ErrorReporter";
			this.Text = "Crash Reporter";
			this.ResumeLayout(false);

		}
		#endregion

		#region Type-specific code for Form
		#region Message Handlers
		#region closeButton_Click
		private void closeButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion closeButton_Click

		#region copyButton_Click
		private void copyButton_Click(object sender, System.EventArgs e)
		{
			// Passing true keeps the text on the clipboard after the application exits.
			Clipboard.SetDataObject(errorMessageTextBox.Text, true);
		}
		#endregion copyButton_Click

		#endregion
		#endregion
	}
}
