using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MISSync.UIBits;
using MISSyncCore.Configuration;
using MISSyncCore.Attendance;
namespace MISSync
{
	/// <summary>
	/// Summary description for PupilAttendance.
	/// </summary>
	public class PupilAttendance : System.Windows.Forms.Form
	{
		private MISSync.UIBits.AttendanceControl attendanceControl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Form that hosts the attendance control for table diners.
		/// </summary>
		public PupilAttendance()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PupilAttendance));
			this.attendanceControl = new MISSync.UIBits.AttendanceControl();
			this.SuspendLayout();
			// 
			// attendanceControl
			// 
			this.attendanceControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 				| System.Windows.Forms.AnchorStyles.Left) 				| System.Windows.Forms.AnchorStyles.Right)));
			this.attendanceControl.BackColor = System.Drawing.SystemColors.Control;
			this.attendanceControl.Location = new System.Drawing.Point(8, 8);
			this.attendanceControl.MyDinerType = ((MISSyncCore.Attendance.DinerTypes)(0));
			this.attendanceControl.Name = "attendanceControl";
			this.attendanceControl.Size = new System.Drawing.Size(664, 336);
			this.attendanceControl.TabIndex = 0;
			this.attendanceControl.Load += new System.EventHandler(this.attendanceControl_Load);
			this.attendanceControl.TabChanged += new MISSync.UIBits.TabChangedEventHandler(this.attendanceControl_OnTabChanged);
			// 
			// PupilAttendance
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(672, 342);
			this.Controls.Add(this.attendanceControl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PupilAttendance";
			this.Text = "PupilAttendance";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PupilAttendance_Closing);
			this.Load += new System.EventHandler(this.PupilAttendance_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Turns off SIMS attendance when SIMS is not the selected MIS, or when its location, or
		/// (without a trusted login) its user name or password, is empty. The diner type is set
		/// whichever branch runs.
		/// </summary>
		private void PupilAttendance_Load(object sender, System.EventArgs e)
		{
			simsCredentials simsCred = Sims.GetSimsCredentials();
			if (Security.MisSelection != MisSystems.SIMS)
			{
				this.attendanceControl.DisableSIMS();
			}
			else if ((!simsCred.useTrustedLogin && (simsCred.username == "" ||
				simsCred.password == "")) ||
				(simsCred.installationPath == ""))
			{
				MessageBox.Show(this,
					"SIMS has not been configurated.\nYou must configure SIMS in the options screen, MIS tab.\nSIMS attendance has been disabled until configured."
					, "SIMS has not been configurated.", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.attendanceControl.DisableSIMS();
			}
			this.attendanceControl.MyDinerType = MISSyncCore.Attendance.DinerTypes.Pupil;
		}

		private void attendanceControl_Load(object sender, System.EventArgs e)
		{
		}

		private void attendanceControl_OnTabChanged(object sender, TabChangedEventArgs e)
		{
		}

		/// <summary>
		/// Closing is cancelled when the control reports that the user declined to abandon changes.
		/// </summary>
		private void PupilAttendance_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!this.attendanceControl.AskToAbandonChanges())
			{
				e.Cancel = true;
			}

		}
	}
}
