/*
 * Collects the settings for one quick measurement on three tabs, restores them from the registry
 * on load and writes them back on close. The constructor creates the Measurement and binds the
 * scale factor combo to the table. Load then fills the controls from saved values or from the
 * sensor. Load, each tab switch and the Measure button copy the controls into the ExpDef and
 * Exposure rows of that Measurement through GetCalculationSettings and GetMeasurementSettings. The
 * General tab summary is drawn from those rows. Closing saves the controls and releases the
 * Measurement, so measure must be created before Load and used only until Closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using System.Net.Sockets;
using ObteLix.ServiceLayer;
using ObteLix.Util;
using ObteLix.GuiServices;
using ObteLix.GuiServices.Forms;
using System.Diagnostics;
using System.Net.NetworkInformation;
using OpenNETCF.Win32;

namespace ObteLix
{
	/// <summary>
	/// Summary description for QuickMeasure.
	/// </summary>
	public class QuickMeasure : System.Windows.Forms.Form
	{
		#region initialization
		/// <summary>
		/// Builds the controls, creates the Measurement that later handlers read and write, and
		/// binds the scale factor combo. Load depends on both measure and the table being set here
		/// first.
		/// </summary>
		public QuickMeasure()
		{
			// The wait cursor covers loading the scale factor table.
			Cursor.Current = Cursors.WaitCursor;
			
			InitializeComponent();

			// Created before Load runs, because Load binds the scale factor combo to
			// measure.ExpDef and every later handler works on measure's rows.
			measure = new Measurement();
			// Each text box listed here is registered with the numeric entry form.
			NumericEntry = new NumericEntryForm();
			NumericEntry.AddControl(this.txtRange);
			NumericEntry.AddControl(this.txtPressure);
			NumericEntry.AddControl(this.txtStopTime);
			NumericEntry.AddControl(this.txtTemperature);
			NumericEntry.AddControl(this.txtThreshold);
 
			// The table is kept in a field because the selected ID is looked up in it later, and
			// because its CurrencyManager is refreshed on load.
			theScaleFactorsTable = ScaleFactors.GetAll();
			// DisplayMember shows each row's Name, while ValueMember makes SelectedValue the row's
			// ID, which GetCalculationSettings unboxes as a Guid.
			cboScaleFactor.DataSource = theScaleFactorsTable;
			cboScaleFactor.DisplayMember = "Name";
			cboScaleFactor.ValueMember = "ID";
			Title.BackColor = SystemColors.ActiveCaption;

			Cursor.Current = Cursors.Default;
		}
		#endregion

		#region deallocation
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Closing may already have released measure and set it to null, so the null check
			// keeps the release to a single call.
			if( disposing )
			{
				if(measure!=null)
				{
					measure.Dispose();
					measure = null;
				}
			}
			// The base class disposes the child controls whether or not measure was released here.
			base.Dispose( disposing );
		}
		#endregion
		#region controls

		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblStart;
		private System.Windows.Forms.Label lblStop;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cboScaleFactor;
		private System.Windows.Forms.Label lblStartTrigger;
		private System.Windows.Forms.Label lblStopTrigger;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ComboBox cboCalcMethod;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.ComboBox cboFieldsize;
		private System.Windows.Forms.CheckBox chkUseADCF;
		private System.Windows.Forms.Button btnMeasure;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label lblScaleFactor;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		/// <summary>
		/// Stop trigger choice used whenever neither Manual nor Dose Threshold is checked, both
		/// when loading and when saving.
		/// </summary>
		private System.Windows.Forms.RadioButton radioStopTime;
		private System.Windows.Forms.RadioButton radioStopThreshold;
		private System.Windows.Forms.RadioButton radioStopManual;
		private OpenNETCF.Windows.Forms.GroupBox groupBoxStop;
		private OpenNETCF.Windows.Forms.GroupBox groupBoxStart;
		private System.Windows.Forms.RadioButton radioStartThreshold;
		private System.Windows.Forms.RadioButton radioStartManual;
		private System.Windows.Forms.Label lblPressure;
		private System.Windows.Forms.Label lblTemperature;
		/// <summary>
		/// Receives the five numeric text boxes through AddControl in the constructor.
		/// </summary>
		private ObteLix.GuiServices.NumericEntryForm NumericEntry;
		private System.Windows.Forms.Button btnZero;
		/// <summary>
		/// Its Validate event is handled by Validate_Range, which limits the sample time to
		/// 0.25–163 seconds.
		/// </summary>
		private ObteLix.GuiServices.Forms.TextBoxValidation txtRange;
		private ObteLix.GuiServices.Forms.TextBoxValidation txtStopTime;
		private ObteLix.GuiServices.Forms.TextBoxValidation txtPressure;
		private ObteLix.GuiServices.Forms.TextBoxValidation txtTemperature;
		private ObteLix.GuiServices.Forms.TextBoxValidation txtThreshold;
		private System.Windows.Forms.Label Title;
		#endregion

		#region member variables

		/// <summary>
		/// Data source of cboScaleFactor, also used in GetCalculationSettings to find the selected
		/// row by its ID.
		/// </summary>
		private ObteLix.ServiceLayer.ScaleFactorsDataTable theScaleFactorsTable = null;
		/// <summary>
		/// Holds the ExpDef and Exposure rows that the form fills, and is shown modally by Measure.
		/// </summary>
		ObteLix.GuiServices.Measurement measure = null;
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(QuickMeasure));
			this.btnDone = new System.Windows.Forms.Button();
			this.btnMeasure = new System.Windows.Forms.Button();
			this.Title = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.txtRange = new ObteLix.GuiServices.Forms.TextBoxValidation();
			this.lblScaleFactor = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.lblPressure = new System.Windows.Forms.Label();
			this.lblTemperature = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.cboFieldsize = new System.Windows.Forms.ComboBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lblStopTrigger = new System.Windows.Forms.Label();
			this.lblStartTrigger = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cboCalcMethod = new System.Windows.Forms.ComboBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.txtStopTime = new ObteLix.GuiServices.Forms.TextBoxValidation();
			this.txtThreshold = new ObteLix.GuiServices.Forms.TextBoxValidation();
			this.groupBoxStart = new OpenNETCF.Windows.Forms.GroupBox();
			this.radioStartThreshold = new System.Windows.Forms.RadioButton();
			this.radioStartManual = new System.Windows.Forms.RadioButton();
			this.groupBoxStop = new OpenNETCF.Windows.Forms.GroupBox();
			this.radioStopTime = new System.Windows.Forms.RadioButton();
			this.radioStopThreshold = new System.Windows.Forms.RadioButton();
			this.radioStopManual = new System.Windows.Forms.RadioButton();
			this.label21 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.lblStop = new System.Windows.Forms.Label();
			this.lblStart = new System.Windows.Forms.Label();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.txtPressure = new ObteLix.GuiServices.Forms.TextBoxValidation();
			this.txtTemperature = new ObteLix.GuiServices.Forms.TextBoxValidation();
			this.chkUseADCF = new System.Windows.Forms.CheckBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.cboScaleFactor = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.btnZero = new System.Windows.Forms.Button();
			// 
			// btnDone
			// 
			this.btnDone.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnDone.Location = new System.Drawing.Point(248, 184);
			this.btnDone.Size = new System.Drawing.Size(64, 24);
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// btnMeasure
			// 
			this.btnMeasure.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnMeasure.Location = new System.Drawing.Point(8, 184);
			this.btnMeasure.Size = new System.Drawing.Size(144, 24);
			this.btnMeasure.Text = "Measure";
			this.btnMeasure.Click += new System.EventHandler(this.btnMeasure_Click);
			// 
			// Title
			// 
			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Quick Measure";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Location = new System.Drawing.Point(5, 17);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(311, 163);
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.TabControl_Clicked);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.txtRange);
			this.tabPage1.Controls.Add(this.lblScaleFactor);
			this.tabPage1.Controls.Add(this.label19);
			this.tabPage1.Controls.Add(this.label5);
			this.tabPage1.Controls.Add(this.label16);
			this.tabPage1.Controls.Add(this.lblPressure);
			this.tabPage1.Controls.Add(this.lblTemperature);
			this.tabPage1.Controls.Add(this.label15);
			this.tabPage1.Controls.Add(this.cboFieldsize);
			this.tabPage1.Controls.Add(this.label10);
			this.tabPage1.Controls.Add(this.label9);
			this.tabPage1.Controls.Add(this.label8);
			this.tabPage1.Controls.Add(this.label7);
			this.tabPage1.Controls.Add(this.lblStopTrigger);
			this.tabPage1.Controls.Add(this.lblStartTrigger);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.cboCalcMethod);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Size = new System.Drawing.Size(303, 137);
			this.tabPage1.Text = "General";
			// 
			// txtRange
			// 
			this.txtRange.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtRange.Location = new System.Drawing.Point(24, 24);
			this.txtRange.Size = new System.Drawing.Size(48, 21);
			this.txtRange.Text = "txtRange";
			this.txtRange.Validate += new ObteLix.GuiServices.Forms.TextBoxValidation.OnValidateEventHandler(this.Validate_Range);
			// 
			// lblScaleFactor
			// 
			this.lblScaleFactor.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblScaleFactor.Location = new System.Drawing.Point(208, 112);
			this.lblScaleFactor.Size = new System.Drawing.Size(88, 16);
			this.lblScaleFactor.Text = "6X Photons";
			// 
			// label19
			// 
			this.label19.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label19.Location = new System.Drawing.Point(208, 96);
			this.label19.Size = new System.Drawing.Size(80, 16);
			this.label19.Text = "Scale Factor:";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(8, 80);
			this.label5.Size = new System.Drawing.Size(72, 16);
			this.label5.Text = "Pressure:";
			// 
			// label16
			// 
			this.label16.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label16.Location = new System.Drawing.Point(8, 64);
			this.label16.Size = new System.Drawing.Size(72, 16);
			this.label16.Text = "Temperature:";
			// 
			// lblPressure
			// 
			this.lblPressure.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblPressure.Location = new System.Drawing.Point(88, 80);
			this.lblPressure.Size = new System.Drawing.Size(64, 16);
			this.lblPressure.Text = "750 mmHg";
			// 
			// lblTemperature
			// 
			this.lblTemperature.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblTemperature.Location = new System.Drawing.Point(88, 64);
			this.lblTemperature.Size = new System.Drawing.Size(64, 16);
			this.lblTemperature.Text = "71.2 °C";
			// 
			// label15
			// 
			this.label15.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label15.Location = new System.Drawing.Point(200, 48);
			this.label15.Size = new System.Drawing.Size(88, 16);
			this.label15.Text = "Chambers";
			// 
			// cboFieldsize
			// 
			this.cboFieldsize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.cboFieldsize.Items.Add("Inner");
			this.cboFieldsize.Items.Add("Outer");
			this.cboFieldsize.Items.Add("All");
			this.cboFieldsize.Location = new System.Drawing.Point(200, 64);
			this.cboFieldsize.Size = new System.Drawing.Size(88, 21);
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label10.Location = new System.Drawing.Point(75, 27);
			this.label10.Size = new System.Drawing.Size(48, 16);
			this.label10.Text = "seconds";
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label9.Location = new System.Drawing.Point(32, 6);
			this.label9.Size = new System.Drawing.Size(98, 16);
			this.label9.Text = "Sample Range";
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label8.Location = new System.Drawing.Point(8, 112);
			this.label8.Size = new System.Drawing.Size(72, 16);
			this.label8.Text = "Stop Trigger:";
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label7.Location = new System.Drawing.Point(8, 96);
			this.label7.Size = new System.Drawing.Size(80, 16);
			this.label7.Text = "Start Trigger:";
			// 
			// lblStopTrigger
			// 
			this.lblStopTrigger.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblStopTrigger.Location = new System.Drawing.Point(87, 112);
			this.lblStopTrigger.Size = new System.Drawing.Size(113, 16);
			this.lblStopTrigger.Text = "Manual";
			// 
			// lblStartTrigger
			// 
			this.lblStartTrigger.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblStartTrigger.Location = new System.Drawing.Point(87, 96);
			this.lblStartTrigger.Size = new System.Drawing.Size(113, 16);
			this.lblStartTrigger.Text = "Manual";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(200, 8);
			this.label2.Size = new System.Drawing.Size(88, 16);
			this.label2.Text = "Calculation Type";
			// 
			// cboCalcMethod
			// 
			this.cboCalcMethod.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.cboCalcMethod.Items.Add("IEC");
			this.cboCalcMethod.Items.Add("Varian");
			this.cboCalcMethod.Items.Add("Siemens");
			this.cboCalcMethod.Location = new System.Drawing.Point(200, 23);
			this.cboCalcMethod.Size = new System.Drawing.Size(88, 21);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.txtStopTime);
			this.tabPage2.Controls.Add(this.txtThreshold);
			this.tabPage2.Controls.Add(this.groupBoxStart);
			this.tabPage2.Controls.Add(this.groupBoxStop);
			this.tabPage2.Controls.Add(this.label21);
			this.tabPage2.Controls.Add(this.label20);
			this.tabPage2.Controls.Add(this.lblStop);
			this.tabPage2.Controls.Add(this.lblStart);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Size = new System.Drawing.Size(303, 137);
			this.tabPage2.Text = "Triggers";
			// 
			// txtStopTime
			// 
			this.txtStopTime.Location = new System.Drawing.Point(160, 96);
			this.txtStopTime.Size = new System.Drawing.Size(48, 20);
			this.txtStopTime.Text = "txtTimerLimit";
			this.txtStopTime.Validate += new ObteLix.GuiServices.Forms.TextBoxValidation.OnValidateEventHandler(this.Validate_TimeLimit);
			// 
			// txtThreshold
			// 
			this.txtThreshold.Location = new System.Drawing.Point(160, 32);
			this.txtThreshold.Size = new System.Drawing.Size(48, 20);
			this.txtThreshold.Text = "txtThreshold";
			this.txtThreshold.Validate += new ObteLix.GuiServices.Forms.TextBoxValidation.OnValidateEventHandler(this.Validate_Threshold);
			// 
			// groupBoxStart
			// 
			this.groupBoxStart.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.groupBoxStart.Controls.Add(this.radioStartThreshold);
			this.groupBoxStart.Controls.Add(this.radioStartManual);
			this.groupBoxStart.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.groupBoxStart.Size = new System.Drawing.Size(144, 56);
			this.groupBoxStart.Text = "Start Trigger";
			// 
			// radioStartThreshold
			// 
			this.radioStartThreshold.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.radioStartThreshold.Location = new System.Drawing.Point(16, 32);
			this.radioStartThreshold.Size = new System.Drawing.Size(104, 16);
			this.radioStartThreshold.Text = "Dose Threshold";
			// 
			// radioStartManual
			// 
			this.radioStartManual.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.radioStartManual.Location = new System.Drawing.Point(16, 16);
			this.radioStartManual.Size = new System.Drawing.Size(104, 16);
			this.radioStartManual.Text = "Manual";
			// 
			// groupBoxStop
			// 
			this.groupBoxStop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.groupBoxStop.Controls.Add(this.radioStopTime);
			this.groupBoxStop.Controls.Add(this.radioStopThreshold);
			this.groupBoxStop.Controls.Add(this.radioStopManual);
			this.groupBoxStop.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.groupBoxStop.Location = new System.Drawing.Point(0, 56);
			this.groupBoxStop.Size = new System.Drawing.Size(144, 72);
			this.groupBoxStop.Text = "Stop Trigger";
			// 
			// radioStopTime
			// 
			this.radioStopTime.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.radioStopTime.Location = new System.Drawing.Point(16, 48);
			this.radioStopTime.Size = new System.Drawing.Size(120, 16);
			this.radioStopTime.Text = "Time Limit";
			// 
			// radioStopThreshold
			// 
			this.radioStopThreshold.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.radioStopThreshold.Location = new System.Drawing.Point(16, 32);
			this.radioStopThreshold.Size = new System.Drawing.Size(104, 16);
			this.radioStopThreshold.Text = "Dose Threshold";
			// 
			// radioStopManual
			// 
			this.radioStopManual.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.radioStopManual.Location = new System.Drawing.Point(16, 16);
			this.radioStopManual.Size = new System.Drawing.Size(104, 16);
			this.radioStopManual.Text = "Manual";
			// 
			// label21
			// 
			this.label21.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label21.Location = new System.Drawing.Point(160, 80);
			this.label21.Size = new System.Drawing.Size(96, 16);
			this.label21.Text = "Time Limit";
			// 
			// label20
			// 
			this.label20.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label20.Location = new System.Drawing.Point(160, 16);
			this.label20.Size = new System.Drawing.Size(96, 16);
			this.label20.Text = "Dose Threshold";
			// 
			// lblStop
			// 
			this.lblStop.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblStop.Location = new System.Drawing.Point(220, 99);
			this.lblStop.Size = new System.Drawing.Size(48, 16);
			this.lblStop.Text = "seconds";
			// 
			// lblStart
			// 
			this.lblStart.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblStart.Location = new System.Drawing.Point(221, 34);
			this.lblStart.Size = new System.Drawing.Size(67, 16);
			this.lblStart.Text = "cGy/sample";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.txtPressure);
			this.tabPage3.Controls.Add(this.txtTemperature);
			this.tabPage3.Controls.Add(this.chkUseADCF);
			this.tabPage3.Controls.Add(this.label14);
			this.tabPage3.Controls.Add(this.label13);
			this.tabPage3.Controls.Add(this.label12);
			this.tabPage3.Controls.Add(this.label11);
			this.tabPage3.Controls.Add(this.cboScaleFactor);
			this.tabPage3.Controls.Add(this.label4);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Size = new System.Drawing.Size(303, 137);
			this.tabPage3.Text = "Calibration";
			// 
			// txtPressure
			// 
			this.txtPressure.Location = new System.Drawing.Point(120, 56);
			this.txtPressure.Size = new System.Drawing.Size(40, 20);
			this.txtPressure.Text = "txtPressure";
			this.txtPressure.Validate += new ObteLix.GuiServices.Forms.TextBoxValidation.OnValidateEventHandler(this.Validate_Pressure);
			// 
			// txtTemperature
			// 
			this.txtTemperature.Location = new System.Drawing.Point(120, 32);
			this.txtTemperature.Size = new System.Drawing.Size(40, 20);
			this.txtTemperature.Text = "txtTemperature";
			this.txtTemperature.Validate += new ObteLix.GuiServices.Forms.TextBoxValidation.OnValidateEventHandler(this.Validate_Temperature);
			// 
			// chkUseADCF
			// 
			this.chkUseADCF.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkUseADCF.Location = new System.Drawing.Point(16, 8);
			this.chkUseADCF.Size = new System.Drawing.Size(160, 16);
			this.chkUseADCF.Text = "Use Air Density Correction";
			// 
			// label14
			// 
			this.label14.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label14.Location = new System.Drawing.Point(48, 60);
			this.label14.Size = new System.Drawing.Size(70, 16);
			this.label14.Text = "Pressure:";
			this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label13
			// 
			this.label13.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label13.Location = new System.Drawing.Point(40, 36);
			this.label13.Size = new System.Drawing.Size(80, 16);
			this.label13.Text = "Temperature:";
			this.label13.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label12
			// 
			this.label12.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label12.Location = new System.Drawing.Point(162, 36);
			this.label12.Size = new System.Drawing.Size(40, 16);
			this.label12.Text = "°C";
			// 
			// label11
			// 
			this.label11.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label11.Location = new System.Drawing.Point(162, 60);
			this.label11.Size = new System.Drawing.Size(40, 16);
			this.label11.Text = "mmHg";
			// 
			// cboScaleFactor
			// 
			this.cboScaleFactor.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.cboScaleFactor.Location = new System.Drawing.Point(112, 96);
			this.cboScaleFactor.Size = new System.Drawing.Size(120, 21);
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(16, 99);
			this.label4.Size = new System.Drawing.Size(88, 16);
			this.label4.Text = "Scale Factors:";
			// 
			// btnZero
			// 
			this.btnZero.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnZero.Location = new System.Drawing.Point(176, 184);
			this.btnZero.Size = new System.Drawing.Size(56, 24);
			this.btnZero.Text = "Zero";
			this.btnZero.Click += new System.EventHandler(this.btnZero_Click);
			// 
			// QuickMeasure
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 212);
			this.ControlBox = false;
			this.Controls.Add(this.btnZero);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.Title);
			this.Controls.Add(this.btnMeasure);
			this.Controls.Add(this.btnDone);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.QuickMeasure_Closing);
			this.Load += new System.EventHandler(this.QuickMeasure_Load);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			// A failure to clear the debug listeners is ignored so that startup continues.
			try
			{
				Debug.Listeners.Clear();
			}
			catch
			{
			}
			// The form is constructed outside the try below, so an exception from the constructor,
			// such as one from loading the scale factor table, is not shown in the message box.
			QuickMeasure form = new QuickMeasure();

			// Any exception that escapes the message loop is shown to the user instead of ending
			// the process silently.
			try
			{
				Application.Run(form);
			}
			catch(Exception e)
			{
				// The full exception text, including the stack trace, is shown after the message
				// loop has ended.
				MessageBox.Show("Attention: " + e.ToString());
			}

			// The form is disposed explicitly once the message loop returns.
			form.Dispose(true);

		}

		#region event management

		/// <summary>
		/// Controls are filled in a fixed order: saved values, then sensor or saved climate,
		/// triggers, the scale factor binding, and finally the summary labels.
		/// </summary>
		private void QuickMeasure_Load(object sender, System.EventArgs e)
		{
			// Defaults live under HKLM\Software\ObteLix\QuickMeasure\Defaults. CreateSubKey opens
			// the key if it exists and creates it otherwise.
			RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\ObteLix\QuickMeasure");
			key = key.CreateSubKey("Defaults");
			// Each GetValue default supplies the first-run value when the key holds no entry. Here
			// the default sample range is "1.0" seconds.
			txtRange.Text = key.GetValue("SampleTime", "1.0").ToString();
			// The saved index is applied directly to the combo. The default 0 selects "IEC", the
			// first item.
			cboCalcMethod.SelectedIndex = Convert.ToInt32(key.GetValue("CalculationMethod",0));			
			// The default 2 selects "All", the third chamber item.
			cboFieldsize.SelectedIndex = Convert.ToInt32(key.GetValue("Fieldsize",2));
            // UseADCF is saved as 1 or 0. Convert.ToBoolean turns any nonzero number into true,
            // and true is used when no value is saved.
            chkUseADCF.Checked = Convert.ToBoolean(key.GetValue("UseADCF",true));
			// Readings from the sensor take priority. If the driver throws, the last values the
			// user saved are used, or 22.0 °C and 760.0 mmHg on first run.
			try
			{
				// A new driver is created on each load. "F1" keeps one decimal place, so a reading
				// of 21.26 becomes "21.3".
				TAPDriver TAP = new TAPDriver();
				this.txtTemperature.Text = TAP.Temperature.ToString("F1");
				this.txtPressure.Text = TAP.Pressure.ToString("F1");
			}
			catch
			{
				// Stored as text by Closing, so the saved strings are returned as they were typed.
				this.txtTemperature.Text = key.GetValue("Temperature", "22.0").ToString();
				this.txtPressure.Text = key.GetValue("Pressure", "760.0").ToString();
			}

			// This cast needs a string value. Closing always writes one.
			String StartTrig = (string)key.GetValue("StartTrigger", "Manual");
			// The comparison is exact and case-sensitive. Only "Manual" selects manual start, and
			// any other text selects the dose threshold.
			if (StartTrig == "Manual")
				radioStartManual.Checked = true;
			else
				radioStartThreshold.Checked = true;

			// ToString accepts any stored value type, unlike the cast used for the start trigger.
			String StopTrig = key.GetValue("StopTrigger", "Manual").ToString();
			// Closing saves "Timed", so any value other than "Manual" or "Threshold" selects the
			// time limit.
			if (StopTrig == "Manual")
				radioStopManual.Checked = true;
			else if (StopTrig == "Threshold")
				radioStopThreshold.Checked = true;
			else
				radioStopTime.Checked = true;

			// Defaults are 0.5 for the threshold and 5 seconds for the stop time.
			txtThreshold.Text = key.GetValue("DoseThreshold", "0.5").ToString();
			txtStopTime.Text = key.GetValue("StopTime", "5").ToString();
	
			// The binding is added before the saved ID is assigned, so the selection is written
			// through to ExpDef.ScaleFactorID. The refresh comes first: on Mono it clears the selection.
			cboScaleFactor.DataBindings.Add("SelectedValue", measure.ExpDef, "ScaleFactorID");
			try
			{
				// A missing or malformed saved ID throws, and the catch keeps whatever selection
				// the binding gives.
				CurrencyManager cm = (CurrencyManager)cboScaleFactor.BindingContext[theScaleFactorsTable];
				cm.Refresh();
				// The Guid constructor throws a FormatException on a malformed string, and the
				// catch below takes that case.
				cboScaleFactor.SelectedValue = new System.Guid(key.GetValue("ScaleFactorID", "00000000-0000-0000-0000-000000000001").ToString());
			}
			catch
			{
				// This shouldn't be necessary...
			}
			// The definition is named "Quick" after the settings are bound, and before the first
			// label update reads the row.
			measure.ExpDef.Name = "Quick";

			// Runs GetCalculationSettings, which unboxes the combo's SelectedValue as a Guid, so a
			// scale factor must be selected by now.
			UpdateSettingLabels();
		}

		private void btnDone_Click(object sender, System.EventArgs e)
		{
			// Raises Closing, which saves the defaults and releases measure.
			this.Close();
		}

		private void btnMeasure_Click(object sender, System.EventArgs e)
		{
			// Settings are copied before the dialog opens, and the time stamp records the click,
			// not the start of the exposure.
			GetMeasurementSettings();
			// Called after GetMeasurementSettings, and it replaces the pass/fail and machine rows
			// on every click.
			GetCalculationSettings();
			measure.Exposure.DateStamp = DateTime.Now;
			// Quick measurements carry no energy, so a fixed placeholder text is stored.
			measure.ExpDef.Energy = " NA ";
			// Modal, so the form stays blocked until the measurement dialog closes.
			measure.ShowDialog();
		}

		private void GetMeasurementSettings()
		{
			ObteLix.ServiceLayer.ExposureDefsRow edrow = this.measure.ExpDef;
			edrow.DoseThreshold = Convert.ToDouble(this.txtThreshold.Text);
			// The sample range box feeds FrameRate. For example, "1.0" is stored as 1.0.
			edrow.FrameRate = Convert.ToDouble(this.txtRange.Text);
			edrow.TimeLimit = Convert.ToDouble(this.txtStopTime.Text);
			
			// Two start choices: Threshold is used whenever Manual is not checked.
			if (radioStartManual.Checked)
				edrow.StartTrig = MeasurementTriggers.Manual;
			else
				edrow.StartTrig = MeasurementTriggers.Threshold;

			// Three stop choices, with TimeLimit as the fallback, matching the "Timed" value that
			// Closing saves.
			if (radioStopManual.Checked)
				edrow.StopTrig = MeasurementTriggers.Manual;
			else if (radioStopThreshold.Checked)
				edrow.StopTrig = MeasurementTriggers.Threshold;
			else
				edrow.StopTrig = MeasurementTriggers.TimeLimit;
		}

		/// <summary>
		/// Copies the Calibration tab and the calculation type into measure's rows, replacing the
		/// pass/fail and machine rows each time. Like GetMeasurementSettings, it throws if either
		/// climate box is not a number.
		/// </summary>
		private void GetCalculationSettings()
		{
			ObteLix.ServiceLayer.ExposuresRow erow = this.measure.Exposure;
			// Read as doubles from text. "760.0" becomes 760.0.
			erow.Pressure = Convert.ToDouble(this.txtPressure.Text);
			erow.Temperature = Convert.ToDouble(this.txtTemperature.Text);
			measure.ExpDef.ApplyADCF = this.chkUseADCF.Checked;
			
			// SelectedValue is unboxed as a Guid, so an empty selection throws here.
			measure.ExpDef.ScaleFactorsRow = theScaleFactorsTable.FindByID((System.Guid)cboScaleFactor.SelectedValue);
			// The ID is copied back from the row that was found, so ExpDef holds the same ID and
			// row.
			measure.ExpDef.ScaleFactorID = measure.ExpDef.ScaleFactorsRow.ID;

			// An empty Guid marks the exposure as having no baseline.
			measure.Exposure.BaselineID = System.Guid.Empty;
			// A new criteria row with every limit at zero is made on each call, so a quick
			// measurement has no baseline and no pass/fail limits.
			measure.Exposure.ExposureDefsRow.PassFailCriteriaRow = new ObteLix.ServiceLayer.PassFailCriteriaRow();
			measure.Exposure.ExposureDefsRow.PassFailCriteriaRow.CaxHigh = 0.0d;
			measure.Exposure.ExposureDefsRow.PassFailCriteriaRow.CaxLow = 0.0d;
			measure.Exposure.ExposureDefsRow.PassFailCriteriaRow.FlatPct = 0.0d;
			measure.Exposure.ExposureDefsRow.PassFailCriteriaRow.SymmPct = 0.0d;

			// A new machine row is made on each call and carries only the calculation method
			// chosen here.
			erow.ExposureDefsRow.MachinesRow = new ObteLix.ServiceLayer.MachinesRow();
			// The combo index is cast straight to the enum, so the item order "IEC", "Varian",
			// "Siemens" must stay in step with CalculationMethods.
			erow.ExposureDefsRow.MachinesRow.CalculationMethod = (CalculationMethods)cboCalcMethod.SelectedIndex;
			// Same rule for the chambers: the order "Inner", "Outer", "All" must match
			// ChamberCombinations. The saved default index 2 selects "All".
			erow.ExposureDefsRow.ChambersUsed = (ObteLix.ServiceLayer.ChamberCombinations)this.cboFieldsize.SelectedIndex;
		}

		/// <summary>
		/// Saves every setting under the same Defaults key that Load reads, then releases measure.
		/// </summary>
		private void QuickMeasure_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\ObteLix\QuickMeasure");
			key = key.CreateSubKey("Defaults");
			key.SetValue("SampleTime", txtRange.Text);
			// The saved index is -1 if no calculation method is selected.
			key.SetValue("CalculationMethod",cboCalcMethod.SelectedIndex);			
			key.SetValue("Fieldsize",this.cboFieldsize.SelectedIndex);
			// Stored as 1 or 0 so that Load can turn it back into a bool with Convert.ToBoolean.
			key.SetValue("UseADCF", chkUseADCF.Checked ? 1 : 0);
			key.SetValue("Temperature", txtTemperature.Text);
			key.SetValue("Pressure", txtPressure.Text);
			key.SetValue("ScaleFactors", cboScaleFactor.SelectedIndex);
			string StartTrig;
			if (radioStartManual.Checked)
				StartTrig = "Manual";
			else
				StartTrig = "Threshold";
			// Only "Manual" is checked on load, so "Threshold" works through the else branch
			// there.
			key.SetValue("StartTrigger", StartTrig);

			string StopTrig;
			if (radioStopManual.Checked)
				StopTrig = "Manual";
			else if (radioStopThreshold.Checked)
				StopTrig = "Threshold";
			else
				StopTrig = "Timed";

			// "Timed" reaches the time limit branch in Load, because it is neither "Manual" nor
			// "Threshold".
			key.SetValue("StopTrigger", StopTrig);
			key.SetValue("DoseThreshold", txtThreshold.Text);
			// Text boxes are saved as typed, so Load restores them unchanged.
			key.SetValue("StopTime", txtStopTime.Text);
			try
			{
				// SelectedValue is null when nothing is selected, and in that case no ID is saved.
				key.SetValue("ScaleFactorID", cboScaleFactor.SelectedValue.ToString());
			}
			catch
			{
			} 
			// The measurement is released here and the field is set to null, so the null check in
			// Dispose prevents a second release.
			measure.Dispose();
			measure = null;
		}

		private void Validate_Range(object sender, ObteLix.GuiServices.Forms.ValidEventArgs e)
		{
			// The message is set before any check, so every invalid result carries it. A parse
			// failure is caught and rejected too. For example, 0.2 or 200 is rejected, while 0.25
			// and 163 pass.
			e.Message = "Please enter a sample time between 0.25 and 163.";
			try
			{
				// Empty text returns early with Valid false and the message already set.
				if(this.txtRange.Text.Length == 0) 
				{
					e.Valid = false;
					return;
				}
				if (Convert.ToDouble(txtRange.Text) < 0.25)
					e.Valid = false;
				if (Convert.ToDouble(txtRange.Text) > 163)
					e.Valid = false;
			}
			catch
			{
				e.Valid = false;
			}
		}

		/// <summary>
		/// Only the empty case is checked before conversion, and the conversion is not wrapped in a
		/// try. When the value is within range, e.Valid and e.Message are left as they arrived.
		/// </summary>
		private void Validate_Temperature(object sender, ObteLix.GuiServices.Forms.ValidEventArgs e)
		{		
			if(this.txtTemperature.Text.Length == 0) 
			{
				e.Valid = false;
				e.Message = "Please enter a temperature.";
				return;
			}

			// 10 and 40 themselves pass, because the checks use strict less-than and greater-than.
			Double temp = Convert.ToDouble(this.txtTemperature.Text);
			// The accepted range is 10 to 40 °C, ends included.
			if(temp < 10) 
			{
				e.Valid = false;
				e.Message = "The temperature must be greater than 10°C.";
				return;
			}
			if(temp > 40)
			{
				e.Valid = false;
				e.Message = "The temperature must be less than 40°C.";
				return;
			}
		}


		/// <summary>
		/// Same pattern as Validate_Temperature: empty text is rejected first, then the value is
		/// checked against each bound in turn.
		/// </summary>
		private void Validate_Pressure(object sender, ObteLix.GuiServices.Forms.ValidEventArgs e)
		{		
			if(this.txtPressure.Text.Length == 0) 
			{
				e.Valid = false;
				e.Message = "Please enter a pressure.";
				return;
			}
			Double press;

			// For example, 760 passes, 200 fails the lower bound and 900 fails the upper bound.
			press = Convert.ToDouble(this.txtPressure.Text);
			// The accepted range is 225 to 825 mmHg, ends included.
			if(press < 225) 
			{
				e.Valid = false;
				e.Message = "The pressure must be greater than 225.";
				return;
			}
			if(press > 825) 
			{
				e.Valid = false;
				e.Message = "The pressure must be less than 825.";
				return;
			}			
		}

		/// <summary>
		/// Same empty-then-range pattern, with the upper bound at 3600.
		/// </summary>
		private void Validate_Threshold(object sender, ObteLix.GuiServices.Forms.ValidEventArgs e)
		{		
			if(this.txtThreshold.Text.Length == 0) 
			{
				e.Valid = false;
				e.Message = "Please enter a threshold.";
				return;
			}

			Double thresh;

			// 3600 itself passes, and 3600.5 is rejected.
			thresh = Convert.ToDouble(this.txtThreshold.Text);
			// The accepted range is 0 to 3600, so a threshold of 0 passes.
			if(thresh < 0) 
			{
				e.Valid = false;
				e.Message = "The threshold must be greater than 0.";
				return;
			}
			if(thresh > 3600) 
			{
				e.Valid = false;
				e.Message = "The threshold must be less than 3600.";
				return;
			}			
		}

		/// <summary>
		/// Checks the stop time box with the same empty-then-range pattern.
		/// </summary>
		private void Validate_TimeLimit(object sender, ObteLix.GuiServices.Forms.ValidEventArgs e)
		{		
			if(this.txtStopTime.Text.Length == 0) 
			{
				e.Valid = false;
				e.Message = "Please enter a stop time.";
				return;
			}

			Double ttime;

			// 0.1 passes and 0.05 is rejected. On the upper side, 3600 passes and 3601 is
			// rejected.
			ttime = Convert.ToDouble(this.txtStopTime.Text);
			// The accepted range is 0.1 to 3600 seconds.
			if(ttime < 0.1) 
			{
				e.Valid = false;
				e.Message = "The sample time must be greater than 0.1 seconds.";
				return;
			}
			if(ttime > 3600) 
			{
				e.Valid = false;
				e.Message = "The sample time must be shorter than 3600 seconds (1 hour)";
				return;
			}			
		}

		/// <summary>
		/// Switching tabs refreshes the summary, so edits on the Triggers and Calibration tabs show
		/// on General.
		/// </summary>
		private void TabControl_Clicked(object sender, System.EventArgs e)
		{
			// Runs on every change of the selected tab, including a switch back to General.
			UpdateSettingLabels();
		}

		/// <summary>
		/// Copies the current control values into the measurement rows first, so the summary labels
		/// on the General tab always show what Measure would use. Because of this, every text box
		/// must hold a number and a scale factor must be selected whenever this runs.
		/// </summary>
		private void UpdateSettingLabels()
		{	
			// Calculation settings are copied first, so a missing scale factor throws before any
			// label changes.
			GetCalculationSettings();
			GetMeasurementSettings();

			ObteLix.ServiceLayer.ExposureDefsRow edrow = this.measure.ExpDef;
			// Only Manual and Threshold are handled, so any other start trigger leaves the label
			// unchanged.
			switch(edrow.StartTrig)
			{
				case MeasurementTriggers.Manual:
					lblStartTrigger.Text = "Manual";
					break;
				case MeasurementTriggers.Threshold:
					// The start and stop labels both show the one DoseThreshold value, so the two
					// threshold triggers share a single level.
					lblStartTrigger.Text = "Start at " + edrow.DoseThreshold.ToString() + "cGy";
					break;
			}

			switch(edrow.StopTrig)
			{
				case MeasurementTriggers.Manual:
					lblStopTrigger.Text = "Manual";
					break;
				case MeasurementTriggers.Threshold:
					lblStopTrigger.Text = "Stop at " + edrow.DoseThreshold.ToString() + " cGy";
					break;
				case MeasurementTriggers.TimeLimit:
					// Uses the default double format, so 5 becomes "Stop after 5 seconds".
					lblStopTrigger.Text = "Stop after " + edrow.TimeLimit.ToString() + " seconds";
					break;
			}

			// Shows the row values, not the text boxes, so "21.30" typed in the box appears as
			// "21.3 °C".
			lblTemperature.Text = measure.Exposure.Temperature.ToString() + " °C";
			lblPressure.Text = measure.Exposure.Pressure.ToString() + " mmHg";
			// Text shows the Name column of the selected row, because DisplayMember is "Name".
			lblScaleFactor.Text = cboScaleFactor.Text;
		}

		private void btnZero_Click(object sender, System.EventArgs e)
		{
			// Passed on to measure without using any of the form's settings.
			measure.Zero();
		}

		#endregion event management

	}
}
