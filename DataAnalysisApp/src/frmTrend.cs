/*
 * Shows a dialog that charts one measured parameter for the exposures of a single definition
 * across a chosen date range. Setting ExposureDefinitionID does the loading: it fetches and sorts
 * the exposure rows, fills the settings labels, binds each row to its definition and baseline,
 * then calls UpdateWindow. UpdateWindow keeps the rows inside the picker range and builds one
 * chart point per row, with optional limit lines. It then hands the series and date labels to the
 * chart, or shows the no-data label if no row falls in range. Changes to the date pickers or the
 * parameter combo re-run UpdateWindow through OnTrend.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using SydaRo;
using ObteLix.GuiServices;
using ObteLix.ServiceLayer;
using OpenNETCF;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Win32;
using DateTimePickerControl;

namespace DataAnalysisApp
{
	public class frmTrend : Form
	{
		/// <summary>
		/// Window style bits used by the constructor. The two edge styles give panelExposureInfo
		/// its sunken border, and WS_BORDER with SS_CENTER frame lblNDA and center its text.
		/// </summary>
		private const int GWL_EXSTYLE = -20;
		private const int WS_EX_WINDOWEDGE = 0x0100;
		private const int WS_EX_CLIENTEDGE = 0x0200;
		private const int WS_BORDER = 0x00800000;
		private const int SS_CENTER = 0x0001;

		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.ComboBox comboParameter;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Panel panelExposureInfo;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private OpenNETCF.Windows.Forms.ButtonEx btnExposureInfo;
		private Chart Chart;
		private Label lblName;
		private Label lblMURate;
		private Label lblCollimator;
		private Label lblMUDose;
		private Label lblBuildup;
		private Label lblMachine;
		private Label lblGantryAngle;
		private Label lblSID;
		private Label lblSSD;
		private Label lblFieldsize;
		private Label lblEnergy;
		private Panel panel1;
		private TextBox txtNumber;
		private Label label1;
		private ComboBox comboWindow;
		private Label label3;
		private Label label15;
		private Label lblNDA;
		private Label placedtpStart;
		private Label placedtpEnd;
		private Label label16;
		private DateTimePickerControl.DateTimePicker dtpStart;
		private Label Title;
		private DateTimePickerControl.DateTimePicker dtpEnd;
		/// <summary>
		/// Backing value for ExposureDefinitionID. Guid.Empty means no definition has been
		/// assigned, and UpdateWindow then draws nothing.
		/// </summary>
		private Guid m_ExposureDefinitionID;
		/// <summary>
		/// Rows for the current definition, loaded and sorted once in the ExposureDefinitionID
		/// setter and reused on every redraw. It is null until that setter runs.
		/// </summary>
		private ExposuresDataTable edt;

		public frmTrend()
		{
			InitializeComponent();

			// Setup replaced controls
			// Start date/time
			dtpStart = new DateTimePickerControl.DateTimePicker();
			dtpStart.Font = placedtpStart.Font;
			dtpStart.Format = DateTimePickerControl.DateTimePickerFormat.Short;
			dtpStart.Location = placedtpStart.Location;
			dtpStart.Size = placedtpStart.Size;
			// This fixed value is overwritten further down by the last-month default.
			dtpStart.Value = new DateTime(2004,7,20,15,32,39,300);
			dtpStart.BackColor = SystemColors.Window;
			// End date/time
			dtpEnd = new DateTimePickerControl.DateTimePicker();
			dtpEnd.Font = placedtpEnd.Font;
			dtpEnd.Format = DateTimePickerControl.DateTimePickerFormat.Short;
			dtpEnd.Location = placedtpEnd.Location;
			dtpEnd.Size = placedtpEnd.Size;
			dtpEnd.Value = new DateTime(2004,7,20,15,32,39,300);
			dtpEnd.BackColor = SystemColors.Window;
			// Cleanup controls
			this.Controls.Add(dtpEnd);
			this.Controls.Add(dtpStart);
			// The placeholder labels only supply font, position and size for the pickers. They are
			// removed once those are copied.
			this.Controls.Remove(placedtpEnd);
			this.Controls.Remove(placedtpStart);

			// Give the exposure information panel a three-dimensional border
			IntPtr hWnd = WinAPI.GetHWnd(this.panelExposureInfo);
			// SetWindowLong replaces the whole extended style with just these two bits.
			OpenNETCF.Win32.Win32Window.SetWindowLong(hWnd, GWL_EXSTYLE, WS_EX_CLIENTEDGE | WS_EX_WINDOWEDGE);
			
			// Make the exposure information panel invisible by default
			panelExposureInfo.BringToFront();
			panelExposureInfo.Visible = false;
			// The panel is moved from its designer position to sit over the chart, hidden until
			// the info button toggles it.
			panelExposureInfo.Location = new Point(5, 16);

			// Default to the last month
			dtpStart.Value = DateTime.Today;
			// AddMonths clamps to the end of the shorter month, so on 31 March the start becomes
			// the last day of February.
			dtpStart.Value = dtpStart.Value.AddMonths(-1);
			dtpEnd.Value = DateTime.Today;

			// Binding to the enum values replaces the designer's text items, so SelectedItem is a
			// WindowSelection or TrendParameter value and can be cast to int.
			comboWindow.DataSource = EnumEx.GetValues(typeof(frmTrend.WindowSelection));
			// Assigning DataSource can raise comboParameter's SelectedIndexChanged, which is wired
			// to OnTrend in InitializeComponent. UpdateWindow's Guid.Empty guard makes that early
			// call harmless.
			comboParameter.DataSource = EnumEx.GetValues(typeof(frmTrend.TrendParameter));

			// The no-data label takes the chart's exact bounds so that it covers it.
			lblNDA.Location = Chart.Location;
			lblNDA.Size = Chart.Size;
			lblNDA.BackColor = Color.White;
			// Center the "No Data Available" text and give it a border
			hWnd = WinAPI.GetHWnd(this.lblNDA);
			OpenNETCF.Win32.Win32Window.SetWindowStyle(hWnd, WS_BORDER | SS_CENTER);
			Chart.Visible = false;
			lblNDA.Visible = true;

			// Setup the graph to have defaults
			Chart.LegendArray = new string[] {"trend"};

			// The handlers are attached only after the default dates are set, so setting those
			// defaults does not trigger a redraw.
			this.dtpEnd.ValueChanged += new EventHandler(OnTrend);
			this.dtpStart.ValueChanged += new EventHandler(OnTrend);
			this.Title.BackColor = System.Drawing.SystemColors.ActiveCaption;
		}

		/// <summary>
		/// GetStartDate compares the selected item as an int against these members, so their order
		/// fixes the switch cases.
		/// </summary>
		enum WindowSelection
		{
			Days,
			Weeks,
			Months
		}

		/// <summary>
		/// Members up to X2 are used by UpdateWindow as column indexes into ExposuresRow. For
		/// example, CentralAxisDose is 7 and reads column 7, so the first ten members must follow
		/// the table's column order. The four members after X2 are the ones handled by
		/// UpdateWindow's switch.
		/// </summary>
		enum TrendParameter
		{
			Constancy,
			Xn2,
			Xn1,
			Y2,
			Y1,
			Yn2,
			Yn1,
			CentralAxisDose,
			X1,
			X2,
			FlatnessX,
			FlatnessY,
			SymmetryX,
			SymmetryY
		}

		private string lblExposure
		{
			// This property is write-only. It exists only to prefix the title bar text.
			set { this.Title.Text = "Trend - " + value.ToString(); }
		}

		#region Events

		private void btnDone_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult before Close lets a caller using ShowDialog see OK.
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnExposureInfo_Click(object sender, System.EventArgs e)
		{
			// Each click flips visibility, so the same button both opens and closes the panel.
			panelExposureInfo.Visible = !panelExposureInfo.Visible;
		}

		public Guid ExposureDefinitionID
		{
			get
			{
				return m_ExposureDefinitionID;
			}
			// This setter is the entry point that fills the form, and the rest of the form depends
			// on its order of steps. The rows are sorted before the redraw. The labels and the
			// baseline bindings are set before UpdateWindow reads them.
			set
			{
				m_ExposureDefinitionID = value;
			
				edt = Exposures.Get(m_ExposureDefinitionID);
				// UpdateWindow stops at the first row past the end date, so this sort has to
				// happen before any redraw.
				edt.Sort();
			
				ExposureDefsRow edr = ExposureDefs.FindByID(m_ExposureDefinitionID);
				lblExposure = edr.Name ;

				lblName.Text = "Exposures settings for " + edr.Name;
				lblBuildup.Text = edr.Buildup;
				lblCollimator.Text = edr.CollimatorAngle;
				lblEnergy.Text = edr.Energy;
				lblFieldsize.Text = edr.FieldSize;
				lblGantryAngle.Text = edr.GantryAngle;
				lblMachine.Text = edr.MachinesRow.Name;
				lblMUDose.Text = edr.MUDose;
				lblMURate.Text = edr.MURate;
				lblSID.Text = edr.SID;
				lblSSD.Text = edr.SSD;

				// All baselines are loaded once and then looked up by ID for each row, instead of
				// being fetched per row.
				BaselinesDataTable b = Baselines.GetAll();
				foreach (ExposuresRow e in edt)
				{
					// Each row is bound to its definition and baseline here, so UpdateWindow can
					// read er.BaselinesRow without a lookup. Rows with an empty BaselineID are
					// left unbound.
					e.ExposureDefsRow = edr;
					// Bind baseline if not none
					if (e.BaselineID != Guid.Empty)
						e.BaselinesRow = b.FindByID(e.BaselineID);
				}
				edr = null;

				UpdateWindow();
			}
		}

		/// <summary>
		/// Rebuilds the chart from edt for the current pickers and parameter. Each call clears the
		/// series first, so the chart holds one series at a time.
		/// </summary>
		private void UpdateWindow()
		{
			// Date and parameter events can fire before an exposure is assigned. This guard makes
			// them do nothing until then.
			if (ExposureDefinitionID == Guid.Empty)
				return;

			if (edt == null)
				return;

			Cursor.Current = Cursors.WaitCursor;

			DateTime sd, ed;
			// A reversed range is swapped instead of producing an empty chart.
			if (dtpStart.Value <= dtpEnd.Value) 
			{
				sd = dtpStart.Value;
				ed = dtpEnd.Value;
			}
			else
			{
				sd = dtpEnd.Value;
				ed = dtpStart.Value;
			}
			// The end is moved to midnight of the following day, so readings taken at any time on
			// the end date are kept.
			ed = ed.AddDays(1);

			ArrayList a = new ArrayList();
			Chart.Series.Clear();
			// The label array is sized for every row, so entries past the last plotted point stay
			// null.
			string[] ls = new string[edt.Count];
			int i = 0;

			foreach (ExposuresRow er in edt)
			{
				if (er.DateStamp < sd)
					continue;
				// Breaking here instead of skipping assumes the table is in ascending DateStamp
				// order after the Sort in ExposureDefinitionID.
				if (er.DateStamp > ed)
					break;

				Points p = new Points();
				BaselinesRow b = null;
				if (er.BaselineID != Guid.Empty)
					b = er.BaselinesRow;

				// Get the current trending parameter.
				if ((int)comboParameter.SelectedItem <= (int)TrendParameter.X2)
				{
					// Get value
					p.Value = (float)(er[(int)comboParameter.SelectedItem]);
					Chart.YAxisName = "cGy";
					// Limit lines are drawn only for central axis dose, and only when a baseline
					// is bound and both CaxHigh and CaxLow are non-zero. A zero in either one
					// means no limits.
					if (TrendParameter.CentralAxisDose == (TrendParameter)comboParameter.SelectedItem)
						if (b != null)
							if ((er.CaxHigh != 0) && (er.CaxLow != 0))
							{
								// The limits are Chamber8 of the baseline scaled by the high and
								// low percentage offsets.
								p.ErrorMax = (float)(b.Chamber8*(1+er.CaxHigh/100));
								p.ErrorMin = (float)(b.Chamber8*(1+er.CaxLow/100));
								p.DrawLimitLine = true;
							}
				}
				else
				{
					// The remaining four parameters are plotted in percent, and each chooses its
					// field and limit percentage in the switch below.
					Chart.YAxisName = "Percent";
					switch ((TrendParameter)comboParameter.SelectedItem)
					{
						case TrendParameter.FlatnessX:
							p.Value = (float)er.FlatnessX;
							// Flatness and symmetry limits under IEC are centred on 100.
							// Otherwise they are centred on 0. For example, a FlatPct of 3 gives
							// 97..103 under IEC and -3..3 otherwise. A zero percentage draws
							// no limit line.
							if (er.FlatPct != 0.0) 
							{
								if (er.CalculationMethod == CalculationMethods.IEC) 
								{
									p.ErrorMax = (float)er.FlatPct + 100;
									p.ErrorMin = (float)(100-er.FlatPct);
								}
								else 
								{
									p.ErrorMax = (float)(er.FlatPct);
									p.ErrorMin = (float)(- er.FlatPct);
								}

								p.DrawLimitLine = true; 
							}
							break;
						// Same limit rules as FlatnessX, using FlatPct with the Y profile value.
						case TrendParameter.FlatnessY:
							p.Value = (float)er.FlatnessY;
							if (er.FlatPct != 0.0) 
							{
								if (er.CalculationMethod == CalculationMethods.IEC) 
								{
									p.ErrorMax = (float)er.FlatPct + 100;
									p.ErrorMin = (float)(100-er.FlatPct);
								}
								else 
								{
									p.ErrorMax = (float)(er.FlatPct);
									p.ErrorMin = (float)(- er.FlatPct);
								}

								p.DrawLimitLine = true; 
							}
							break;
						// Symmetry uses SymmPct with the same IEC-centred or zero-centred limits
						// as flatness.
						case TrendParameter.SymmetryX:
							p.Value = (float)er.SymmetryX;
							if (er.SymmPct != 0.0) 
							{
								if (er.CalculationMethod == CalculationMethods.IEC) 
								{
									p.ErrorMax = (float)er.SymmPct + 100;
									p.ErrorMin = (float)(100 - er.SymmPct);
								}
								else 
								{
									p.ErrorMax = (float)(er.SymmPct);
									p.ErrorMin = (float)(-er.SymmPct);
								}

								p.DrawLimitLine = true;
							}
							break;
						case TrendParameter.SymmetryY:
							p.Value = (float)er.SymmetryY;
							if (er.SymmPct != 0.0) 
							{
								if (er.CalculationMethod == CalculationMethods.IEC) 
								{
									p.ErrorMax = (float)er.SymmPct + 100;
									p.ErrorMin = (float)(100 - er.SymmPct);
								}
								else 
								{
									p.ErrorMax = (float)(er.SymmPct);
									p.ErrorMin = (float)(- er.SymmPct);
								}

								p.DrawLimitLine = true;
							}
							break;
					}
				}

			    // Add new point
				a.Add(p);
				// Labels and points are added together, so label i belongs to point i.
				ls[i] = er.DateStamp.ToString("MM/dd");
				i++;
			}

			// If no points to draw...
			if (a.Count == 0)
			{
				Chart.Visible = false;
				lblNDA.Visible = true;
				Cursor.Current = Cursors.Default;
				return;
			}

			Chart.Visible = true;
			lblNDA.Visible = false;
			// The chart series takes a typed Points array, so the ArrayList is converted here.
			Points[] points = (Points[])a.ToArray(typeof(Points));

			Chart.LabelsOnX = ls;
			Chart.Series.Add(points);
			Chart.XAxisName = "Date";
			// InitializeComponent sets AddZero to true. It is switched off here each time a trend
			// is drawn.
			Chart.AddZero = false;
			Chart.DrawGraph();			

			// The early returns at the top of this method come before the wait cursor is set, so
			// only the two drawing exits need to reset it.
			Cursor.Current = Cursors.Default;
		}

		#endregion

		/// <summary>
		/// The window length comes from txtNumber, and an empty box counts as 1. Non-numeric text
		/// makes Convert.ToInt32 throw. Weeks multiply by 7, so 2 weeks moves 14 days back from
		/// today.
		/// </summary>
		private DateTime GetStartDate()
		{
			int number = 1;
			DateTime dt = DateTime.Today;
			if (txtNumber.Text.Length > 0)
				number = Convert.ToInt32(txtNumber.Text);
			// SelectedItem is a WindowSelection value from the constructor's binding. With nothing
			// selected, Convert.ToInt32(null) yields 0, which is Days. A value matching no case
			// leaves the date at today.
			switch (Convert.ToInt32(comboWindow.SelectedItem))
			{
				case ((int)WindowSelection.Days):     
                    dt = dt.AddDays(-number);
                    break;
				case ((int)WindowSelection.Weeks):
				    dt = dt.AddDays(-(number * 7));
					break;
				case ((int)WindowSelection.Months):
					dt = dt.AddMonths(-number);
					break;
			}
			return dt;
		}

		private void OnTrend(object sender, EventArgs e)
		{
			// Shared by both date pickers and the parameter combo. Any of them triggers a full
			// redraw.
			UpdateWindow();
		}

		private void frmTrend_Load(object sender, System.EventArgs e)
		{
			// Resets the cursor to the default when the form loads.
			Cursor.Current = Cursors.Default;
		}

		#region Designer Code

		protected override void Dispose( bool disposing )
		{
			// Only forwards to the base class. The form holds no resources of its own to release
			// here.
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Builds the designer layout. The constructor replaces several of these values afterwards:
		/// the chart legend and AddZero, the comboParameter items, lblNDA's bounds,
		/// panelExposureInfo's position, and the two placeholder labels, which it removes.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmTrend));
			this.Chart = new SydaRo.Chart();
			this.btnDone = new System.Windows.Forms.Button();
			this.comboParameter = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.Title = new System.Windows.Forms.Label();
			this.btnExposureInfo = new OpenNETCF.Windows.Forms.ButtonEx();
			this.panelExposureInfo = new System.Windows.Forms.Panel();
			this.lblGantryAngle = new System.Windows.Forms.Label();
			this.lblSID = new System.Windows.Forms.Label();
			this.lblSSD = new System.Windows.Forms.Label();
			this.lblFieldsize = new System.Windows.Forms.Label();
			this.lblEnergy = new System.Windows.Forms.Label();
			this.lblMURate = new System.Windows.Forms.Label();
			this.lblCollimator = new System.Windows.Forms.Label();
			this.lblMUDose = new System.Windows.Forms.Label();
			this.lblBuildup = new System.Windows.Forms.Label();
			this.lblMachine = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.txtNumber = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboWindow = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.lblNDA = new System.Windows.Forms.Label();
			this.placedtpStart = new System.Windows.Forms.Label();
			this.placedtpEnd = new System.Windows.Forms.Label();
			// 
			// Chart
			// 
			this.Chart.AddZero = true;
			this.Chart.LabelsOnX = new string[] {
													"0",
													"1",
													"2",
													"3",
													"4"};
			this.Chart.LegendArray = new string[] {
													  ""};
			this.Chart.Location = new System.Drawing.Point(0, 77);
			this.Chart.Size = new System.Drawing.Size(315, 108);
			this.Chart.Text = "lineControl1";
			this.Chart.XAxisName = "Chamber";
			this.Chart.YAxisMax = 0;
			this.Chart.YAxisName = "Value";
			// 
			// btnDone
			// 
			this.btnDone.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnDone.Location = new System.Drawing.Point(263, 188);
			this.btnDone.Size = new System.Drawing.Size(50, 20);
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// comboParameter
			// 
			this.comboParameter.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.comboParameter.Items.Add("Central Axis Dose");
			this.comboParameter.Items.Add("Flatness X");
			this.comboParameter.Items.Add("Flatness Y");
			this.comboParameter.Items.Add("Symmetry X");
			this.comboParameter.Items.Add("Symmetry Y");
			this.comboParameter.Items.Add("-X2");
			this.comboParameter.Items.Add("-X1");
			this.comboParameter.Items.Add("+X1");
			this.comboParameter.Items.Add("+X2");
			this.comboParameter.Items.Add("-Y2");
			this.comboParameter.Items.Add("-Y1");
			this.comboParameter.Items.Add("+Y1");
			this.comboParameter.Items.Add("+Y2");
			this.comboParameter.Items.Add("Constancy");
			this.comboParameter.Location = new System.Drawing.Point(185, 40);
			this.comboParameter.Size = new System.Drawing.Size(110, 21);
			this.comboParameter.SelectedIndexChanged += new System.EventHandler(this.OnTrend);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(195, 25);
			this.label2.Size = new System.Drawing.Size(90, 15);
			this.label2.Text = "Trend Parameter";
			// 
			// Title
			// 
			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Trend -";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// btnExposureInfo
			// 
			this.btnExposureInfo.BackColor = System.Drawing.SystemColors.Control;
			this.btnExposureInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.btnExposureInfo.Image = ((System.Drawing.Image)(resources.GetObject("btnExposureInfo.Image")));
			this.btnExposureInfo.ImageAlign = OpenNETCF.Drawing.ContentAlignment.MiddleLeft;
			this.btnExposureInfo.Location = new System.Drawing.Point(285, 5);
			this.btnExposureInfo.Size = new System.Drawing.Size(25, 14);
			this.btnExposureInfo.Click += new System.EventHandler(this.btnExposureInfo_Click);
			// 
			// panelExposureInfo
			// 
			this.panelExposureInfo.Controls.Add(this.lblGantryAngle);
			this.panelExposureInfo.Controls.Add(this.lblSID);
			this.panelExposureInfo.Controls.Add(this.lblSSD);
			this.panelExposureInfo.Controls.Add(this.lblFieldsize);
			this.panelExposureInfo.Controls.Add(this.lblEnergy);
			this.panelExposureInfo.Controls.Add(this.lblMURate);
			this.panelExposureInfo.Controls.Add(this.lblCollimator);
			this.panelExposureInfo.Controls.Add(this.lblMUDose);
			this.panelExposureInfo.Controls.Add(this.lblBuildup);
			this.panelExposureInfo.Controls.Add(this.lblMachine);
			this.panelExposureInfo.Controls.Add(this.label16);
			this.panelExposureInfo.Controls.Add(this.label14);
			this.panelExposureInfo.Controls.Add(this.label13);
			this.panelExposureInfo.Controls.Add(this.label12);
			this.panelExposureInfo.Controls.Add(this.label11);
			this.panelExposureInfo.Controls.Add(this.label10);
			this.panelExposureInfo.Controls.Add(this.label9);
			this.panelExposureInfo.Controls.Add(this.label8);
			this.panelExposureInfo.Controls.Add(this.label7);
			this.panelExposureInfo.Controls.Add(this.label6);
			this.panelExposureInfo.Controls.Add(this.label5);
			this.panelExposureInfo.Controls.Add(this.label4);
			this.panelExposureInfo.Controls.Add(this.lblName);
			this.panelExposureInfo.Location = new System.Drawing.Point(-75, 195);
			this.panelExposureInfo.Size = new System.Drawing.Size(295, 165);
			// 
			// lblGantryAngle
			// 
			this.lblGantryAngle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblGantryAngle.Location = new System.Drawing.Point(220, 85);
			this.lblGantryAngle.Size = new System.Drawing.Size(70, 15);
			this.lblGantryAngle.Text = "Gantry angle:";
			// 
			// lblSID
			// 
			this.lblSID.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblSID.Location = new System.Drawing.Point(220, 70);
			this.lblSID.Size = new System.Drawing.Size(66, 15);
			this.lblSID.Text = "SID:";
			// 
			// lblSSD
			// 
			this.lblSSD.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblSSD.Location = new System.Drawing.Point(220, 55);
			this.lblSSD.Size = new System.Drawing.Size(66, 15);
			this.lblSSD.Text = "SSD:";
			// 
			// lblFieldsize
			// 
			this.lblFieldsize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblFieldsize.Location = new System.Drawing.Point(220, 40);
			this.lblFieldsize.Size = new System.Drawing.Size(66, 15);
			this.lblFieldsize.Text = "Field Size:";
			// 
			// lblEnergy
			// 
			this.lblEnergy.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblEnergy.Location = new System.Drawing.Point(220, 25);
			this.lblEnergy.Size = new System.Drawing.Size(66, 15);
			this.lblEnergy.Text = "Energy:";
			// 
			// lblMURate
			// 
			this.lblMURate.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblMURate.Location = new System.Drawing.Point(70, 55);
			this.lblMURate.Size = new System.Drawing.Size(66, 15);
			this.lblMURate.Text = "MU Rate:";
			// 
			// lblCollimator
			// 
			this.lblCollimator.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblCollimator.Location = new System.Drawing.Point(70, 85);
			this.lblCollimator.Size = new System.Drawing.Size(66, 15);
			this.lblCollimator.Text = "Collimator:";
			// 
			// lblMUDose
			// 
			this.lblMUDose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblMUDose.Location = new System.Drawing.Point(70, 40);
			this.lblMUDose.Size = new System.Drawing.Size(66, 15);
			this.lblMUDose.Text = "MU Dose:";
			// 
			// lblBuildup
			// 
			this.lblBuildup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblBuildup.Location = new System.Drawing.Point(70, 70);
			this.lblBuildup.Size = new System.Drawing.Size(66, 15);
			this.lblBuildup.Text = "Buildup:";
			// 
			// lblMachine
			// 
			this.lblMachine.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblMachine.Location = new System.Drawing.Point(70, 25);
			this.lblMachine.Size = new System.Drawing.Size(66, 15);
			this.lblMachine.Text = "Machine:";
			// 
			// label16
			// 
			this.label16.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label16.Location = new System.Drawing.Point(10, 55);
			this.label16.Size = new System.Drawing.Size(60, 15);
			this.label16.Text = "MU rate:";
			// 
			// label14
			// 
			this.label14.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label14.Location = new System.Drawing.Point(10, 145);
			this.label14.Size = new System.Drawing.Size(70, 15);
			this.label14.Text = "Scale factor:";
			this.label14.Visible = false;
			// 
			// label13
			// 
			this.label13.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label13.Location = new System.Drawing.Point(165, 145);
			this.label13.Size = new System.Drawing.Size(75, 15);
			this.label13.Text = "Wedge angle:";
			this.label13.Visible = false;
			// 
			// label12
			// 
			this.label12.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label12.Location = new System.Drawing.Point(10, 85);
			this.label12.Size = new System.Drawing.Size(60, 15);
			this.label12.Text = "Collimator:";
			// 
			// label11
			// 
			this.label11.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label11.Location = new System.Drawing.Point(145, 85);
			this.label11.Size = new System.Drawing.Size(72, 15);
			this.label11.Text = "Gantry angle:";
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label10.Location = new System.Drawing.Point(145, 70);
			this.label10.Size = new System.Drawing.Size(55, 15);
			this.label10.Text = "SID:";
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label9.Location = new System.Drawing.Point(145, 55);
			this.label9.Size = new System.Drawing.Size(55, 15);
			this.label9.Text = "SSD:";
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label8.Location = new System.Drawing.Point(10, 40);
			this.label8.Size = new System.Drawing.Size(60, 15);
			this.label8.Text = "MU dose:";
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label7.Location = new System.Drawing.Point(10, 70);
			this.label7.Size = new System.Drawing.Size(60, 15);
			this.label7.Text = "Buildup:";
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label6.Location = new System.Drawing.Point(145, 40);
			this.label6.Size = new System.Drawing.Size(55, 15);
			this.label6.Text = "Field Size:";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(145, 25);
			this.label5.Size = new System.Drawing.Size(55, 15);
			this.label5.Text = "Energy:";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(10, 25);
			this.label4.Size = new System.Drawing.Size(60, 15);
			this.label4.Text = "Machine:";
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblName.Location = new System.Drawing.Point(5, 5);
			this.lblName.Size = new System.Drawing.Size(280, 15);
			this.lblName.Text = "Exposure settings";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.txtNumber);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.comboWindow);
			this.panel1.Location = new System.Drawing.Point(95, 155);
			this.panel1.Size = new System.Drawing.Size(155, 50);
			this.panel1.Visible = false;
			// 
			// txtNumber
			// 
			this.txtNumber.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtNumber.Location = new System.Drawing.Point(5, 20);
			this.txtNumber.Size = new System.Drawing.Size(30, 21);
			this.txtNumber.Text = "30";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(5, 5);
			this.label1.Size = new System.Drawing.Size(75, 15);
			this.label1.Text = "View";
			// 
			// comboWindow
			// 
			this.comboWindow.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.comboWindow.Location = new System.Drawing.Point(40, 20);
			this.comboWindow.Size = new System.Drawing.Size(85, 21);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(5, 31);
			this.label3.Size = new System.Drawing.Size(60, 15);
			this.label3.Text = "Start date";
			// 
			// label15
			// 
			this.label15.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label15.Location = new System.Drawing.Point(5, 56);
			this.label15.Size = new System.Drawing.Size(60, 15);
			this.label15.Text = "End date";
			// 
			// lblNDA
			// 
			this.lblNDA.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.lblNDA.Location = new System.Drawing.Point(140, 70);
			this.lblNDA.Size = new System.Drawing.Size(165, 30);
			this.lblNDA.Text = "No Data Available";
			// 
			// placedtpStart
			// 
			this.placedtpStart.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.placedtpStart.Location = new System.Drawing.Point(65, 31);
			this.placedtpStart.Size = new System.Drawing.Size(95, 20);
			this.placedtpStart.Text = "placeholder";
			// 
			// placedtpEnd
			// 
			this.placedtpEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.placedtpEnd.Location = new System.Drawing.Point(65, 56);
			this.placedtpEnd.Size = new System.Drawing.Size(95, 20);
			this.placedtpEnd.Text = "Cal placeholder";
			// 
			// frmTrend
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 212);
			this.ControlBox = false;
			this.Controls.Add(this.placedtpEnd);
			this.Controls.Add(this.placedtpStart);
			this.Controls.Add(this.lblNDA);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panelExposureInfo);
			this.Controls.Add(this.btnExposureInfo);
			this.Controls.Add(this.Title);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboParameter);
			this.Controls.Add(this.btnDone);
			this.Controls.Add(this.Chart);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "frmTrend";
			this.Load += new System.EventHandler(this.frmTrend_Load);

		}

		#endregion
	}
}
