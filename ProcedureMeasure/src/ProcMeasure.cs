/*
 * Lists the exposure definitions for a chosen machine and runs measurements on them from a
 * full-screen form. Choosing a machine loads and sorts its definitions into theSchedule.
 * PopulateListViews rebuilds the list from theSchedule, adding any pass/fail result and exposure
 * ID recorded for the current date. btnPerform_Click takes the selected row, sets temperature and
 * pressure, and shows the configuration dialog and then the shared Measurement dialog before
 * saving the new exposure. Perform All sets a flag so that each successful measurement moves on to
 * the next row that has no result.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ObteLix.GuiServices;
using ObteLix.ServiceLayer;
using ObteLix.Util;

namespace ObteLix
{
	public class ProcMeasure : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabToday;
		private System.Windows.Forms.TabPage tabAll;
		private System.Windows.Forms.Button btnPerform;
		private System.Windows.Forms.ComboBox cboMachine;
		private System.Windows.Forms.Button btnPerformAll;
		private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnExpDefID;
		private System.Windows.Forms.ColumnHeader columnPassFail;
		private System.Windows.Forms.ColumnHeader columnExposureID;
		private ObteLix.GuiServices.Measurement measure;
		private System.Windows.Forms.Label Title;
        /// <summary>
        /// True only while btnPerformAll_Click runs; btnPerform_Click checks it after each save to
        /// decide whether to continue with the next row.
        /// </summary>
        private bool bPerformAll = false;
        /// <summary>
        /// Null until a machine is chosen, so tab changes skip rebuilding the list until then.
        /// </summary>
        ExposureDefsDataTable theSchedule;

		public ProcMeasure()
		{
			//
			// Required for Windows Form Designer support
			//
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			InitializeComponent();

            lv.Font = new System.Drawing.Font("Tahoma", 10, System.Drawing.FontStyle.Regular);
            label1.BackColor = System.Drawing.SystemColors.Control;

			// One Measurement dialog is reused for every row; each run replaces its ExpDef and
			// Exposure.
			measure = new ObteLix.GuiServices.Measurement();
            Title.BackColor = System.Drawing.SystemColors.ActiveCaption;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Setting the field to null stops a second Dispose call from closing the dialog
				// again; btnDone_Click calls Dispose right after Close.
				if(measure != null)
				{
					measure.Close();
					measure.Dispose();
					measure = null;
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProcMeasure));
            this.cboMachine = new System.Windows.Forms.ComboBox();
            this.btnDone = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabToday = new System.Windows.Forms.TabPage();
            this.tabAll = new System.Windows.Forms.TabPage();
            this.btnPerformAll = new System.Windows.Forms.Button();
            this.btnPerform = new System.Windows.Forms.Button();
            this.lv = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnExpDefID = new System.Windows.Forms.ColumnHeader();
            this.columnPassFail = new System.Windows.Forms.ColumnHeader();
            this.columnExposureID = new System.Windows.Forms.ColumnHeader();
            this.Title = new System.Windows.Forms.Label();
            // 
            // cboMachine
            // 
            this.cboMachine.Location = new System.Drawing.Point(184, 17);
            this.cboMachine.Size = new System.Drawing.Size(128, 22);
            this.cboMachine.SelectedIndexChanged += new System.EventHandler(this.cboMachine_SelectedIndexChanged);
            // 
            // btnDone
            // 
            this.btnDone.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnDone.Location = new System.Drawing.Point(240, 184);
            this.btnDone.Size = new System.Drawing.Size(72, 21);
            this.btnDone.Text = "Done";
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(120, 22);
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.Text = "Machine";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabToday);
            this.tabControl1.Controls.Add(this.tabAll);
            this.tabControl1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular);
            this.tabControl1.Location = new System.Drawing.Point(5, 17);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(310, 27);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabToday
            // 
            this.tabToday.Location = new System.Drawing.Point(4, 25);
            this.tabToday.Size = new System.Drawing.Size(302, 0);
            this.tabToday.Text = "Today";
            // 
            // tabAll
            // 
            this.tabAll.Location = new System.Drawing.Point(4, 25);
            this.tabAll.Size = new System.Drawing.Size(302, -2);
            this.tabAll.Text = "All";
            // 
            // btnPerformAll
            // 
            this.btnPerformAll.Enabled = false;
            this.btnPerformAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnPerformAll.Location = new System.Drawing.Point(8, 184);
            this.btnPerformAll.Size = new System.Drawing.Size(72, 21);
            this.btnPerformAll.Text = "Perform All";
            this.btnPerformAll.Click += new System.EventHandler(this.btnPerformAll_Click);
            // 
            // btnPerform
            // 
            this.btnPerform.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnPerform.Location = new System.Drawing.Point(124, 184);
            this.btnPerform.Size = new System.Drawing.Size(72, 21);
            this.btnPerform.Text = "Perform";
            this.btnPerform.Click += new System.EventHandler(this.btnPerform_Click);
            // 
            // lv
            // 
            this.lv.Columns.Add(this.columnName);
            this.lv.Columns.Add(this.columnExpDefID);
            this.lv.Columns.Add(this.columnPassFail);
            this.lv.Columns.Add(this.columnExposureID);
            this.lv.FullRowSelect = true;
            this.lv.MultiSelect = false;
            this.lv.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lv.Location = new System.Drawing.Point(5, 45);
            this.lv.Size = new System.Drawing.Size(310, 135);
            this.lv.View = System.Windows.Forms.View.Details;
            this.lv.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // columnName
            // 
            this.columnName.Text = "Exposure Definition";
            this.columnName.Width = 162;
            // 
            // columnExpDefID
            // 
            this.columnExpDefID.Text = "ID";
            this.columnExpDefID.Width = 0;
            // 
            // columnPassFail
            // 
            this.columnPassFail.Text = "Pass/Fail";
            this.columnPassFail.Width = 63;
            // 
            // columnExposureID
            // 
            this.columnExposureID.Text = "ExposureID";
            this.columnExposureID.Width = 0;
            // 
            // Title
            // 
            this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.Title.Size = new System.Drawing.Size(320, 15);
            this.Title.Text = "Measure";
            this.Title.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ProcMeasure
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(320, 212);
            this.ControlBox = false;
            this.Controls.Add(this.Title);
            this.Controls.Add(this.lv);
            this.Controls.Add(this.btnPerform);
            this.Controls.Add(this.cboMachine);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnPerformAll);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.tabControl1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Text = "Form1";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.ProcMeasure_Load);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main()
		{
			// Must clear the listeners to avoid Debug/Fail dialogs
			try
			{
				Debug.Listeners.Clear();
			}
			catch
			{

			}
			Application.Run(new ProcMeasure());
		}


		private void btnDone_Click(object sender, System.EventArgs e)
		{
			Close();
			Dispose(true);
		}


		private void btnPerformAll_Click(object sender, System.EventArgs e)
		{
			bPerformAll = true;
			// Starts at row 0, and GetNextIndexToPerform moves the selection down to the first row
			// without a result. If every row has one, the selection ends up cleared, so the lookup
			// in btnPerform_Click fails and shows its not-found message.
			SelectedIndex = 0;
			this.GetNextIndexToPerform();
			btnPerform_Click(null, EventArgs.Empty);
			bPerformAll = false;
		}

		private void btnPerform_Click(object sender, System.EventArgs e)
		{
			Guid guidID;
			try
			{
				// Subitem 1 holds the definition ID as text in a zero-width column. A missing
				// selection, a malformed GUID or a failed lookup all land in the catch and end the
				// run.
				guidID = new Guid(lv.Items[lv.SelectedIndices[0]].SubItems[1].Text);
				measure.ExpDef = ExposureDefs.FindByID(guidID);
			}
			catch
			{
				MessageBox.Show("Attention:  The system is unable to find the exposure definition.");
				return;
			}

			// A fourth subitem exists only when an exposure for this definition was found, and it
			// holds that exposure's ID. The earlier row is deleted only once the new one is measured,
			// so declining the prompt or cancelling later leaves it untouched.
			ExposuresRow expRow = null;
			if (lv.Items[lv.SelectedIndices[0]].SubItems.Count > 3)
			{
				string strExp;

				strExp = lv.Items[lv.SelectedIndices[0]].SubItems[3].Text;
				if (strExp.Length > 0)
				{
					DialogResult dr;

					dr = MessageBox.Show("Attention: An exposure already exists.  Do you want to overwrite the data?",
						"Overwrite exposure", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (dr == DialogResult.No)
						return;

					Guid guidExp = new Guid(strExp);

					expRow = Exposures.FindByID(guidExp);
				}
			}

			measure.Exposure = new ExposuresRow();
			measure.Exposure.ExpDefID = guidID;
			measure.Exposure.BaselineID = measure.ExpDef.BaselineID;
			// Readings come from TAPDriver; if creating it or reading from it throws, the fixed
			// values 22 and 760 are used, the same ones used when ApplyADCF is off.
			if (measure.ExpDef.AutoTempPress)
			{
				TAPDriver TAP;

				try
				{
					TAP = new TAPDriver();
					measure.Temperature = TAP.Temperature;
					measure.Pressure = TAP.Pressure;
				}
				catch
				{
					measure.Temperature = 22;
					measure.Pressure = 760;
				}
			}
			else
			{
				if (measure.ExpDef.ApplyADCF)
				{
					TempPressDlg tempDlg = new TempPressDlg();
					tempDlg.ShowDialog();
					// Cancelling the temperature and pressure dialog abandons the measurement. Any
					// earlier exposure that was confirmed for overwrite is kept.
					if (tempDlg.DialogResult == DialogResult.Cancel)
					{
						tempDlg.Dispose();
						return;
					}

					measure.Temperature = tempDlg.Temperature;
					measure.Pressure = tempDlg.Pressure;
					tempDlg.Dispose();
				}
				else
				{
					measure.Temperature = 22;
					measure.Pressure = 760;
				}
			}

			// The configuration dialog receives the Measurement with its ExpDef, Exposure,
			// Temperature and Pressure already set; a cancel here ends the run before anything is
			// deleted or saved.
			MeasureConfig cfg = new MeasureConfig(measure);

			cfg.ShowDialog();
			if (cfg.DialogResult == DialogResult.Cancel)
			{
				MessageBox.Show("User cancelled the operation");
				cfg.Dispose();
				return;
			}
			cfg.Dispose();

			measure.Exposure.DateStamp = DateTime.Now;
			if (measure.ShowDialog() == DialogResult.OK) 
			{
                Cursor.Current = Cursors.WaitCursor;
				// The earlier exposure is deleted only after the measurement dialog returns OK,
				// and the new one is saved next. The rebuild then shows the new result at the same
				// selected index.
				if (expRow != null)
					expRow.Delete();
				measure.Exposure.Save();
				PopulateListViews();
                // The selected row now has a result, so the selection moves forward. For example,
                // after measuring row 2 of rows 0 to 4, it moves to row 3 if row 3 has no result,
                // or to row 4 if it does.
                this.GetNextIndexToPerform();

				// In Perform All mode the next unmeasured row is run by recursion, so each
				// successful measurement starts the next one. A cancel anywhere returns early and
				// ends the chain; btnPerformAll_Click clears the flag once the chain returns.
				if (bPerformAll)
				{
					// A selection of -1, reached when no unmeasured row is left, ends the chain.
					if (SelectedIndex >= 0 && SelectedIndex < lv.Items.Count)
					{
						this.btnPerform_Click(null, EventArgs.Empty);
						SelectedIndex++;
					}
				}
                Cursor.Current = Cursors.Default;
			}
		}

		private void ProcMeasure_Load(object sender, System.EventArgs e)
		{
			// Processes pending messages so the form can paint before the machines are loaded.
			Application.DoEvents();
			this.FillMachineCombo();
			try
			{
				// Selecting the first machine raises SelectedIndexChanged, which loads its
				// schedule. If the combo is empty this throws, the error is ignored, and the list
				// stays empty.
				cboMachine.SelectedIndex = 0;
			}
			catch
			{}
		}

		private void FillMachineCombo()
		{
			MachinesDataTable dt = Machines.GetAll();
			cboMachine.Items.Clear();

			// Items hold whole MachinesRow objects and show their Name; the selection handler
			// casts the selected item back to read ID.
			cboMachine.DisplayMember = "Name";
			foreach (MachinesRow row in dt)
				cboMachine.Items.Add(row);
		}
		private void cboMachine_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Guid machineID = Guid.Empty;

			try
			{
				// A null selection, or an item that is not a MachinesRow, throws here and the
				// handler returns without changing the list.
				machineID = ((MachinesRow)cboMachine.SelectedItem).ID;
			}
			catch
			{
				return;
			}
			if (machineID == Guid.Empty)
				return;

			theSchedule = ExposureDefs.Get(machineID);
			// Sorted once per machine; PopulateListViews keeps this order.
			theSchedule.Sort(new ScheduledExpDefsComparer());
			PopulateListViews();
		}

		private void PopulateListViews()
		{
            Application.DoEvents();
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
			// Re-enabled for every definition in the schedule, even one that the Today filter
			// later hides.
			btnPerformAll.Enabled = false;
            int sel = 0;
			lv.BeginUpdate();

            // The index is kept from before Clear so the same position is selected again after the
            // rebuild; if it no longer exists, the setter clears the selection.
            sel = SelectedIndex;
			lv.Items.Clear();
			foreach (ExposureDefsRow edRow in theSchedule)
			{
                btnPerformAll.Enabled = true;

				ListViewItem item = new ListViewItem();
				item.Text = edRow.Name;
				item.SubItems.Add(edRow.ID.ToString());

				// Only the first exposure returned is shown. A row gets four subitems when a
				// result exists and two otherwise, and btnPerform_Click and GetNextIndexToPerform
				// test that count.
				ExposuresDataTable dt = Exposures.Get(edRow.ID, DateTime.Now);

				if (dt.Count > 0)
				{
					ExposuresRow exp = dt[0];
					if (exp.Passed)
					{
						item.SubItems.Add("Passed");
					}
					else
					{
						item.SubItems.Add("Failed");
					}
					item.SubItems.Add(exp.ID.ToString());
				}


				// On the Today tab, a definition whose schedule entry for the current weekday has
				// Position -1 is skipped; the All tab shows every definition.
				if (tabControl1.SelectedIndex == 0) 
					if (edRow.Schedule[System.DateTime.Now.DayOfWeek].Position == -1) 
						continue;

				lv.Items.Add(item);
			}

            // ensure a valid item is selected
            SelectedIndex = sel;

			lv.EndUpdate();
			btnPerform.Enabled = false; // don't enable until an item is selected
            Cursor.Current = Cursors.Default;
		}

		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Also raised when the SelectedIndex setter changes the selection.
			btnPerform.Enabled = lv.SelectedIndices.Count != 0;
			btnPerformAll.Enabled = lv.Items.Count > 0;
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (theSchedule != null)
				this.PopulateListViews();
		}

        /// <summary>
        /// Getter returns the single selected index, or -1 when nothing is selected. Setter selects
        /// the row at that index; an out-of-range value such as -1 or Count throws and is handled
        /// by deselecting every row.
        /// </summary>
        private int SelectedIndex
        {
            get
            {
                if (lv.SelectedIndices.Count > 0)
                    return lv.SelectedIndices[0];
                else
                    return -1;
            }
            set
            {
                try
                {
                    lv.Items[value].Selected = true;
                }
                catch
                {
                    for (int i = 0; i < lv.Items.Count; i++)
                        lv.Items[i].Selected = false;
                }
            }
        }

        /// <summary>
        /// Example: with rows [result, result, none] and row 0 selected, the selection moves to 1,
        /// then 2, and the method returns 2. If every row has a result, it steps past the end, the
        /// selection is cleared, and it returns -1.
        /// </summary>
        private int GetNextIndexToPerform()
        {
            while (SelectedIndex > -1)
            {
                if (lv.Items[SelectedIndex].SubItems.Count >= 3)
                    SelectedIndex++;
                else
                    break;
            }
            return SelectedIndex;
        }
    }
}
