/*
 * Shows a given message in a read-only, scrolling text box, and each button's DialogResult closes
 * the modal dialog and reports the choice to the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Calibration
{
	/// <summary>
	/// Shows why the calibration factors failed their checks. OK keeps the coefficients anyway,
	/// Cancel discards them.
	/// </summary>
	public class frmError : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtError;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmError(string message)
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates txtError.
			txtError.Text = message;
		}

		private void InitializeComponent()
		{
			this.txtError = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// txtError
			// 
			this.txtError.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.txtError.Location = new System.Drawing.Point(4, 4);
			this.txtError.Multiline = true;
			this.txtError.ReadOnly = true;
			this.txtError.TabStop = false;
			this.txtError.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtError.Size = new System.Drawing.Size(302, 128);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(4, 138);
			this.label1.Size = new System.Drawing.Size(302, 16);
			this.label1.Text = "OK saves the coefficients, Cancel discards them.";
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnOK.Location = new System.Drawing.Point(160, 161);
			this.btnOK.Size = new System.Drawing.Size(56, 20);
			this.btnOK.Text = "OK";
			this.btnOK.DialogResult = DialogResult.OK;
			// 
			// btnCancel
			// 
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnCancel.Location = new System.Drawing.Point(224, 161);
			this.btnCancel.Size = new System.Drawing.Size(56, 20);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			// 
			// frmError
			// 
			this.ClientSize = new System.Drawing.Size(310, 191);
			this.ControlBox = false;
			this.Controls.Add(this.txtError);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Text = "Calibration Error";
		}
	}
}
