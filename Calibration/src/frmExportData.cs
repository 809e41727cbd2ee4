/*
 * Offers a file path on the storage card named after the device serial number, which the user can
 * change through SaveAsDlg. The whole CSV text is built in memory from the registry and then
 * written in one go. OK stays open with a message when the name is empty or writing throws.
 * DialogResult.OK is set only after Export returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OpenNETCF.Win32;
using ObteLix.GuiServices;
using ObteLix.Util;

namespace Calibration
{
	/// <summary>
	/// Exports the calibration kept in the registry (ObteLix\Calibration) to a CSV file in the
	/// layout frmCalibration.saveToFile writes, which frmInfo's Import reads back. OK writes the
	/// file, Cancel leaves without writing.
	/// </summary>
	public class frmExportData : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmExportData()
		{
			InitializeComponent();
			txtFile.Text = @"\Storage Card\" + SystemSettings.SerialNumber + ".csv";
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Size = new System.Drawing.Size(296, 16);
			this.label1.Text = "Export calibration data to:";
			// 
			// txtFile
			// 
			this.txtFile.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtFile.Location = new System.Drawing.Point(8, 40);
			this.txtFile.Size = new System.Drawing.Size(232, 21);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnBrowse.Location = new System.Drawing.Point(248, 40);
			this.btnBrowse.Size = new System.Drawing.Size(56, 20);
			this.btnBrowse.Text = "Browse";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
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
			this.btnCancel.DialogResult = DialogResult.Cancel;
			// 
			// frmExportData
			// 
			this.ClientSize = new System.Drawing.Size(314, 191);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Text = "Export Calibration Data";
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			SaveAsDlg dlg = new SaveAsDlg();
			// Only the file name is handed to the dialog, and its FullPath then replaces the whole
			// box.
			dlg.FileName = Path.GetFileName(txtFile.Text);
			if (dlg.ShowDialog() == DialogResult.OK)
				txtFile.Text = dlg.FullPath;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (txtFile.Text == "")
			{
				MessageBox.Show("Please enter a file name.", "Enter File Name");
				return;
			}
			try
			{
				Export(txtFile.Text);
			}
			catch (Exception ex)
			{
				frmCalibration.HappyNoise(false);
				MessageBox.Show(ex.Message + ": Cannot write file.\r\nPlease fix file problem then try again.", "File Access Error");
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Writes the source details, the a, b and c rows and one row per setting, 15 columns each.
		/// </summary>
		public static void Export(string fileName)
		{
			// Thirteen commas make each label row 15 columns: "Calibration Table," or "Model,7600"
			// already hold one comma, and these 13 bring it to 14 separators.
			string pad = ",,,,,,,,,,,,,\r\n";
			string[] settings = { "CalDate", "Calibrator", "Temperature", "Pressure", "Model", "Serial Number" };
			string[] coefficients = { "A", "B", "C" };
			// CreateSubKey opens the key or creates it empty, in which case every read below falls
			// back to its default.
			RegistryKey parentkey = Registry.LocalMachine.CreateSubKey(@"ObteLix\Calibration");
			RegistryKey key = parentkey.CreateSubKey("Source");
			// Source2 holds the half-life and Source3 the date (saveCoefficients); the file has the
			// date first.
			string writedata = Value(key, "Source0", "") + "," + Value(key, "Source1", "") + "," +
				Value(key, "Source3", "") + "," + Value(key, "Source2", "") + ",";
			// The four source details and these ten readings each end in a comma, which gives 14
			// separators and an empty 15th column.
			for (int i = 0; i < 10; i++)
				writedata += Value(key, "SourceData" + i, "") + ",";
			key.Close();
			writedata += "\r\nCalibration Table," + pad;
			for (int j = 0; j < 3; j++)
			{
				writedata += coefficients[j].ToLower() + ",";
				for (int i = 0; i < 10; i++)
				{
					key = parentkey.CreateSubKey("Chamber" + i);
					// A missing coefficient defaults to 1 for b and to 0 for a and c.
					writedata += Value(key, coefficients[j], (j == 1) ? 1 : 0) + ",";
					key.Close();
				}
				// The label and ten values give 11 commas, and these 3 make 15 columns.
				writedata += ",,,\r\n";
			}
			for (int i = 0; i < settings.Length; i++)
				writedata += settings[i] + "," + Value(parentkey, settings[i], (i == 4) ? "7600" : "") + pad;
			parentkey.Close();

			// FileMode.Create overwrites an existing file of the same name.
			StreamWriter sw = new StreamWriter(new FileStream(fileName, FileMode.Create));
			sw.Write(writedata);
			sw.Close();
		}

		private static string Value(RegistryKey key, string name, object defaultValue)
		{
			// GetValue returns defaultValue when the name is absent, and Convert.ToString turns
			// numeric defaults such as 1 into text.
			return Convert.ToString(key.GetValue(name, defaultValue));
		}
	}
}
