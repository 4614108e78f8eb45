/*
 * Maximised form holding one AttendanceControl set up for staff diners, with SIMS turned off when
 * the form loads. Closing is cancelled unless the control's AskToAbandonChanges returns true.
 */
using System;
using System.Windows.Forms;
using MISSync.UIBits;

namespace MISSync
{
	/// <summary>
	/// Form that hosts the attendance control for staff diners.
	/// </summary>
	public class StaffAttendance : System.Windows.Forms.Form
	{
		private MISSync.UIBits.AttendanceControl attendanceControl;

		public StaffAttendance()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.attendanceControl = new MISSync.UIBits.AttendanceControl();
			this.SuspendLayout();
			// 
			// attendanceControl
			// 
			this.attendanceControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.attendanceControl.BackColor = System.Drawing.SystemColors.Control;
			this.attendanceControl.Location = new System.Drawing.Point(8, 8);
			this.attendanceControl.Name = "attendanceControl";
			this.attendanceControl.Size = new System.Drawing.Size(664, 336);
			this.attendanceControl.TabIndex = 0;
			// 
			// StaffAttendance
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(672, 342);
			this.Controls.Add(this.attendanceControl);
			this.Name = "StaffAttendance";
			this.Text = "StaffAttendance";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.StaffAttendance_Closing);
			this.Load += new System.EventHandler(this.StaffAttendance_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Staff attendance comes from AltaNix only, so SIMS attendance is always off.
		/// </summary>
		private void StaffAttendance_Load(object sender, System.EventArgs e)
		{
			this.attendanceControl.DisableSIMS();
			this.attendanceControl.MyDinerType = MISSyncCore.Attendance.DinerTypes.Staff;
		}

		private void StaffAttendance_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!this.attendanceControl.AskToAbandonChanges())
			{
				// A false answer keeps the form open with its unsaved edits.
				e.Cancel = true;
			}
		}
	}
}
