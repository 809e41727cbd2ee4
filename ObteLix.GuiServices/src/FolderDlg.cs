/*
 * A fixed dialog with one name box. Clicking the box opens the AlphaNumeric keypad, which writes
 * its text back into the box on OK. OK and Cancel, also set as AcceptButton and CancelButton,
 * close the dialog with that result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// Asks for the name of a new folder (SaveAsDlg). FolderName is null when no name was typed.
	/// </summary>
	public class FolderDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private AlphaNumeric AlphaEntry;

		public FolderDlg()
		{
			InitializeComponent();
			AlphaEntry = new AlphaNumeric();
			AlphaEntry.AddControl(txtName);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.Text = "Folder name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(80, 8);
			this.txtName.Size = new System.Drawing.Size(152, 21);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(96, 40);
			this.btnOK.Size = new System.Drawing.Size(64, 21);
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(168, 40);
			this.btnCancel.Size = new System.Drawing.Size(64, 21);
			this.btnCancel.Text = "Cancel";
			// 
			// FolderDlg
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ClientSize = new System.Drawing.Size(240, 68);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "New Folder";
		}

		public string FolderName
		{
			get { return (txtName.Text.Length == 0) ? null : txtName.Text; }
		}
	}
}
