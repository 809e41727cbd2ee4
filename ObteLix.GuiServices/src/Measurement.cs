/*
 * Runs one dose measurement with a serial-port detector and shows the per-chamber results as a
 * grid or a chart. On load, a one-shot timer calls Measure, which clears the display and hands
 * over to InternalMeasure. If the Offsets file is missing or unreadable, InternalMeasure first
 * runs a two-phase zero, and the final zero completion calls back into it. Otherwise, after an
 * optional manual start dialog, Start sets triggers and frame length and starts the detector.
 * Detector events arrive off the UI thread and are marshalled with Invoke, and the shared
 * m_MeasurementState decides whether a completion ends a measurement or advances zeroing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using OpenNETCF.Windows.Forms;
using ObteLix.Detector;
using ObteLix.ServiceLayer;
using ObteLix.GuiServices.Forms;
using SydaRo;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// Summary description for Measurement.
	/// </summary>
	public partial class Measurement : System.Windows.Forms.Form
	{
		/// <summary>
		/// Numbering matches the order in which items are added to cboMode. Rate and NormalizedDose
		/// also serve as the bit masks in IsRateMode and IsNormalized.
		/// </summary>
		enum enumMode
		{
			Dose = 0,
			Rate = 1,
			NormalizedDose = 2,
			NormalizedRate = 3
		}

		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnDone;
		private SydaRo.Chart Chart;
		private SydaRo.LevelMeterControl levelMeter;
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
		private System.Windows.Forms.Panel panelData;
		private SydaRo.ICTextBox txtY2;
		private System.Windows.Forms.ComboBox cboMode;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label lblPassFail;
		private System.Windows.Forms.Label lblUnits;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Label lbllevelMeter;
		/// <summary>
		/// A plain button used as a toggle: each click swaps Chart and panelData, and its caption
		/// names the view the next click will show.
		/// </summary>
		private System.Windows.Forms.Button chkView;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Timer timer1;

		/// <summary>
		/// Created in the constructor and disposed in Dispose. It receives the exposure row after
		/// each completed measurement.
		/// </summary>
		private ObteLix.ServiceLayer.Emu7200 emu7200;
		/// <summary>
		/// Null when the factory returns no detector for the configured type. Handlers are attached
		/// only when it is set.
		/// </summary>
		private ObteLix.Detector.DetectorBase detector = null;

	    /// <summary>
	    /// Backing field for Exposure. Start and detector_NewDataInvoked use this field directly
	    /// rather than the lazy getter.
	    /// </summary>
	    private ExposuresRow exposure = null;
		/// <summary>
		/// Holds StateMeasure, StateZero1 or StateZero10. It is set by Start, InternalZero and the
		/// completion and overrange handlers, and read by those handlers and OnZeroData to route
		/// detector events.
		/// </summary>
		private int m_MeasurementState;
		const int StateMeasure	= 0;
		const int StateZero1	= 1;
		const int StateZero10	= 2;

		/// <summary>
		/// Win32 index of the extended window style and the raised-edge flag, both passed to
		/// SetWindowLong in the constructor.
		/// </summary>
		const int GWL_EXSTYLE = -20;
		const int WS_EX_WINDOWEDGE = 0x100;

		int[] FrameRates = { 4000, 400 };

		/// <summary>
		/// Latest frame from the detector thread, written by detector_NewData or detector_ZeroData.
		/// It is read on the UI thread by the invoked handlers and by the level meter code in
		/// m_Measure_OnData.
		/// </summary>
		private replyData m_data = null;
		/// <summary>
		/// Progress dialog for zeroing, made once in the constructor and driven by BeginZero,
		/// SetZeroStatus and EndZero.
		/// </summary>
		private frmZero m_ZeroDlg;
		/// <summary>
		/// True when InternalMeasure started the zero, so the last zero completion calls
		/// InternalMeasure again. Zero sets it to false.
		/// </summary>
		private bool m_bMeasureAfterZero = false;

		/// <summary>
		/// Ten per-chamber values each. Every IsZeroed read and every InternalZero call replaces
		/// both arrays, and Start hands them to the exposure row.
		/// </summary>
		public double[] Offset;
		public double[] Leakage;
		/// <summary>
		/// Zero-run frames with nonzero AccTicks. OnZeroData uses the count to end each phase, and
		/// InternalZero empties the list.
		/// </summary>
		System.Collections.ArrayList m_ZeroFrames = new System.Collections.ArrayList();

		/// <summary>
		/// Builds the controls, sets up the meter and panel style, clears the display, then tries
		/// the detector connection and attaches its overrange and completion handlers.
		/// </summary>
		public Measurement( )
		{
			InitializeComponent();
			this.emu7200 = new Emu7200();
			IntPtr ptr;
			System.Collections.ArrayList array = new System.Collections.ArrayList();
			PercentColor percentColor = new PercentColor();
			// These set the meter colour bands by percent: index 4 from 0%, 2 from 20% and 0 from
			// 80%.
			percentColor.nColorIndex = 4;
			percentColor.nPercent = 0;
			PercentColor percentColor1 = new PercentColor();
			percentColor1.nColorIndex = 2;
			percentColor1.nPercent = 20;
			PercentColor percentColor2 = new PercentColor();
			percentColor2.nColorIndex = 0;
			percentColor2.nPercent = 80;

			array.Clear();
			array.Add( percentColor );
			array.Add( percentColor1 );
			array.Add( percentColor2 );
			this.levelMeter.alPercentColor = array;

			// A 0 to 100 range matches the percentage computed from the peak reading in
			// m_Measure_OnData.
			this.levelMeter.rangeMax = 100;
			this.levelMeter.rangeMin = 0;
			this.levelMeter.SetPos( 0 );

			// Puts the chart at the same spot as panelData, (2, 17), so the two views swapped by
			// chkView fill the same area.
			Chart.Location = new Point( 2, 17 );
			ptr = OpenNETCF.Windows.Forms.WinAPI.GetHWnd( this.panelData );
			// The panel's extended style is replaced outright with only the window-edge flag.
			OpenNETCF.Windows.Forms.WinAPI.SetWindowLong( ptr, GWL_EXSTYLE, WS_EX_WINDOWEDGE );

			// Clear also sets cboMode to index 0. A change of index raises SelectedIndexChanged,
			// which runs m_Measure_OnData against the still-empty row.
			this.Clear();

			// Two legend entries, one for each of the X and Y series that Clear and
			// m_Measure_OnData add.
			Chart.LegendArray = new string[]{"X","Y"};

			Title.BackColor = System.Drawing.SystemColors.ActiveCaption;

			// Create and initialize detector
            detector = DetectorFactory.getDetector(ObteLix.Util.SystemSettings.DetectorType);
			if( detector != null )
			{
				// A connection failure on the serial port is ignored, so the form still opens
				// without a link to the detector.
				detector.PortName = "COM2:";
				try
				{
					detector.Connect();
				}
				catch( OpenNETCF.IO.Serial.CommPortException )
				{
				}
			}

			// A new row replaces any row made earlier in the constructor, then its definition row
			// is set up.
			Exposure = new ExposuresRow();
			Exposure.ExposureDefsRow = new ExposureDefsRow();

			// Handlers are attached after the Connect attempt, when the factory gave a detector.
			if( detector != null )
				detector.OnOverrange += new DetectorBase.Overrange(detector_OnOverrange);

			m_ZeroDlg = new frmZero();

			if( detector != null )
				detector.OnMeasurementComplete += new DetectorBase.MeasurementComplete(detector_OnMeasurementComplete);
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The field is set to null even when it was already null, so a second dispose
				// leaves the detector alone.
				if (detector != null)
					detector.Dispose();
				detector = null;
				if (emu7200 != null)
				{
					emu7200.Dispose();
					emu7200 = null;
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The finalizer leaves managed members alone, so it does not touch the detector, emulator
		/// or controls off the UI thread.
		/// </summary>
		~Measurement()
		{
			Dispose( false );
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
      this.timer1 = new System.Windows.Forms.Timer();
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
      this.Chart.LabelsOnX = new string[] {
                                                                "0",
                                                                "1",
                                                                "2",
                                                                "3",
                                                                "4"};
      this.Chart.LegendArray = new string[] {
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
      this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // timer1
      // 
      this.timer1.Interval = 400;
      this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
      // 
      // Measurement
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
      this.Load += new System.EventHandler(this.OnFormLoad);
    }
		#endregion

		/// <summary>
		/// Also reached from m_Measure_OnOverrange with a null sender. Setting DialogResult closes
		/// the form when it is shown modally.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Stop();
			this.DialogResult = DialogResult.Cancel;
			if( OnMeasurementCanceled != null ) OnMeasurementCanceled();
		}

		/// <summary>
		/// Puts the form back in its pre-measurement state. It empties the row and every value box,
		/// hides results and pass/fail, shows Stop and the meter, and draws two all-zero five-point
		/// series.
		/// </summary>
		private void Clear()
		{
			Exposure.Clear();

			groupBox1.Visible = false;
			groupBox2.Visible = false;

			txtCax.Text = "";
			txtConstancy.Text = "";
			txtFlatnessX.Text = "";
			txtFlatnessY.Text = "";
			txtSymmetryX.Text = "";
			txtSymmetryY.Text = "";
			txtX1.Text = "";
			txtX2.Text = "";
			txtXn1.Text = "";
			txtXn2.Text = "";
			txtY1.Text = "";
			txtY2.Text = "";
			txtYn1.Text = "";
			txtYn2.Text = "";
			// Index 0 is Dose, so each measurement starts in dose mode whatever mode was last
			// shown.
			cboMode.SelectedIndex = 0;

			this.lblPassFail.Visible = false;
			this.lblPassFail.BringToFront();

			txtFlatnessX.flashOn = false;
			txtFlatnessY.flashOn = false;
			txtSymmetryX.flashOn = false;
			txtSymmetryY.flashOn = false;
			txtCax.flashOn = false;

			btnDone.Visible = false;
			btnStop.Visible = true;
			btnExport.Enabled = false;
			btnExport.Visible = false;

			Chart.YAxisMax = 8;
			Chart.AddZero = true;

			levelMeter.SetPos( 0 );
			levelMeter.Reset();

			levelMeter.Visible = true;
			this.lbllevelMeter.Visible = true;

			// Five points per series, one for each chart position from -2 to +2, matching the
			// labels set below.
			Points[] X_Series = { new Points(), new Points(), new Points(), new Points(), new Points() };
			Points[] Y_Series = { new Points(), new Points(), new Points(), new Points(), new Points() };

			X_Series[0].Value = 0;
			X_Series[1].Value = 0;
			X_Series[2].Value = 0;
			X_Series[3].Value = 0;
			X_Series[4].Value = 0;

			Y_Series[0].Value = 0;
			Y_Series[1].Value = 0;
			Y_Series[2].Value = 0;
			Y_Series[3].Value = 0;
			Y_Series[4].Value = 0;

			string[] Labels = { "-2", "-1", "0", "1", "2" };
			Chart.Series = new System.Collections.ArrayList();
			Chart.Series.Add( X_Series );
			Chart.Series.Add( Y_Series );

			Chart.YAxisMax = 8;
			Chart.AddZero = true;
			Chart.LabelsOnX = Labels;
			Chart.XAxisName = "Chambers";
			Chart.DrawGraph();
		}
		/// <summary>
		/// Called by the load timer. Refresh paints the cleared, retitled form before the zero or
		/// start dialogs in InternalMeasure can block.
		/// </summary>
		public void Measure()
		{
			Clear();
			this.Title.Text = "Results - " + Exposure.ExposureDefsRow.Name;
			this.Refresh();

			// Play the question sound
			SoundPlayer sp = new SoundPlayer("Question.wav");
			sp.Play();

			InternalMeasure();			
		}
		private void btnStop_Click(object sender, System.EventArgs e)
		{
			Stop();
		}
		/// <summary>
		/// Redraws the values and chart from the current exposure in the selected mode. It runs for
		/// each new frame and on every mode change, so switching mode needs no new data.
		/// </summary>
		private void m_Measure_OnData()
		{
			// Exactly one of these four branches runs, chosen by the two mode bits. Each reads the
			// same chamber indices through a different view of the exposure.
			if (!IsRateMode && !IsNormalized)
			{
				// Exposure is assigned to each view type without a cast, so ExposuresRow must
				// implement or convert to all four views.
				IDose dose = Exposure;
				// Boxes map to row indices: Cax 7, Xn1 2, Xn2 1, X1 8, X2 9, Y1 4, Yn1 6, Y2 3,
				// Yn2 5, Constancy 0. "F2" shows two decimals, so 1.5 becomes "1.50".
				txtCax.Text = dose[7].ToString("F2");
				txtXn1.Text =  dose[2].ToString("F2");
				txtXn2.Text =  dose[1].ToString("F2");
				txtX1.Text =  dose[8].ToString("F2");
				txtX2.Text =  dose[9].ToString("F2");
				txtY1 .Text = dose[4].ToString("F2");
				txtYn1.Text =  dose[6].ToString("F2");
				txtY2.Text =  dose[3].ToString("F2");
				txtYn2.Text =  dose[5].ToString("F2");
				txtConstancy.Text =  dose[0].ToString("F2");
			}
			if (IsRateMode && !IsNormalized)
			{
				IRate rate = Exposure;
				txtCax.Text = rate[7].ToString("F2");
				txtXn1.Text =  rate[2].ToString("F2");
				txtXn2.Text =  rate[1].ToString("F2");
				txtX1.Text =  rate[8].ToString("F2");
				txtX2.Text =  rate[9].ToString("F2");
				txtY1 .Text = rate[4].ToString("F2");
				txtYn1.Text =  rate[6].ToString("F2");
				txtY2.Text =  rate[3].ToString("F2");
				txtYn2.Text =  rate[5].ToString("F2");
				txtConstancy.Text =  rate[0].ToString("F2");
			}
			if (!IsRateMode && IsNormalized)
			{
				INormalizedDose dose = Exposure;
				txtCax.Text = dose[7].ToString("F2");
				txtXn1.Text =  dose[2].ToString("F2");
				txtXn2.Text =  dose[1].ToString("F2");
				txtX1.Text =  dose[8].ToString("F2");
				txtX2.Text =  dose[9].ToString("F2");
				txtY1 .Text = dose[4].ToString("F2");
				txtYn1.Text =  dose[6].ToString("F2");
				txtY2.Text =  dose[3].ToString("F2");
				txtYn2.Text =  dose[5].ToString("F2");
				txtConstancy.Text =  dose[0].ToString("F2");
			}
			if (IsRateMode && IsNormalized)
			{
				INormalizedRate rate = Exposure;
				txtCax.Text = rate[7].ToString("F2");
				txtXn1.Text =  rate[2].ToString("F2");
				txtXn2.Text =  rate[1].ToString("F2");
				txtX1.Text =  rate[8].ToString("F2");
				txtX2.Text =  rate[9].ToString("F2");
				txtY1 .Text = rate[4].ToString("F2");
				txtYn1.Text =  rate[6].ToString("F2");
				txtY2.Text =  rate[3].ToString("F2");
				txtYn2.Text =  rate[5].ToString("F2");
				txtConstancy.Text =  rate[0].ToString("F2");
			}

			Points [] X = new Points[] { new Points(), new Points(), new Points(), new Points(), new Points() };
			Points [] Y = new Points[] { new Points(), new Points(), new Points(), new Points(), new Points() };
			string[] labels = new string[5];

			if (!IsRateMode && !IsNormalized)
			{
				IDose dosedata = Exposure;

				// Chart order runs from -2 to +2 chambers. X uses indices 1, 2, 7, 8, 9 and Y uses
				// 5, 6, 7, 4, 3. Index 7 is the centre shared by both axes, and index 0 appears
				// only in the Constancy field.
				X[0].Value = (float)dosedata[1];
				X[1].Value = (float)dosedata[2];
				X[2].Value = (float)dosedata[7];
				X[3].Value = (float)dosedata[8];
				X[4].Value = (float)dosedata[9];

				Y[0].Value = (float)dosedata[5];
				Y[1].Value = (float)dosedata[6];
				Y[2].Value = (float)dosedata[7];
				Y[3].Value = (float)dosedata[4];
				Y[4].Value = (float)dosedata[3];

				labels[0] = "-2";
				labels[1] = "-1";
				labels[2] = "0";
				labels[3] = "1";
				labels[4] = "2";

				Chart.YAxisName = "cGy";
			}
			if (IsRateMode && !IsNormalized)
			{
				IRate dosedata = Exposure;

				X[0].Value = (float)dosedata[1];
				X[1].Value = (float)dosedata[2];
				X[2].Value = (float)dosedata[7];
				X[3].Value = (float)dosedata[8];
				X[4].Value = (float)dosedata[9];

				Y[0].Value = (float)dosedata[5];
				Y[1].Value = (float)dosedata[6];
				Y[2].Value = (float)dosedata[7];
				Y[3].Value = (float)dosedata[4];
				Y[4].Value = (float)dosedata[3];

				labels[0] = "-2";
				labels[1] = "-1";
				labels[2] = "0";
				labels[3] = "1";
				labels[4] = "2";

				Chart.YAxisName = "cGy/min";
			}
			if (!IsRateMode && IsNormalized)
			{
				INormalizedDose dosedata = Exposure;

				X[0].Value = (float)dosedata[1];
				X[1].Value = (float)dosedata[2];
				X[2].Value = (float)dosedata[7];
				X[3].Value = (float)dosedata[8];
				X[4].Value = (float)dosedata[9];

				Y[0].Value = (float)dosedata[5];
				Y[1].Value = (float)dosedata[6];
				Y[2].Value = (float)dosedata[7];
				Y[3].Value = (float)dosedata[4];
				Y[4].Value = (float)dosedata[3];

				labels[0] = "-2";
				labels[1] = "-1";
				labels[2] = "0";
				labels[3] = "1";
				labels[4] = "2";

				Chart.YAxisName = "cGy (norm)";
			}
			if (IsRateMode && IsNormalized)
			{
				INormalizedRate dosedata = Exposure;

				X[0].Value = (float)dosedata[1];
				X[1].Value = (float)dosedata[2];
				X[2].Value = (float)dosedata[7];
				X[3].Value = (float)dosedata[8];
				X[4].Value = (float)dosedata[9];

				Y[0].Value = (float)dosedata[5];
				Y[1].Value = (float)dosedata[6];
				Y[2].Value = (float)dosedata[7];
				Y[3].Value = (float)dosedata[4];
				Y[4].Value = (float)dosedata[3];

				labels[0] = "-2";
				labels[1] = "-1";
				labels[2] = "0";
				labels[3] = "1";
				labels[4] = "2";

				Chart.YAxisName = "cGy/min (norm)";
			}
			// A new series list is built on every call, so the chart never holds data from a
			// previous frame or mode.
			Chart.Series = new System.Collections.ArrayList();
			Chart.Series.Add( X );
			Chart.Series.Add( Y );

			Chart.YAxisMax = 8;
			Chart.AddZero = true;
			Chart.LabelsOnX = labels;
			Chart.XAxisName = "Chambers";
			Chart.DrawGraph();

			// The units label follows the axis name, for example "cGy/min (norm)" in Normalized
			// Rate mode.
			lblUnits.Text = Chart.YAxisName;

			// If the Stop button was disabled, the first data frame turns it back on.
			if( !btnStop.Enabled )
				btnStop.Enabled = true;

			if( null != m_data )
			{
				// The peak covers every ADCData entry, including index 0, not just the charted
				// chambers.
				uint m_PixMax = 0;
				foreach (ushort pix in m_data.ADCData )
				{
					if( pix > m_PixMax )
						m_PixMax = pix;
				}
				// The peak raw reading is scaled to a 0–100 meter assuming a 12-bit range: 4095
				// gives 100, and 2048 gives 50.
				levelMeter.SetPos( (int)(((double)m_PixMax/(double)4095)*100.0) );
			}
	}
		/// <summary>
		/// Switches the form into its result state: Done and Export replace Stop, and the meter is
		/// hidden.
		/// </summary>
		private void m_Measure_OnMeasurementComplete()
		{
			btnStop.Visible = false;
			btnDone.Visible = true;
			btnExport.Enabled = true;
			btnExport.Visible = true;
			levelMeter.Visible = false;
			this.lbllevelMeter.Visible = false;

			ExposuresRow dose = Exposure;
			txtFlatnessX.Text = dose.FlatnessX.ToString("F2");
			txtFlatnessY.Text = dose.FlatnessY.ToString("F2");
			txtSymmetryX.Text = dose.SymmetryX.ToString("F2");
			txtSymmetryY.Text = dose.SymmetryY.ToString("F2");

			// A failing check makes its box flash. For example, FlatXPass false sets
			// txtFlatnessX.flashOn to true.
			txtFlatnessX.flashOn = !dose.FlatXPass;
			txtFlatnessY.flashOn = !dose.FlatYPass;
			txtSymmetryX.flashOn = !dose.SymmXPass;
			txtSymmetryY.flashOn = !dose.SymmYPass;
			txtCax.flashOn = !dose.CaxPass;
			lblPassFail.Text = dose.Passed ? "Pass" : "Fail";
			lblPassFail.Visible = true;
			lblPassFail.BringToFront();

			SoundPlayer sp;
			if (dose.Passed)
			{
				sp = new SoundPlayer("Pass.wav");
			}
			else
			{
				sp = new SoundPlayer("Fail.wav");
			}
			sp.Play();
			// Results are sent only after a completed measurement, never for a canceled or
			// overranged one.
			emu7200.Send( dose );

			// The flatness and symmetry boxes are shown only now, after their values are filled
			// in.
			groupBox1.Visible = true;
			groupBox2.Visible = true;
				}
		/// <summary>
		/// An OK result closes a modal form. m_Measure_OnMeasurementCanceled also calls this.
		/// </summary>
		private void btnDone_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}
		private void OnChangeMode(object sender, System.EventArgs e)
		{
			m_Measure_OnData();
		}
		/// <summary>
		/// Asks for a file, resolves a clash with an existing file, then writes the header and the
		/// rows. The registry key is closed on both the early return and the normal end.
		/// </summary>
		private void btnExport_Click(object sender, System.EventArgs e)
		{
			SaveAsDlg sa = new SaveAsDlg();
			// CreateSubKey opens the key, or makes it if it is missing, so the read below always
			// has a key.
			OpenNETCF.Win32.RegistryKey key = OpenNETCF.Win32.Registry.LocalMachine.CreateSubKey(@"ObteLix");
			string strValue = (string)key.GetValue(@"LastExportFolder", @"File Store");
			DialogResult result = sa.ShowDialog();
			if(result == DialogResult.OK)
			{
				// Yes deletes the file before writing; No appends the new header and data to the
				// existing file.
				if (System.IO.File.Exists(sa.FullPath))
				{
					// The default button is the third one, Cancel, so pressing Enter leaves the
					// existing file untouched.
					DialogResult result1 = MessageBox.Show("The file already exists.  Select Yes to overwrite, No to append, or Cancel to cancel.", "File Exists", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
					if( result1 == DialogResult.Yes )
					{
						System.IO.File.Delete(sa.FullPath);
					}
					else if( result1 == DialogResult.Cancel )
					{
						key.Close();
						return;
					}
				}

				// The full file path is stored under the key named for the last folder, and the
				// value read above is not used.
				key.SetValue(@"LastExportFolder", sa.FullPath);
				Exposure.SaveHeaderToFile( sa.FullPath );
				Exposure.SaveToFile(sa.FullPath);
			}
			key.Close();
		}
		private void chkView_Click(object sender, System.EventArgs e)
		{
			Chart.Visible = !Chart.Visible;
			// panelData takes the opposite of the new chart state, so exactly one of the two is
			// visible after each click.
			panelData.Visible = !Chart.Visible;
			if( Chart.Visible )
				this.chkView.Text = "Grid";
			else
				this.chkView.Text = "Chart";
		}

		private bool IsRateMode
		{
			get
			{
				// Mode index is treated as two bits: bit 0 (value 1) selects rate, so Rate (1) and
				// NormalizedRate (3) are rate modes. The enum values must keep this bit layout to
				// match the combo box order.
				return Convert.ToBoolean(cboMode.SelectedIndex & (int)enumMode.Rate);
			}
		}
		private bool IsNormalized
		{
			get
			{
				// Bit 1 (value 2) selects normalisation, so NormalizedDose (2) and NormalizedRate
				// (3) are normalised. This relies on cboMode items being added in enum order.
				return Convert.ToBoolean( cboMode.SelectedIndex & (int)enumMode.NormalizedDose );
			}
		}

		private void m_Measure_OnMeasurementCanceled()
		{
			// A canceled measurement closes the form with OK, the same as pressing Done.
			btnDone_Click( null, EventArgs.Empty );
		}
		private void m_Measure_OnOverrange()
		{
			MessageBox.Show("Detector overrange:  A detector overrange indicates that the sample range is set too long.  Shorten the sample time and try the measurement again.");
			// After an overrange the form is stopped and closed with Cancel.
			btnCancel_Click( null, EventArgs.Empty );
		}

		#region Detector Code
		public ExposuresRow Exposure
		{
			get
			{
				// The row is created lazily so that Clear, which the constructor calls through
				// Exposure, never hits a null row.
				if (null == exposure)
					exposure = new ExposuresRow();
				return exposure;
			}
			set
			{
				exposure = value;
			}
		}
		public ExposureDefsRow ExpDef
		{
			get
			{
				// The definition row is created on demand so callers can read it before one is
				// assigned.
				if (null == Exposure.ExposureDefsRow)
					Exposure.ExposureDefsRow = new ExposureDefsRow();
				return Exposure.ExposureDefsRow;
			}
			set
			{
				Exposure.ExposureDefsRow = value;
			}
		}

		/// <summary>
		/// Pass-through to the current exposure row. A value set here belongs to that row and does
		/// not carry over if Exposure is replaced.
		/// </summary>
		public double Temperature
		{
			get { return Exposure.Temperature; }
			set { Exposure.Temperature = value; }
		}

		public double Pressure
		{
			get { return Exposure.Pressure; }
			set { Exposure.Pressure = value; }
		}

		public void InternalMeasure()
		{
			// If the detector has not been zeroed, cancel the measurement and zero it.
			if( !IsZeroed )
			{
				m_bMeasureAfterZero = true;
				InternalZero();
				return;
			}

			// If ExpDef.StartTrig == 0 start trigger is set to Manual
			// Show start dialog to proceed with measurement.
			if( (ExpDef.StartTrig == MeasurementTriggers.Manual) )
			{
				// Modal start prompt. Cancel closes it and cancels the whole form; OK disposes it
				// and goes on.
				frmStart frm = new frmStart();
				frm.ShowDialog();

    			if (frm.DialogResult != DialogResult.OK)
				{
					frm.Close();
					this.DialogResult = DialogResult.Cancel;
					if( OnMeasurementCanceled != null ) OnMeasurementCanceled();
					return;
				}
				else
					frm.Dispose();
			}

			// IsZeroed is checked again here because it rereads the offset file. A read failure at
			// this point skips starting.
			if (IsZeroed)
				Start();
		}

		/// <summary>
		/// Sets up and starts one measurement. It throws MeasurementException when no definition
		/// row exists or the detector refuses to start.
		/// </summary>
		public void Start()
		{
			// Check if high voltage is on.
			// In case there is no HV, warn the user.
			replyStatus stat = detector.GetStatus();
			// A null status and HV off give different warnings, but the measurement goes on in
			// either case.
			if( stat == null)
				MessageBox.Show( "Attention: Unable to read high voltage status" );
			else if( !stat.HVOn )
				MessageBox.Show( "Attention: High Voltage is not ON!" );

			// State must be set before subscribing, so the completion handler routes to the
			// measurement branch rather than zeroing.
			m_MeasurementState = StateMeasure;
			// Connect to NewData event
			detector.NewData += new DetectorBase.DataArrived(detector_NewData);

			// Load offset and leakage
			exposure.Leakage = Leakage;
			exposure.Offset = Offset;

			ExposureDefsRow expDef = Exposure.ExposureDefsRow;
			if( null == expDef )
				throw new MeasurementException("ExpDef is null");

			// Calculate frame speed
			long FrameTicks = DetectorBase.SecsToTicks( expDef.FrameRate );

			// Setup start trigger condition
			switch( expDef.StartTrig )
			{
				case MeasurementTriggers.Manual:
					detector.StartTrigger = Trigger.Manual;
					break;

				case MeasurementTriggers.Threshold:
					detector.StartTrigger = Trigger.Threshold;
					// Start and stop threshold share the single detector Threshold, so a threshold
					// stop overwrites a threshold start with the same dose value.
					detector.Threshold = (long)(exposure.cGyToCounts(expDef.DoseThreshold));
					break;
			}

			// Setup stop trigger condition
			switch( expDef.StopTrig )
			{
				case MeasurementTriggers.Manual:
					detector.StopTrigger = Trigger.Manual;
					break;

				case MeasurementTriggers.Threshold:
					detector.StopTrigger = Trigger.Threshold;
					detector.Threshold = (long)(exposure.cGyToCounts(expDef.DoseThreshold));
					break;

				case MeasurementTriggers.TimeLimit:
					detector.StopTrigger = Trigger.FrameCount;
					// Frames allowed = time limit in ticks divided by ticks per frame, cut to 16
					// bits. For example, if the limit is 100 times the frame length, MaxFrames is
					// 100; a quotient above 65535 wraps.
					detector.MaxFrames = (long)(ushort)(DetectorBase.SecsToTicks(expDef.TimeLimit) / FrameTicks);
					break;
			}

			// Frame length is cast to ushort, so it must fit in 16 bits of ticks.
			detector.SetRange( 4, (ushort)FrameTicks, 0 );
			// Cleared after trigger setup and just before starting, so frames from any earlier run
			// are not mixed into this one.
			Exposure.Clear();

			// Start measurement
			if( !( detector.StartMeasurement() ) )
				throw new MeasurementException( "Start measurement failed" );
		}

		/// <summary>
		/// Called by btnStop_Click and btnCancel_Click. Reading IsZeroed here also reloads Offset
		/// and Leakage from the file.
		/// </summary>
		public void Stop()
		{
			// Stop is sent only when offsets exist on disk. A failed stop throws.
			if( IsZeroed )
				if( !(detector.StopMeasurement() ) )
					throw new MeasurementException( "Stop measurement failed" );
		}

		#endregion

		private void detector_NewData(object local_detector, replyData data)
		{
			m_data = data;
			// Detector events come from another thread, so data is parked in m_data and handled on
			// the UI thread. A newer frame arriving before the invoke runs replaces the parked
			// one.
			Invoke( new EventHandler( detector_NewDataInvoked ) );
		}

		/// <summary>
		/// Adds the parked frame's tick counts and ten ADC channels to the row, raises OnNewFrame,
		/// then redraws. The redraw runs even when no frame is parked.
		/// </summary>
		private void detector_NewDataInvoked(object local_detector, EventArgs e)
		{
			replyData data = m_data;
			if( null != data )
			{
				// ADCData must hold at least ten entries, indices 0 to 9, one per chamber in row
				// order.
				exposure.AddFrame( (int)data.FrameTicks,
					               (int)data.AccTicks,
					               (int)data.ADCData[0],
					               (int)data.ADCData[1], 
					               (int)data.ADCData[2], 
					               (int)data.ADCData[3], 
					               (int)data.ADCData[4], 
					               (int)data.ADCData[5], 
					               (int)data.ADCData[6], 
					               (int)data.ADCData[7], 
					               (int)data.ADCData[8], 
					               (int)data.ADCData[9]);
				if( OnNewFrame != null ) OnNewFrame( data );
			}
			m_Measure_OnData();
		}

		/// <summary>
		/// Zero-run counterpart of detector_NewData: it parks the frame and marshals OnZeroData to
		/// the UI thread.
		/// </summary>
		private void detector_ZeroData(object sender, replyData data)
		{
			m_data = data;
			Invoke( new EventHandler( OnZeroData ) );
		}

		/// <summary>
		/// Invoke blocks the detector thread until the UI handler returns, so a state change made
		/// there is seen by the next event.
		/// </summary>
		private void detector_OnMeasurementComplete()
		{
			Invoke( new EventHandler( detector_OnMeasurementCompleteInvoked ) );
		}

		private void detector_OnMeasurementCompleteInvoked(object sender, EventArgs e)
		{
			// One completion event serves three phases. Measure ends the run. StateZero1 (short
			// frames, 400) moves to StateZero10 with longer frames (4000) on the same NewData
			// handler. The final phase unhooks zero data and computes offsets.
			if( StateMeasure == m_MeasurementState )
			{
				m_Measure_OnMeasurementComplete();
				// Removing with a new delegate works because delegates compare equal by target and
				// method.
				detector.NewData -= new DetectorBase.DataArrived(detector_NewData);
				if( OnMeasurementComplete != null ) OnMeasurementComplete();
			}
			else if( StateZero1 == m_MeasurementState )
			{
				m_MeasurementState = StateZero10;
				detector.SetRange(4, 4000, 0);
				detector.StartMeasurement();
			}
			else
			{
				detector.NewData -= new DetectorBase.DataArrived(detector_ZeroData);
				// Must run before a queued measurement restarts, since IsZeroed and Start read
				// Offset and Leakage.
				getOffsetLeakage();
				m_ZeroDlg.EndZero();
				if( m_bMeasureAfterZero )
					InternalMeasure();
			}
		}

		/// <summary>
		/// Counts zero frames and stops the detector at the end of each phase. For example, frames
		/// with AccTicks 0, 5, 7 and 9 leave 3 kept frames after the fourth event, which ends phase
		/// one.
		/// </summary>
		private void OnZeroData(object sender, EventArgs e)
		{
			if (null == m_data)
				return;

			int med = m_data.ADCData[2];
			WriteStatus("Frame count: " + m_ZeroFrames.Count.ToString());
			if (m_data.AccTicks != 0)
			{
				m_ZeroFrames.Add(m_data);
			}

			// The first zero phase stops after 3 kept frames; the second adds 3 more to reach 6 in
			// total. Frames with AccTicks of 0 are not counted.
			if (StateZero1 == m_MeasurementState && 3 == m_ZeroFrames.Count)
			{
				detector.StopMeasurement();
			}
			if( 6 == m_ZeroFrames.Count )
			{
				WriteStatus("Done Zeroing");
				detector.StopMeasurement();
			}

			// The dialog shows the count after this frame is handled, from 0 up to 6.
			m_ZeroDlg.SetZeroStatus( m_ZeroFrames.Count );
		}

		/// <summary>
		/// Public zero that does not start a measurement afterwards.
		/// </summary>
		public void Zero()
		{
			m_bMeasureAfterZero = false;
			InternalZero();
		}

		private void InternalZero()
		{
			// Invoke in the detector handlers needs a window handle, so one is made here if the
			// form has not been shown yet.
			if (!IsHandleCreated) CreateHandle();
			// Fresh arrays, so values from an earlier read are not kept.
			Offset = new double[10];
			Leakage = new double[10];

			m_ZeroFrames.Clear();

			// Manual triggers leave the length of each phase to the frame count in OnZeroData
			// rather than a threshold or a frame limit.
			detector.StartTrigger = Trigger.Manual;
			detector.StopTrigger = Trigger.Manual;

			// State is set before subscribing and starting, so the first frames and the first
			// completion are routed to zero phase one.
			m_MeasurementState = StateZero1;
			detector.NewData += new DetectorBase.DataArrived(detector_ZeroData);
			detector.SetRange(4, 400, 0);

			m_ZeroDlg.BeginZero();
			detector.StartMeasurement();
		}

		private void WriteStatus(string newString)
		{
		}

		public bool IsZeroed
		{
			get 
			{ 
				string offsetString;
				int i;
				string[] tokens;

				// Getting IsZeroed overwrites Offset and Leakage with a fresh read of the file, so
				// every check also reloads them. Values set by a zero run are replaced by whatever
				// the file holds.
				Offset = new double[10];
				Leakage = new double[10];

				if (System.IO.File.Exists(@"Offsets"))
				{
					using (System.IO.StreamReader offsetStream = System.IO.File.OpenText(@"Offsets"))
					{
						// The file must hold ten lines of "offset<TAB>leakage", one per chamber. A
						// short file or a line with one token ends the read with an error box and
						// reports not zeroed.
						for (i=0; i<10; i++)
						{
							try
							{
								offsetString = offsetStream.ReadLine();
								tokens = offsetString.Split('\t');
								Offset[i] = Convert.ToDouble(tokens[0]);
								Leakage[i] = Convert.ToDouble(tokens[1]);
							}
							catch (System.Exception e)
							{
								MessageBox.Show("Error reading offset file: " + e.Message);
								return false;
							}
						}
					}
					// True only when all ten lines parse; a missing file means false with no
					// message.
					return true;
				}
				return false;
			}
		}


		/// <summary>
		/// Marshals the overrange event to the UI thread, like the other detector handlers.
		/// </summary>
		private void detector_OnOverrange()
		{
			Invoke( new EventHandler( detector_OnOverrangeInvoked ) );
		}

		private void detector_OnOverrangeInvoked(object sender, EventArgs e)
		{
			// The subscription removed is chosen by the current phase. State is reset to Measure
			// so a late completion event is not treated as zeroing.
			if( StateMeasure == m_MeasurementState )
			{
				detector.NewData -= new DetectorBase.DataArrived(detector_NewData);
			}
			else
			{
				detector.NewData -= new DetectorBase.DataArrived(detector_ZeroData);
			}

			m_MeasurementState = StateMeasure;
			m_Measure_OnOverrange();
		}

		private void OnFormLoad(object sender, System.EventArgs e)
		{
			Clear();
			// The measurement starts from a one-shot timer after loading, so the form is drawn
			// before any modal zero or start dialog appears.
			timer1.Enabled = true;
		}

		/// <summary>
		/// The timer is disabled first so it cannot fire again while Measure's modal dialogs pump
		/// messages.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			Measure();
		}
	}
}
