/*
 * Runs a wizard that exports exposure records either to a CSV file or to a serial port through an
 * Emu7200 object. Panels page0 to page3 are the wizard steps and are switched through CurrentPage;
 * stepping past page3 calls Finish, which swaps in page4 as the progress panel. Choosing a machine
 * loads its exposure definitions, and choosing a definition fills a check-box list with that
 * definition's exposures inside the picked date range. Each checked row's hidden ID column then
 * drives the export. A 500 ms timer re-evaluates the Next button and the serial option for the
 * current page, so their state can lag user input by up to one tick.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using OpenNETCF.Drawing.Imaging;
using OpenNETCF.Win32;
using ObteLix.GuiServices;
using DatabaseManager;
using ObteLix.ServiceLayer;


namespace DataAnalysisApp
{
	public class frmExport : System.Windows.Forms.Form
	{
		#region Private fields
		/// <summary>
		/// Backing field for CurrentPage. Only 0 to 3 are ever stored here, because the setter runs
		/// Finish instead of storing 4.
		/// </summary>
		private int _CurrentPage = 0;
		/// <summary>
		/// Set from AdminManager.Instance in the constructor. Both export paths use it to look up
		/// each checked exposure by its Guid.
		/// </summary>
		AdminManager adminManager;
		/// <summary>
		/// Bound to comboMachine with DisplayMember "Name" and ValueMember "ID", so
		/// comboMachine.SelectedValue yields the machine ID that OnMachineChanged casts to Guid.
		/// </summary>
		MachinesDataTable theMachines;

		/// <summary>
		/// Window style values for the two Win32 calls in the constructor. GWL_EXSTYLE selects the
		/// extended style slot written for the progress bar, and WS_BORDER | SS_CENTER is the style
		/// set on the no-data label.
		/// </summary>
		private const int GWL_EXSTYLE = -20;
		private const int WS_EX_WINDOWEDGE = 0x00000100;
		private const int WS_BORDER = 0x00800000;
		private const int SS_CENTER = 0x00000001;
		#endregion

		#region Control Declarations
		private DateTimePickerControl.DateTimePicker dtpStart;
		private DateTimePickerControl.DateTimePicker dtpEnd;
		private System.Windows.Forms.Button btnUnselectAll;
		private System.Windows.Forms.Button btnSelectAll;
		private System.Windows.Forms.Label lblNDA;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label label22;
		/// <summary>
		/// Holds page0 to page3 in navigation order, so CurrentPage indexes it directly. Its length
		/// of 4 is the value that triggers Finish.
		/// </summary>
		private System.Windows.Forms.Panel[] pages;
		private System.Windows.Forms.Panel page2;
		private System.Windows.Forms.Panel page0;
		private System.Windows.Forms.Panel page1;
		private System.Windows.Forms.Panel page3;
		private System.Windows.Forms.Panel page4;
		private System.Windows.Forms.Label lblHolder2;
		private System.Windows.Forms.Label lblHolder1;
		private System.Windows.Forms.TextBox txtFilename;
		private System.Windows.Forms.Button btnGetFilename;
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboMachine;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.ComboBox comboDefinition;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label lblExposureCount;
		private System.Windows.Forms.RadioButton radioEmu7200;
		private System.Windows.Forms.RadioButton radioToFile;
		private System.Windows.Forms.Label label4;
		#endregion

		#region Private Enums
		private enum WindowSelection
		{
			Days,
			Weeks,
			Months
		}
		#endregion

		#region Constructors
		public frmExport()
		{	
			Cursor.Current = Cursors.WaitCursor;
			InitializeComponent();
			// The date pickers are created here rather than in InitializeComponent. Each one takes
			// the location and size of a placeholder label, and the placeholders are then removed
			// from page2.
			dtpStart = new DateTimePickerControl.DateTimePicker();
			dtpEnd = new DateTimePickerControl.DateTimePicker();
			// dtpStart
			dtpStart.Font = new Font("Tahoma", 9.75F, FontStyle.Regular);
			dtpStart.Format = DateTimePickerControl.DateTimePickerFormat.Short;

			dtpStart.Location = lblHolder1.Location;
			dtpStart.Size = lblHolder1.Size;
			dtpStart.Value = new DateTime(2004, 7, 20, 15, 32, 39, 300);
			dtpStart.BackColor = System.Drawing.SystemColors.ControlLight;
			// dtpEnd
			dtpEnd.Font = new Font("Tahoma", 9.75F, FontStyle.Regular);
			dtpEnd.Format = DateTimePickerControl.DateTimePickerFormat.Short;
					
			dtpEnd.Location = lblHolder2.Location;
			dtpEnd.Size = lblHolder2.Size;
			dtpEnd.Value = new DateTime(2004, 7, 20, 15, 32, 39, 300);
			dtpEnd.BackColor = System.Drawing.SystemColors.ControlLight;
			page2.Controls.Add(this.dtpEnd);
			page2.Controls.Add(this.dtpStart);

			page2.Controls.Remove(lblHolder1);
			page2.Controls.Remove(lblHolder2);

			// Hack - turn on border
			IntPtr hwnd = WinAPI.GetHWnd(progressBar1);
			Win32Window.SetWindowLong(hwnd, GWL_EXSTYLE, WS_EX_WINDOWEDGE);


			// Opens on a one month window ending today. The fixed values set above are overwritten
			// here.
			dtpStart.Value = DateTime.Today;
			dtpStart.Value = dtpStart.Value.AddMonths(-1);
			dtpEnd.Value = DateTime.Today;
			hwnd = WinAPI.GetHWnd(lblNDA);
			Win32Window.SetWindowStyle(hwnd, WS_BORDER | SS_CENTER);
			lblNDA.Visible = true;
			lblNDA.BringToFront();

			// The list is rebuilt when a picker's drop-down closes, because Date_ValueChanged is
			// attached to CloseUp rather than to a value-change event.
			this.dtpEnd.CloseUp += new System.EventHandler(this.Date_ValueChanged);
			this.dtpStart.CloseUp += new System.EventHandler(this.Date_ValueChanged);

			// The "no data" label sits on top of the list, so it takes the list's background to
			// look like part of it.
			this.lblNDA.BackColor = this.listView.BackColor;

			// page4 stays out of this array on purpose. Its index equals the array length, and
			// that index is what triggers Finish.
			this.pages = new System.Windows.Forms.Panel[] { page0, page1, page2, page3};
			foreach(Panel p in pages)
			{
				p.Location = new Point(0,15);
				p.Size = new Size(320,165);
				p.Hide();
				p.BackColor = SystemColors.Control;
			}
			page4.Location = new Point(0, 15);
			page4.Size = new Size(320,165);
			page4.Hide();
			page4.BackColor = SystemColors.Control;		
			// _CurrentPage is already 0 at this point, so the setter hides and then shows pages[0]
			// and disables Back. This is the step that makes the first page visible.
			CurrentPage = 0;
			Title.BackColor = System.Drawing.SystemColors.ActiveCaption;

			adminManager = AdminManager.Instance;

            theMachines = Machines.GetAll();
			comboMachine.DisplayMember = "Name";
			comboMachine.ValueMember = "ID";
			// DisplayMember and ValueMember are set before DataSource, so the bound machine combo
			// shows names and returns IDs from the start.
			comboMachine.DataSource = theMachines;
			comboDefinition.DisplayMember = "Name";
			// Only the display and value members are set here. The definition combo's DataSource
			// is assigned later in OnMachineChanged once a machine ID can be read.
			comboDefinition.ValueMember = "ID";

			// This object must exist before the timer starts, because OnUpdateControls reads
			// IsPortEnabled on page 3.
			emu7200 = new Emu7200();

			// Called once by hand because the definition combo has no data source yet. It shows
			// the "select a valid" prompt until a machine is picked.
			OnExposureDefinitionChange(null, EventArgs.Empty);
			// The timer is started last, after pages and emu7200 exist, because each tick reads
			// CurrentPage and, on page 3, emu7200.
			timer1.Enabled = true;
		}
		#endregion

		#region Overrides
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.page2 = new System.Windows.Forms.Panel();
			this.lblHolder1 = new System.Windows.Forms.Label();
			this.lblHolder2 = new System.Windows.Forms.Label();
			this.btnUnselectAll = new System.Windows.Forms.Button();
			this.btnSelectAll = new System.Windows.Forms.Button();
			this.lblNDA = new System.Windows.Forms.Label();
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.label15 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.page0 = new System.Windows.Forms.Panel();
			this.label25 = new System.Windows.Forms.Label();
			this.label24 = new System.Windows.Forms.Label();
			this.label23 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.page1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.comboMachine = new System.Windows.Forms.ComboBox();
			this.label19 = new System.Windows.Forms.Label();
			this.comboDefinition = new System.Windows.Forms.ComboBox();
			this.lblExposureCount = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.page3 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.radioToFile = new System.Windows.Forms.RadioButton();
			this.radioEmu7200 = new System.Windows.Forms.RadioButton();
			this.label21 = new System.Windows.Forms.Label();
			this.btnGetFilename = new System.Windows.Forms.Button();
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.page4 = new System.Windows.Forms.Panel();
			this.label22 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.Title = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer();
			page2.Controls.Add(this.lblHolder1);
			page2.Controls.Add(this.lblHolder2);
			page2.Controls.Add(this.btnUnselectAll);
			page2.Controls.Add(this.btnSelectAll);
			page2.Controls.Add(this.lblNDA);
			page2.Controls.Add(this.listView);
			page2.Controls.Add(this.label15);
			page2.Controls.Add(this.label3);
			page2.Size = new System.Drawing.Size(320, 165);
			lblHolder1.Location = new System.Drawing.Point(95, 8);
			lblHolder1.Size = new System.Drawing.Size(90, 20);
			lblHolder1.Text = "dtpHolder";
			lblHolder2.Location = new System.Drawing.Point(220, 8);
			lblHolder2.Size = new System.Drawing.Size(90, 20);
			lblHolder2.Text = "dtpHolder";
			btnUnselectAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnUnselectAll.Location = new System.Drawing.Point(248, 80);
			btnUnselectAll.Size = new System.Drawing.Size(70, 20);
			btnUnselectAll.Text = "Unselect All";
			btnUnselectAll.Click += new System.EventHandler(this.btnUnselectAll_Click);
			btnSelectAll.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnSelectAll.Location = new System.Drawing.Point(248, 55);
			btnSelectAll.Size = new System.Drawing.Size(70, 20);
			btnSelectAll.Text = "Select All";
			btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			lblNDA.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			lblNDA.Location = new System.Drawing.Point(10, 65);
			lblNDA.Size = new System.Drawing.Size(230, 25);
			lblNDA.Text = "No data available for the selected time frame.";
			listView.CheckBoxes = true;
			listView.Columns.Add(columnHeader1);
			listView.Columns.Add(columnHeader2);
			listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			listView.Location = new System.Drawing.Point(3, 35);
			listView.Size = new System.Drawing.Size(242, 125);
			listView.View = System.Windows.Forms.View.Details;
			
			columnHeader1.Text = "Date";
			columnHeader1.Width = 200;

			columnHeader2.Text = "ID";
			columnHeader2.Width = 0;
			
			label15.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label15.Location = new System.Drawing.Point(188, 10);
			label15.Size = new System.Drawing.Size(25, 15);
			label15.Text = "and";
			label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label3.Location = new System.Drawing.Point(3, 10);
			label3.Size = new System.Drawing.Size(85, 15);
			label3.Text = "View between";

			
			page0.Controls.Add(this.label25);
			page0.Controls.Add(this.label24);
			page0.Controls.Add(this.label23);
			page0.Controls.Add(this.label17);
			page0.Controls.Add(this.label2);
			page0.Location = new System.Drawing.Point(320, 320);
			page0.Size = new System.Drawing.Size(320, 165);
			label25.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label25.Location = new System.Drawing.Point(25, 125);
			label25.Size = new System.Drawing.Size(275, 15);
			label25.Text = "3.  Designate the file in which to save your data.";
			label24.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label24.Location = new System.Drawing.Point(25, 110);
			label24.Size = new System.Drawing.Size(275, 15);
			label24.Text = "2.  Select the exposure(s) you want to export.";
			label23.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label23.Location = new System.Drawing.Point(25, 95);
			label23.Size = new System.Drawing.Size(275, 15);
			label23.Text = "1.  Choose an exposure definition.";
			label17.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label17.Location = new System.Drawing.Point(10, 45);
			label17.Size = new System.Drawing.Size(305, 45);
			label17.Text = "This wizard guides you through the steps to export exposure data to a comma separated value (CSV) file.  Here's what you'll do:";
			label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			label2.Location = new System.Drawing.Point(10, 15);
			label2.Size = new System.Drawing.Size(305, 25);
			label2.Text = "Welcome to the Double Check® Pro Export Wizard!";
			label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			
			btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnCancel.Location = new System.Drawing.Point(120, 185);
			btnCancel.Size = new System.Drawing.Size(55, 20);
			btnCancel.Text = "Cancel";
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			btnBack.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnBack.Location = new System.Drawing.Point(192, 185);
			btnBack.Size = new System.Drawing.Size(55, 20);
			btnBack.Text = "Back";
			btnBack.Click += new System.EventHandler(this.btnBack_Click);
			btnNext.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnNext.Location = new System.Drawing.Point(252, 185);
			btnNext.Size = new System.Drawing.Size(55, 20);
			btnNext.Text = "Next";
			btnNext.Click += new System.EventHandler(this.btnNext_Click);
			
			page1.Controls.Add(this.label1);
			page1.Controls.Add(this.comboMachine);
			page1.Controls.Add(this.label19);
			page1.Controls.Add(this.comboDefinition);
			page1.Controls.Add(this.lblExposureCount);
			page1.Controls.Add(this.label18);
			page1.Location = new System.Drawing.Point(320, 320);
			page1.Size = new System.Drawing.Size(320, 165);
			label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label1.Location = new System.Drawing.Point(75, 42);
			label1.Size = new System.Drawing.Size(100, 15);
			label1.Text = "Machines";
			comboMachine.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			comboMachine.Location = new System.Drawing.Point(75, 57);
			comboMachine.Size = new System.Drawing.Size(170, 21);
			comboMachine.SelectedIndexChanged += new System.EventHandler(this.OnMachineChanged);
			label19.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label19.Location = new System.Drawing.Point(75, 87);
			label19.Size = new System.Drawing.Size(105, 15);
			label19.Text = "Exposure Definition";
			comboDefinition.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			comboDefinition.Location = new System.Drawing.Point(75, 102);
			comboDefinition.Size = new System.Drawing.Size(170, 21);
			comboDefinition.SelectedIndexChanged += new System.EventHandler(this.OnExposureDefinitionChange);
			lblExposureCount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			lblExposureCount.Location = new System.Drawing.Point(15, 140);
			lblExposureCount.Size = new System.Drawing.Size(295, 20);
			lblExposureCount.Text = "There are 0 exposures in ExpDef";
			lblExposureCount.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			label18.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label18.Location = new System.Drawing.Point(10, 20);
			label18.Size = new System.Drawing.Size(305, 20);
			label18.Text = "Select an exposure definition.";
			
			page3.Controls.Add(this.label4);
			page3.Controls.Add(this.radioToFile);
			page3.Controls.Add(this.radioEmu7200);
			page3.Controls.Add(this.label21);
			page3.Controls.Add(this.btnGetFilename);
			page3.Controls.Add(this.txtFilename);
			page3.Location = new System.Drawing.Point(0, 17);
			page3.Size = new System.Drawing.Size(320, 165);
			label4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			label4.Location = new System.Drawing.Point(145, 65);
			label4.Size = new System.Drawing.Size(140, 15);
			label4.Text = "Port settings: 9600, N, 8, 1";
			radioToFile.Checked = true;
			radioToFile.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			radioToFile.Location = new System.Drawing.Point(20, 44);
			radioToFile.Text = "Export to file";
			radioEmu7200.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			radioEmu7200.Location = new System.Drawing.Point(150, 44);
			radioEmu7200.Size = new System.Drawing.Size(135, 20);
			radioEmu7200.Text = "Export to Serial Port";
			label21.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label21.Location = new System.Drawing.Point(10, 10);
			label21.Size = new System.Drawing.Size(295, 25);
			label21.Text = "The path and filename of the file to create or append.";
			btnGetFilename.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			btnGetFilename.Location = new System.Drawing.Point(25, 90);
			btnGetFilename.Size = new System.Drawing.Size(90, 20);
			btnGetFilename.Text = "Select File...";
			btnGetFilename.Click += new System.EventHandler(this.btnGetFilename_Click);
			txtFilename.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			txtFilename.Location = new System.Drawing.Point(25, 115);
			txtFilename.ReadOnly = true;
			txtFilename.Size = new System.Drawing.Size(265, 21);
			txtFilename.Text = "\\File Store\\Export.csv";
			txtFilename.TextChanged += new System.EventHandler(this.txtFilename_TextChanged);

			
			page4.Controls.Add(this.label22);
			page4.Controls.Add(this.progressBar1);
			page4.Location = new System.Drawing.Point(320, 320);
			page4.Size = new System.Drawing.Size(320, 175);
			label22.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			label22.Location = new System.Drawing.Point(15, 30);
			label22.Size = new System.Drawing.Size(285, 35);
			label22.Text = "Exporting data...";
			
			progressBar1.Location = new System.Drawing.Point(60, 75);
			progressBar1.Maximum = 10;
			progressBar1.Size = new System.Drawing.Size(200, 25);
			progressBar1.Value = 5;
			progressBar1.Visible = false;
			
			Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			Title.Size = new System.Drawing.Size(320, 15);
			Title.Text = "Export Wizard";
			Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			
			timer1.Interval = 500;
			timer1.Tick += new System.EventHandler(this.OnUpdateControls);
			
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.page2);
			this.Controls.Add(this.page0);
			this.Controls.Add(this.Title);
			this.Controls.Add(this.page4);
			this.Controls.Add(this.page3);
			this.Controls.Add(this.page1);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "frmExport";
			this.Load += new System.EventHandler(this.frmExport_Load);
		}
		#endregion

		private void btnDone_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		#region Public properties
		/// <summary>
		/// The getter casts SelectedValue to Guid, so the definition table's ID column must hold
		/// Guid values; any other type throws InvalidCastException here.
		/// </summary>
		public Guid ExposureDefinitionID
		{
			get
			{
				// SelectedValue is null until a definition data source is bound and a row is
				// selected; Guid.Empty marks "no definition" throughout the form.
				if( comboDefinition.SelectedValue == null )
					return System.Guid.Empty;

				return (Guid) comboDefinition.SelectedValue;
			}
			set
			{
				comboDefinition.SelectedValue = value;
			}
		}
		#endregion

		/// <summary>
		/// Rebuilds the check-box list from the selected definition's exposures that fall within
		/// the picker range. It shows the progress bar on top of the list while it works. It is
		/// called when a definition is chosen and when either picker closes.
		/// </summary>
		private void UpdateWindow()
		{
			// Nothing is listed until a definition is chosen, so the list keeps whatever it showed
			// before.
			if( ExposureDefinitionID == Guid.Empty )
			{
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			progressBar1.Value = 0;
			progressBar1.Minimum = 0;
			progressBar1.Maximum = 100;
			progressBar1.Visible = true;
			this.progressBar1.BringToFront();
			progressBar1.Update();

			// With the date selections I can sift through the exposures
		    
			ExposuresDataTable exposures = Exposures.Get( ExposureDefinitionID );
			progressBar1.Value = 5;
			progressBar1.Update();
			exposures.Sort();
            
			DateTime min, max;
			// The pickers may be set in either order; the earlier one is always used as the lower
			// bound.
			if( dtpStart.Value <= dtpEnd.Value )
			{
				min = dtpStart.Value;
				max = dtpEnd.Value;
			}
			else
			{
				min = dtpEnd.Value;
				max = dtpStart.Value;
			}
            
			// The end picker holds a date only, so one day is added to make the range include
			// exposures stamped at any time on the end day.
			max = max.AddDays(1);  // rolls to midnight
			progressBar1.Value = 10;
			progressBar1.Update();

			progressBar1.Value = 15;
			progressBar1.Update();

			progressBar1.Value = 25;
			progressBar1.Update();

			// i counts every row, not just the listed ones, so the bar reaches 100 at the last row
			// however many rows fall inside the range.
			int i = 0;
			listView.BeginUpdate();
			listView.Items.Clear();
			foreach( ExposuresRow row in exposures )
			{
				// CompareTo returns -1, 0 or 1 here, so "> -1" keeps stamps at or after min, and
				// "< 1" below keeps stamps at or before max.
				if( row.DateStamp.CompareTo( min ) > -1 )
				{
					if( row.DateStamp.CompareTo( max ) < 1 )
					{
						// The first column shows the date and the second column, which has zero
						// width, stores the exposure ID as text. The export methods parse it back
						// from SubItems[1].
						ListViewItem item = new ListViewItem( row.DateStamp.ToShortDateString() );
						item.SubItems.Add( row.ID.ToString() );
						listView.Items.Add( item );
					}
				}				
				i++;
				// The bar runs from 25 to 100 across the rows; with 8 exposures, row 4 gives (4 *
				// 75) / 8 + 25 = 62. The loop body only runs when Count is at least 1, so the
				// division never sees zero.
				progressBar1.Value = ((i * 75) / exposures.Count) + 25;
				progressBar1.Update();
			}
			if( listView.Items.Count == 0 )
				this.lblNDA.Visible = true;
			else
				this.lblNDA.Visible = false; 
			listView.EndUpdate();
			progressBar1.SendToBack();
			progressBar1.Value = 0;
			progressBar1.Visible = false;
			Cursor.Current = Cursors.Default;
		}
		

		/// <summary>
		/// Restores the cursor that the constructor set to wait at its start.
		/// </summary>
		private void frmExport_Load(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.Default;
		}

		private void SetDateLimits()
		{
			DateTime max = DateTime.MinValue;
			DateTime min = DateTime.MaxValue;

			ExposuresDataTable exposures = Exposures.Get( ExposureDefinitionID );
			exposures.Sort();

			foreach( ExposuresRow row in exposures )
			{
				if( row.DateStamp < min )
					min = row.DateStamp;
				if( row.DateStamp > max )
					max = row.DateStamp;
			}

			if( exposures.Count == 0 )
			{
			}
		}

		private void Date_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateWindow();
		}

		/// <summary>
		/// Reached only from the CurrentPage setter when Next is pressed on page 3. The radio
		/// choice selects the export path, and the timer forces it back to file when the port is
		/// unavailable.
		/// </summary>
		private void Finish()
		{
			if( listViewCheckedItemsCount() == 0 )
			{
				MessageBox.Show( "Attention: There are no exposures selected to export." );
				return;
			}

			if( radioToFile.Checked )
			{
				ExportToFile();
			}
			else
			{
				ExportToEmu7200();
			}
		}

		/// <summary>
		/// Writes to one path in this order: definition header, definition data, two blank lines,
		/// the exposure header once, and then one record per checked exposure. Each write appends
		/// to the same file.
		/// </summary>
		private void ExportToFile()
		{
			// A name with no extension gets ".csv". The corrected name is written back so every
			// later write uses the same file.
			if( Path.GetExtension( txtFilename.Text ).Length == 0 )
			{
				txtFilename.Text = Path.ChangeExtension( txtFilename.Text, "csv" );
			}

			if( File.Exists( txtFilename.Text ) )
			{
				// Yes deletes the file first. No falls through, so new data is appended after what
				// is already there. Cancel, the default button, leaves the file untouched.
				DialogResult result = MessageBox.Show( "The file already exists.  Select Yes to overwrite, No to append, or Cancel to cancel.", "File Exists", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3 );
				if( result == DialogResult.Yes )
				{
					File.Delete( txtFilename.Text );
				}
				else if( result == DialogResult.Cancel )
				{
					return;
				}
			}
			// The panels are swapped directly rather than through CurrentPage, so _CurrentPage
			// stays 3. If the user cancels at the prompt above, no swap happens and the wizard
			// remains on page 3.
			page3.Visible = false;
			page4.Visible = true;
			progressBar1.Minimum = 0;
			// The extra 5 cover the header steps (1, 3, 5), and then each checked exposure adds
			// one.
			progressBar1.Maximum = listViewCheckedItemsCount() + 5;
			progressBar1.Value = 0;
			progressBar1.Visible = true;
			Refresh();
			// Lets page4 and the bar paint before the blocking file writes start.
			Application.DoEvents();
			
			// If no definition row is found, the definition block is skipped, but the blank lines
			// and the exposures are still written.
			ExposureDefsRow def = ExposureDefs.FindByID( ExposureDefinitionID );
			progressBar1.Value = 1;
			try
			{
				if( def != null )
				{
					def.SaveHeaderToFile( txtFilename.Text );
					def.SaveToFile( txtFilename.Text );
				}
				progressBar1.Value = 3;
				// Two blank lines separate the definition block from the exposure rows that
				// follow.
				StreamWriter sw = new StreamWriter( new FileStream( txtFilename.Text, FileMode.Append ) );
				sw.Write( "\r\n\r\n" );
				sw.Close();
				progressBar1.Value = 5;


				bool first_writen = false;
				foreach( ListViewItem item in listView.Items )
				{
					if( item.Checked )
					{
						// The hidden zero-width ID column holds the exposure Guid that was stored
						// when the list was filled.
						Guid e_id = new Guid( item.SubItems[1].Text );
						ExposuresRow exposure = adminManager.GetExposure( e_id );	
						// The exposure column header is written once, before the first checked
						// exposure, not once per row.
						if( !first_writen )
						{
							exposure.SaveHeaderToFile( txtFilename.Text );
							first_writen = true;
						}
						exposure.SaveToFile( txtFilename.Text );
						progressBar1.Value = progressBar1.Value + 1;
						Application.DoEvents();
					}
				}
			}
			catch( IOException e )
			{
				MessageBox.Show( "Attention: " + e.Message );
			}
			progressBar1.Visible = false;
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Created in the constructor. The timer reads IsPortEnabled from it on page 3, and
		/// ExportToEmu7200 wraps all of its sends in StartStoredTransfer and EndStoredTransfer.
		/// </summary>
		Emu7200 emu7200;
		private void ExportToEmu7200()
		{
			page3.Visible = false;
			page4.Visible = true;
			progressBar1.Minimum = 0;
			// Unlike the file export there are no header steps here, so the maximum is just the
			// number of checked items.
			progressBar1.Maximum = listViewCheckedItemsCount();
			progressBar1.Value = 0;
			progressBar1.Visible = true;
			Refresh();
			Application.DoEvents();

			// The transfer is always ended below, even after an IOException, so the start and end
			// calls stay paired.
			emu7200.StartStoredTransfer();

			try
			{
                Guid e_id;
                ExposuresRow exposure;
                foreach( ListViewItem item in listView.Items )
				{
					if( item.Checked )
					{
						// Parses the Guid from the hidden ID column in the same way as the file
						// export.
						e_id = new Guid( item.SubItems[1].Text );
						exposure = adminManager.GetExposure( e_id );	
						
						emu7200.SendStored( exposure );						

						progressBar1.Value = progressBar1.Value + 1;
						Application.DoEvents();
					}
				}
			}
			catch( IOException e )
			{
				MessageBox.Show( "Attention: " + e.Message );
			}

			emu7200.EndStoredTransfer();

			progressBar1.Visible = false;
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Walks the whole list on every call. The timer calls it every tick on page 2, and Finish
		/// and both export methods call it as well.
		/// </summary>
		private int listViewCheckedItemsCount()
		{
			int ret = 0;
			foreach( ListViewItem item in listView.Items )
			{
				if( item.Checked )
				{
					ret++;
				}
			}
			return ret;
		}

		/// <summary>
		/// Checking every row also enables Next on the next timer tick, because page 2 requires at
		/// least one checked item.
		/// </summary>
		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			foreach( ListViewItem item in listView.Items )
			{
				item.Checked = true;
			}		
		}

		private void btnUnselectAll_Click(object sender, System.EventArgs e)
		{
			foreach( ListViewItem item in listView.Items )
			{				
				item.Checked = false;
			}
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			// The setter ignores a value below 0, so Back on page 0 has no effect.
			CurrentPage--;
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			// From page 3, this sets the value to 4, which runs Finish instead of moving to a new
			// page.
			CurrentPage++;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Only sets DialogResult. No page change or export takes place.
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// txtFilename is read-only, so this dialog is the only way for the user to change the
		/// path. The text is updated only when the dialog returns OK.
		/// </summary>
		private void btnGetFilename_Click(object sender, EventArgs e)
		{	
			SaveAsDlg dlg = new SaveAsDlg();
			dlg.FullPath = txtFilename.Text;
			if( dlg.ShowDialog() == DialogResult.OK )
			{
				txtFilename.Text = dlg.FullPath;
			}
		}

		/// <summary>
		/// The cast throws when SelectedValue is null or not a Guid; the empty catch then leaves
		/// the definition list as it was.
		/// </summary>
		private void OnMachineChanged( object sender, EventArgs e )
		{
            try
            {
                // Throws while the combo is still binding or is empty; the exception is swallowed
                // and the definition list is left unchanged.
                Guid machineId = (Guid)comboMachine.SelectedValue;
                comboDefinition.DataSource = ExposureDefs.Get(machineId);
            }
            catch (Exception)
            {
            }
		}

		/// <summary>
		/// Also called by hand from the constructor with a null sender. The empty catch means a
		/// failure in ExposuresInDefinition or UpdateWindow shows no message, and the count label
		/// may already have been updated.
		/// </summary>
		private void OnExposureDefinitionChange( object sender, EventArgs e )
		{
			try
			{
                if (comboDefinition.SelectedValue == null)
                {
                    lblExposureCount.Text = "Select a valid exposure definition.";
                    return;
                }

				Guid id = (Guid) comboDefinition.SelectedValue;
				lblExposureCount.Text = "There are " + ExposuresInDefinition().ToString() + " exposures in " + comboDefinition.Text;
				UpdateWindow();
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Returns 0 without a query when no definition is chosen. Otherwise it calls
		/// Exposures.Count, which runs on every timer tick while page 1 is shown.
		/// </summary>
		private int ExposuresInDefinition()
		{
			if( ExposureDefinitionID == Guid.Empty )
			{
				return 0;
			}
            return Exposures.Count(ExposureDefinitionID);
		}

		/// <summary>
		/// Timer handler that sets the Next button state for whichever page is current, every 500
		/// ms.
		/// </summary>
		private void OnUpdateControls(object sender, EventArgs e)
		{
			switch( CurrentPage )
			{
				case 0:
					btnNext.Enabled = true;
					break;
				case 1:
					// Next is allowed only when the chosen definition has at least one exposure,
					// so page 2 never starts on an empty definition.
					btnNext.Enabled = ExposureDefinitionID != Guid.Empty && ExposuresInDefinition() > 0;
					break;
				case 2:
					// Next stays disabled until at least one exposure in the list is checked.
					btnNext.Enabled = !(listViewCheckedItemsCount() == 0);
					break;
				case 3:
					// The default path is filled in by InitializeComponent, so Next is normally
					// enabled here from the first tick.
					btnNext.Enabled = !(txtFilename.Text.Length == 0);
					// When the port is unavailable, the serial option is disabled and the choice
					// is forced back to file, so Finish cannot pick the serial path. The timer
					// rechecks this every 500 ms.
					if( emu7200.IsPortEnabled )
					{
						radioEmu7200.Enabled = true;
					}
					else
					{
						radioEmu7200.Enabled = false;
						radioEmu7200.Checked = false;
						radioToFile.Checked = true;
					}
					break;				
				default:
					btnNext.Enabled = true;
					break;
			}			
		}

		private void txtFilename_TextChanged(object sender, EventArgs e)
		{
			
		}

		/// <summary>
		/// Example: on page 3, Next sets the value to 4, which equals pages.Length, so Finish runs
		/// and _CurrentPage stays 3. If Finish returns early because nothing is checked, the wizard
		/// is still on page 3.
		/// </summary>
		private int CurrentPage
		{
			get
			{
				return _CurrentPage;
			}
			set
			{
				
				// Values outside 0..4 are ignored, so Back on page 0 and repeated Next presses are
				// harmless.
				if( value < 0 )
					return;
				if( value > 4 )
					return;
				// Moving past the last page (index 4, one past page3) runs the export instead of
				// showing a page; page4 is the progress panel and is never part of the navigation
				// array.
				if( value == pages.GetLength( 0 ) )
				{
					Finish();
					return;
				}

				
				// The old page must be hidden before the index changes, because CurrentPage reads
				// the backing field that is about to be replaced.
				pages[CurrentPage].Hide();
				_CurrentPage = value;
				pages[_CurrentPage].Show();
				if( _CurrentPage == 0 )
				{
					btnBack.Enabled = false;
				}
				else
				{
					btnBack.Enabled = true;
				}
				// Page 3 is the last page reached through navigation, so its Next button is
				// labeled Finish.
				if( _CurrentPage == 3 )
				{
					btnNext.Text = "Finish";
				}
				else
				{
					btnNext.Text = "Next";
				}
			}
		}
	}
}
