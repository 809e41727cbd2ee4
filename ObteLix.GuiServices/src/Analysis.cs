/*
 * Shows the live and final results of one measurement run and lets the operator stop, finish,
 * cancel or export it. The constructor subscribes to the Measurement's frame, completion and
 * cancel events, and Measure() resets the screen with Clear, shows it and starts acquisition. Each
 * frame is marshalled onto the form's thread and drawn by OnData into a ten-box grid and a
 * two-series chart, reading m_Measure.Exposure through the dose, rate or normalized view picked in
 * cboMode. On completion the flatness, symmetry and CAX pass flags are written back into the
 * exposure row and the verdict is shown, after which Done or Cancel hides the form so Measure()
 * can show it again.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.ServiceLayer;
using ObteLix.Detector;
using System.Data;
using SydaRo;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Win32;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// Summary description for Analysis.
	/// </summary>
	public class Analysis : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// The measurement whose events drive this form and whose Exposure row supplies every
		/// displayed value. It is set in the constructor and set to null in Dispose.
		/// </summary>
		private ObteLix.GuiServices.Measurement m_Measure;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnDone;
		private SydaRo.Chart Chart;
		private SydaRo.LevelMeterControl levelMeter;
		/// <summary>
		/// The flatness and symmetry boxes stay blank during a run. OnMeasurementComplete fills
		/// them and sets flashOn on each one whose check failed.
		/// </summary>
		private SydaRo.ICTextBox txtFlatnessY;
		private SydaRo.ICTextBox txtSymmetryY;
		private OpenNETCF.Windows.Forms.GroupBox groupBox1;
		private OpenNETCF.Windows.Forms.GroupBox groupBox2;
		private SydaRo.ICTextBox txtSymmetryX;
		private SydaRo.ICTextBox txtFlatnessX;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private SydaRo.ICTextBox txtConstancy;
		private SydaRo.ICTextBox txtXn2;
		private SydaRo.ICTextBox txtXn1;
		private SydaRo.ICTextBox txtX2;
		private SydaRo.ICTextBox txtX1;
		private SydaRo.ICTextBox txtYn2;
		private SydaRo.ICTextBox txtYn1;
		private SydaRo.ICTextBox txtCax;
		private SydaRo.ICTextBox txtY1;
		/// <summary>
		/// Holds the ten-box value grid, and occupies the same area as Chart. chkView_Click shows
		/// one and hides the other.
		/// </summary>
		private System.Windows.Forms.Panel panelData;
		private SydaRo.ICTextBox txtY2;
		private System.Windows.Forms.ComboBox cboMode;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Clear hides this label, and OnMeasurementComplete shows it with "Pass" or "Fail".
		/// </summary>
		private System.Windows.Forms.Label lblPassFail;
		private System.Windows.Forms.Label lblUnits;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Label lbllevelMeter;
		private System.Windows.Forms.Button chkView;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		/// <summary>
		/// The most recent frame from the measurement. m_Measure_OnData writes it and OnData reads
		/// it for the signal meter, and it stays null until the first frame arrives.
		/// </summary>
		private replyData m_replyData;

		/// <summary>
		/// Raised from btnDone_Click after the form is hidden, which happens both for a user's Done
		/// and for a cancel from the measurement.
		/// </summary>
		public delegate void AnalysisComplete();
		public virtual event AnalysisComplete OnAnalysisComplete;

		public Analysis(Measurement Measure)
		{
			InitializeComponent();

			m_Measure = Measure;
			// Subscribe only after InitializeComponent, because the handlers touch controls it
			// creates.
			m_Measure.OnNewFrame += new Measurement.NewFrame(m_Measure_OnData);
			m_Measure.OnMeasurementComplete += new Measurement.MeasurementComplete(m_Measure_OnMeasurementComplete);
			m_Measure.OnMeasurementCanceled += new Measurement.MeasurementCanceled(m_Measure_OnMeasurementCanceled);


			ArrayList PercentList = new ArrayList();

			SydaRo.PercentColor pcZero = new SydaRo.PercentColor();
			pcZero.nColorIndex = 4;
			pcZero.nPercent = 0;

			SydaRo.PercentColor pc20 = new SydaRo.PercentColor();
			pc20.nColorIndex = 2;
			pc20.nPercent = 20;

			SydaRo.PercentColor pc80 = new SydaRo.PercentColor();
			pc80.nColorIndex = 0;
			pc80.nPercent = 80;

			PercentList.Clear();
			PercentList.Add(pcZero);
			PercentList.Add(pc20);
			PercentList.Add(pc80);
			// Colour bands for the signal meter begin at 0, 20 and 80 percent of its 0–100 range.
			levelMeter.alPercentColor = PercentList;
			// The 0–100 range matches the percentage that OnData computes for SetPos.
			levelMeter.rangeMax = 100;
			levelMeter.rangeMin = 0;
			levelMeter.SetPos(0);
			// The chart is placed at the same origin as panelData so the two overlay when toggled.
			Chart.Location = new Point(2,17);
			IntPtr panelData_hwnd = WinAPI.GetHWnd(panelData);
			WinAPI.SetWindowLong(panelData_hwnd,(int)WinAPI.WindowLongFlags.GWL_EXSTYLE, 256);
			// Clear needs m_Measure, which is assigned above. It also sets cboMode to index 0,
			// which can raise SelectedIndexChanged and run OnData against the current exposure
			// before any frame exists.
			Clear();
			// The legend is set after Clear so the two series that Clear seeds are labelled X and
			// Y.
			Chart.LegendArray = new String[] {"X", "Y"};
			Title.BackColor = SystemColors.ActiveCaption;;
		}

		public Measurement Measurement
		{
			get
			{
				// After Dispose nulls m_Measure, this getter hands back a fresh Measurement rather
				// than null.
				if (m_Measure == null)
					return new Measurement();
				else
					return m_Measure;
			}
			// The setter only swaps the reference. The handlers attached in the constructor stay
			// on the object passed there, and Dispose detaches from whatever m_Measure holds at
			// that time.
			set
			{
				m_Measure = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The handlers are detached before the reference is dropped, so a later frame cannot
			// reach a disposed form.
			m_Measure.OnNewFrame -= new Measurement.NewFrame(m_Measure_OnData);
			m_Measure.OnMeasurementComplete -= new Measurement.MeasurementComplete(m_Measure_OnMeasurementComplete);
			m_Measure.OnMeasurementCanceled -= new Measurement.MeasurementCanceled(m_Measure_OnMeasurementCanceled);
			m_Measure = null;
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtFlatnessY = new SydaRo.ICTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.txtSymmetryY = new SydaRo.ICTextBox();
			this.btnStop = new System.Windows.Forms.Button();
			this.btnDone = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.Chart = new SydaRo.Chart();
			this.levelMeter = new SydaRo.LevelMeterControl();
			this.groupBox1 = new OpenNETCF.Windows.Forms.GroupBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.groupBox2 = new OpenNETCF.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.txtSymmetryX = new SydaRo.ICTextBox();
			this.txtFlatnessX = new SydaRo.ICTextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.panelData = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.lblPassFail = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lblUnits = new System.Windows.Forms.Label();
			this.txtConstancy = new SydaRo.ICTextBox();
			this.txtXn2 = new SydaRo.ICTextBox();
			this.txtXn1 = new SydaRo.ICTextBox();
			this.txtX2 = new SydaRo.ICTextBox();
			this.txtX1 = new SydaRo.ICTextBox();
			this.txtYn2 = new SydaRo.ICTextBox();
			this.txtYn1 = new SydaRo.ICTextBox();
			this.txtCax = new SydaRo.ICTextBox();
			this.txtY1 = new SydaRo.ICTextBox();
			this.txtY2 = new SydaRo.ICTextBox();
			this.cboMode = new System.Windows.Forms.ComboBox();
			this.lbllevelMeter = new System.Windows.Forms.Label();
			this.btnExport = new System.Windows.Forms.Button();
			this.chkView = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.Title = new System.Windows.Forms.Label();
			// 
			// txtFlatnessY
			// 
			this.txtFlatnessY.BackColor = System.Drawing.Color.White;
			this.txtFlatnessY.flashOn = false;
			this.txtFlatnessY.ForeColor = System.Drawing.Color.Black;
			this.txtFlatnessY.Location = new System.Drawing.Point(8, 30);
			this.txtFlatnessY.Size = new System.Drawing.Size(37, 19);
			this.txtFlatnessY.Text = "ICTextBox";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(8, 15);
			this.label4.Size = new System.Drawing.Size(56, 16);
			this.label4.Text = "Flatness";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(8, 50);
			this.label5.Size = new System.Drawing.Size(57, 12);
			this.label5.Text = "Symmetry";
			// 
			// txtSymmetryY
			// 
			this.txtSymmetryY.BackColor = System.Drawing.Color.White;
			this.txtSymmetryY.flashOn = false;
			this.txtSymmetryY.ForeColor = System.Drawing.Color.Black;
			this.txtSymmetryY.Location = new System.Drawing.Point(8, 65);
			this.txtSymmetryY.Size = new System.Drawing.Size(37, 19);
			this.txtSymmetryY.Text = "ICTextBox";
			// 
			// btnStop
			// 
			this.btnStop.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnStop.Location = new System.Drawing.Point(185, 190);
			this.btnStop.Size = new System.Drawing.Size(60, 21);
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnDone
			// 
			this.btnDone.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnDone.Location = new System.Drawing.Point(185, 190);
			this.btnDone.Size = new System.Drawing.Size(60, 21);
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnCancel.Location = new System.Drawing.Point(185, 190);
			this.btnCancel.Size = new System.Drawing.Size(60, 21);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Visible = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// Chart
			// 
			this.Chart.AddZero = true;
			this.Chart.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Chart.LabelsOnX = new String[] {
		"0",
		"1",
		"2",
		"3",
		"4"};
			this.Chart.LegendArray = new String[] {
		""};
			this.Chart.Location = new System.Drawing.Point(0, 17);
			this.Chart.Size = new System.Drawing.Size(248, 135);
			this.Chart.Visible = false;
			this.Chart.XAxisName = "Chamber";
			this.Chart.YAxisMax = 0F;
			this.Chart.YAxisName = "Value";
			// 
			// levelMeter
			// 
			this.levelMeter.alPercentColor = null;
			this.levelMeter.Location = new System.Drawing.Point(8, 197);
			this.levelMeter.rangeMax = 100;
			this.levelMeter.rangeMin = 0;
			this.levelMeter.Size = new System.Drawing.Size(97, 13);
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
			this.groupBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.txtSymmetryY);
			this.groupBox1.Controls.Add(this.txtFlatnessY);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.groupBox1.Location = new System.Drawing.Point(251, 20);
			this.groupBox1.Size = new System.Drawing.Size(67, 90);
			this.groupBox1.Text = "Y Axis";
			// 
			// label11
			// 
			this.label11.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label11.Location = new System.Drawing.Point(45, 31);
			this.label11.Size = new System.Drawing.Size(15, 15);
			this.label11.Text = "%";
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label10.Location = new System.Drawing.Point(45, 66);
			this.label10.Size = new System.Drawing.Size(15, 15);
			this.label10.Text = "%";
			// 
			// groupBox2
			// 
			this.groupBox2.BackColor = System.Drawing.SystemColors.Control;
			this.groupBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupBox2.Controls.Add(this.label9);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.txtSymmetryX);
			this.groupBox2.Controls.Add(this.txtFlatnessX);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.groupBox2.Location = new System.Drawing.Point(251, 115);
			this.groupBox2.Size = new System.Drawing.Size(67, 90);
			this.groupBox2.Text = "X Axis";
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label9.Location = new System.Drawing.Point(45, 67);
			this.label9.Size = new System.Drawing.Size(15, 15);
			this.label9.Text = "%";
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label8.Location = new System.Drawing.Point(45, 31);
			this.label8.Size = new System.Drawing.Size(15, 15);
			this.label8.Text = "%";
			// 
			// txtSymmetryX
			// 
			this.txtSymmetryX.BackColor = System.Drawing.Color.White;
			this.txtSymmetryX.flashOn = false;
			this.txtSymmetryX.ForeColor = System.Drawing.Color.Black;
			this.txtSymmetryX.Location = new System.Drawing.Point(10, 65);
			this.txtSymmetryX.Size = new System.Drawing.Size(35, 19);
			this.txtSymmetryX.Text = "ICTextBox";
			// 
			// txtFlatnessX
			// 
			this.txtFlatnessX.BackColor = System.Drawing.Color.White;
			this.txtFlatnessX.flashOn = false;
			this.txtFlatnessX.ForeColor = System.Drawing.Color.Black;
			this.txtFlatnessX.Location = new System.Drawing.Point(8, 30);
			this.txtFlatnessX.Size = new System.Drawing.Size(37, 19);
			this.txtFlatnessX.Text = "ICTextBox";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(8, 50);
			this.label2.Size = new System.Drawing.Size(57, 16);
			this.label2.Text = "Symmetry";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 15);
			this.label1.Size = new System.Drawing.Size(56, 15);
			this.label1.Text = "Flatness";
			// 
			// panelData
			// 
			this.panelData.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelData.Controls.Add(this.label7);
			this.panelData.Controls.Add(this.lblPassFail);
			this.panelData.Controls.Add(this.label6);
			this.panelData.Controls.Add(this.lblUnits);
			this.panelData.Controls.Add(this.txtConstancy);
			this.panelData.Controls.Add(this.txtXn2);
			this.panelData.Controls.Add(this.txtXn1);
			this.panelData.Controls.Add(this.txtX2);
			this.panelData.Controls.Add(this.txtX1);
			this.panelData.Controls.Add(this.txtYn2);
			this.panelData.Controls.Add(this.txtYn1);
			this.panelData.Controls.Add(this.txtCax);
			this.panelData.Controls.Add(this.txtY1);
			this.panelData.Controls.Add(this.txtY2);
			this.panelData.Location = new System.Drawing.Point(2, 17);
			this.panelData.Size = new System.Drawing.Size(248, 135);
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label7.Location = new System.Drawing.Point(25, 110);
			this.label7.Size = new System.Drawing.Size(55, 15);
			this.label7.Text = "Constancy";
			// 
			// lblPassFail
			// 
			this.lblPassFail.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblPassFail.Location = new System.Drawing.Point(175, 5);
			this.lblPassFail.Size = new System.Drawing.Size(60, 15);
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label6.Location = new System.Drawing.Point(5, 5);
			this.label6.Size = new System.Drawing.Size(95, 15);
			this.label6.Text = "Detector Display";
			// 
			// lblUnits
			// 
			this.lblUnits.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblUnits.Location = new System.Drawing.Point(5, 20);
			this.lblUnits.Size = new System.Drawing.Size(75, 15);
			this.lblUnits.Text = "cGy";
			// 
			// txtConstancy
			// 
			this.txtConstancy.BackColor = System.Drawing.Color.White;
			this.txtConstancy.flashOn = false;
			this.txtConstancy.ForeColor = System.Drawing.Color.Black;
			this.txtConstancy.Location = new System.Drawing.Point(29, 88);
			this.txtConstancy.Size = new System.Drawing.Size(45, 21);
			this.txtConstancy.Text = "ICTextBox";
			// 
			// txtXn2
			// 
			this.txtXn2.BackColor = System.Drawing.Color.White;
			this.txtXn2.flashOn = false;
			this.txtXn2.ForeColor = System.Drawing.Color.Black;
			this.txtXn2.Location = new System.Drawing.Point(5, 57);
			this.txtXn2.Size = new System.Drawing.Size(44, 21);
			this.txtXn2.Text = "ICTextBox";
			// 
			// txtXn1
			// 
			this.txtXn1.BackColor = System.Drawing.Color.White;
			this.txtXn1.flashOn = false;
			this.txtXn1.ForeColor = System.Drawing.Color.Black;
			this.txtXn1.Location = new System.Drawing.Point(53, 57);
			this.txtXn1.Size = new System.Drawing.Size(41, 21);
			this.txtXn1.Text = "ICTextBox";
			// 
			// txtX2
			// 
			this.txtX2.BackColor = System.Drawing.Color.White;
			this.txtX2.flashOn = false;
			this.txtX2.ForeColor = System.Drawing.Color.Black;
			this.txtX2.Location = new System.Drawing.Point(197, 57);
			this.txtX2.Size = new System.Drawing.Size(42, 21);
			this.txtX2.Text = "ICTextBox";
			// 
			// txtX1
			// 
			this.txtX1.BackColor = System.Drawing.Color.White;
			this.txtX1.flashOn = false;
			this.txtX1.ForeColor = System.Drawing.Color.Black;
			this.txtX1.Location = new System.Drawing.Point(149, 57);
			this.txtX1.Size = new System.Drawing.Size(45, 21);
			this.txtX1.Text = "ICTextBox";
			// 
			// txtYn2
			// 
			this.txtYn2.BackColor = System.Drawing.Color.White;
			this.txtYn2.flashOn = false;
			this.txtYn2.ForeColor = System.Drawing.Color.Black;
			this.txtYn2.Location = new System.Drawing.Point(103, 104);
			this.txtYn2.Size = new System.Drawing.Size(43, 21);
			this.txtYn2.Text = "ICTextBox";
			// 
			// txtYn1
			// 
			this.txtYn1.BackColor = System.Drawing.Color.White;
			this.txtYn1.flashOn = false;
			this.txtYn1.ForeColor = System.Drawing.Color.Black;
			this.txtYn1.Location = new System.Drawing.Point(103, 80);
			this.txtYn1.Size = new System.Drawing.Size(43, 21);
			this.txtYn1.Text = "ICTextBox";
			// 
			// txtCax
			// 
			this.txtCax.BackColor = System.Drawing.Color.White;
			this.txtCax.flashOn = false;
			this.txtCax.ForeColor = System.Drawing.Color.Black;
			this.txtCax.Location = new System.Drawing.Point(103, 57);
			this.txtCax.Size = new System.Drawing.Size(43, 21);
			this.txtCax.Text = "ICTextBox";
			// 
			// txtY1
			// 
			this.txtY1.BackColor = System.Drawing.Color.White;
			this.txtY1.flashOn = false;
			this.txtY1.ForeColor = System.Drawing.Color.Black;
			this.txtY1.Location = new System.Drawing.Point(103, 32);
			this.txtY1.Size = new System.Drawing.Size(43, 21);
			this.txtY1.Text = "ICTextBox";
			// 
			// txtY2
			// 
			this.txtY2.BackColor = System.Drawing.Color.White;
			this.txtY2.flashOn = false;
			this.txtY2.ForeColor = System.Drawing.Color.Black;
			this.txtY2.Location = new System.Drawing.Point(103, 8);
			this.txtY2.Size = new System.Drawing.Size(43, 21);
			this.txtY2.Text = "ICTextBox";
			// 
			// cboMode
			// 
			this.cboMode.Items.Add("Dose");
			this.cboMode.Items.Add("Rate");
			this.cboMode.Items.Add("Normalized Dose");
			this.cboMode.Items.Add("Normalized Rate");
			this.cboMode.Location = new System.Drawing.Point(115, 155);
			this.cboMode.Size = new System.Drawing.Size(130, 22);
			this.cboMode.SelectedIndexChanged += new System.EventHandler(this.OnChangeMode);
			// 
			// lbllevelMeter
			// 
			this.lbllevelMeter.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lbllevelMeter.Location = new System.Drawing.Point(10, 184);
			this.lbllevelMeter.Size = new System.Drawing.Size(85, 13);
			this.lbllevelMeter.Text = "Signal Strength";
			// 
			// btnExport
			// 
			this.btnExport.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnExport.Location = new System.Drawing.Point(115, 190);
			this.btnExport.Size = new System.Drawing.Size(60, 21);
			this.btnExport.Text = "Export";
			this.btnExport.Visible = false;
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// chkView
			// 
			this.chkView.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.chkView.Location = new System.Drawing.Point(40, 156);
			this.chkView.Size = new System.Drawing.Size(55, 21);
			this.chkView.Text = "Chart";
			this.chkView.Click += new System.EventHandler(this.chkView_Click);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(10, 159);
			this.label3.Size = new System.Drawing.Size(35, 15);
			this.label3.Text = "View";
			// 
			// Title
			// 
			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Results";
			this.Title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Analysis
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.Title);
			this.Controls.Add(this.chkView);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnExport);
			this.Controls.Add(this.levelMeter);
			this.Controls.Add(this.lbllevelMeter);
			this.Controls.Add(this.cboMode);
			this.Controls.Add(this.panelData);
			this.Controls.Add(this.Chart);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnDone);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Analysis";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Analysis_Closing);
		}
		#endregion

		/// <summary>
		/// Stops acquisition and hides the form without raising OnAnalysisComplete, unlike the Done
		/// path.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			m_Measure.Stop();
			this.DialogResult = DialogResult.Cancel;
			IntPtr hwnd = WinAPI.GetHWnd(this);
			// This only drops the topmost z-order. SWP_NOSIZE|SWP_NOMOVE make the zero position
			// and size arguments ignored.
			OpenNETCF.Win32.Win32Window.SetWindowPos(hwnd, OpenNETCF.Win32.Win32Window.SetWindowPosZOrder.HWND_NOTOPMOST, 0,0,0,0,
				OpenNETCF.Win32.Win32Window.SetWindowPosFlags.SWP_NOSIZE | OpenNETCF.Win32.Win32Window.SetWindowPosFlags.SWP_NOMOVE);
			// Hide keeps the form instance alive, so a later Measure() call can Show it again.
			this.Hide();
		}

		/// <summary>
		/// Returns the screen to its state before a run: the exposure is emptied, results are
		/// hidden, Stop is offered, and the chart holds zero series.
		/// </summary>
		private void Clear()
		{
			// Clear dereferences m_Measure, so the constructor must assign it before calling
			// Clear.
			m_Measure.Exposure.Clear();

			// The axis group boxes stay hidden until OnMeasurementComplete has computed flatness
			// and symmetry.
			this.groupBox1.Visible = false;
			this.groupBox2.Visible = false;
			this.txtCax.Text = "";
			this.txtConstancy.Text = "";
			this.txtFlatnessX.Text = "";
			this.txtFlatnessY.Text = "";
			this.txtSymmetryX.Text = "";
			this.txtSymmetryY.Text = "";
			this.txtX1.Text = "";
			this.txtX2.Text = "";
			this.txtXn1.Text = "";
			this.txtXn2.Text = "";
			this.txtY1.Text = "";
			this.txtY2.Text = "";
			this.txtYn1.Text = "";
			this.txtYn2.Text = "";

			// Setting SelectedIndex raises SelectedIndexChanged only when the index actually
			// changes, for example from -1 on the first call or from a rate mode on a later run.
			// OnChangeMode then redraws from the just-cleared exposure.
			this.cboMode.SelectedIndex = 0;

			this.lblPassFail.Visible = false;
			// The label sits in panelData with the value boxes, and bringing it forward keeps it
			// above them.
			lblPassFail.BringToFront();

			// Stop, Done and Cancel share one location, so only one of them may be visible at a
			// time.
			btnDone.Visible = false;
			btnStop.Visible = true;
			// Export stays unavailable until OnMeasurementComplete enables and shows it.
			btnExport.Enabled = false;
			btnExport.Visible = false;

			Chart.YAxisMax = 8;
			Chart.AddZero = true;
			// The meter and its label are shown for the run, and OnMeasurementComplete hides them
			// again.
			levelMeter.SetPos(0);
			this.levelMeter.Visible = true;
			this.lbllevelMeter.Visible = true;

			// The chart is seeded with two five-point zero series so it draws before the first
			// frame.
			Points[]Y1 = new Points[]
				{new Points(), new Points(), new Points(), new Points(), new Points()};
			Points[]Y2 = new Points[]
				{new Points(), new Points(), new Points(), new Points(), new Points()};

			Y1[0].Value = 0;
			Y1[1].Value = 0;
			Y1[2].Value = 0;
			Y1[3].Value = 0;
			Y1[4].Value = 0;
			Y2[0].Value = 0;
			Y2[1].Value = 0;
			Y2[2].Value = 0;
			Y2[3].Value = 0;
			Y2[4].Value = 0;

			// These labels are the same positions, -2 to 2, that OnData uses for each frame.
			String[] strLabels = new String[] {"-2", "-1", "0", "1", "2"};

			this.Chart.Series = new ArrayList();
			this.Chart.Series.Add(Y1);
			this.Chart.Series.Add(Y2);
	
			this.Chart.YAxisMax = 8;
			this.Chart.AddZero = true;
			this.Chart.LabelsOnX = strLabels;
			Chart.XAxisName = "Chambers";
			Chart.DrawGraph();
		}

		public void Measure()
		{
			// Clear resets the previous run before the form is shown, so stale results never
			// appear. The prompt sound plays before acquisition starts.
			Clear();
			Show();
			// The title is set after Show and before Refresh, so the repaint includes it.
			Title.Text = "Results - " + m_Measure.ExpDef.Name;
			// Refresh paints the cleared form at once, before m_Measure.Measure() is called.
			this.Refresh();
			SoundPlayer sp = new SoundPlayer("Question.wav");
			sp.Play();
			m_Measure.Measure();
		}

		/// <summary>
		/// This only calls Stop. The form's buttons change only when the measurement raises its
		/// completion or cancel event.
		/// </summary>
		private void btnStop_Click(object sender, System.EventArgs e)
		{
			m_Measure.Stop();
		}

		private void m_Measure_OnData(replyData data)
		{
			// The frame is stored in a field before Invoke because the EventHandler signature
			// carries no data. OnData scales ADC channel 7 from 0–4095 to 0–100 for the meter, so
			// a reading of 2048 gives 2048/4095*100 = 50.01, and the int cast makes it 50.
			m_replyData = data;
			// Invoke runs OnData on the form's thread and waits for it to return before this
			// handler returns.
			this.Invoke(new EventHandler(this.OnData));
		}

		private void OnData(object sender, EventArgs e)
		{
			// The four blocks are mutually exclusive because the two flags come from separate bits
			// of one index. Each block casts Exposure to the view that matches the selected mode.
			if ((!this.IsRateMode) & (! this.IsNormalized))
			{
				IDose Exposure = (IDose)m_Measure.Exposure;
				// The grid reads the same indices in every mode: 7 is the centre box, 1 and 2 are
				// the negative X side, 8 and 9 are positive X, 5 and 6 are negative Y, 3 and 4 are
				// positive Y, and 0 is constancy.
				this.txtCax.Text = Exposure[7].ToString("F2");
				this.txtXn1.Text = Exposure[2].ToString("F2");
				this.txtXn2.Text = Exposure[1].ToString("F2");
				this.txtX1.Text = Exposure[8].ToString("F2");
				this.txtX2.Text = Exposure[9].ToString("F2");
				this.txtY1.Text = Exposure[4].ToString("F2");
				this.txtYn1.Text = Exposure[6].ToString("F2");
				this.txtY2.Text = Exposure[3].ToString("F2");
				this.txtYn2.Text = Exposure[5].ToString("F2");
				this.txtConstancy.Text = Exposure[0].ToString("F2");
			}
			if ((this.IsRateMode) && (! this.IsNormalized))
			{
				IRate Exposure = (IRate)m_Measure.Exposure;
				this.txtCax.Text = Exposure[7].ToString("F2");
				this.txtXn1.Text = Exposure[2].ToString("F2");
				this.txtXn2.Text = Exposure[1].ToString("F2");
				this.txtX1.Text = Exposure[8].ToString("F2");
				this.txtX2.Text = Exposure[9].ToString("F2");
				this.txtY1.Text = Exposure[4].ToString("F2");
				this.txtYn1.Text = Exposure[6].ToString("F2");
				this.txtY2.Text = Exposure[3].ToString("F2");
				this.txtYn2.Text = Exposure[5].ToString("F2");
				this.txtConstancy.Text = Exposure[0].ToString("F2");
			}
			if ((! this.IsRateMode) && this.IsNormalized)
			{
				INormalizedDose Exposure = (INormalizedDose)m_Measure.Exposure;
				this.txtCax.Text = Exposure[7].ToString("F2");
				this.txtXn1.Text = Exposure[2].ToString("F2");
				this.txtXn2.Text = Exposure[1].ToString("F2");
				this.txtX1.Text = Exposure[8].ToString("F2");
				this.txtX2.Text = Exposure[9].ToString("F2");
				this.txtY1.Text = Exposure[4].ToString("F2");
				this.txtYn1.Text = Exposure[6].ToString("F2");
				this.txtY2.Text = Exposure[3].ToString("F2");
				this.txtYn2.Text = Exposure[5].ToString("F2");
				this.txtConstancy.Text = Exposure[0].ToString("F2");
			}
			if (this.IsRateMode && this.IsNormalized)
			{
				INormalizedRate Exposure = (INormalizedRate)m_Measure.Exposure;
				this.txtCax.Text = Exposure[7].ToString("F2");
				this.txtXn1.Text = Exposure[2].ToString("F2");
				this.txtXn2.Text = Exposure[1].ToString("F2");
				this.txtX1.Text = Exposure[8].ToString("F2");
				this.txtX2.Text = Exposure[9].ToString("F2");
				this.txtY1.Text = Exposure[4].ToString("F2");
				this.txtYn1.Text = Exposure[6].ToString("F2");
				this.txtY2.Text = Exposure[3].ToString("F2");
				this.txtYn2.Text = Exposure[5].ToString("F2");
				this.txtConstancy.Text = Exposure[0].ToString("F2");
			}

			// Two five-point series are rebuilt on every call, X across the X-axis boxes and Y
			// across the Y-axis boxes.
			Points[]X = new Points[]
				{new Points(), new Points(), new Points(), new Points(), new Points()};
			Points[]Y = new Points[]
				{new Points(), new Points(), new Points(), new Points(), new Points()};

			// Each of the four mode blocks below replaces these five nulls with the same labels.
			String[] strLabels = new String[5];
			if ((! this.IsRateMode) && (! this.IsNormalized))
			{
				IDose Exposure = (IDose)m_Measure.Exposure;
				// Each series runs from -2 to +2 to match strLabels. Index 7 sits at the centre of
				// both X and Y, so the two curves always meet at position 0.
				X[0].Value = (float)Exposure[1];
				X[1].Value = (float)Exposure[2];
				X[2].Value = (float)Exposure[7];
				X[3].Value = (float)Exposure[8];
				X[4].Value = (float)Exposure[9];
				Y[0].Value = (float)Exposure[5];
				Y[1].Value = (float)Exposure[6];
				Y[2].Value = (float)Exposure[7];
				Y[3].Value = (float)Exposure[4];
				Y[4].Value = (float)Exposure[3];
				strLabels = new String[] {"-2", "-1", "0", "1", "2"};
				// The axis name set here is copied into lblUnits after drawing, so the grid shows
				// the mode's units even while the chart is hidden.
				Chart.YAxisName = "cGy";
			}
			if ((this.IsRateMode) && (! this.IsNormalized))
			{
				IRate Exposure = (IRate)m_Measure.Exposure;
				X[0].Value = (float)Exposure[1];
				X[1].Value = (float)Exposure[2];
				X[2].Value = (float)Exposure[7];
				X[3].Value = (float)Exposure[8];
				X[4].Value = (float)Exposure[9];
				Y[0].Value = (float)Exposure[5];
				Y[1].Value = (float)Exposure[6];
				Y[2].Value = (float)Exposure[7];
				Y[3].Value = (float)Exposure[4];
				Y[4].Value = (float)Exposure[3];
				strLabels = new String[] {"-2", "-1", "0", "1", "2"};
				Chart.YAxisName = "cGy/min";
			}
			if ((! this.IsRateMode) && this.IsNormalized)
			{
				INormalizedDose Exposure = (INormalizedDose)m_Measure.Exposure;
				X[0].Value = (float)Exposure[1];
				X[1].Value = (float)Exposure[2];
				X[2].Value = (float)Exposure[7];
				X[3].Value = (float)Exposure[8];
				X[4].Value = (float)Exposure[9];
				Y[0].Value = (float)Exposure[5];
				Y[1].Value = (float)Exposure[6];
				Y[2].Value = (float)Exposure[7];
				Y[3].Value = (float)Exposure[4];
				Y[4].Value = (float)Exposure[3];
				strLabels = new String[] {"-2", "-1", "0", "1", "2"};
				Chart.YAxisName = "cGy (norm)";
			}
			if (this.IsRateMode && this.IsNormalized)
			{
				INormalizedRate Exposure = (INormalizedRate)m_Measure.Exposure;
				X[0].Value = (float)Exposure[1];
				X[1].Value = (float)Exposure[2];
				X[2].Value = (float)Exposure[7];
				X[3].Value = (float)Exposure[8];
				X[4].Value = (float)Exposure[9];
				Y[0].Value = (float)Exposure[5];
				Y[1].Value = (float)Exposure[6];
				Y[2].Value = (float)Exposure[7];
				Y[3].Value = (float)Exposure[4];
				Y[4].Value = (float)Exposure[3];
				strLabels = new String[] {"-2", "-1", "0", "1", "2"};
				Chart.YAxisName = "cGy/min (norm)";
			}
			// A fresh series list replaces the previous one instead of appending, so the chart
			// only ever holds the latest frame.
			this.Chart.Series = new ArrayList();
			this.Chart.Series.Add(X);
			this.Chart.Series.Add(Y);
	
			// The y-axis ceiling is fixed at 8 in every mode, the same value Clear uses.
			this.Chart.YAxisMax = 8;
			this.Chart.AddZero = true;
			this.Chart.LabelsOnX = strLabels;
			this.Chart.XAxisName = "Chambers";
			this.Chart.DrawGraph();

			this.lblUnits.Text = this.Chart.YAxisName;

			if (!btnStop.Enabled)
				btnStop.Enabled = true;

			// m_replyData stays null when OnData runs from a mode change before any frame has
			// arrived.
			if (m_replyData != null)
				this.levelMeter.SetPos((int)(((double)m_replyData.ADCData[7] / 4095.0) * 100.0));

		}

		/// <summary>
		/// Marshals completion onto the form's thread in the same way frames are marshalled.
		/// </summary>
		private void m_Measure_OnMeasurementComplete()
		{
			this.Invoke(new EventHandler(this.OnMeasurementComplete));
		}

		private void OnMeasurementComplete(object sender, EventArgs e)
		{
			// Done replaces Stop in the shared button location, and Export becomes available only
			// from here.
			btnStop.Visible = false;
			btnDone.Visible = true;			
			btnExport.Enabled = true;
			btnExport.Visible = true;
			levelMeter.Visible = false;
			lbllevelMeter.Visible = false;
		
			// The pass flags are assigned on this row itself, so exp.Passed and any later export
			// see them.
			ExposuresRow exp = m_Measure.Exposure;

			txtFlatnessX.Text = exp.FlatnessX.ToString("F2");
			txtFlatnessY.Text = exp.FlatnessY.ToString("F2");
			txtSymmetryX.Text = exp.SymmetryX.ToString("F2");
			txtSymmetryY.Text = exp.SymmetryY.ToString("F2");
			
			// A zero tolerance leaves FlatXPass and FlatYPass at whatever Exposure already holds.
			// Comparisons are strict, so a value equal to the tolerance fails.
			if (exp.FlatPct != 0)
			{	
				exp.FlatXPass = Math.Abs(exp.FlatnessX) < exp.FlatPct;
				exp.FlatYPass = Math.Abs(exp.FlatnessY) < exp.FlatPct;
			}
			if (exp.SymmPct != 0)
			{
				exp.SymmXPass = Math.Abs(exp.SymmetryX) < exp.SymmPct;
				exp.SymmYPass = Math.Abs(exp.SymmetryY) < exp.SymmPct;
			}

			// CAX passes by default. It can only fail when a baseline row is found and both limits
			// are non-zero.
			exp.CaxPass = true;
			if (exp.BaselineID != Guid.Empty)
			{
				// The baseline is looked up by the ID stored on the exposure. A missing row leaves
				// CaxPass true.
				BaselinesDataTable bls = AdminManager.Instance.GetBaselines();
				BaselinesRow bl = bls.FindByID(exp.BaselineID);
				if (bl != null)
				{
					// Chamber3 of the baseline is compared with index 7 of the measured dose, the
					// same index shown in txtCax.
					double baselineCAX = bl.Chamber3;
					// The baseline check always uses the dose view, whatever display mode is
					// selected.
					IDose dose = (IDose)exp;
					double measureCAX = dose[7];
					// Percent deviation from the baseline. For example, baseline 100 and measured
					// 102 gives +2; with limits -3 and 3 that passes, and both ends are exclusive.
					double CaxPCT = (measureCAX - baselineCAX) / baselineCAX * 100;
					// With a zero baselineCAX the double division gives infinity or NaN rather
					// than throwing, so with both limits set the check fails in every case.
					if (exp.CaxHigh != 0 && exp.CaxLow != 0)
						exp.CaxPass = exp.CaxLow < CaxPCT && CaxPCT < exp.CaxHigh;
				}

			}
			// Failed results flash; the flags are set from the pass values just computed.
			txtFlatnessX.flashOn = !exp.FlatXPass;
			txtFlatnessY.flashOn = !exp.FlatYPass;
			txtSymmetryX.flashOn = !exp.SymmXPass;
			txtSymmetryY.flashOn = !exp.SymmYPass;
			txtCax.flashOn = !exp.CaxPass;

			// The overall verdict comes from exp.Passed, so the pass flags above must be written
			// first.
			this.lblPassFail.Text = exp.Passed ? "Pass" : "Fail";
			lblPassFail.Visible = true;
			lblPassFail.BringToFront();
			// The sound file played follows the same exp.Passed value as the label.
			SoundPlayer soundplayer;
			if(exp.Passed)
				soundplayer = new SoundPlayer("Pass.wav");
			else
				soundplayer = new SoundPlayer("Fail.wav");
			soundplayer.Play();

			// The axis results are revealed only now, after their boxes are filled and their flash
			// flags are set.
			this.groupBox1.Visible = true;
			this.groupBox2.Visible = true;
		}

		/// <summary>
		/// Finishes the run. The order is: set the OK result, release topmost, hide, then notify
		/// subscribers.
		/// </summary>
		private void btnDone_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			IntPtr hwnd = WinAPI.GetHWnd(this);
			// Same z-order release as Cancel, done before hiding.
			OpenNETCF.Win32.Win32Window.SetWindowPos(hwnd, OpenNETCF.Win32.Win32Window.SetWindowPosZOrder.HWND_NOTOPMOST, 0,0,0,0,
				OpenNETCF.Win32.Win32Window.SetWindowPosFlags.SWP_NOSIZE | OpenNETCF.Win32.Win32Window.SetWindowPosFlags.SWP_NOMOVE);
			this.Hide();
			// The null check skips the call when nothing has subscribed to OnAnalysisComplete.
			if (OnAnalysisComplete != null)
				OnAnalysisComplete.Invoke();
		}

		/// <summary>
		/// These values equal the cboMode item indices. Bit 0 marks rate modes and bit 1 marks
		/// normalized modes, which IsRateMode and IsNormalized read from the index directly.
		/// </summary>
		private enum enumMode
		{
			Dose = 0,
			Rate = 1,
			NormalizedDose = 2,
			NormalizedRate = 3
		}

		private void OnChangeMode(object sender, System.EventArgs e)
		{
			// Redraws from the exposure already held, so switching mode after completion
			// re-renders the final values in the new units.
			OnData(null, EventArgs.Empty);
		}

		private void Analysis_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void btnExport_Click(object sender, System.EventArgs e)
		{
			SaveAsDlg SaveAs = new SaveAsDlg();

			// CreateSubKey opens the key if it exists or creates it otherwise, so rk is available
			// for both reading and writing below.
			RegistryKey rk = Registry.LocalMachine.CreateSubKey("ObteLix");
			String initDirectory = (String)rk.GetValue("LastExportFolder", "File Store");

			// The dialog result decides the path: anything other than OK skips the overwrite
			// prompt and writes nothing.
			DialogResult result = SaveAs.ShowDialog();
			if (result == DialogResult.OK)
			{		
				if (File.Exists(SaveAs.FullPath))
				{
					DialogResult msgResult = MessageBox.Show("The file already exists.  Select Yes to overwrite, No to append, or Cancel to cancel.",
						"File Exists", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
					// Yes deletes the existing file before writing. No leaves it in place for the
					// header and data to be written into, and Cancel aborts.
					if (msgResult == DialogResult.Yes)
					{					
						File.Delete(SaveAs.FullPath);
					}
					else if (msgResult == DialogResult.Cancel)
					{
						rk.Close();
						return;
					}
				}

				// The full file path, not just the folder, is stored under LastExportFolder.
				rk.SetValue("LastExportFolder", SaveAs.FullPath);

				// The header is written before the data rows, to the same path.
				m_Measure.Exposure.SaveHeaderToFile(SaveAs.FullPath);
				m_Measure.Exposure.SaveToFile(SaveAs.FullPath);
			}

			// The key is closed on every path, the Cancel return above included.
			rk.Close();
		}

		/// <summary>
		/// The button's caption names the view that the next click switches to: "Grid" while the
		/// chart is showing and "Chart" while the grid is showing.
		/// </summary>
		private void chkView_Click(object sender, System.EventArgs e)
		{
			Chart.Visible = !Chart.Visible;
			// Chart and grid share the same area, so exactly one of them is visible.
			this.panelData.Visible = !Chart.Visible;
			if (Chart.Visible)
				chkView.Text = "Grid";
			else
				chkView.Text = "Chart";
		}

		private bool IsRateMode 
		{
			get
			{
				// Bit 0 of the combo index marks rate modes: index 1 "Rate" and index 3
				// "Normalized Rate". This follows the item order in cboMode and enumMode, so
				// reordering the items breaks both properties.
				return Convert.ToBoolean(cboMode.SelectedIndex & 1);
			}
		}

		/// <summary>
		/// With no selection, SelectedIndex is -1, which has every bit set, so both properties read
		/// true and OnData takes the Normalized Rate path.
		/// </summary>
		private bool IsNormalized
		{
			get
			{
				// Bit 1 marks normalized modes: index 2 "Normalized Dose" and index 3 "Normalized
				// Rate".
				return Convert.ToBoolean(cboMode.SelectedIndex & 2);
			}
		}

		/// <summary>
		/// This may be raised off the form's thread. btnDone_Click is called directly here, without
		/// the Invoke used by the other two handlers.
		/// </summary>
		private void m_Measure_OnMeasurementCanceled()
		{
			// A cancel from the measurement takes the Done path, so DialogResult becomes OK and
			// OnAnalysisComplete still fires.
			btnDone_Click(null, EventArgs.Empty);
		}
	}
}
