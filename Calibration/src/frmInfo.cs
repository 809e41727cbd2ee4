/*
 * Collects the device serial number, calibrator ID, temperature, pressure and calibration date and
 * time. OK validates these fields in a fixed order and, only if all pass, copies them into
 * internal static strings for other code to read. Import loads a chosen CSV file into a DataSet
 * and writes its cells into the registry under LocalMachine ObteLix\Calibration and into
 * SystemSettings. Export hands off to frmExportData. Load fills in the serial number from
 * SystemSettings, which a previous import may have set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.GuiServices;
using System.Data;
using System.Runtime.InteropServices;
using OpenNETCF.Data.CSV;
using OpenNETCF.Win32;
using OpenNETCF.Windows.Forms;
using ObteLix.Util;

namespace Calibration
{
	/// <summary>
	/// Summary description for frmInfo.
	/// </summary>
	public class frmInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtCalibratorID;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private OpenNETCF.Windows.Forms.DateTimePicker datePicker;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private OpenNETCF.Windows.Forms.DateTimePicker timePicker;
		private System.Windows.Forms.TextBox txtPress;
		private System.Windows.Forms.TextBox txtTemp;
		private System.Windows.Forms.Button btnCancel;
		private ObteLix.GuiServices.AlphaNumeric AlphaEntry;
		/// <summary>
		/// Kept as a field rather than a local, so it outlives one import and the inner catch of
		/// btnImport_Click can close it.
		/// </summary>
		private OpenNETCF.Win32.RegistryKey parentkey;
		private IntPtr hkeyHive;

		/// <summary>
		/// Static, so the last accepted values outlive this form instance; btnOK_Click is the only
		/// writer here.
		/// </summary>
		internal static string strSN;
		internal static string strCalibrator;
		internal static string strTemperature;
		internal static string strPressure;
		internal static string strCalDate;
		private System.Windows.Forms.TextBox txtSerialNum;
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		internal static string strCalTime;

		[DllImport("coredll.dll", EntryPoint = "RegFlushKey")]
		public static extern int RegFlushKey(IntPtr hKey);


		public frmInfo()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

        /// <summary>
        /// Lays out the borderless, maximized form and hooks up the Click handlers of the four
        /// buttons and the Load handler. Both pickers start at a fixed design-time value, so OK
        /// records that date and time unless the user changes them.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.txtCalibratorID = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.datePicker = new OpenNETCF.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.timePicker = new OpenNETCF.Windows.Forms.DateTimePicker();
            this.txtPress = new System.Windows.Forms.TextBox();
            this.txtTemp = new System.Windows.Forms.TextBox();
            this.txtSerialNum = new System.Windows.Forms.TextBox();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            // 
            // btnOK
            // 
            this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnOK.Location = new System.Drawing.Point(160, 160);
            this.btnOK.Size = new System.Drawing.Size(56, 20);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnCancel.Location = new System.Drawing.Point(224, 160);
            this.btnCancel.Size = new System.Drawing.Size(56, 20);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label8.Location = new System.Drawing.Point(32, 10);
            this.label8.Size = new System.Drawing.Size(80, 20);
            this.label8.Text = "Serial Number";
            // 
            // txtCalibratorID
            // 
            this.txtCalibratorID.Location = new System.Drawing.Point(120, 80);
            this.txtCalibratorID.Size = new System.Drawing.Size(160, 22);
            this.txtCalibratorID.Text = "";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(32, 80);
            this.label7.Size = new System.Drawing.Size(80, 16);
            this.label7.Text = "Calibrator";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(176, 58);
            this.label6.Size = new System.Drawing.Size(38, 16);
            this.label6.Text = "mmHg";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label5.Location = new System.Drawing.Point(176, 34);
            this.label5.Size = new System.Drawing.Size(38, 16);
            this.label5.Text = "°C";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(32, 108);
            this.label4.Size = new System.Drawing.Size(72, 16);
            this.label4.Text = "Date";
            // 
            // datePicker
            // 
            this.datePicker.CalendarForeColor = System.Drawing.SystemColors.ControlText;
            this.datePicker.CalendarMonthBackground = System.Drawing.SystemColors.Window;
            this.datePicker.CalendarTitleBackColor = System.Drawing.SystemColors.ActiveCaption;
            this.datePicker.CalendarTitleForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.datePicker.CalendarTrailingForeColor = System.Drawing.SystemColors.GrayText;
            this.datePicker.CustomFormat = null;
            this.datePicker.Format = OpenNETCF.Windows.Forms.DateTimePickerFormat.Long;
            this.datePicker.Location = new System.Drawing.Point(120, 104);
            this.datePicker.MaxDate = new System.DateTime(9990, 12, 31, 0, 0, 0, 0);
            this.datePicker.MinDate = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            this.datePicker.ShowCheckBox = false;
            this.datePicker.ShowUpDown = false;
            this.datePicker.Size = new System.Drawing.Size(160, 24);
            this.datePicker.Text = "dateTimePicker2";
            this.datePicker.Value = new System.DateTime(2004, 6, 8, 17, 34, 52, 49);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(32, 130);
            this.label3.Size = new System.Drawing.Size(72, 16);
            this.label3.Text = "Time";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(32, 58);
            this.label2.Size = new System.Drawing.Size(72, 16);
            this.label2.Text = "Pressure";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(32, 34);
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.Text = "Temperature";
            // 
            // timePicker
            // 
            this.timePicker.CalendarForeColor = System.Drawing.SystemColors.ControlText;
            this.timePicker.CalendarMonthBackground = System.Drawing.SystemColors.Window;
            this.timePicker.CalendarTitleBackColor = System.Drawing.SystemColors.ActiveCaption;
            this.timePicker.CalendarTitleForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.timePicker.CalendarTrailingForeColor = System.Drawing.SystemColors.GrayText;
            this.timePicker.CustomFormat = "MM/dd/yyyy hh:mm:ss A";
            this.timePicker.Format = OpenNETCF.Windows.Forms.DateTimePickerFormat.Custom;
            this.timePicker.Location = new System.Drawing.Point(120, 128);
            this.timePicker.MaxDate = new System.DateTime(9990, 12, 31, 0, 0, 0, 0);
            this.timePicker.MinDate = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            this.timePicker.ShowCheckBox = false;
            this.timePicker.ShowUpDown = false;
            this.timePicker.Size = new System.Drawing.Size(160, 24);
            this.timePicker.Text = "dateTimePicker1";
            this.timePicker.Value = new System.DateTime(2004, 6, 8, 17, 34, 52, 49);
            // 
            // txtPress
            // 
            this.txtPress.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtPress.Location = new System.Drawing.Point(120, 56);
            this.txtPress.Size = new System.Drawing.Size(48, 21);
            this.txtPress.Text = "";
            // 
            // txtTemp
            // 
            this.txtTemp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtTemp.Location = new System.Drawing.Point(120, 32);
            this.txtTemp.Size = new System.Drawing.Size(48, 21);
            this.txtTemp.Text = "";
            // 
            // txtSerialNum
            // 
            this.txtSerialNum.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtSerialNum.Location = new System.Drawing.Point(120, 8);
            this.txtSerialNum.Size = new System.Drawing.Size(160, 21);
            this.txtSerialNum.Text = "";
            // 
            // btnImport
            // 
            this.btnImport.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnImport.Location = new System.Drawing.Point(32, 160);
            this.btnImport.Size = new System.Drawing.Size(56, 20);
            this.btnImport.Text = "Import";
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnExport
            // 
            this.btnExport.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnExport.Location = new System.Drawing.Point(96, 160);
            this.btnExport.Size = new System.Drawing.Size(56, 20);
            this.btnExport.Text = "Export";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "CSV files|*.csv|All files|*.*";
            this.openFileDialog1.FilterIndex = 0;
            this.openFileDialog1.InitialDirectory = "\\Storage Card";
            // 
            // frmInfo
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ClientSize = new System.Drawing.Size(314, 191);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.txtSerialNum);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txtCalibratorID);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.datePicker);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.timePicker);
            this.Controls.Add(this.txtPress);
            this.Controls.Add(this.txtTemp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Infomation";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;

            this.Load += new System.EventHandler(this.frmInfo_Load);
        }
		/// <summary>
		/// Leaves the form open unless the user confirms with Yes.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
            // Defaults to No so an accidental Enter does not abandon the calibration.
            if (MessageBox.Show("Quit calibration?", "Quit", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) ==
                DialogResult.No)
                return;
			
			// Setting DialogResult on a modal form closes it, and ShowDialog returns Cancel to the
			// caller.
			this.DialogResult = DialogResult.Cancel;

		}

		/// <summary>
		/// Each check that fails signals with HappyNoise(false), shows a message and returns. The
		/// form stays open and the statics keep their earlier values.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if(txtSerialNum.Text == "")
			{
                frmCalibration.HappyNoise(false);
				MessageBox.Show("Please enter device serial number","Enter Serial Number");
				return;
			}
			if(txtCalibratorID.Text == "")
			{
                frmCalibration.HappyNoise(false);
				MessageBox.Show("Please enter calibrator ID","Enter Calibrator ID");
				return;
			}
			if(txtTemp.Text == "")
			{
                frmCalibration.HappyNoise(false);
				MessageBox.Show("Please enter temperature","Enter Temperature");
				return;
			}
			double temp;
			// TryParse follows the current culture. Bounds are inclusive, so "40" passes and "9.5"
			// or "abc" fail with the same message.
			if (!double.TryParse(txtTemp.Text, out temp) || temp > 40.0 || temp < 10.0)
			{
                frmCalibration.HappyNoise(false);
				MessageBox.Show("Temperature must be between 10 to 40°C.","Check Temperature");
				return;
			}

			if(txtPress.Text == "")
			{
                frmCalibration.HappyNoise(false);
				MessageBox.Show("Please enter pressure","Enter Pressure");
				return;
			}

			double press;
			// Accepts 690 to 790 mmHg inclusive.
			if (!double.TryParse(txtPress.Text, out press) || press > 790.0 || press < 690.0)
			{
                frmCalibration.HappyNoise(false);
				MessageBox.Show("Please check entered pressure","Check Pressure");
				return;
			}

			// These statics are only set after every check passes, so readers of them never see
			// partial input from a rejected OK.
			strSN=txtSerialNum.Text;
			strCalibrator=txtCalibratorID.Text;
			strTemperature=txtTemp.Text;
			strPressure=txtPress.Text;
			// Date and time come from separate pickers; only the date part of one and the time
			// part of the other are kept, as culture-formatted strings.
			strCalDate=datePicker.Value.ToShortDateString();
			strCalTime=timePicker.Value.ToLongTimeString();


			// Closes the modal form, and ShowDialog returns OK.
			this.DialogResult = DialogResult.OK;


		}

		/// <summary>
		/// Every failure path shows a message and returns. Registry writes made before an exception
		/// are not undone.
		/// </summary>
		private void btnImport_Click(object sender, System.EventArgs e)
		{			
			string file;
			// The file path comes from SaveAsDlg's FullPath. Any result other than OK ends the
			// import before anything is read.
			SaveAsDlg dialog=new SaveAsDlg();
			if(dialog.ShowDialog()==DialogResult.OK)
			{
				file=dialog.FullPath;
				 
			}
			else return;

			try
				{				
				DataSet m_PendingData;
				m_PendingData = new DataSet();
				CSVDataAdapter m_Adapter = new CSVDataAdapter(file,false);
			
				// Fill returning 0 means the file has no rows, so nothing is written.
				if (m_Adapter.Fill(m_PendingData, "Cal") == 0)
				{
					MessageBox.Show("No records in the calibration file");
					return;
				}
				try
				{
					// The file layout is fixed by row position: rows 5 to 10 hold name/value pairs
					// in columns 0 and 1, rows 2 to 4 hold the A, B and C constants for ten
					// chambers in columns 1 to 10, and row 0 holds four source values then ten
					// source data values. A file with fewer than 11 rows or short rows throws and
					// ends in "Import error."; values already written stay in place.
					parentkey = Registry.LocalMachine.CreateSubKey( "ObteLix\\Calibration" );
					// Each of rows 5 to 10 creates a value named after its column 0 text, holding
					// its column 1 cell. A repeated name in column 0 overwrites the earlier value.
					parentkey.SetValue(Convert.ToString(m_PendingData.Tables["Cal"].Rows[5].ItemArray.GetValue(0)),m_PendingData.Tables["Cal"].Rows[5].ItemArray.GetValue(1));
					// Row 5's value is also copied into FactoryCalDate, and row 10's into
					// SerialNumber below, so frmInfo_Load can prefill the serial number on the
					// next visit.
					SystemSettings.FactoryCalDate=Convert.ToString(m_PendingData.Tables["Cal"].Rows[5].ItemArray.GetValue(1));
					parentkey.SetValue(Convert.ToString(m_PendingData.Tables["Cal"].Rows[6].ItemArray.GetValue(0)),m_PendingData.Tables["Cal"].Rows[6].ItemArray.GetValue(1));
					parentkey.SetValue(Convert.ToString(m_PendingData.Tables["Cal"].Rows[7].ItemArray.GetValue(0)),m_PendingData.Tables["Cal"].Rows[7].ItemArray.GetValue(1));
					parentkey.SetValue(Convert.ToString(m_PendingData.Tables["Cal"].Rows[8].ItemArray.GetValue(0)),m_PendingData.Tables["Cal"].Rows[8].ItemArray.GetValue(1));
					parentkey.SetValue(Convert.ToString(m_PendingData.Tables["Cal"].Rows[9].ItemArray.GetValue(0)),m_PendingData.Tables["Cal"].Rows[9].ItemArray.GetValue(1));
					parentkey.SetValue(Convert.ToString(m_PendingData.Tables["Cal"].Rows[10].ItemArray.GetValue(0)),m_PendingData.Tables["Cal"].Rows[10].ItemArray.GetValue(1));
					SystemSettings.SerialNumber=Convert.ToString(m_PendingData.Tables["Cal"].Rows[10].ItemArray.GetValue(1));
					RegistryKey Key;
					// Chamber i reads column 1+i. For example, i=3 takes column 4 of rows 2, 3 and
					// 4 as A, B and C under Chamber3.
					for(int i=0;i<10;i++)
					{
						Key = parentkey.CreateSubKey("Chamber"+i);
						Key.SetValue("A",m_PendingData.Tables["Cal"].Rows[2].ItemArray.GetValue(1+i));
						Key.SetValue("B",m_PendingData.Tables["Cal"].Rows[3].ItemArray.GetValue(1+i));
						Key.SetValue("C",m_PendingData.Tables["Cal"].Rows[4].ItemArray.GetValue(1+i));
						Key.Close();
					}
					Key = parentkey.CreateSubKey("Source");
					Key.SetValue("Source0",m_PendingData.Tables["Cal"].Rows[0].ItemArray.GetValue(0));
					Key.SetValue("Source1",m_PendingData.Tables["Cal"].Rows[0].ItemArray.GetValue(1));
					Key.SetValue("Source2",m_PendingData.Tables["Cal"].Rows[0].ItemArray.GetValue(3));
					Key.SetValue("Source3",m_PendingData.Tables["Cal"].Rows[0].ItemArray.GetValue(2));
					// SourceData0 to SourceData9 come from columns 4 to 13 of row 0, so that row
					// needs at least 14 cells.
					for(int i=0;i<10;i++)
						Key.SetValue("SourceData"+i,m_PendingData.Tables["Cal"].Rows[0].ItemArray.GetValue(i+4));

					Key.Close();

					// Closed here on success. The inner catch closes it on the failure path.
					parentkey.Close();
				}
				catch
				{
					MessageBox.Show("Import error.");
					// parentkey is only assigned once CreateSubKey succeeds; if that call throws,
					// parentkey keeps whatever value an earlier import left.
					parentkey.Close();
					return;
				}
			}
			catch
			{
				// Catches failures from building the adapter or from Fill, such as an unreadable
				// file. No registry key has been opened at that point.
				MessageBox.Show("Import error.");
				return;
			}
			// Reached only when both try blocks finish without an exception.
			MessageBox.Show("Import completed");
			

		}

		/// <summary>
		/// frmExportData runs modally. Any result other than Cancel is reported as a completed
		/// export, and the dialog is closed on both branches.
		/// </summary>
		private void btnExport_Click(object sender, System.EventArgs e)
		{
			frmExportData dialog = new frmExportData();
			
			dialog.ShowDialog();

			if (dialog.DialogResult ==DialogResult.Cancel)
				dialog.Close();
				
			else
			{
				MessageBox.Show("Export completed.");
				dialog.Close();
				
			}

			
		}

		/// <summary>
		/// Runs once when the form loads, after InitializeComponent has built txtSerialNum.
		/// </summary>
		private void frmInfo_Load(object sender, System.EventArgs e)
		{
			// An empty stored serial number leaves the field blank for manual entry.
			if (SystemSettings.SerialNumber !="")
				txtSerialNum.Text=SystemSettings.SerialNumber;
		}
	}
}
