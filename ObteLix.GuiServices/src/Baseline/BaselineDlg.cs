/*
 * Edits the ten chamber baseline values of one exposure definition, either typed by hand or filled
 * from a measurement run. The constructor keeps a copy of the definition's current baseline and
 * shows its values; with no baseline the boxes keep the designer text "1". OK parses all ten boxes
 * into a fresh baseline row and attaches it to the definition, while Cancel only closes. Measure
 * builds an exposure bound to the definition, chooses where temperature and pressure come from,
 * shows the measurement dialog and copies its chamber readings back into the boxes, not into the
 * definition.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.ServiceLayer;
using ObteLix.Util;

namespace ObteLix.GuiServices.Baseline
{
	/// <summary>
	/// Summary description for BaselineDlg.
	/// </summary>
	public partial class BaselineDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtChamber10;
		private System.Windows.Forms.TextBox txtChamber5;
		private System.Windows.Forms.TextBox txtChamber4;
		private System.Windows.Forms.TextBox txtChamber1;
		private System.Windows.Forms.TextBox txtChamber2;
		private System.Windows.Forms.TextBox txtChamber9;
		private System.Windows.Forms.TextBox txtChamber8;
		private System.Windows.Forms.TextBox txtChamber3;
		private System.Windows.Forms.TextBox txtChamber7;
		private System.Windows.Forms.TextBox txtChamber6;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnAverage;
		private NumericEntryForm NumericEntry;
		private System.Windows.Forms.Label Title;
		private BaselinesRow m_OriginalBaselineRow;
		private System.Windows.Forms.Button btnMeasure;
		private ExposureDefsRow m_ExposureDefsRow = null;

		public BaselineDlg(ExposureDefsRow row)
		{
			// A null definition is refused before any control is built, so every handler can use
			// m_ExposureDefsRow without checking it.
			if( row == null )
			{
				throw( new System.Exception("ExposureDefsRow row cannot be null") );				
			}

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			NumericEntry = new NumericEntryForm();
			this.NumericEntry.AddControl(this.txtChamber1);
			this.NumericEntry.AddControl(this.txtChamber2);
			this.NumericEntry.AddControl(this.txtChamber3);
			this.NumericEntry.AddControl(this.txtChamber4);
			this.NumericEntry.AddControl(this.txtChamber5);
			this.NumericEntry.AddControl(this.txtChamber6);
			this.NumericEntry.AddControl(this.txtChamber7);
			this.NumericEntry.AddControl(this.txtChamber8);
			this.NumericEntry.AddControl(this.txtChamber9);
			this.NumericEntry.AddControl(this.txtChamber10);
			m_ExposureDefsRow = row;
			// The copy is taken before any editing so the OK handler can compare the new values
			// against the baseline as it was when the dialog opened.
			if( row.BaselinesRow != null )
			{	// make a copy of the original BaselinesRow
				// in case we need to restore.
				m_OriginalBaselineRow = new BaselinesRow(row.BaselinesRow);
			}
			else
			{
				m_OriginalBaselineRow = new BaselinesRow();
			}
			
			this.Title.BackColor = SystemColors.ActiveCaption;
			//
			// Populate values for this Exposure Definition
			//
			BaselinesRow values = m_ExposureDefsRow.BaselinesRow;
			// With no baseline the boxes keep the "1" set in InitializeComponent, so pressing OK
			// straight away parses ten values of 1.
			if(values!=null)
			{
				this.txtChamber1.Text = values.Chamber1.ToString();
				this.txtChamber2.Text = values.Chamber2.ToString();
				this.txtChamber3.Text = values.Chamber3.ToString();
				this.txtChamber4.Text = values.Chamber4.ToString();
				this.txtChamber5.Text = values.Chamber5.ToString();
				this.txtChamber6.Text = values.Chamber6.ToString();
				this.txtChamber7.Text = values.Chamber7.ToString();
				this.txtChamber8.Text = values.Chamber8.ToString();
				this.txtChamber9.Text = values.Chamber9.ToString();
				this.txtChamber10.Text = values.Chamber10.ToString();
			}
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
			this.txtChamber10 = new System.Windows.Forms.TextBox();
			this.txtChamber5 = new System.Windows.Forms.TextBox();
			this.txtChamber4 = new System.Windows.Forms.TextBox();
			this.txtChamber1 = new System.Windows.Forms.TextBox();
			this.txtChamber2 = new System.Windows.Forms.TextBox();
			this.txtChamber9 = new System.Windows.Forms.TextBox();
			this.txtChamber8 = new System.Windows.Forms.TextBox();
			this.txtChamber3 = new System.Windows.Forms.TextBox();
			this.txtChamber7 = new System.Windows.Forms.TextBox();
			this.txtChamber6 = new System.Windows.Forms.TextBox();
			this.btnAverage = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.Title = new System.Windows.Forms.Label();
			this.btnMeasure = new System.Windows.Forms.Button();
			// 
			// txtChamber10
			// 
			this.txtChamber10.BackColor = System.Drawing.Color.White;
			this.txtChamber10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber10.Location = new System.Drawing.Point(240, 100);
			txtChamber10.Size = new System.Drawing.Size(45, 21);
			txtChamber10.Text = "1";
			// 
			// txtChamber5
			// 
			this.txtChamber5.BackColor = System.Drawing.Color.White;
			this.txtChamber5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber5.Location = new System.Drawing.Point(144, 76);
			txtChamber5.Size = new System.Drawing.Size(45, 21);
			this.txtChamber5.Text = "1";
			// 
			// txtChamber4
			// 
			this.txtChamber4.BackColor = System.Drawing.Color.White;
			this.txtChamber4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber4.Location = new System.Drawing.Point(144, 52);
			txtChamber4.Size = new System.Drawing.Size(45, 21);
			this.txtChamber4.Text = "1";
			// 
			// txtChamber1
			// 
			this.txtChamber1.BackColor = System.Drawing.Color.White;
			this.txtChamber1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber1.Location = new System.Drawing.Point(72, 140);
			txtChamber1.Size = new System.Drawing.Size(45, 21);
			txtChamber1.Text = "1";
			// 
			// txtChamber2
			// 
			this.txtChamber2.BackColor = System.Drawing.Color.White;
			this.txtChamber2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber2.Location = new System.Drawing.Point(48, 100);
			txtChamber2.Size = new System.Drawing.Size(45, 21);
			this.txtChamber2.Text = "1";
			// 
			// txtChamber9
			// 
			this.txtChamber9.BackColor = System.Drawing.Color.White;
			this.txtChamber9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber9.Location = new System.Drawing.Point(192, 100);
			txtChamber9.Size = new System.Drawing.Size(45, 21);
			txtChamber9.Text = "1";
			// 
			// txtChamber8
			// 
			this.txtChamber8.BackColor = System.Drawing.Color.White;
			this.txtChamber8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber8.Location = new System.Drawing.Point(144, 100);
			txtChamber8.Size = new System.Drawing.Size(45, 21);
			this.txtChamber8.Text = "1";
			// 
			// txtChamber3
			// 
			this.txtChamber3.BackColor = System.Drawing.Color.White;
			this.txtChamber3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber3.Location = new System.Drawing.Point(96, 100);
			txtChamber3.Size = new System.Drawing.Size(45, 21);
			this.txtChamber3.Text = "1";
			// 
			// txtChamber7
			// 
			this.txtChamber7.BackColor = System.Drawing.Color.White;
			this.txtChamber7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber7.Location = new System.Drawing.Point(144, 124);
			txtChamber7.Size = new System.Drawing.Size(45, 21);
			this.txtChamber7.Text = "1";
			// 
			// txtChamber6
			// 
			this.txtChamber6.BackColor = System.Drawing.Color.White;
			this.txtChamber6.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtChamber6.Location = new System.Drawing.Point(144, 148);
			txtChamber6.Size = new System.Drawing.Size(45, 21);
			this.txtChamber6.Text = "1";
			// 
			// btnAverage
			// 
			this.btnAverage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnAverage.Location = new System.Drawing.Point(8, 184);
			btnAverage.Size = new System.Drawing.Size(72, 21);
			btnAverage.Text = "Average...";
			btnAverage.Click += new System.EventHandler(this.btnAverage_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnCancel.Location = new System.Drawing.Point(248, 184);
			btnCancel.Size = new System.Drawing.Size(55, 21);
			btnCancel.Text = "Cancel";
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnOK.Location = new System.Drawing.Point(184, 184);
			btnOK.Size = new System.Drawing.Size(55, 21);
			btnOK.Text = "OK";
			btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label1.Location = new System.Drawing.Point(8, 20);
			label1.Size = new System.Drawing.Size(296, 32);
			label1.Text = "Manually enter the baseline dose values or press \'Average\' to select exposures from the database.";
			// 
			// Title
			// 
			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Establish Baseline";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// btnMeasure
			// 
			this.btnMeasure.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnMeasure.Location = new System.Drawing.Point(88, 184);
			btnMeasure.Size = new System.Drawing.Size(72, 21);
			btnMeasure.Text = "Measure...";
			btnMeasure.Click += new System.EventHandler(this.btnMeasure_Click);
			// 
			// BaselineDlg
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.btnMeasure);
			this.Controls.Add(this.Title);
			this.Controls.Add(this.txtChamber6);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnAverage);
			this.Controls.Add(this.txtChamber10);
			this.Controls.Add(this.txtChamber5);
			this.Controls.Add(this.txtChamber4);
			this.Controls.Add(this.txtChamber1);
			this.Controls.Add(this.txtChamber2);
			this.Controls.Add(this.txtChamber9);
			this.Controls.Add(this.txtChamber8);
			this.Controls.Add(this.txtChamber3);
			this.Controls.Add(this.txtChamber7);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Establish Baseline";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;

		}
		#endregion 

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// A new row is filled rather than the definition's own, so a failed parse leaves the
			// attached baseline untouched.
			BaselinesRow row = new BaselinesRow();
			// Convert.ToSingle throws FormatException on empty or non-numeric text, before anything
			// is assigned to the definition; the bad entry is reported and the dialog stays open.
			try
			{
				row.Chamber1 = Convert.ToSingle(this.txtChamber1.Text);
				row.Chamber2 = Convert.ToSingle(this.txtChamber2.Text);
				row.Chamber3 = Convert.ToSingle(this.txtChamber3.Text);
				row.Chamber4 = Convert.ToSingle(this.txtChamber4.Text);
				row.Chamber5 = Convert.ToSingle(this.txtChamber5.Text);
				row.Chamber6 = Convert.ToSingle(this.txtChamber6.Text);
				row.Chamber7 = Convert.ToSingle(this.txtChamber7.Text);
				row.Chamber8 = Convert.ToSingle(this.txtChamber8.Text);
				row.Chamber9 = Convert.ToSingle(this.txtChamber9.Text);
				row.Chamber10 = Convert.ToSingle(this.txtChamber10.Text);
			}
			catch (FormatException ex)
			{
				MessageBox.Show("Attention:  " + ex.Message);
				return;
			}
			// The definition's baseline is swapped only when the new row compares unequal to the
			// snapshot taken in the constructor.
			if( row != m_OriginalBaselineRow )
			{	// set the new Exposure Baseline in the current ExposureDef row			
				m_ExposureDefsRow.BaselinesRow = row;
			}
			
			// Setting DialogResult on a modal form closes it and hands OK back to the caller's
			// ShowDialog.
			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// This dialog writes to the definition only in the OK handler, so Cancel keeps the
			// baseline the dialog opened with.
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnMeasure_Click(object sender, System.EventArgs e)
		{
			Measurement measurementDlg = new Measurement();
			if( measurementDlg != null )
			{
				measurementDlg.ExpDef = m_ExposureDefsRow;

				if( m_ExposureDefsRow == null ) return;

				// Instantiate a new Exposure so that the sensitivity
				// properties can be calculated.

				measurementDlg.Exposure = new ExposuresRow();
				// The exposure points at this definition but carries an empty baseline ID and no
				// baseline row, so the reading is not tied to an existing baseline.
				measurementDlg.Exposure.ExposureDefsRow = m_ExposureDefsRow;
				measurementDlg.Exposure.BaselineID = System.Guid.Empty;
				measurementDlg.Exposure.BaselinesRow = null;
				// Automatic temperature and pressure take precedence over ADCF: with both flags
				// set, the driver is read and the user is never asked.
				if( measurementDlg.ExpDef.AutoTempPress )
				{
					try
					{
						TAPDriver tapDriver = new TAPDriver();
						measurementDlg.Temperature = tapDriver.Temperature;
						measurementDlg.Pressure = tapDriver.Pressure;
					}
					catch
					{
						measurementDlg.Temperature = 22.0;
						measurementDlg.Pressure = 760.0;
					}
				}
					//
					// Check for AutoDCF flag and get temp/press if necessary.
					// If auto temp/press not available the ask!
					//
				else if( measurementDlg.ExpDef.ApplyADCF )
				{
					TempPressDlg tempDlg = new TempPressDlg();
					tempDlg.ShowDialog();
					// Cancelling the temperature and pressure prompt abandons the measurement:
					// both dialogs are released and the boxes keep their current text.
					if(tempDlg.DialogResult == DialogResult.Cancel) 
					{ 
						tempDlg.Dispose();
						measurementDlg.Close();
						measurementDlg.Dispose();
						return; 
					}
					measurementDlg.Temperature = tempDlg.Temperature;
					measurementDlg.Pressure = tempDlg.Pressure;
					tempDlg.Dispose();
				}
				else
				{
					measurementDlg.Temperature = 22.0;
					measurementDlg.Pressure = 760.0;
				}
				
				// Readings are written with three decimals, so 1.23456 becomes "1.235", which the
				// OK handler later parses back; a cancelled measurement leaves the boxes
				// unchanged.
				if( measurementDlg.ShowDialog() == DialogResult.OK )
				{
					this.txtChamber1.Text = measurementDlg.Exposure.Chamber1.ToString("F3");
					this.txtChamber2.Text = measurementDlg.Exposure.Chamber2.ToString("F3");
					this.txtChamber3.Text = measurementDlg.Exposure.Chamber3.ToString("F3");
					this.txtChamber4.Text = measurementDlg.Exposure.Chamber4.ToString("F3");
					this.txtChamber5.Text = measurementDlg.Exposure.Chamber5.ToString("F3");
					this.txtChamber6.Text = measurementDlg.Exposure.Chamber6.ToString("F3");
					this.txtChamber7.Text = measurementDlg.Exposure.Chamber7.ToString("F3");
					this.txtChamber8.Text = measurementDlg.Exposure.Chamber8.ToString("F3");
					this.txtChamber9.Text = measurementDlg.Exposure.Chamber9.ToString("F3");
					this.txtChamber10.Text = measurementDlg.Exposure.Chamber10.ToString("F3");
				}
				// The measurement dialog is closed and disposed on every path that reached
				// ShowDialog, whatever its result.
				measurementDlg.Close();
				measurementDlg.Dispose();
				measurementDlg = null;
			}
		}
	}
}
