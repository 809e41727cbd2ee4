/*
 * Averages the exposures a user picks for the current exposure definition, sums each of the ten
 * chamber readings over the picked rows found in Exposures, and writes each chamber's mean to its
 * text box with three decimals.
 */
using System;
using System.Windows.Forms;
using ObteLix.ServiceLayer;

namespace ObteLix.GuiServices.Baseline
{
	public partial class BaselineDlg
	{
		/// <summary>
		/// Fills the ten chamber boxes with the average of the exposures chosen from this
		/// definition's exposures. Nothing changes when none is chosen.
		/// </summary>
		private void btnAverage_Click(object sender, System.EventArgs e)
		{
			ExposureSelectDlg dlg = new ExposureSelectDlg(m_ExposureDefsRow.ID);
			if (dlg.ShowDialog() == DialogResult.OK && dlg.ExposureIDList.Count > 0)
			{
				double[] sum = new double[10];
				int count = 0;
				foreach (Guid id in dlg.ExposureIDList)
				{
					ExposuresRow row = Exposures.FindByID(id);
					if (row == null)
						continue;
					double[] chambers = { row.Chamber1, row.Chamber2, row.Chamber3, row.Chamber4, row.Chamber5,
											row.Chamber6, row.Chamber7, row.Chamber8, row.Chamber9, row.Chamber10 };
					for (int i = 0; i < 10; i++)
						sum[i] += chambers[i];
					count++;
				}
				// Zero when no picked ID matches a row; the boxes then stay unchanged and no
				// division by zero happens.
				if (count > 0)
				{
					TextBox[] boxes = { txtChamber1, txtChamber2, txtChamber3, txtChamber4, txtChamber5,
										  txtChamber6, txtChamber7, txtChamber8, txtChamber9, txtChamber10 };
					// For example, chamber readings 1.0 and 2.5 give sum 3.5, count 2 and text
					// "1.750".
					for (int i = 0; i < 10; i++)
						boxes[i].Text = (sum[i] / count).ToString("F3");
				}
			}
			// Reached whether the dialog was confirmed or cancelled.
			dlg.Dispose();
		}
	}
}
