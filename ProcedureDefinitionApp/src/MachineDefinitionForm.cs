/*
 * Edits a machine row's name with the alphanumeric pad and its calculation method with an enum
 * drop-down list. The row is left alone until OK copies both values back and closes with OK;
 * Cancel only closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObteLix.GuiServices;
using ObteLix.ServiceLayer;

namespace ProcedureDefinitionApp
{
	/// <summary>
	/// Edits a machine's name and calculation method. OK writes them into the row, which the
	/// caller saves; Cancel leaves the row as it was.
	/// </summary>
	public class MachineDefinitionForm : Form
	{
		private MachinesRow m_Machine;
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.ComboBox comboMethod;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private AlphaNumeric AlphaEntry;

		public MachineDefinitionForm(MachinesRow machine)
		{
			InitializeComponent();
			m_Machine = machine;

			// DataSource is set before SelectedItem, because the enum values must be in the list
			// before one can be selected.
			comboMethod.DataSource = Enum.GetValues(typeof(CalculationMethods));
			txtName.Text = machine.Name;
			comboMethod.SelectedItem = machine.CalculationMethod;

			AlphaEntry = new AlphaNumeric();
			AlphaEntry.AddControl(txtName);
			this.Title.BackColor = SystemColors.ActiveCaption;
		}

		private void InitializeComponent()
		{
			this.Title = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.comboMethod = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();

			this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Title.Size = new System.Drawing.Size(320, 15);
			this.Title.Text = "Machine";
			this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.label1.Location = new System.Drawing.Point(20, 45);
			this.label1.Size = new System.Drawing.Size(110, 15);
			this.label1.Text = "Name";

			this.txtName.Location = new System.Drawing.Point(135, 42);
			this.txtName.Size = new System.Drawing.Size(160, 21);

			this.label2.Location = new System.Drawing.Point(20, 85);
			this.label2.Size = new System.Drawing.Size(110, 15);
			this.label2.Text = "Calculation Method";

			this.comboMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboMethod.Location = new System.Drawing.Point(135, 82);
			this.comboMethod.Size = new System.Drawing.Size(160, 21);

			this.btnOK.Location = new System.Drawing.Point(185, 180);
			this.btnOK.Size = new System.Drawing.Size(55, 21);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

			this.btnCancel.Location = new System.Drawing.Point(250, 180);
			this.btnCancel.Size = new System.Drawing.Size(55, 21);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(320, 214);
			this.ControlBox = false;
			this.Controls.Add(this.Title);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboMethod);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Machine";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			m_Machine.Name = txtName.Text;
			// The cast works because the DropDownList holds only CalculationMethods values.
			m_Machine.CalculationMethod = (CalculationMethods)comboMethod.SelectedItem;
			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
