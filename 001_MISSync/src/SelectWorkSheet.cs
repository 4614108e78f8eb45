using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using MISSyncCore.Pupil;
using MISSyncCore;

namespace MISSync
{
	/// <summary>
	/// Summary description for SelectWorkSheet.
	/// </summary>
	public class SelectWorkSheet : System.Windows.Forms.Form
	{
		private string sheetName;
		private string fileName;
		public string SheetName
		{
			get{ return this.sheetName; }
		}
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox worksheetSelection;
		private System.Windows.Forms.Button selectButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Dialog that picks a worksheet. SheetName stays "" when nothing is chosen, and callers
		/// treat "" as cancel.
		/// </summary>
		public SelectWorkSheet(string fileName)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			sheetName = "";
			this.fileName = fileName;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectWorkSheet));
			this.label1 = new System.Windows.Forms.Label();
			this.worksheetSelection = new System.Windows.Forms.ComboBox();
			this.selectButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 40);
			this.label1.TabIndex = 0;
			this.label1.Text = "Select the Excel worksheet that contains your data.";
			// 
			// worksheetSelection
			// 
			this.worksheetSelection.Location = new System.Drawing.Point(8, 56);
			this.worksheetSelection.Name = "worksheetSelection";
			this.worksheetSelection.Size = new System.Drawing.Size(200, 21);
			this.worksheetSelection.TabIndex = 1;
			// 
			// selectButton
			// 
			this.selectButton.BackColor = System.Drawing.SystemColors.Control;
			this.selectButton.Location = new System.Drawing.Point(72, 96);
			this.selectButton.Name = "selectButton";
			this.selectButton.TabIndex = 2;
			this.selectButton.Text = "Select";
			this.selectButton.Click += new System.EventHandler(this.selectButton_Click);
			// 
			// SelectWorkSheet
			// 
			this.AcceptButton = this.selectButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(216, 129);
			this.ControlBox = false;
			this.Controls.Add(this.selectButton);
			this.Controls.Add(this.worksheetSelection);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SelectWorkSheet";
			this.Text = "Select Worksheet";
			this.Load += new System.EventHandler(this.SelectWorkSheet_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// No sheets closes the dialog with an empty name. Exactly one sheet is picked
		/// automatically without asking the user.
		/// </summary>
		private void SelectWorkSheet_Load(object sender, System.EventArgs e)
		{
			ImportODBCXLS xls = new ImportODBCXLS(new MISSyncCore.Configuration.Mapping(), fileName, "", true);
			ArrayList list = xls.GetExcelSheetNames();
			int noItems = list.Count;
			switch (noItems)
			{
				case 0:
					this.Close();
					break;
				case 1:
					this.sheetName = (string)list[0];
					this.Close();
					break;
				default:
					foreach (string s in list)
					{
						this.worksheetSelection.Items.Add(s);
					}
					break;
			}
		}

		/// <summary>
		/// Text also accepts a name typed by hand, not only an item from the list. Close ends the
		/// modal ShowDialog without disposing the form, so the caller can still read SheetName
		/// (Hide leaves mono's other windows disabled).
		/// </summary>
		private void selectButton_Click(object sender, System.EventArgs e)
		{
			sheetName = this.worksheetSelection.Text;
			this.Close();
		}
	}
}
