/*
 * Dialog that collects a SIMS user name and password and passes them to
 * Sims.SaveLocalSimsCredentials when OK is pressed. The user name box is prefilled from
 * Sims.GetSimsCredentials. After the dialog closes, callers read SuccessfulUpdate, which is true
 * only when OK saved a non-empty user name. Cancel or closing the window leaves it false.
 */
using System;
using System.Windows.Forms;
using MISSyncCore.Configuration;

namespace MISSync
{
	/// <summary>
	/// Asks for the SIMS user name and password when the saved ones were refused. They are kept
	/// for this run only, through Sims.SaveLocalSimsCredentials.
	/// </summary>
	public class SimsUserNameRequester : System.Windows.Forms.Form
	{
		private bool successfulUpdate;
		public bool SuccessfulUpdate
		{
			get { return successfulUpdate; }
		}
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.Label userNameLabel;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.TextBox userNameTextBox;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public SimsUserNameRequester()
		{
			InitializeComponent();
			successfulUpdate = false;
			// Only the user name is prefilled, and the password box starts blank.
			userNameTextBox.Text = Sims.GetSimsCredentials().username;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.infoLabel = new System.Windows.Forms.Label();
			this.userNameLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// infoLabel
			// 
			this.infoLabel.Location = new System.Drawing.Point(8, 8);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(272, 32);
			this.infoLabel.TabIndex = 0;
			this.infoLabel.Text = "SIMS did not accept the saved user name or password. Enter them to continue.";
			// 
			// userNameLabel
			// 
			this.userNameLabel.Location = new System.Drawing.Point(8, 48);
			this.userNameLabel.Name = "userNameLabel";
			this.userNameLabel.Size = new System.Drawing.Size(88, 20);
			this.userNameLabel.TabIndex = 1;
			this.userNameLabel.Text = "SIMS username";
			// 
			// userNameTextBox
			// 
			this.userNameTextBox.Location = new System.Drawing.Point(104, 48);
			this.userNameTextBox.Name = "userNameTextBox";
			this.userNameTextBox.Size = new System.Drawing.Size(176, 20);
			this.userNameTextBox.TabIndex = 2;
			// 
			// passwordLabel
			// 
			this.passwordLabel.Location = new System.Drawing.Point(8, 80);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(88, 20);
			this.passwordLabel.TabIndex = 3;
			this.passwordLabel.Text = "SIMS password";
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.Location = new System.Drawing.Point(104, 80);
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.PasswordChar = '*';
			this.passwordTextBox.Size = new System.Drawing.Size(176, 20);
			this.passwordTextBox.TabIndex = 4;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(124, 112);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(205, 112);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			// 
			// SimsUserNameRequester
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(288, 145);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.passwordTextBox);
			this.Controls.Add(this.passwordLabel);
			this.Controls.Add(this.userNameTextBox);
			this.Controls.Add(this.userNameLabel);
			this.Controls.Add(this.infoLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimsUserNameRequester";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SIMS login";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// An empty user name is not kept, and the dialog stays open.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Only an exactly empty name is refused, so a name of spaces passes.
			if (userNameTextBox.Text == "")
			{
				MessageBox.Show(this, "Please enter the SIMS username.", "SIMS login", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			Sims.SaveLocalSimsCredentials(userNameTextBox.Text, passwordTextBox.Text);
			successfulUpdate = true;
			// okButton sets no DialogResult, unlike cancelButton, so the form has to be closed
			// here.
			this.Close();
		}
	}
}
