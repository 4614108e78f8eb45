/*
 * Grid column style that draws each cell's text on a white background. The text colour comes from
 * a per-day confidence read from a parallel list of FlatDataForGrid rows. The list passed in must
 * line up row for row with the grid's data source, because Paint indexes it with the grid's row
 * number.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Xml.Serialization;
using MISSync.UIBits;
using static MISSync.UIBits.AttendanceControl;
using MISSyncCore;
using MISSyncCore.Configuration;

namespace MISSync
{
	public class DataGridStyle : System.Windows.Forms.DataGridTextBoxColumn
	{
		/// <summary>
		/// A confidence below this on any weekday makes that row's Name cell bold.
		/// </summary>
		private const double ConfidenceThreshold = 10;

		private System.Collections.ArrayList ds;

		public DataGridStyle(System.Collections.ArrayList resultsData)
		{
			ds = resultsData;
		}

		
		protected override void Paint(											System.Drawing.Graphics g, System.Drawing.Rectangle Bounds,
																				System.Windows.Forms.CurrencyManager Source, 
																				int RowNum,
																				System.Drawing.Brush BackBrush, 
																				System.Drawing.Brush ForeBrush,
																				bool AlignToRight)
		{
			bool difference = false;
			string contents = (string) (this.GetColumnValueAtRow(Source, RowNum));			
			FlatDataForGrid row = (FlatDataForGrid) ds[RowNum];
			double conf = 0;

			// MappingName picks the confidence: each day column uses its own value, while Name and
			// every other column count as 100.
			switch (this.MappingName)
			{
				case "Name":
					conf = 100;
					if (row.MoConf < ConfidenceThreshold ||
					    row.TuConf < ConfidenceThreshold ||
						row.WeConf < ConfidenceThreshold ||
						row.ThConf < ConfidenceThreshold ||
						row.FrConf < ConfidenceThreshold)
						difference = true;
					break;
				case "Mo":
					conf = row.MoConf; break;
				case "Tu":
					conf = row.TuConf; break;
				case "We":
					conf = row.WeConf; break;
				case "Th":
					conf = row.ThConf; break;
				case "Fr":
					conf = row.FrConf; break;
				default:
					conf = 100; break;
			}
			BackBrush = System.Drawing.Brushes.White;
			// Maps confidence 0 to 100 onto a red component of 255 down to 0. For example, conf 40
			// gives 255 - 102 = 153, and conf 100 gives 0 (black). Results outside 0 to 255 are
			// clamped.
			int colour = 255 - System.Convert.ToInt32(conf * 2.55);
			if (colour < 0)
				colour = 0;
			else if (colour > 255)
				colour = 255;

			// The incoming brush is replaced and used for the text, not the background. It is
			// created here, so it is disposed after drawing.
			BackBrush = new SolidBrush(Color.FromArgb(colour, 0, 0));
			
			// The background is always plain white, whatever the computed colour.
			g.FillRectangle(System.Drawing.Brushes.White, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);

			FontStyle style = FontStyle.Regular;
			if (difference) style = FontStyle.Bold;
			using (Font f = new Font(FontFamily.GenericSansSerif, 8.25f, style))
				g.DrawString(contents.ToString(), f, BackBrush, Bounds.X, Bounds.Y);
			BackBrush.Dispose();
		}
	}
}
