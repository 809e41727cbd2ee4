/*
 * Keeps the two picked exposures in a two-slot array. Each pick, whether from Load or from either
 * Open button, fills its slot and redraws the whole list from both slots, so the other exposure
 * stays shown. Figures turns an exposure into fourteen values in Captions order: ten chamber
 * doses, then flatness X and Y and symmetry X and Y. ShowExposures lays these values out and adds
 * the difference column.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.ServiceLayer;


namespace DataAnalysisApp
{
	/// <summary>
	/// Two exposures, each picked through ExposureDlg, side by side: the chamber doses and the
	/// flatness and symmetry of each, with the second less the first.
	/// </summary>
	public class frmCompare : System.Windows.Forms.Form
	{
		/// <summary>
		/// Row captions: the ten chambers in dose index order (as the export header names them),
		/// then the uniformity results.
		/// </summary>
		internal static readonly string[] Captions = { "Constancy", "-X2", "-X1", "Y2", "Y1", "-Y2", "-Y1", "Cax", "X1", "X2",
			"Flatness X %", "Flatness Y %", "Symmetry X %", "Symmetry Y %" };

		/// <summary>
		/// Slot 0 holds exposure 1 and slot 1 holds exposure 2, and each stays null until picked.
		/// </summary>
		private ExposuresRow[] m_Exposures = new ExposuresRow[2];
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnFirst;
		private System.Windows.Forms.ColumnHeader columnSecond;
		private System.Windows.Forms.ColumnHeader columnDiff;
		private System.Windows.Forms.Button btnOpen1;
		private System.Windows.Forms.Button btnOpen2;
		private System.Windows.Forms.Button btnDone;

		public frmCompare()
		{
			InitializeComponent();
			Title.BackColor = SystemColors.ActiveCaption;
		}

		private void InitializeComponent()
		{
			this.Title = new System.Windows.Forms.Label();
			this.listView = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnFirst = new System.Windows.Forms.ColumnHeader();
			this.columnSecond = new System.Windows.Forms.ColumnHeader();
			this.columnDiff = new System.Windows.Forms.ColumnHeader();
			this.btnOpen1 = new System.Windows.Forms.Button();
			this.btnOpen2 = new System.Windows.Forms.Button();
			this.btnDone = new System.Windows.Forms.Button();

			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Compare Exposures";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.columnName.Text = "";
			this.columnName.Width = 75;
			this.columnFirst.Text = "Exposure 1";
			this.columnFirst.Width = 75;
			this.columnSecond.Text = "Exposure 2";
			this.columnSecond.Width = 75;
			this.columnDiff.Text = "2 - 1";
			this.columnDiff.Width = 65;
			this.listView.Columns.Add(this.columnName);
			this.listView.Columns.Add(this.columnFirst);
			this.listView.Columns.Add(this.columnSecond);
			this.listView.Columns.Add(this.columnDiff);
			this.listView.FullRowSelect = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.Location = new System.Drawing.Point(2, 17);
			this.listView.Size = new System.Drawing.Size(316, 163);
			this.listView.View = System.Windows.Forms.View.Details;

			this.btnOpen1.Location = new System.Drawing.Point(5, 185);
			this.btnOpen1.Size = new System.Drawing.Size(70, 21);
			this.btnOpen1.Text = "Open 1...";
			this.btnOpen1.Click += new System.EventHandler(this.btnOpen_Click);

			this.btnOpen2.Location = new System.Drawing.Point(80, 185);
			this.btnOpen2.Size = new System.Drawing.Size(70, 21);
			this.btnOpen2.Text = "Open 2...";
			this.btnOpen2.Click += new System.EventHandler(this.btnOpen_Click);

			this.btnDone.Location = new System.Drawing.Point(260, 185);
			this.btnDone.Size = new System.Drawing.Size(55, 21);
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);

			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.Title);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.btnOpen1);
			this.Controls.Add(this.btnOpen2);
			this.Controls.Add(this.btnDone);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Text = "Compare Exposures";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.frmCompare_Load);
		}

		/// <summary>
		/// Cancelling the first pick skips the second, because Open returns false.
		/// </summary>
		private void frmCompare_Load(object sender, EventArgs e)
		{
			// Both exposures are asked for as soon as the window opens.
			if (Open(0))
				Open(1);
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			// Both buttons share this handler, and the sender decides which slot is replaced.
			Open(sender == btnOpen1 ? 0 : 1);
		}

		/// <summary>
		/// Picks exposure 1 or 2 (index 0 or 1) through ExposureDlg; false when cancelled.
		/// </summary>
		private bool Open(int index)
		{
			ExposureDlg dlg = new ExposureDlg();
			dlg.Text = "Select Exposure " + (index + 1);
			bool picked = dlg.ShowDialog() == DialogResult.OK;
			if (picked)
			{
				Cursor.Current = Cursors.WaitCursor;
				m_Exposures[index] = Exposures.FindByID(dlg.ExposureID);
				// The list is redrawn from both slots, so an earlier pick stays in its column.
				ShowExposures(m_Exposures[0], m_Exposures[1]);
				Cursor.Current = Cursors.Default;
			}
			dlg.Dispose();
			return picked;
		}

		internal static double[] Figures(ExposuresRow exposure)
		{
			IDose dose = exposure;
			// Sized from Captions at 14 entries: indexes 0 to 9 hold doses and 10 to 13 hold the
			// uniformity figures.
			double[] figures = new double[Captions.Length];
			for (int i = 0; i < 10; i++)
				figures[i] = dose[i];
			figures[10] = exposure.FlatnessX;
			figures[11] = exposure.FlatnessY;
			figures[12] = exposure.SymmetryX;
			figures[13] = exposure.SymmetryY;
			return figures;
		}

		/// <summary>
		/// Fills the list: one row a figure, an exposure not yet picked left empty, and the
		/// difference once both are there.
		/// </summary>
		internal void ShowExposures(ExposuresRow first, ExposuresRow second)
		{
			// The headers switch from their placeholders to each picked exposure's month, day and
			// time.
			columnFirst.Text = first == null ? "Exposure 1" : first.DateStamp.ToString("MM/dd HH:mm");
			columnSecond.Text = second == null ? "Exposure 2" : second.DateStamp.ToString("MM/dd HH:mm");
			double[] a = first == null ? null : Figures(first);
			double[] b = second == null ? null : Figures(second);
			listView.BeginUpdate();
			listView.Items.Clear();
			for (int i = 0; i < Captions.Length; i++)
			{
				// Doses get three decimals, while flatness and symmetry get two.
				string format = i < 10 ? "F3" : "F2";
				ListViewItem item = new ListViewItem(Captions[i]);
				item.SubItems.Add(a == null ? "" : a[i].ToString(format));
				item.SubItems.Add(b == null ? "" : b[i].ToString(format));
				// The second value less the first. For example, 1.050 and 1.020 give 0.030.
				item.SubItems.Add(a == null || b == null ? "" : (b[i] - a[i]).ToString(format));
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
