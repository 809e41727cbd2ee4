/*
 * Lists the exposures recorded for one exposure definition as checkable rows so the user can pick
 * which to average into a baseline. The constructor loads the exposures through Exposures.Get and
 * fills the list once; OK and Cancel only close the form. After OK the caller reads
 * ExposureIDList, which maps checked rows back to exposure IDs through the hidden third column.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using ObteLix.ServiceLayer;

namespace ObteLix.GuiServices.Baseline
{
	/// <summary>
	/// Summary description for ExposureSelectDlg.
	/// </summary>
	public class ExposureSelectDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView listView1;
		private System.Guid m_ExposureDefID;
		private System.Windows.Forms.ColumnHeader columnDate;
		private System.Windows.Forms.ColumnHeader columnID;
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.ColumnHeader columnPass;
		ExposuresDataTable theExposuresTable = null;

		public ExposureSelectDlg(System.Guid ExposureDefID)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_ExposureDefID = ExposureDefID;

			theExposuresTable = Exposures.Get(ExposureDefID);
			
			this.Title.BackColor = SystemColors.ActiveCaption;
			PopulateExpsListView();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnDate = new System.Windows.Forms.ColumnHeader();
			this.columnID = new System.Windows.Forms.ColumnHeader();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.Title = new System.Windows.Forms.Label();
			this.columnPass = new System.Windows.Forms.ColumnHeader();
			// 
			// listView1
			// 
			this.listView1.CheckBoxes = true;
			this.listView1.Columns.Add(this.columnDate);
			this.listView1.Columns.Add(this.columnPass);
			this.listView1.Columns.Add(this.columnID);
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(16, 40);
			this.listView1.Size = new System.Drawing.Size(280, 136);
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnDate
			// 
			this.columnDate.Text = "Date";
			this.columnDate.Width = 180;
			// 
			// columnID
			// 
			this.columnID.Text = "ID";
			this.columnID.Width = 0;
			// 
			// btnCancel
			// 
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnCancel.Location = new System.Drawing.Point(248, 184);
			this.btnCancel.Size = new System.Drawing.Size(55, 21);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnOK.Location = new System.Drawing.Point(184, 184);
			this.btnOK.Size = new System.Drawing.Size(55, 21);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Size = new System.Drawing.Size(280, 16);
			this.label1.Text = "Select the exposures to average for a baseline.";
			// 
			// Title
			// 
			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Select exposures for baseline.";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// columnPass
			// 
			this.columnPass.Text = "Pass/Fail";
			this.columnPass.Width = 60;
			// 
			// ExposureSelectDlg
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.Title);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.listView1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Select exposures for baseline";
			this.Load += new System.EventHandler(this.ExposureSelectDlg_Load);

		}
		#endregion

		#region Data members and properties
		private void ExposureSelectDlg_Load(object sender, System.EventArgs e)
		{
			
		}
		/// <summary>
		/// Rebuilt on each read from the rows checked at that moment, in list order; it is empty
		/// when nothing is checked, and the OK button accepts that case.
		/// </summary>
		public ArrayList ExposureIDList
		{
			get
			{
				// Returns array of IDs for currently selected Exposure IDs.
				ArrayList idArray = new ArrayList();
				idArray.Clear();
				foreach (ListViewItem item in this.listView1.Items)
				{
					if (item.Checked)
					{
						// Subitem 2 is the ID column, given zero width in the designer so it stays
						// hidden; its text is the Guid's ToString form, which the Guid constructor
						// parses back.
						idArray.Add(new Guid(item.SubItems[2].Text));
					}
				}
				return idArray;
			}
		}	

		private void PopulateExpsListView()
		{
			this.listView1.BeginUpdate();
			try
			{
				listView1.Items.Clear();
				foreach (ExposuresRow row in theExposuresTable)
				{
					// Rebuilding the Guid from its own bytes yields the same value, so this keeps
					// only rows whose ExpDefID equals the requested definition.
					if (row.ExpDefID == new System.Guid(m_ExposureDefID.ToByteArray()))
					{
						// An exposure shows "Pass" only when all five checks passed; any single
						// failure marks the row "Fail".
						bool testPass = (row.CaxPass && row.FlatXPass && row.FlatYPass 
							&& row.SymmXPass && row.SymmYPass);
						System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(row.DateStamp.ToShortDateString());
						item.SubItems.Add(testPass?"Pass":"Fail"); 
						item.SubItems.Add(row.ID.ToString());
						listView1.Items.Add(item);
					}
				}
			}
			finally
			{
				// EndUpdate sits in finally so the list resumes redrawing even if reading a row
				// throws.
				this.listView1.EndUpdate();
			}
		}
		#endregion

		#region Control Event Handlers
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}
		#endregion
	}
}
