/*
 * Shows a three-tab form for managing machines, the exposure definitions of each machine, and an
 * ordered per-day schedule of those definitions. Data comes from the service layer into three
 * typed tables held in fields. lvMachines and both machine combos are bound to or built from
 * theMachines, and each machine handler refreshes the combos after a change. The Exposure tab
 * works on theExpDefs and the Schedule tab on theScheduledExpDefs. Each definition's
 * Schedule[day].Position decides which schedule list it appears in and where. The constructor must
 * bind the machine combos before it selects a day, because the day handler reads the schedule
 * combo.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.GuiServices.Forms;
using ObteLix.ServiceLayer;

namespace ProcedureDefinitionApp
{
	public class MainForm : Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Button btnAddMachine;
		private System.Windows.Forms.Button btnViewMachine;
		private System.Windows.Forms.Button btnDeleteMachine;
		private System.Windows.Forms.Button btnAddExposure;
		private System.Windows.Forms.Button btnViewExposure;
		private System.Windows.Forms.Button btnDeleteExposure;
		private OpenNETCF.Windows.Forms.ButtonEx buttonEx1;
		private OpenNETCF.Windows.Forms.ButtonEx buttonEx2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnDone2;
		private System.Windows.Forms.Button btnDone1;
		private System.Windows.Forms.Button btnDone3;
		private System.Windows.Forms.Button btnRemoveSchedule;
		private System.Windows.Forms.ComboBox comboMachineSchedule;
		private System.Windows.Forms.ComboBox comboDaySchedule;
		private System.Windows.Forms.Button btnAddExposureToSchedule;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ListView lvMachines;
		private System.Windows.Forms.ComboBox comboMachine;
		/// <summary>
		/// Shared by lvMachines and both machine combos as their data source. Handlers that change
		/// it refresh the combos' currency managers.
		/// </summary>
		MachinesDataTable theMachines;
		/// <summary>
		/// Definitions shown on the Schedule tab. Set by ScheduledMachineChanged and also by
		/// PopulateExpDefsListView. While it is null, both schedule lists stay empty.
		/// </summary>
		ExposureDefsDataTable theScheduledExpDefs;
		private System.Windows.Forms.ListView lvExpDefs;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ListBox lbScheduled;
		private System.Windows.Forms.ListBox lbUnscheduled;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label Title;
		/// <summary>
		/// Starts as every definition from GetAll. It is replaced by the selected machine's
		/// definitions whenever comboMachine changes. Add, edit and delete on the Exposure tab act
		/// on it.
		/// </summary>
		ExposureDefsDataTable theExpDefs;
		
        public MainForm()
        {
        	Cursor.Current = Cursors.WaitCursor;
        	
			InitializeComponent();
			
			// Both tables are loaded before the bindings below, which read theMachines and can
			// replace theExpDefs through ExpDefMachineChanged.
			theMachines = ObteLix.ServiceLayer.Machines.GetAll();
			theExpDefs = ObteLix.ServiceLayer.ExposureDefs.GetAll();
			comboMachine.DisplayMember = "Name";
			comboMachine.ValueMember = "ID";
			// DisplayMember and ValueMember are set before DataSource. Binding fires
			// SelectedIndexChanged, and the handler casts SelectedValue to a Guid.
			comboMachine.DataSource = theMachines;

			// The schedule combo shares the same table. Binding it can fire
			// ScheduledMachineChanged, which loads theScheduledExpDefs for its machine.
			comboMachineSchedule.DisplayMember = "Name";
			comboMachineSchedule.ValueMember = "ID";
			comboMachineSchedule.DataSource = theMachines;

			PopulateMachineListView();
			
			// Both list boxes hold ExposureDefsRow objects, not strings, and display each row's
			// Name. The schedule handlers cast SelectedItem back to the row.
			lbScheduled.DisplayMember = "Name";
			lbUnscheduled.DisplayMember = "Name";
			
			
			// Setting the index fires ScheduledDayChanged, which fills the schedule lists. The
			// machine combo must already be bound.
			comboDaySchedule.SelectedIndex = 0;
			
			this.Title.BackColor = SystemColors.ActiveCaption;
			// Polls every 250 ms to enable the up/down buttons. lbScheduled has no selection
			// handler.
			timer1.Enabled = true;

			Cursor.Current = Cursors.Default;
        }

		#region Main method
		
		/// <summary>
		/// Entry point. Application.Run ends its message loop when this form closes.
		/// </summary>
		static void Main()
		{
			Application.Run(new MainForm());
		}
		
		#endregion
		
		#region Dispose
		
		/// <summary>
		/// Defers entirely to the base Form disposal, which also disposes child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		#endregion

		/// <summary>
		/// Builds the three tabs and wires each control's events to the handlers below. Each list
		/// view has a zero-width ID column, so the Guid stays with the row unseen. Edit and Remove
		/// start disabled until a row is selected.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.btnDone1 = new System.Windows.Forms.Button();
			this.btnDeleteMachine = new System.Windows.Forms.Button();
			this.btnViewMachine = new System.Windows.Forms.Button();
			this.btnAddMachine = new System.Windows.Forms.Button();
			this.lvMachines = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.btnDone2 = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.comboMachine = new System.Windows.Forms.ComboBox();
			this.btnDeleteExposure = new System.Windows.Forms.Button();
			this.btnViewExposure = new System.Windows.Forms.Button();
			this.btnAddExposure = new System.Windows.Forms.Button();
			this.lvExpDefs = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lbScheduled = new System.Windows.Forms.ListBox();
			this.btnRemoveSchedule = new System.Windows.Forms.Button();
			this.btnDone3 = new System.Windows.Forms.Button();
			this.btnAddExposureToSchedule = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonEx2 = new OpenNETCF.Windows.Forms.ButtonEx();
			this.buttonEx1 = new OpenNETCF.Windows.Forms.ButtonEx();
			this.lbUnscheduled = new System.Windows.Forms.ListBox();
			this.comboMachineSchedule = new System.Windows.Forms.ComboBox();
			this.comboDaySchedule = new System.Windows.Forms.ComboBox();
			this.timer1 = new System.Windows.Forms.Timer();
			this.Title = new System.Windows.Forms.Label();
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Location = new System.Drawing.Point(3, 15);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(314, 200);
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.btnDone1);
			this.tabPage1.Controls.Add(this.btnDeleteMachine);
			this.tabPage1.Controls.Add(this.btnViewMachine);
			this.tabPage1.Controls.Add(this.btnAddMachine);
			this.tabPage1.Controls.Add(this.lvMachines);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Size = new System.Drawing.Size(306, 174);
			this.tabPage1.Text = "Machines";
			// 
			// btnDone1
			// 
			this.btnDone1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnDone1.Location = new System.Drawing.Point(240, 147);
			this.btnDone1.Size = new System.Drawing.Size(55, 20);
			this.btnDone1.Text = "Done";
			this.btnDone1.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// btnDeleteMachine
			// 
			this.btnDeleteMachine.Enabled = false;
			this.btnDeleteMachine.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnDeleteMachine.Location = new System.Drawing.Point(135, 147);
			this.btnDeleteMachine.Size = new System.Drawing.Size(55, 20);
			this.btnDeleteMachine.Text = "Remove";
			this.btnDeleteMachine.Click += new System.EventHandler(this.btnDeleteMachine_Click);
			// 
			// btnViewMachine
			// 
			this.btnViewMachine.Enabled = false;
			this.btnViewMachine.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnViewMachine.Location = new System.Drawing.Point(70, 147);
			this.btnViewMachine.Size = new System.Drawing.Size(55, 20);
			this.btnViewMachine.Text = "Edit...";
			this.btnViewMachine.Click += new System.EventHandler(this.btnViewMachine_Click);
			// 
			// btnAddMachine
			// 
			this.btnAddMachine.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnAddMachine.Location = new System.Drawing.Point(5, 147);
			this.btnAddMachine.Size = new System.Drawing.Size(55, 20);
			this.btnAddMachine.Text = "Add...";
			this.btnAddMachine.Click += new System.EventHandler(this.btnAddMachine_Click);
			// 
			// lvMachines
			// 
			this.lvMachines.Columns.Add(this.columnHeader4);
			this.lvMachines.Columns.Add(this.columnHeader5);
			this.lvMachines.Columns.Add(this.columnHeader6);
			this.lvMachines.FullRowSelect = true;
			this.lvMachines.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvMachines.Location = new System.Drawing.Point(2, 3);
			this.lvMachines.Size = new System.Drawing.Size(298, 140);
			this.lvMachines.View = System.Windows.Forms.View.Details;
			this.lvMachines.SelectedIndexChanged += new System.EventHandler(this.lvMachines_SelectedIndexChanged);
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Name";
			this.columnHeader4.Width = 176;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "ID";
			this.columnHeader5.Width = 0;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Calc Method";
			this.columnHeader6.Width = 120;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.btnDone2);
			this.tabPage2.Controls.Add(this.label3);
			this.tabPage2.Controls.Add(this.comboMachine);
			this.tabPage2.Controls.Add(this.btnDeleteExposure);
			this.tabPage2.Controls.Add(this.btnViewExposure);
			this.tabPage2.Controls.Add(this.btnAddExposure);
			this.tabPage2.Controls.Add(this.lvExpDefs);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Size = new System.Drawing.Size(306, 174);
			this.tabPage2.Text = "Exposure Definitions";
			// 
			// btnDone2
			// 
			this.btnDone2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnDone2.Location = new System.Drawing.Point(240, 147);
			this.btnDone2.Size = new System.Drawing.Size(55, 21);
			this.btnDone2.Text = "Done";
			this.btnDone2.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(120, 5);
			this.label3.Size = new System.Drawing.Size(50, 15);
			this.label3.Text = "Machine";
			// 
			// comboMachine
			// 
			this.comboMachine.Items.Add("Machine1");
			this.comboMachine.Items.Add("Machine2");
			this.comboMachine.Items.Add("Machine3");
			this.comboMachine.Items.Add("Machine4");
			this.comboMachine.Location = new System.Drawing.Point(170, 2);
			this.comboMachine.Size = new System.Drawing.Size(125, 22);
			this.comboMachine.SelectedIndexChanged += new System.EventHandler(this.ExpDefMachineChanged);
			// 
			// btnDeleteExposure
			// 
			this.btnDeleteExposure.Enabled = false;
			this.btnDeleteExposure.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnDeleteExposure.Location = new System.Drawing.Point(135, 147);
			this.btnDeleteExposure.Size = new System.Drawing.Size(55, 21);
			this.btnDeleteExposure.Text = "Remove";
			this.btnDeleteExposure.Click += new System.EventHandler(this.btnDeleteExposure_Click);
			// 
			// btnViewExposure
			// 
			this.btnViewExposure.Enabled = false;
			this.btnViewExposure.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnViewExposure.Location = new System.Drawing.Point(70, 147);
			this.btnViewExposure.Size = new System.Drawing.Size(55, 21);
			this.btnViewExposure.Text = "Edit...";
			this.btnViewExposure.Click += new System.EventHandler(this.btnViewExposure_Click);
			// 
			// btnAddExposure
			// 
			this.btnAddExposure.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnAddExposure.Location = new System.Drawing.Point(5, 147);
			this.btnAddExposure.Size = new System.Drawing.Size(55, 21);
			this.btnAddExposure.Text = "Add...";
			this.btnAddExposure.Click += new System.EventHandler(this.AddExposureDefinition);
			// 
			// lvExpDefs
			// 
			this.lvExpDefs.Columns.Add(this.columnHeader1);
			this.lvExpDefs.Columns.Add(this.columnHeader7);
			this.lvExpDefs.Columns.Add(this.columnHeader2);
			this.lvExpDefs.Columns.Add(this.columnHeader3);
			this.lvExpDefs.FullRowSelect = true;
			this.lvExpDefs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvExpDefs.Location = new System.Drawing.Point(0, 28);
			this.lvExpDefs.Size = new System.Drawing.Size(296, 117);
			this.lvExpDefs.View = System.Windows.Forms.View.Details;
			this.lvExpDefs.SelectedIndexChanged += new System.EventHandler(this.lvExpDefs_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 119;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "";
			this.columnHeader7.Width = 0;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Energy";
			this.columnHeader2.Width = 74;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Rate";
			this.columnHeader3.Width = 103;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.label5);
			this.tabPage3.Controls.Add(this.label4);
			this.tabPage3.Controls.Add(this.lbScheduled);
			this.tabPage3.Controls.Add(this.btnRemoveSchedule);
			this.tabPage3.Controls.Add(this.btnDone3);
			this.tabPage3.Controls.Add(this.btnAddExposureToSchedule);
			this.tabPage3.Controls.Add(this.label2);
			this.tabPage3.Controls.Add(this.label1);
			this.tabPage3.Controls.Add(this.buttonEx2);
			this.tabPage3.Controls.Add(this.buttonEx1);
			this.tabPage3.Controls.Add(this.lbUnscheduled);
			this.tabPage3.Controls.Add(this.comboMachineSchedule);
			this.tabPage3.Controls.Add(this.comboDaySchedule);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Size = new System.Drawing.Size(306, 174);
			this.tabPage3.Text = "Schedule";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(155, 48);
			this.label5.Size = new System.Drawing.Size(100, 15);
			this.label5.Text = "Scheduled";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(5, 48);
			this.label4.Size = new System.Drawing.Size(105, 15);
			this.label4.Text = "Unscheduled";
			// 
			// lbScheduled
			// 
			this.lbScheduled.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lbScheduled.Location = new System.Drawing.Point(155, 63);
			this.lbScheduled.Size = new System.Drawing.Size(105, 80);
			// 
			// btnRemoveSchedule
			// 
			this.btnRemoveSchedule.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnRemoveSchedule.Location = new System.Drawing.Point(120, 108);
			this.btnRemoveSchedule.Size = new System.Drawing.Size(30, 30);
			this.btnRemoveSchedule.Text = "<";
			this.btnRemoveSchedule.Click += new System.EventHandler(this.RemoveExposureFromSchedule);
			// 
			// btnDone3
			// 
			this.btnDone3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnDone3.Location = new System.Drawing.Point(240, 147);
			this.btnDone3.Size = new System.Drawing.Size(55, 21);
			this.btnDone3.Text = "Done";
			this.btnDone3.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// btnAddExposureToSchedule
			// 
			this.btnAddExposureToSchedule.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnAddExposureToSchedule.Location = new System.Drawing.Point(120, 68);
			this.btnAddExposureToSchedule.Size = new System.Drawing.Size(30, 30);
			this.btnAddExposureToSchedule.Text = ">";
			this.btnAddExposureToSchedule.Click += new System.EventHandler(this.AddExposureToSchedule);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(5, 5);
			this.label2.Size = new System.Drawing.Size(120, 15);
			this.label2.Text = "Machine";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(155, 5);
			this.label1.Size = new System.Drawing.Size(120, 15);
			this.label1.Text = "Day";
			// 
			// buttonEx2
			// 
			this.buttonEx2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.buttonEx2.Image = ((System.Drawing.Image)(resources.GetObject("buttonEx2.Image")));
			this.buttonEx2.ImageAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
			this.buttonEx2.Location = new System.Drawing.Point(265, 108);
			this.buttonEx2.Size = new System.Drawing.Size(30, 30);
			this.buttonEx2.Click += new System.EventHandler(this.SwapDown);
			// 
			// buttonEx1
			// 
			this.buttonEx1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.buttonEx1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.buttonEx1.ForeColor = System.Drawing.Color.IndianRed;
			this.buttonEx1.Image = ((System.Drawing.Image)(resources.GetObject("buttonEx1.Image")));
			this.buttonEx1.ImageAlign = OpenNETCF.Drawing.ContentAlignment.MiddleCenter;
			this.buttonEx1.Location = new System.Drawing.Point(265, 68);
			this.buttonEx1.Size = new System.Drawing.Size(30, 30);
			this.buttonEx1.Click += new System.EventHandler(this.SwapUp);
			// 
			// lbUnscheduled
			// 
			this.lbUnscheduled.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.lbUnscheduled.Location = new System.Drawing.Point(5, 63);
			this.lbUnscheduled.Size = new System.Drawing.Size(110, 80);
			// 
			// comboMachineSchedule
			// 
			this.comboMachineSchedule.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.comboMachineSchedule.Items.Add("Machine1");
			this.comboMachineSchedule.Items.Add("Machine2");
			this.comboMachineSchedule.Items.Add("Machine3");
			this.comboMachineSchedule.Items.Add("Machine4");
			this.comboMachineSchedule.Location = new System.Drawing.Point(5, 20);
			this.comboMachineSchedule.Size = new System.Drawing.Size(136, 21);
			this.comboMachineSchedule.SelectedIndexChanged += new System.EventHandler(this.ScheduledMachineChanged);
			// 
			// comboDaySchedule
			// 
			this.comboDaySchedule.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.comboDaySchedule.Items.Add("Sunday");
			this.comboDaySchedule.Items.Add("Monday");
			this.comboDaySchedule.Items.Add("Tuesday");
			this.comboDaySchedule.Items.Add("Wednesday");
			this.comboDaySchedule.Items.Add("Thursday");
			this.comboDaySchedule.Items.Add("Friday");
			this.comboDaySchedule.Items.Add("Saturday");
			this.comboDaySchedule.Location = new System.Drawing.Point(155, 20);
			this.comboDaySchedule.Size = new System.Drawing.Size(136, 21);
			this.comboDaySchedule.SelectedIndexChanged += new System.EventHandler(this.ScheduledDayChanged);
			// 
			// timer1
			// 
			this.timer1.Interval = 250;
			this.timer1.Tick += new System.EventHandler(this.OnUpdate);
			// 
			// Title
			// 
			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Define Exposure";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// MainForm
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.Title);
			this.Controls.Add(this.tabControl1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "frmMain";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.MainForm_Load);
		}

		/// <summary>
		/// Shared by all three Done buttons. It writes nothing back. It only drops the table
		/// references and closes the form.
		/// </summary>
		void btnDone_Click(object sender, EventArgs e)
		{
			theMachines = null;
			theExpDefs = null;
			theScheduledExpDefs = null;
			
			this.Close();
		}

		void MainForm_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Rebuilds lvMachines from theMachines, with name, hidden ID and calculation method per
		/// row. The try/finally makes sure EndUpdate resumes drawing even if a row fails.
		/// </summary>
		private void PopulateMachineListView() {
			lvMachines.BeginUpdate();
			try {
				lvMachines.Items.Clear();
				
				foreach (MachinesRow machine in theMachines) {
					ListViewItem item = new ListViewItem(machine.Name);
	
					// The Guid's string form goes in the zero-width column. The edit and delete
					// handlers parse it back with new Guid.
					item.SubItems.Add(machine.ID.ToString());
					item.SubItems.Add(machine.CalculationMethod.ToString());
					lvMachines.Items.Add(item);
				}
			} finally {
				lvMachines.EndUpdate();
			}
		}
		
		
		/// <summary>
		/// Opens the machine dialog on the focused row. On OK it saves the row and redraws the
		/// list. The combos are refreshed whatever the dialog returned.
		/// </summary>
		private void btnViewMachine_Click(object sender, EventArgs e) {
			Cursor.Current = Cursors.WaitCursor;
			
			// SubItems[1] is the zero-width ID column. The row is found by the Guid parsed from
			// it.
			MachinesRow machine  = theMachines.FindByID(new Guid(
				lvMachines.FocusedItem.SubItems[1].Text));
			
			// A null result skips the dialog and the combo refresh, and only resets the cursor.
			if(machine!=null) {
				MachineDefinitionForm mDefForm = new MachineDefinitionForm(machine);
				
				if(mDefForm.ShowDialog() == DialogResult.OK) {
					machine.Save();
					PopulateMachineListView();

				}
				
				mDefForm.Close();
				
				// Both combos are bound to theMachines. Refreshing their currency managers makes
				// them show the edited names.
				CurrencyManager cm1 = (CurrencyManager) comboMachine.BindingContext[theMachines];
				cm1.Refresh();
				
				CurrencyManager cm2 = (CurrencyManager) comboMachineSchedule.BindingContext[theMachines];
				cm2.Refresh();
				// A refresh can leave a combo with no selection. Choosing index 0 when rows exist
				// reselects it and runs that combo's change handler, which reloads its
				// definitions.
				if(comboMachine.SelectedIndex == -1 && cm1.Count > 0) comboMachine.SelectedIndex = 0;
				if(comboMachineSchedule.SelectedIndex == -1 && cm2.Count > 0) comboMachineSchedule.SelectedIndex = 0;
			}
			
			Cursor.Current= Cursors.Default;
		}


		/// <summary>
		/// Asks first, with No as the default button. Then it deletes by the hidden ID and
		/// refreshes the list and both combos the same way as the edit handler.
		/// </summary>
		void btnDeleteMachine_Click(object sender, EventArgs e) {
			if(lvMachines.FocusedItem!=null &&
			   MessageBox.Show("Are you sure you want to delete the machine " + lvMachines.FocusedItem.Text + "?  All data will be deleted.",
					"Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2) == DialogResult.Yes) 
			{
				theMachines.Delete(new Guid(lvMachines.FocusedItem.SubItems[1].Text));
				PopulateMachineListView();
				
				CurrencyManager cm1 = (CurrencyManager) comboMachine.BindingContext[theMachines];
				cm1.Refresh();
				
				CurrencyManager cm2 = (CurrencyManager) comboMachineSchedule.BindingContext[theMachines];
				cm2.Refresh();
				if(comboMachine.SelectedIndex == -1 && cm1.Count > 0) comboMachine.SelectedIndex = 0;
				if(comboMachineSchedule.SelectedIndex == -1 && cm2.Count > 0) comboMachineSchedule.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Creates a detached row for the dialog to fill. The row joins theMachines only if the
		/// dialog returns OK.
		/// </summary>
		void btnAddMachine_Click(object sender, EventArgs e) {
			Cursor.Current = Cursors.WaitCursor;
			
			MachinesRow machine  = theMachines.NewMachinesRow();
			MachineDefinitionForm mDefForm = new MachineDefinitionForm(machine);
				
			if(mDefForm.ShowDialog() == DialogResult.OK) {
				// The row is added before saving. If the save fails, the error is shown but the
				// row stays in the table and in the list.
				theMachines.AddMachinesRow(machine);
				
				try {
					machine.Save();
				} catch (Exception ex) {
					MessageBox.Show("Attention:  Unable to save machine - " + ex.Message);
				}
				
				PopulateMachineListView();
			}
				
			CurrencyManager cm1 = (CurrencyManager) comboMachine.BindingContext[theMachines];
			cm1.Refresh();
			
			CurrencyManager cm2 = (CurrencyManager) comboMachineSchedule.BindingContext[theMachines];
			cm2.Refresh();
			// After the refresh both combos show a machine once one exists.
			if(comboMachine.SelectedIndex == -1 && cm1.Count > 0) comboMachine.SelectedIndex = 0;
			if(comboMachineSchedule.SelectedIndex == -1 && cm2.Count > 0) comboMachineSchedule.SelectedIndex = 0;
			
			
			Cursor.Current= Cursors.Default;
		}

		/// <summary>
		/// Loads the definitions of comboMachine's machine and lists them. When SelectedValue is
		/// null, unboxing it to Guid throws and the catch keeps both tables as they were.
		/// </summary>
		private void PopulateExpDefsListView() {
			try {
				theExpDefs = ObteLix.ServiceLayer.ExposureDefs.Get((Guid) comboMachine.SelectedValue);
				// Both fields now refer to the same table, so the Schedule tab shows this
				// machine's definitions until ScheduledMachineChanged loads another one.
				theScheduledExpDefs = theExpDefs;
			} catch (Exception) {
			}
			
			// If Get throws, the previous table stays in place and the list is rebuilt from it.
			if(theExpDefs==null) {
				return;
			}
			
			lvExpDefs.BeginUpdate();
			try {
				lvExpDefs.Items.Clear();
				
				// Columns match InitializeComponent: name, zero-width ID, energy and frame rate.
				foreach (ExposureDefsRow expdef in theExpDefs) {
					ListViewItem item = new ListViewItem(expdef.Name);
	
					item.SubItems.Add(expdef.ID.ToString());
					item.SubItems.Add(expdef.Energy);
					item.SubItems.Add(Convert.ToString(expdef.FrameRate));
					lvExpDefs.Items.Add(item);
				}
			} catch (Exception) {
			} finally {
				lvExpDefs.EndUpdate();
			}
		}

		
		
		/// <summary>
		/// Runs on every comboMachine selection change, including the one from binding and the
		/// reset to index 0 in the machine handlers.
		/// </summary>
		private void ExpDefMachineChanged(object sender, System.EventArgs e) {
			PopulateExpDefsListView();
		}

		private void AddExposureDefinition(object sender, System.EventArgs e) {
			// SelectedValue is null while no machine exists, and the Guid cast below would then
			// fail.
			if(comboMachine.SelectedValue==null) {
				MessageBox.Show("Attention:  A machine needs to be created before an exposure definition can be created.");
				return;
			}
			
			Cursor.Current = Cursors.WaitCursor;
			
			// The new row joins the table only if the dialog returns OK. Otherwise it is dropped.
			ExposureDefsRow expDef  = theExpDefs.NewExposureDefsRow();
			// Ties the new definition to the machine chosen on this tab.
			expDef.MachineID = (Guid) comboMachine.SelectedValue;
			
			ExposureDefinitionForm expDefForm = new ExposureDefinitionForm(expDef);
			expDefForm.ShowDialog();
			if(expDefForm.DialogResult == DialogResult.OK) {
				try {
					theExpDefs.AddExposureDefsRow(expDef);
				} catch(Exception ex) {
					MessageBox.Show("Attention: Unable to add exposure definition: " + ex.Message);
				}
				PopulateExpDefsListView();
			}
			expDefForm.Close();
			
			// Refreshes the schedule lists so a newly added definition appears there.
			ScheduledDayChanged(null,null);
			Cursor.Current= Cursors.Default;
		}
		
		/// <summary>
		/// Deletes by the hidden ID, then reloads the machine's definitions from the service layer.
		/// That reload also points theScheduledExpDefs at the new table.
		/// </summary>
		void btnDeleteExposure_Click(object sender, EventArgs e) {
			if(lvExpDefs.FocusedItem!=null &&
			   MessageBox.Show("Are you sure you want to delete the exposure definition " + lvExpDefs.FocusedItem.Text + "?  All data will be deleted.",
					"Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2) == DialogResult.Yes) 
			{
				theExpDefs.Delete(new Guid(lvExpDefs.FocusedItem.SubItems[1].Text));
				PopulateExpDefsListView();
			}
		}
		
		
		/// <summary>
		/// The dialog edits the found row in place. On OK the list is rebuilt by reloading the
		/// machine's definitions.
		/// </summary>
		void btnViewExposure_Click(object sender, EventArgs e) {
			Cursor.Current = Cursors.WaitCursor;
			
			if(lvExpDefs.FocusedItem!=null) {
				// SubItems[1] holds the hidden ID column of lvExpDefs.
				ExposureDefsRow expDef  = theExpDefs.FindByID(new Guid(
					lvExpDefs.FocusedItem.SubItems[1].Text));
				
				ExposureDefinitionForm expDefForm = new ExposureDefinitionForm(expDef);
				expDefForm.ShowDialog();
				if(expDefForm.DialogResult == DialogResult.OK) {
					PopulateExpDefsListView();
				}
				
				expDefForm.Close();
			}
			
			Cursor.Current= Cursors.Default;
		}
		
		

		/// <summary>
		/// Splits the selected machine's definitions into unscheduled and scheduled lists for the
		/// chosen day, ordered by position.
		/// </summary>
		private void PopulateScheduleListBoxes() {
			
			// Remember current selections
			int linkSelected = lbScheduled.SelectedIndex;
			int unlinkSelected = lbUnscheduled.SelectedIndex;


			lbUnscheduled.Items.Clear();
			lbScheduled.Items.Clear();
			
			// Both lists are already cleared, so with no day or machine chosen they stay empty.
			if(comboDaySchedule.SelectedIndex == -1 || comboMachineSchedule.SelectedValue == null) 
				return;
				
			// SelectedValue is a machine ID here; with no machine selected the lists stay empty.
			Guid machineID = new Guid(comboMachineSchedule.SelectedValue.ToString());
			// The day items are listed Sunday to Saturday so that the index matches DayOfWeek
			// values 0 to 6. Reordering the items would schedule the wrong day.
			DayOfWeek day = (DayOfWeek) comboDaySchedule.SelectedIndex;
			
			ArrayList expDefs = new ArrayList();
			
			// A null table leaves expDefs empty.
			if(theScheduledExpDefs!=null) {
				expDefs.AddRange(theScheduledExpDefs);
				
				// The comparer is built for the chosen day. Its order sets the scheduled list
				// order, which the renumbering below then stores back as positions.
				ScheduledExpDefsComparer comparer = new ScheduledExpDefsComparer(day);
				expDefs.Sort(comparer);
			}
		
			try {
				foreach (ExposureDefsRow expDef in expDefs) {	
					// Position -1 marks a definition as unscheduled for this day. Any other value
					// puts it in the scheduled list, in the order the comparer sorted it.
					if(expDef.Schedule[day].Position.Equals(-1)) {
						lbUnscheduled.Items.Add(expDef);
					} else {
						lbScheduled.Items.Add(expDef);
					}
				}
			} catch (Exception) {
			}
			
			// Restore current selections
			try {
				// An index past the end of a list that has shrunk throws here. The catch leaves
				// that selection unset.
				lbScheduled.SelectedIndex = linkSelected;
				lbUnscheduled.SelectedIndex = unlinkSelected;
			} catch {
			}
			
			// Renumber positions to match list order, so scheduled positions always run 0..n-1
			// with no gaps. For example, removing the middle of three items leaves positions 0 and
			// 2, which become 0 and 1. SwapUp and SwapDown use Position as an index into
			// lbScheduled.Items and rely on this.
			foreach (ExposureDefsRow expDef in lbScheduled.Items) {	
				expDef.Schedule[day].Position = lbScheduled.Items.IndexOf(expDef);
			}
		}
		
		
		
		/// <summary>
		/// Does nothing while no schedule machine is selected. Any exception from the refill is
		/// swallowed, so the lists may be left partly filled.
		/// </summary>
		private void ScheduledDayChanged(object sender, System.EventArgs e) {
			
			if(comboMachineSchedule.SelectedItem!=null) {
				Guid machineID = new Guid(comboMachineSchedule.SelectedValue.ToString());
				DayOfWeek day = (DayOfWeek) comboDaySchedule.SelectedIndex;
				
				try {
					PopulateScheduleListBoxes();
				} catch {
				}
			}
		}
		
		
		/// <summary>
		/// Gives the selected unscheduled definition a position for the current day. The refill
		/// then moves it into the scheduled list.
		/// </summary>
		private void AddExposureToSchedule(object sender, System.EventArgs e) {
			if(lbUnscheduled.SelectedItem==null) {
				return;
			}
				
			if(lbUnscheduled.SelectedItem!=null) {
				DayOfWeek day = (DayOfWeek) comboDaySchedule.SelectedIndex;
				
				ExposureDefsRow expDef = (ExposureDefsRow) lbUnscheduled.SelectedItem;
				// Appends to the end: with 3 scheduled items the new one gets position 3. The
				// refill then sorts it last and renumbers.
				expDef.Schedule[day].Position = lbScheduled.Items.Count;
			}
			
			PopulateScheduleListBoxes();
		}
		
		
		/// <summary>
		/// Setting -1 unschedules the definition for this day. The refill then closes the gap in
		/// the remaining positions.
		/// </summary>
		void RemoveExposureFromSchedule(object sender, EventArgs e) {
			if(lbScheduled.SelectedItem==null) {
				return;
			}

			if(lbScheduled.SelectedItem!=null) {
				Cursor.Current = Cursors.WaitCursor;
				
				DayOfWeek day = (DayOfWeek) comboDaySchedule.SelectedIndex;
				ExposureDefsRow expDef = (ExposureDefsRow) lbScheduled.SelectedItem;
				expDef.Schedule[day].Position = -1;
				
				PopulateScheduleListBoxes();
				
				Cursor.Current = Cursors.Default;
			}
		}		
		
		/// <summary>
		/// Moves the selected scheduled item up one place. The top item, at position 0, is left
		/// alone.
		/// </summary>
		void SwapUp(object sender, EventArgs e)	{
			if(lbScheduled.SelectedItem==null) {
				return;
			}

			DayOfWeek day = (DayOfWeek) comboDaySchedule.SelectedIndex;
			// The item's Position equals its index in lbScheduled.Items, because of the
			// renumbering on every refill.
			int selectedIndex = ((ExposureDefsRow) lbScheduled.SelectedItem).Schedule[day].Position;
						
			
			// Exchanges positions with the item above. For example, position 2 becomes 1, and the
			// item at 1 becomes 2.
			if(selectedIndex>0) {
				((ExposureDefsRow) lbScheduled.Items[selectedIndex]).Schedule[day].Position -= 1;
				((ExposureDefsRow) lbScheduled.Items[selectedIndex-1]).Schedule[day].Position += 1;
				
				// The selection is moved first so the refill restores it at the item's new index.
				lbScheduled.SelectedIndex = lbScheduled.SelectedIndex-1;
				
				PopulateScheduleListBoxes();
			}
		}

		/// <summary>
		/// Mirror of SwapUp. It exchanges positions with the item below and moves the selection
		/// down one before the refill.
		/// </summary>
		void SwapDown(object sender, EventArgs e) {
			DayOfWeek day = (DayOfWeek) comboDaySchedule.SelectedIndex;
			int selectedIndex = ((ExposureDefsRow) lbScheduled.SelectedItem).Schedule[day].Position;
			
			// Only moves an item that is not last. With 3 items, position 1 may move to 2, but
			// position 2 stays put.
			if(lbScheduled.Items.Count-1 > selectedIndex) {
				((ExposureDefsRow) lbScheduled.Items[selectedIndex]).Schedule[day].Position += 1;
				((ExposureDefsRow) lbScheduled.Items[selectedIndex+1]).Schedule[day].Position -= 1;
				
				lbScheduled.SelectedIndex = lbScheduled.SelectedIndex+1;
				
				PopulateScheduleListBoxes();
			}
		}
		
		
		private void lvMachines_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Edit and Remove need a selected row.
			btnDeleteMachine.Enabled = !(lvMachines.SelectedIndices.Count==0);
			btnViewMachine.Enabled = !(lvMachines.SelectedIndices.Count==0);
		}

		/// <summary>
		/// Same rule for the Exposure tab's Edit and Remove buttons.
		/// </summary>
		private void lvExpDefs_SelectedIndexChanged(object sender, System.EventArgs e) {
			btnDeleteExposure.Enabled = !(lvExpDefs.SelectedIndices.Count==0);
			btnViewExposure.Enabled = !(lvExpDefs.SelectedIndices.Count==0);
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Index 2 is the Schedule tab. Its lists are rebuilt each time it is shown.
			if(tabControl1.SelectedIndex == 2) {
				PopulateScheduleListBoxes();
			}
		}
		
		/// <summary>
		/// Runs on each 250 ms tick. The up and down image buttons are enabled only while a
		/// scheduled item is selected.
		/// </summary>
		void OnUpdate(object sender, EventArgs e)
		{
			buttonEx1.Enabled = !(lbScheduled.SelectedItem==null);
			buttonEx2.Enabled = !(lbScheduled.SelectedItem==null);
		}

		/// <summary>
		/// Loads the schedule machine's definitions into theScheduledExpDefs, apart from
		/// theExpDefs. If the cast or Get throws, the previous table is kept and the lists are
		/// rebuilt from it.
		/// </summary>
		private void ScheduledMachineChanged(object sender, System.EventArgs e) {
			try {
				theScheduledExpDefs = ObteLix.ServiceLayer.ExposureDefs.Get((Guid) comboMachineSchedule.SelectedValue);
			} catch (Exception) {
			}
			
			PopulateScheduleListBoxes();
		}
	}
}
