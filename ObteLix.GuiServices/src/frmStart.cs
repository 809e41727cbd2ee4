/*
 * A confirmation dialog whose buttons carry DialogResult values, so ShowDialog returns OK or
 * Cancel without click handlers, and Enter and Escape map to them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// Asks whether to start a manually triggered measurement; OK starts it, Cancel abandons it.
	/// </summary>
	public class frmStart : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmStart()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 40);
			this.label1.Text = "Press OK to start the measurement.";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(56, 56);
			this.btnOK.Size = new System.Drawing.Size(64, 21);
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(128, 56);
			this.btnCancel.Size = new System.Drawing.Size(64, 21);
			this.btnCancel.Text = "Cancel";
			// 
			// frmStart
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ClientSize = new System.Drawing.Size(240, 84);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Start Measurement";
		}
	}
}
