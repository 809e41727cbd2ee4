using System;
using System.Windows.Forms;
using ObteLix.GuiServices;
using ObteLix.ServiceLayer;

namespace ObteLix
{
	/// <summary>
	/// Shows the setup of the coming run, read from the measurement's exposure definition, for
	/// confirmation: OK goes on to the measurement, Cancel aborts it.
	/// </summary>
	public class MeasureConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.ColumnHeader columnSetting;
		private System.Windows.Forms.ColumnHeader columnValue;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Numbers are formatted in the current culture. Temperature and pressure are shown with
		/// one decimal, so 21.46 shows as "21.5 °C".
		/// </summary>
		public MeasureConfig(Measurement measure)
		{
			InitializeComponent();
			Title.BackColor = System.Drawing.SystemColors.ActiveCaption;

			ExposureDefsRow expDef = measure.ExpDef;
			AddSetting("Definition", expDef.Name);
			AddSetting("Start Trigger", expDef.StartTrig.ToString());
			AddSetting("Stop Trigger", expDef.StopTrig.ToString());
			AddSetting("Dose Threshold", expDef.DoseThreshold.ToString() + " cGy");
			AddSetting("Time Limit", expDef.TimeLimit.ToString() + " seconds");
			AddSetting("Chambers", expDef.ChambersUsed.ToString());
			AddSetting("Temperature", measure.Temperature.ToString("F1") + " °C");
			AddSetting("Pressure", measure.Pressure.ToString("F1") + " mmHg");
		}

		/// <summary>
		/// The name goes in the Setting column and the value in the Value column as a sub item.
		/// </summary>
		private void AddSetting(string name, string value)
		{
			ListViewItem item = new ListViewItem(name);
			item.SubItems.Add(value);
			lv.Items.Add(item);
		}

		/// <summary>
		/// OK and Cancel close the form through their DialogResult properties, and Enter and Esc
		/// press them through AcceptButton and CancelButton, so no click handlers exist.
		/// </summary>
		private void InitializeComponent()
		{
			this.Title = new System.Windows.Forms.Label();
			this.lv = new System.Windows.Forms.ListView();
			this.columnSetting = new System.Windows.Forms.ColumnHeader();
			this.columnValue = new System.Windows.Forms.ColumnHeader();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// Title
			// 
			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Measurement Setup";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lv
			// 
			this.lv.Columns.Add(this.columnSetting);
			this.lv.Columns.Add(this.columnValue);
			this.lv.FullRowSelect = true;
			this.lv.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lv.Location = new System.Drawing.Point(5, 20);
			this.lv.Size = new System.Drawing.Size(310, 158);
			this.lv.View = System.Windows.Forms.View.Details;
			// 
			// columnSetting
			// 
			this.columnSetting.Text = "Setting";
			this.columnSetting.Width = 110;
			// 
			// columnValue
			// 
			this.columnValue.Text = "Value";
			this.columnValue.Width = 180;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnOK.Location = new System.Drawing.Point(160, 184);
			this.btnOK.Size = new System.Drawing.Size(72, 21);
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnCancel.Location = new System.Drawing.Point(240, 184);
			this.btnCancel.Size = new System.Drawing.Size(72, 21);
			this.btnCancel.Text = "Cancel";
			// 
			// MeasureConfig
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 212);
			this.ControlBox = false;
			this.Controls.Add(this.Title);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = false;
			this.Text = "Measurement Setup";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		}
	}
}
