/*
 * The constructor builds the three tabs through the grid helpers, copies each row field into its
 * control and binds the combos to enums or tables. OK parses the three numeric fields first and
 * only then writes every control back to the row. BaselineDlg works on the row itself, so the form
 * records the baseline before the first visit and Cancel restores it. Scale factor and pass/fail
 * are stored as the IDs of the selected table rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.GuiServices;
using ObteLix.GuiServices.Baseline;
using ObteLix.ServiceLayer;

namespace ProcedureDefinitionApp
{
	/// <summary>
	/// Edits every setting of an exposure definition. The scale factor and the pass/fail
	/// criteria are picked from their tables, the criteria are edited through PassFailMgr and the
	/// baseline is set through BaselineDlg. OK writes the settings into the row and saves it (the
	/// callers do not); Cancel leaves the row as it was.
	/// </summary>
	public class ExposureDefinitionForm : Form
	{
		/// <summary>
		/// The row being edited; only BaselineDlg changes it before OK.
		/// </summary>
		private ExposureDefsRow m_ExpDef;
		/// <summary>
		/// Set on the first Baseline click, so m_OriginalBaseline keeps the baseline from before
		/// any visit, even after several visits.
		/// </summary>
		private bool m_BaselineEdited;
		private BaselinesRow m_OriginalBaseline;
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabExposure;
		private System.Windows.Forms.TabPage tabMeasurement;
		private System.Windows.Forms.TabPage tabAnalysis;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtEnergy;
		private System.Windows.Forms.TextBox txtFieldSize;
		private System.Windows.Forms.TextBox txtMURate;
		private System.Windows.Forms.TextBox txtMUDose;
		private System.Windows.Forms.TextBox txtGantryAngle;
		private System.Windows.Forms.TextBox txtCollimatorAngle;
		private System.Windows.Forms.TextBox txtSSD;
		private System.Windows.Forms.TextBox txtSID;
		private System.Windows.Forms.TextBox txtBuildup;
		private System.Windows.Forms.CheckBox chkTrayMount;
		private System.Windows.Forms.TextBox txtFrameRate;
		private System.Windows.Forms.ComboBox comboStartTrig;
		private System.Windows.Forms.ComboBox comboStopTrig;
		private System.Windows.Forms.TextBox txtDoseThreshold;
		private System.Windows.Forms.TextBox txtTimeLimit;
		private System.Windows.Forms.ComboBox comboChambers;
		private System.Windows.Forms.CheckBox chkApplyADCF;
		private System.Windows.Forms.CheckBox chkAutoTempPress;
		private System.Windows.Forms.ComboBox comboScaleFactor;
		private System.Windows.Forms.ComboBox comboPassFail;
		private System.Windows.Forms.Button btnPassFail;
		private System.Windows.Forms.Button btnBaseline;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private AlphaNumeric AlphaEntry;
		private NumericEntryForm NumericEntry;

		public ExposureDefinitionForm(ExposureDefsRow expDef)
		{
			// Must run first, because the grid helpers create the controls that the lines below
			// fill.
			InitializeComponent();
			m_ExpDef = expDef;

			txtName.Text = expDef.Name;
			txtEnergy.Text = expDef.Energy;
			txtFieldSize.Text = expDef.FieldSize;
			txtMURate.Text = expDef.MURate;
			txtMUDose.Text = expDef.MUDose;
			txtGantryAngle.Text = expDef.GantryAngle;
			txtCollimatorAngle.Text = expDef.CollimatorAngle;
			txtSSD.Text = expDef.SSD;
			txtSID.Text = expDef.SID;
			txtBuildup.Text = expDef.Buildup;
			chkTrayMount.Checked = expDef.TrayMount;
			txtFrameRate.Text = expDef.FrameRate.ToString();
			// Each combo gets its own array from Enum.GetValues; binding both trigger combos to
			// one list would make them share a position.
			comboStartTrig.DataSource = Enum.GetValues(typeof(MeasurementTriggers));
			comboStartTrig.SelectedItem = expDef.StartTrig;
			comboStopTrig.DataSource = Enum.GetValues(typeof(MeasurementTriggers));
			comboStopTrig.SelectedItem = expDef.StopTrig;
			txtDoseThreshold.Text = expDef.DoseThreshold.ToString();
			txtTimeLimit.Text = expDef.TimeLimit.ToString();
			comboChambers.DataSource = Enum.GetValues(typeof(ChamberCombinations));
			comboChambers.SelectedItem = expDef.ChambersUsed;
			chkApplyADCF.Checked = expDef.ApplyADCF;
			chkAutoTempPress.Checked = expDef.AutoTempPress;
			SelectRow(comboScaleFactor, ScaleFactors.GetAll(), expDef.ScaleFactorID);
			SelectRow(comboPassFail, PassFailCriteria.GetAll(), expDef.PassFailCriteriaID);

			AlphaEntry = new AlphaNumeric();
			NumericEntry = new NumericEntryForm();
			// The text fields open the alphanumeric pad and the three numeric fields open the
			// number pad, which allows only one decimal point.
			foreach (TextBox box in new TextBox[] { txtName, txtEnergy, txtFieldSize, txtMURate, txtMUDose,
				txtGantryAngle, txtCollimatorAngle, txtSSD, txtSID, txtBuildup })
				AlphaEntry.AddControl(box);
			NumericEntry.AddControl(txtFrameRate);
			NumericEntry.AddControl(txtDoseThreshold);
			NumericEntry.AddControl(txtTimeLimit);
			this.Title.BackColor = SystemColors.ActiveCaption;
		}

		/// <summary>
		/// Binds a combo to a table and selects the row with the given ID, or the first row when
		/// none has it (a new definition).
		/// </summary>
		private static void SelectRow(ComboBox combo, object table, Guid id)
		{
			combo.DisplayMember = "Name";
			combo.ValueMember = "ID";
			combo.DataSource = table;
			// An ID that is not in the table leaves SelectedIndex at -1, and the next line then
			// picks row 0 if the table has any rows.
			combo.SelectedValue = id;
			if (combo.SelectedIndex == -1 && combo.Items.Count > 0)
				combo.SelectedIndex = 0;
		}

		private TextBox AddField(Control page, string caption, int column, int row)
		{
			return (TextBox)AddLabelled(page, caption, column, row, new TextBox());
		}

		private ComboBox AddChoice(Control page, string caption, int column, int row)
		{
			ComboBox combo = (ComboBox)AddLabelled(page, caption, column, row, new ComboBox());
			// With DropDownList the user can only pick listed values and never type text.
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			return combo;
		}

		/// <summary>
		/// Puts a caption and its box in the given cell of the page's two-column grid.
		/// </summary>
		private Control AddLabelled(Control page, string caption, int column, int row, Control box)
		{
			Label label = new Label();
			label.Text = caption;
			// Each cell is 153 px wide and 23 px high; column 1, row 2 puts the caption at (157,
			// 52) and the box at (223, 49).
			label.Location = new Point(4 + column * 153, 6 + row * 23);
			label.Size = new Size(66, 15);
			box.Location = new Point(70 + column * 153, 3 + row * 23);
			box.Size = new Size(80, 21);
			page.Controls.Add(label);
			page.Controls.Add(box);
			return box;
		}

		private CheckBox AddCheck(Control page, string caption, int column, int row)
		{
			CheckBox check = new CheckBox();
			check.Text = caption;
			// Check boxes share the top edge of the boxes in their row and span almost a whole
			// column.
			check.Location = new Point(4 + column * 153, 3 + row * 23);
			check.Size = new Size(146, 20);
			page.Controls.Add(check);
			return check;
		}

		private void InitializeComponent()
		{
			this.Title = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabExposure = new System.Windows.Forms.TabPage();
			this.tabMeasurement = new System.Windows.Forms.TabPage();
			this.tabAnalysis = new System.Windows.Forms.TabPage();
			this.btnPassFail = new System.Windows.Forms.Button();
			this.btnBaseline = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();

			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Exposure Definition";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.tabControl1.Controls.Add(this.tabExposure);
			this.tabControl1.Controls.Add(this.tabMeasurement);
			this.tabControl1.Controls.Add(this.tabAnalysis);
			this.tabControl1.Location = new System.Drawing.Point(3, 15);
			this.tabControl1.Size = new System.Drawing.Size(314, 170);
			this.tabExposure.Text = "Exposure";
			this.tabMeasurement.Text = "Measurement";
			this.tabAnalysis.Text = "Analysis";

			this.txtName = AddField(tabExposure, "Name", 0, 0);
			this.txtEnergy = AddField(tabExposure, "Energy", 1, 0);
			this.txtFieldSize = AddField(tabExposure, "Field Size", 0, 1);
			this.txtMURate = AddField(tabExposure, "MU Rate", 1, 1);
			this.txtMUDose = AddField(tabExposure, "MU Dose", 0, 2);
			this.txtGantryAngle = AddField(tabExposure, "Gantry", 1, 2);
			this.txtCollimatorAngle = AddField(tabExposure, "Collimator", 0, 3);
			this.txtSSD = AddField(tabExposure, "SSD", 1, 3);
			this.txtSID = AddField(tabExposure, "SID", 0, 4);
			this.txtBuildup = AddField(tabExposure, "Buildup", 1, 4);
			this.chkTrayMount = AddCheck(tabExposure, "Tray Mount", 0, 5);

			this.txtFrameRate = AddField(tabMeasurement, "Frame (s)", 0, 0);
			this.comboChambers = AddChoice(tabMeasurement, "Chambers", 1, 0);
			this.comboStartTrig = AddChoice(tabMeasurement, "Start", 0, 1);
			this.comboStopTrig = AddChoice(tabMeasurement, "Stop", 1, 1);
			this.txtDoseThreshold = AddField(tabMeasurement, "Thresh. (cGy)", 0, 2);
			this.txtTimeLimit = AddField(tabMeasurement, "Time (s)", 1, 2);
			this.chkApplyADCF = AddCheck(tabMeasurement, "Apply ADCF", 0, 3);
			this.chkAutoTempPress = AddCheck(tabMeasurement, "Auto Temp/Press", 1, 3);

			this.comboScaleFactor = AddChoice(tabAnalysis, "Scale Factor", 0, 0);
			this.comboScaleFactor.Size = new System.Drawing.Size(150, 21);
			this.comboPassFail = AddChoice(tabAnalysis, "Pass/Fail", 0, 1);
			this.comboPassFail.Size = new System.Drawing.Size(150, 21);

			this.btnPassFail.Location = new System.Drawing.Point(225, 26);
			this.btnPassFail.Size = new System.Drawing.Size(70, 21);
			this.btnPassFail.Text = "Edit...";
			this.btnPassFail.Click += new System.EventHandler(this.btnPassFail_Click);
			this.tabAnalysis.Controls.Add(this.btnPassFail);

			this.btnBaseline.Location = new System.Drawing.Point(70, 55);
			this.btnBaseline.Size = new System.Drawing.Size(80, 21);
			this.btnBaseline.Text = "Baseline...";
			this.btnBaseline.Click += new System.EventHandler(this.btnBaseline_Click);
			this.tabAnalysis.Controls.Add(this.btnBaseline);

			this.btnOK.Location = new System.Drawing.Point(185, 189);
			this.btnOK.Size = new System.Drawing.Size(55, 21);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

			this.btnCancel.Location = new System.Drawing.Point(250, 189);
			this.btnCancel.Size = new System.Drawing.Size(55, 21);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.Title);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Exposure Definition";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		}

		private void btnPassFail_Click(object sender, EventArgs e)
		{
			// The manager opens on the criteria currently picked here.
			PassFailMgr mgr = new PassFailMgr((Guid)comboPassFail.SelectedValue);
			if (mgr.ShowDialog() == DialogResult.OK)
			{
				// The criteria picked in the manager become this definition's.
				CurrencyManager cm = (CurrencyManager)mgr.BindingContext[mgr.PassFailCriteria];
				// The manager's current position decides the new selection; with an empty list
				// Guid.Empty goes to SelectRow, which then falls back to the first row. The table
				// is fetched again before the selection is made.
				Guid id = cm.Count > 0 ? ((PassFailCriteriaRow)cm.Current).ID : Guid.Empty;
				SelectRow(comboPassFail, PassFailCriteria.GetAll(), id);
			}
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
			mgr.Dispose();
		}

		private void btnBaseline_Click(object sender, EventArgs e)
		{
			// Only the first visit records the baseline, so Cancel returns to the baseline the row
			// had when the form opened, not to one from an earlier visit.
			if (!m_BaselineEdited)
			{
				m_OriginalBaseline = m_ExpDef.BaselinesRow;
				m_BaselineEdited = true;
			}
			BaselineDlg dlg = new BaselineDlg(m_ExpDef);
			// The result is not checked; whatever baseline the row then holds stays unless Cancel
			// restores it.
			dlg.ShowDialog();
			dlg.Dispose();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// All three numbers are parsed before anything is written, so a bad entry, such as a
			// lone "-" from the number pad, shows the FormatException message and leaves the row
			// and the form as they were.
			double frameRate, doseThreshold, timeLimit;
			try
			{
				frameRate = Convert.ToDouble(txtFrameRate.Text);
				doseThreshold = Convert.ToDouble(txtDoseThreshold.Text);
				timeLimit = Convert.ToDouble(txtTimeLimit.Text);
			}
			catch (FormatException ex)
			{
				MessageBox.Show("Attention:  " + ex.Message);
				return;
			}
			m_ExpDef.FrameRate = frameRate;
			m_ExpDef.DoseThreshold = doseThreshold;
			m_ExpDef.TimeLimit = timeLimit;
			m_ExpDef.Name = txtName.Text;
			m_ExpDef.Energy = txtEnergy.Text;
			m_ExpDef.FieldSize = txtFieldSize.Text;
			m_ExpDef.MURate = txtMURate.Text;
			m_ExpDef.MUDose = txtMUDose.Text;
			m_ExpDef.GantryAngle = txtGantryAngle.Text;
			m_ExpDef.CollimatorAngle = txtCollimatorAngle.Text;
			m_ExpDef.SSD = txtSSD.Text;
			m_ExpDef.SID = txtSID.Text;
			m_ExpDef.Buildup = txtBuildup.Text;
			m_ExpDef.TrayMount = chkTrayMount.Checked;
			m_ExpDef.StartTrig = (MeasurementTriggers)comboStartTrig.SelectedItem;
			m_ExpDef.StopTrig = (MeasurementTriggers)comboStopTrig.SelectedItem;
			m_ExpDef.ChambersUsed = (ChamberCombinations)comboChambers.SelectedItem;
			m_ExpDef.ApplyADCF = chkApplyADCF.Checked;
			m_ExpDef.AutoTempPress = chkAutoTempPress.Checked;
			// These casts read the "ID" ValueMember of the selected table rows.
			m_ExpDef.ScaleFactorID = (Guid)comboScaleFactor.SelectedValue;
			m_ExpDef.PassFailCriteriaID = (Guid)comboPassFail.SelectedValue;

			// The wait cursor shows while the row is saved.
			Cursor.Current = Cursors.WaitCursor;
			m_ExpDef.Save();
			Cursor.Current = Cursors.Default;
			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// A baseline set through BaselineDlg is taken back with the rest.
			if (m_BaselineEdited)
				m_ExpDef.BaselinesRow = m_OriginalBaseline;
			// No other edit has reached the row yet, so restoring the baseline is all that Cancel
			// has to undo.
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
