/*
 * A picker for a machine, then one of that machine's exposure definitions, then one of that
 * definition's exposures, where each list is reloaded from the service layer when the choice above
 * it changes. On load it restores the last machine and definition from registry values under
 * LocalMachine. On Select it writes them back and hands the chosen IDs to the caller through
 * public fields. The bInitializing flag stays true until the first machine change finishes, so
 * only that pass reuses the saved definition.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

using OpenNETCF.Win32;

namespace DataAnalysisApp {
	public class ExposureDlg : System.Windows.Forms.Form {

		private ObteLix.ServiceLayer.MachinesDataTable theMachines;
		private ObteLix.ServiceLayer.ExposureDefsDataTable theExpDefs;
		private ObteLix.ServiceLayer.ExposuresDataTable theExposures;

		/// <summary>
		/// Hold the dialog's result: both are filled on Select and reset to Guid.Empty on Cancel.
		/// </summary>
		public Guid ExposureID;
		public Guid ExposureDefinitionID;
		private Label label2;
		private ListBox listExposures;
		private Button btnSelect;
		private Button btnCancel;
		private Label label1;
		private ComboBox comboDefinition;
		private Label label3;
		private ComboBox comboMachine;
		private bool bInitializing;

		public ExposureDlg() {
			InitializeComponent();

			bInitializing = true;

			// Centres the dialog in the primary screen's working area, using the size set by
			// InitializeComponent.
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
			this.listExposures = new System.Windows.Forms.ListBox();
			this.btnSelect = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();

			this.comboDefinition.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.comboDefinition.Location = new System.Drawing.Point(10, 65);
			this.comboDefinition.Size = new Size(135, 21);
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
			this.comboMachine.Size = new Size(135, 21);
			this.comboMachine.SelectedIndexChanged += new EventHandler(OnMachineChanged);

			this.listExposures.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.listExposures.Location = new Point(165, 20);
			this.listExposures.Size = new Size(135, 119);
			this.listExposures.SelectedValueChanged += new EventHandler(this.listExposures_SelectedValueChanged);

			this.btnSelect.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.btnSelect.Location = new Point(170, 155);
			this.btnSelect.Size = new Size(60, 25);
			this.btnSelect.Text = "Select";
			this.btnSelect.Click += new EventHandler(btnSelect_Click);

			this.btnCancel.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.btnCancel.Location = new Point(240, 155);
			this.btnCancel.Size = new Size(60, 25);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(btnCancel_Click);

			this.label3.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.label3.Location = new Point(165, 5);
			this.label3.Size = new Size(105, 15);
			this.label3.Text = "Exposures";

			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(314, 187);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.listExposures);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboMachine);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboDefinition);
			this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Select Exposure";
			this.Load += new EventHandler(ExposureDlg_Load);
		}
 


		private void ExposureDlg_Load(object sender, EventArgs e) {
			Guid UserMachineID;

			// Get our list of machines
			theMachines						= ObteLix.ServiceLayer.Machines.GetAll();
			Application.DoEvents();

			// Figure out which one the user wants
			RegistryKey registry			= Registry.LocalMachine.CreateSubKey("ObteLix");
			// A missing value falls back to Guid.Empty, so no machine is preselected unless one
			// has that ID; a stored string that is not a GUID makes the constructor throw.
			UserMachineID					= new Guid(registry.GetValue("LUExposureMachine", Guid.Empty.ToString()).ToString());
			registry.Close();

			// Add the machines to our combo box and select the right one
			comboMachine.Items.Clear();
			int itemIndex					= 0;
			foreach (ObteLix.ServiceLayer.MachinesRow machine in theMachines) {
				itemIndex					= comboMachine.Items.Add(machine);
				if (machine.ID.CompareTo(UserMachineID) == 0) {
					// Setting SelectedIndex raises SelectedIndexChanged, so OnMachineChanged runs
					// here while bInitializing is still true.
					comboMachine.SelectedIndex = itemIndex;
				}	
			}

			// Get our list of exposures
			listExposures_SelectedValueChanged(null, null);

			Cursor.Current = Cursors.Default;
		}

		// On a machine change, get our new exposure defintion list and exposures list
		// based on the selection
		private void OnMachineChanged(object sender, EventArgs e) {
			Guid UserDefinitionID					= Guid.Empty;
			if (bInitializing == true) {
				RegistryKey registry			= Registry.LocalMachine.CreateSubKey("ObteLix");
				UserDefinitionID						= new Guid(registry.GetValue("LUExposureDef", Guid.Empty.ToString()).ToString());
				registry.Close();
			}
			try {
				ObteLix.ServiceLayer.MachinesRow machine	= (ObteLix.ServiceLayer.MachinesRow)comboMachine.SelectedItem;
				Guid MachineID									= machine.ID;
				theExpDefs										= ObteLix.ServiceLayer.ExposureDefs.Get(MachineID);

				comboDefinition.Items.Clear();
				int itemIndex								= 0;
				foreach (ObteLix.ServiceLayer.ExposureDefsRow definition in theExpDefs) {
					itemIndex								= comboDefinition.Items.Add(definition);
					if (bInitializing == true) {
						if (definition.ID.CompareTo(UserDefinitionID) == 0) {
							comboDefinition.SelectedIndex	= itemIndex;
						}
					}
				}

				// After the first pass the first definition is picked automatically; with no
				// definitions nothing is selected.
				if (!bInitializing & comboDefinition.Items.Count > 0) {
					comboDefinition.SelectedIndex = 0;
				}

				// Called directly so the exposure list is also cleared and refreshed when no
				// selection change fired, for example when the definition list is empty.
				OnExposureDefinitionChange(null, EventArgs.Empty);
			}
			catch (Exception ex) {
 				// The definition list may be left partly filled when the service call or the cast
 				// fails.
 				MessageBox.Show("Attention machine: " + ex.Message);
			}
			
			listExposures_SelectedValueChanged(null, null);
			// From now on, machine changes ignore the saved definition.
			bInitializing = false;
		}

		// On a change exposure defintion change, get our new exposure list based on the vselection.
		private void OnExposureDefinitionChange(object sender, EventArgs e) {
			try {
				listExposures.Items.Clear();
				
				// make sure we have something "real" for the selected index, 
				// we do this because in windows forms this combobox returns -1 for the selected index occasionally
				if (comboDefinition.SelectedIndex == -1) {
					return;
				}
				if (comboDefinition.SelectedItem == null) {
					return;
				}
				ObteLix.ServiceLayer.ExposureDefsRow expDef			= (ObteLix.ServiceLayer.ExposureDefsRow)comboDefinition.SelectedItem;
				Guid expDefGuid												= expDef.ID;
				theExposures												= ObteLix.ServiceLayer.Exposures.Get(expDefGuid);
				foreach(ObteLix.ServiceLayer.ExposuresRow exposure in theExposures) {
					listExposures.Items.Add(exposure);
				}
			}
			catch (Exception ex) {
				MessageBox.Show("Attention def: " + ex.Message);
			}
			// The list was just cleared or refilled, so Select must be re-evaluated.
			listExposures_SelectedValueChanged(null, null);
		}

		private void btnCancel_Click(object sender, EventArgs e) {
			ExposureDefinitionID						= Guid.Empty;
			ExposureID									= Guid.Empty;
			this.DialogResult							= DialogResult.Cancel;
			this.Close();
		}

		private void btnSelect_Click(object sender, EventArgs e) {
			ObteLix.ServiceLayer.ExposureDefsRow expDef					= (ObteLix.ServiceLayer.ExposureDefsRow)comboDefinition.SelectedItem;
			ExposureDefinitionID												= expDef.ID;
			// Relies on an exposure being selected, which the enabled state of btnSelect ensures.
			ObteLix.ServiceLayer.ExposuresRow exposure						= (ObteLix.ServiceLayer.ExposuresRow)listExposures.Items[listExposures.SelectedIndex];
			ExposureID															= exposure.ID;

			RegistryKey registry												= Registry.LocalMachine.CreateSubKey("ObteLix");
			try {
				ObteLix.ServiceLayer.MachinesRow machine					= (ObteLix.ServiceLayer.MachinesRow)comboMachine.SelectedItem;
				registry.SetValue("LUExposureMachine", machine.ID.ToString());
				registry.SetValue("LUExposureDef", ExposureDefinitionID.ToString());
			}
			catch {}
			registry.Close();

			// When the form is shown with ShowDialog, setting DialogResult closes it, so no Close
			// call is needed here.
			this.DialogResult													= DialogResult.OK;
		}

		private void listExposures_SelectedValueChanged(object sender, EventArgs e) {
			btnSelect.Enabled	= (listExposures.SelectedIndex == -1) ? false : true;
		}

	}
}
