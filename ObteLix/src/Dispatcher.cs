/*
 * Start-up form that lets the operator open either the user screen or the administrator screen. On
 * load it reads a registry flag into the static logonRequired. btnAdmin_Click and
 * frmAdministrator.setPassword both check that flag to decide whether frmPassword must be passed
 * first. Each chosen screen is shown modally, so this form waits until that screen closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Win32;


namespace ObteLix
{
	public class Dispatcher : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnAdmin;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnUser;
		/// <summary>
		/// Set in Dispatcher_Load from the registry and read by frmAdministrator as well; it stays
		/// false until the load runs.
		/// </summary>
		internal static bool logonRequired = false;

		public Dispatcher()
		{
			InitializeComponent();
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
			this.btnAdmin = new System.Windows.Forms.Button();
			this.btnUser = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			// 
			// btnAdmin
			// 
			this.btnAdmin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnAdmin.Location = new System.Drawing.Point(184, 79);
			this.btnAdmin.Size = new System.Drawing.Size(120, 25);
			this.btnAdmin.Text = "Administrator";
			this.btnAdmin.Click += new System.EventHandler(this.btnAdmin_Click);
			// 
			// btnUser
			// 
			this.btnUser.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnUser.Location = new System.Drawing.Point(15, 79);
			this.btnUser.Size = new System.Drawing.Size(120, 25);
			this.btnUser.Text = "Daily User";
			this.btnUser.Click += new System.EventHandler(this.btnUser_Click);
			// 
			// btnExit
			// 
			this.btnExit.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnExit.Location = new System.Drawing.Point(280, 152);
			this.btnExit.Size = new System.Drawing.Size(32, 24);
			this.btnExit.Text = "Exit";
			this.btnExit.Visible = false;
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// Dispatcher
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(314, 208);
			this.ControlBox = false;
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnAdmin);
			this.Controls.Add(this.btnUser);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "             Double Check® Pro - Log On";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.Dispatcher_Load);
		}
		#endregion

		static void Main() 
		{
			Application.Run(new Dispatcher());
		}

		/// <summary>
		/// The button is created hidden, so this runs only if something makes it visible; closing
		/// this form ends Application.Run in Main.
		/// </summary>
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnUser_Click(object sender, System.EventArgs e)
		{
			frmUser f = new frmUser();
			f.ShowDialog();
			if (f.DialogResult == DialogResult.Cancel)
				f.Close();
		}

		private void btnAdmin_Click(object sender, System.EventArgs e)
		{
			// The administrator form opens only when frmPassword returns OK; Cancel or any other
			// result leaves the user on this screen.
			if (logonRequired)
			{
				// Logon first..
				frmPassword f = new frmPassword();
				f.ShowDialog();
				if (f.DialogResult == DialogResult.Cancel)
					f.Close();
				else if (f.DialogResult == DialogResult.OK)
				{
					// Run the Administrator screen..
					frmAdministrator g = new frmAdministrator();
					g.ShowDialog();
					if (g.DialogResult == DialogResult.Cancel)
						g.Close();
					g.Dispose();
				}
				f.Dispose();
			}
			else
			{
				// Run the Administrator screen..
				frmAdministrator g = new frmAdministrator();
				g.ShowDialog();
				if (g.DialogResult == DialogResult.Cancel)
					g.Close();
				g.Dispose();
			}
		}

		/// <summary>
		/// CreateSubKey opens the key or creates it when it is missing. A missing value gives null,
		/// which Convert.ToString turns into "", so the flag stays false. The comparison is
		/// case-sensitive, so "True" also counts as false.
		/// </summary>
		private void Dispatcher_Load(object sender, System.EventArgs e)
		{
			// Check for 'LogonRequired'..
			RegistryKey rk2 = Registry.LocalMachine.CreateSubKey("ObteLix");
			RegistryKey rk3 = rk2.CreateSubKey("LogonRequired");
			try 
			{
				if (Convert.ToString(rk3.GetValue("LogonRequired")) == "true")
					logonRequired = true;
				else
					logonRequired = false;
				rk3.Close();
				rk2.Close();
			}
			catch (System.ObjectDisposedException eek)
			{
				// The keys are closed on this path too, before the restart message is shown.
				rk3.Close();
				rk2.Close();
				MessageBox.Show(eek.Message + ".\r\nCycle power then try again.");
			}
		}
	}
}
