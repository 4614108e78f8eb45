/*
 * Shows a fixed dialog when attendance changes have not been uploaded and the user tries to move
 * to another group or registration. The caller reads Ok after the form closes. Ok is true only
 * when the user chooses to leave without saving. It starts false, so any other way of closing
 * reports that the user stays.
 */
using System;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;

namespace MISSync
{
	/// <summary>
	/// Form to run if attendance data is not uploaded, and the user tries to select a new group/registration
	/// </summary>
	public class AttendanceNotUploadConfirm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set only by the two button handlers below.
		/// </summary>
		private bool ok;

		/// <summary>
		/// Returns true if user says it is OK to continue.
		/// </summary>
		public bool Ok { get { return ok; } }


		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor for AttendanceNotUploadConfirm form
		/// </summary>
		public AttendanceNotUploadConfirm()
		{
			InitializeComponent();
		}

		#region Windows Generated Code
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		/// <exclude/>
		private void InitializeComponent()
		{
			ResourceManager resources = new System.Resources.ResourceManager(typeof(AttendanceNotUploadConfirm));
			this.messageLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			this.messageLabel.Location = new System.Drawing.Point(8, 8);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(392, 40);
			this.messageLabel.TabIndex = 0;
			this.messageLabel.Text = "You have not uploaded the changes made on this screen. Please confirm what you wa" +
				"nt to do";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(8, 56);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(168, 23);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "Return to screen to upload";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(232, 56);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(168, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Leave screen without saving";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// AttendanceNotUploadConfirm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(408, 86);
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.messageLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AttendanceNotUploadConfirm";
			this.Text = "STOP!";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The OK button means "return to the screen to upload", so it reports not OK to continue.
		/// Enter also triggers it, because it is the AcceptButton.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			ok = false;
			Close();
		}

		/// <summary>
		/// Leaving without saving is the answer that counts as OK to continue. Escape also reaches
		/// this handler, because this button is the CancelButton.
		/// </summary>
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			ok = true;
			Close();
		}

	}
}
