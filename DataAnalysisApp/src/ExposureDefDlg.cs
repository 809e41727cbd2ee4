/*
 * Loads every machine, lets the user pick one, fills the definition list with that machine's
 * exposure definitions, and returns the chosen definition's ID. Load binds the machine table to
 * comboMachine, and each machine change reloads the definitions from the service layer. Select
 * copies the selected definition's Guid into ExposureDefinitionID and sets DialogResult to OK,
 * while Cancel resets it to Guid.Empty.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DataAnalysisApp {
	/// <summary>
	/// Lets the user pick a machine and then one of its exposure definitions; the chosen definition
	/// ID is returned in ExposureDefinitionID.
	/// </summary>
	public class ExposureDefDlg : System.Windows.Forms.Form {

		private ObteLix.ServiceLayer.MachinesDataTable theMachines;

		/// <summary>
		/// Holds the dialog's result. It defaults to Guid.Empty, and only the Select and Cancel
		/// handlers set it.
		/// </summary>
		public Guid ExposureDefinitionID;
		private Label label2;
		private Button btnSelect;
		private Button btnCancel;
		private Label label1;
		private ComboBox comboDefinition;
		private ComboBox comboMachine;
		
		public ExposureDefDlg() {
			InitializeComponent();

			// Centres the dialog on the primary screen's working area using the size set by
			// InitializeComponent, so this must run after it.
			this.Location	= new Point(Screen.PrimaryScreen.WorkingArea.Width/2 - this.Size.Width/2,
										Screen.PrimaryScreen.WorkingArea.Height/2 - this.Size.Height/2);
		}

		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}
		private void InitializeComponent() {
			this.comboDefinition = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboMachine = new System.Windows.Forms.ComboBox();
			this.btnSelect = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();

			this.comboDefinition.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.comboDefinition.Location = new System.Drawing.Point(10, 65);
			this.comboDefinition.Size = new Size(170, 21);
			this.comboDefinition.SelectedIndexChanged += new EventHandler(OnExposureDefinitionChange);

			this.label1.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.label1.Location = new Point(10, 50);
			this.label1.Size = new Size(105, 15);
			this.label1.Text = "Exposure Definition";

			this.label2.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.label2.Location = new Point(10, 5);
			this.label2.Size = new Size(100, 15);
			this.label2.Text = "Machines";
			
			this.comboMachine.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.comboMachine.Location = new Point(10, 20);
			this.comboMachine.Size = new Size(170, 21);
			this.comboMachine.SelectedIndexChanged += new EventHandler(OnMachineChanged);

			this.btnSelect.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.btnSelect.Location = new System.Drawing.Point(105, 100);
			this.btnSelect.Size = new Size(60, 25);
			this.btnSelect.Text = "Select";
			this.btnSelect.Click += new EventHandler(btnSelect_Click);

			this.btnCancel.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.btnCancel.Location = new Point(175, 100);
			this.btnCancel.Size = new Size(60, 25);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(btnCancel_Click);

			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(254, 138);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboMachine);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboDefinition);
			this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Select Exposure Definition";
			this.Load += new EventHandler(ExposureDefDlg_Load);

		}
 


		private void ExposureDefDlg_Load(object sender, EventArgs e) {
			
			// Fetched once per Load and kept as comboMachine's bound data source.
			theMachines		= ObteLix.ServiceLayer.Machines.GetAll();

			comboMachine.DisplayMember	= "Name";
			comboMachine.ValueMember	= "ID";
			// Binding the data source raises SelectedIndexChanged, which fills the definition
			// combo for the first machine.
			comboMachine.DataSource		= theMachines;
			
			comboDefinition.DisplayMember	= "Name";
			comboDefinition.ValueMember		= "ID";

			Cursor.Current = Cursors.Default;
		}

		private void OnMachineChanged(object sender, EventArgs e) {
			try {
				// Because ValueMember is "ID", SelectedValue is the machine's Guid. With no
				// selection the cast throws.
				Guid MachineID									= (Guid)comboMachine.SelectedValue;
				// Any failure here is swallowed, leaving the previous definition list in place.
				comboDefinition.DataSource						= ObteLix.ServiceLayer.ExposureDefs.Get(MachineID);
			}
			catch (Exception) {
			}
		}

		private void OnExposureDefinitionChange(object sender, EventArgs e) {

			try {
				Guid DefinitionID						= (Guid)comboDefinition.SelectedValue;
			}
			catch (Exception) {
			}
		}



		private void btnCancel_Click(object sender, EventArgs e) {
			// Callers reading the ID after Cancel get Guid.Empty rather than an earlier selection.
			ExposureDefinitionID						= Guid.Empty;
			this.DialogResult							= DialogResult.Cancel;
			this.Close();
		}



		private void btnSelect_Click(object sender, EventArgs e) {
			// Nothing happens if no definition is selected; the dialog is closed by DialogResult
			// rather than Close.
			if (comboDefinition.SelectedValue == null)
				return;
			// ValueMember "ID" makes SelectedValue the definition's Guid, so the cast matches the
			// bound column.
			ExposureDefinitionID						= (Guid)comboDefinition.SelectedValue;
			this.DialogResult							= DialogResult.OK;

		}

	}
}
