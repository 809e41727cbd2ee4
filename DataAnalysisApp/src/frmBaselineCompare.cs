/*
 * Load and the Open button run the same handler, so the picker appears as soon as the form opens
 * and again on each Open. A pick looks the exposure up by ID, and ShowExposure rebuilds the list
 * from it and the baseline row it links to. A cancelled pick leaves the current list as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.ServiceLayer;

namespace DataAnalysisApp
{
	/// <summary>
	/// An exposure, picked through ExposureDlg, against the baseline it was measured with: each
	/// chamber's dose, the baseline's and the difference in percent of the baseline.
	/// </summary>
	public class frmBaselineCompare : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.Label lblExposure;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnExposure;
		private System.Windows.Forms.ColumnHeader columnBaseline;
		private System.Windows.Forms.ColumnHeader columnDiff;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.Button btnDone;

		public frmBaselineCompare()
		{
			InitializeComponent();
			Title.BackColor = SystemColors.ActiveCaption;
		}

		private void InitializeComponent()
		{
			this.Title = new System.Windows.Forms.Label();
			this.lblExposure = new System.Windows.Forms.Label();
			this.listView = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnExposure = new System.Windows.Forms.ColumnHeader();
			this.columnBaseline = new System.Windows.Forms.ColumnHeader();
			this.columnDiff = new System.Windows.Forms.ColumnHeader();
			this.btnOpen = new System.Windows.Forms.Button();
			this.btnDone = new System.Windows.Forms.Button();

			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Compare Baseline";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.lblExposure.Location = new System.Drawing.Point(5, 18);
			this.lblExposure.Size = new System.Drawing.Size(310, 15);

			this.columnName.Text = "Chamber";
			this.columnName.Width = 75;
			this.columnExposure.Text = "Exposure";
			this.columnExposure.Width = 75;
			this.columnBaseline.Text = "Baseline";
			this.columnBaseline.Width = 75;
			this.columnDiff.Text = "Diff %";
			this.columnDiff.Width = 65;
			this.listView.Columns.Add(this.columnName);
			this.listView.Columns.Add(this.columnExposure);
			this.listView.Columns.Add(this.columnBaseline);
			this.listView.Columns.Add(this.columnDiff);
			this.listView.FullRowSelect = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.Location = new System.Drawing.Point(2, 35);
			this.listView.Size = new System.Drawing.Size(316, 145);
			this.listView.View = System.Windows.Forms.View.Details;

			this.btnOpen.Location = new System.Drawing.Point(5, 185);
			this.btnOpen.Size = new System.Drawing.Size(55, 21);
			this.btnOpen.Text = "Open";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);

			this.btnDone.Location = new System.Drawing.Point(260, 185);
			this.btnDone.Size = new System.Drawing.Size(55, 21);
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);

			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.Title);
			this.Controls.Add(this.lblExposure);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.btnOpen);
			this.Controls.Add(this.btnDone);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Text = "Compare Baseline";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.btnOpen_Click);
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			ExposureDlg dlg = new ExposureDlg();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				ShowExposure(Exposures.FindByID(dlg.ExposureID));
				Cursor.Current = Cursors.Default;
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Lists each chamber of the exposure against its baseline; an exposure measured without
		/// a baseline is said to have none.
		/// </summary>
		internal void ShowExposure(ExposuresRow exposure)
		{
			listView.Items.Clear();
			// A null row leaves both the list and the label empty.
			if (exposure == null)
			{
				lblExposure.Text = "";
				return;
			}
			BaselinesRow baseline = exposure.BaselinesRow;
			lblExposure.Text = exposure.DateStamp.ToString() + (baseline == null ? ":  this exposure has no baseline." : "");
			if (baseline == null)
				return;

			// Copying the baseline columns into an array pairs baseDose[i] with dose[i] by the
			// same index.
			float[] baseDose = { baseline.Chamber1, baseline.Chamber2, baseline.Chamber3, baseline.Chamber4, baseline.Chamber5,
				baseline.Chamber6, baseline.Chamber7, baseline.Chamber8, baseline.Chamber9, baseline.Chamber10 };
			IDose dose = exposure;
			// BeginUpdate and EndUpdate hold back redrawing while the ten rows are added.
			listView.BeginUpdate();
			for (int i = 0; i < 10; i++)
			{
				ListViewItem item = new ListViewItem(frmCompare.Captions[i]);
				item.SubItems.Add(dose[i].ToString("F3"));
				item.SubItems.Add(baseDose[i].ToString("F3"));
				// The difference is in percent of the baseline. For example, a dose of 1.020
				// against a baseline of 1.000 gives 0.020 / 1.000 x 100 = 2.00.
				item.SubItems.Add(((dose[i] - baseDose[i]) / baseDose[i] * 100).ToString("F2"));
				listView.Items.Add(item);
			}
			listView.EndUpdate();
		}

		private void btnDone_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
