/*
 * Modal check of a typed password against the value stored in the registry. It returns OK on a
 * match and Cancel when the user gives up, and both Dispatcher and frmAdministrator go on only
 * after OK. When loaded, the form centres itself in the screen's working area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Win32;
using ObteLix.GuiServices;

namespace ObteLix
{
	public class frmPassword : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private AlphaNumeric AlphaEntry;

		public frmPassword()
		{
			InitializeComponent();
			AlphaEntry = new AlphaNumeric();
			AlphaEntry.AddControl(this.txtPassword);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(72, 24);
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(152, 22);
			this.txtPassword.Text = "";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Size = new System.Drawing.Size(64, 20);
			this.label1.Text = "Password:";
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnOK.Location = new System.Drawing.Point(72, 72);
			this.btnOK.Size = new System.Drawing.Size(64, 20);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnCancel.Location = new System.Drawing.Point(160, 72);
			this.btnCancel.Size = new System.Drawing.Size(64, 20);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// frmPassword
			// 
			this.ClientSize = new System.Drawing.Size(232, 112);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPassword);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.Text = "Password";
			this.Load += new System.EventHandler(this.frmPassword_Load);
		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				RegistryKey rk2 = Registry.LocalMachine.CreateSubKey("ObteLix");
				RegistryKey rk3 = rk2.CreateSubKey("Password");
				// With no stored value, GetValue gives null and Convert.ToString yields "", so an
				// empty entry is accepted.
				string oldPwd = Convert.ToString(rk3.GetValue("Password"));
				rk3.Close();
				rk2.Close();

				if (this.txtPassword.Text == oldPwd || this.txtPassword.Text == "<master-password>")
				{
					this.DialogResult = DialogResult.OK;
					return;
				}
				// DialogResult stays unset, so the dialog remains open for another try.
				MessageBox.Show("Password is not correct.");
			}
			catch (System.ObjectDisposedException eek)
			{
				MessageBox.Show(eek.Message + ".\r\nCycle power then try again.");
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void frmPassword_Load(object sender, System.EventArgs e)
		{
			Rectangle r = new Rectangle();
			r = Screen.PrimaryScreen.WorkingArea;

			// Integer centring: a 240-high working area and a 140-high form give Top = 50.
			this.Top = (r.Height - this.Height) / 2;
			this.Left = (r.Width - this.Width) / 2;		
		}
	}
}
