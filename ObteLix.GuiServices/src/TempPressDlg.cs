/*
 * Gathers room temperature and air pressure in two validating text boxes that share one number
 * pad. OK checks both ranges and closes the dialog only when both pass; the Temperature and
 * Pressure properties parse the text afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.GuiServices.Forms;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// Asks for the room temperature (°C, 10 to 40) and air pressure (mmHg, 225 to 825) when the unit
	/// does not read them itself. OK accepts only values in range.
	/// </summary>
	public class TempPressDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private TextBoxValidation txtTemperature;
		private TextBoxValidation txtPressure;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private NumericEntryForm NumericEntry;

		public TempPressDlg()
		{
			InitializeComponent();
			NumericEntry = new NumericEntryForm();
			NumericEntry.AddControl(txtTemperature);
			NumericEntry.AddControl(txtPressure);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtTemperature = new TextBoxValidation();
			this.txtPressure = new TextBoxValidation();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.Text = "Temperature (°C):";
			// 
			// txtTemperature
			// 
			this.txtTemperature.Location = new System.Drawing.Point(136, 8);
			this.txtTemperature.Size = new System.Drawing.Size(96, 21);
			this.txtTemperature.Text = "22.0";
			this.txtTemperature.Validate += new TextBoxValidation.OnValidateEventHandler(this.Validate_Temperature);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Size = new System.Drawing.Size(120, 16);
			this.label2.Text = "Pressure (mmHg):";
			// 
			// txtPressure
			// 
			this.txtPressure.Location = new System.Drawing.Point(136, 36);
			this.txtPressure.Size = new System.Drawing.Size(96, 21);
			this.txtPressure.Text = "760.0";
			this.txtPressure.Validate += new TextBoxValidation.OnValidateEventHandler(this.Validate_Pressure);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(96, 68);
			this.btnOK.Size = new System.Drawing.Size(64, 21);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(168, 68);
			this.btnCancel.Size = new System.Drawing.Size(64, 21);
			this.btnCancel.Text = "Cancel";
			// 
			// TempPressDlg
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ClientSize = new System.Drawing.Size(240, 96);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtTemperature);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtPressure);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Temperature and Pressure";
		}

		public double Temperature
		{
			get { return Convert.ToDouble(txtTemperature.Text); }
		}

		public double Pressure
		{
			get { return Convert.ToDouble(txtPressure.Text); }
		}

		/// <summary>
		/// Leaves e unchanged when the text parses and lies within min to max inclusive, so the
		/// result is then whatever e held on arrival; for example, pressure 825 passes and 826
		/// gives "The pressure must be between 225 and 825."
		/// </summary>
		private static void ValidateRange(string text, string name, double min, double max, ValidEventArgs e)
		{
			double value;
			if (!Double.TryParse(text, out value))
			{
				e.Valid = false;
				e.Message = "Please enter a " + name + ".";
			}
			else if (value < min || value > max)
			{
				e.Valid = false;
				e.Message = "The " + name + " must be between " + min.ToString() + " and " + max.ToString() + ".";
			}
		}

		private void Validate_Temperature(object sender, ValidEventArgs e)
		{
			ValidateRange(txtTemperature.Text, "temperature", 10, 40, e);
		}

		private void Validate_Pressure(object sender, ValidEventArgs e)
		{
			ValidateRange(txtPressure.Text, "pressure", 225, 825, e);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The first failing box stops the check, so only one message shows, and the dialog
			// stays open because DialogResult is not set.
			foreach (TextBoxValidation box in new TextBoxValidation[] { txtTemperature, txtPressure })
			{
				ValidEventArgs ve = box.IsValid();
				if (!ve.Valid)
				{
					MessageBox.Show(ve.Message);
					return;
				}
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
