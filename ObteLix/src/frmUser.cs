/*
 * A full-screen launcher that lists three programs. Clicking an item once starts the executable at
 * the same index in exeFileArr1 through frmAdministrator.Launch. Log Off closes the form with
 * Cancel. A two-second one-shot timer makes the list ignore clicks just after the form opens and
 * after each launch.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace ObteLix
{
	/// <summary>
	/// The daily user's launcher: frmAdministrator's frame with the user programs of its first tab.
	/// </summary>
	public class frmUser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ImageList ilLarge;
		private System.Windows.Forms.Button btnLogOff;
		private System.Windows.Forms.Timer timer1;
		private bool bypass = false;
		/// <summary>
		/// The list index picks the path, so this order must match the names and the images in
		/// InitializeComponent.
		/// </summary>
		private string[] exeFileArr1 = { @"\File Store\7600\DataAnalysisApp.exe", @"\File Store\7600\ProcedureMeasure.exe", @"\File Store\7600\QuickMeasure.exe" };

		public frmUser()
		{
			InitializeComponent();
			this.listView1.Activation = ItemActivation.OneClick;
			this.listView1.ItemActivate += new EventHandler(listView1_ItemActivate);
			bypass = true;			// Wait a bit before launching any applications..
			timer1.Enabled = true;
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(frmAdministrator));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.listView1 = new System.Windows.Forms.ListView();
			this.ilLarge = new System.Windows.Forms.ImageList();
			this.btnLogOff = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer();
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Size = new System.Drawing.Size(328, 220);
			this.tabPage1.Controls.Add(this.listView1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Size = new System.Drawing.Size(320, 194);
			this.tabPage1.Text = "Applications";
			// The images of these programs in frmAdministrator's list..
			foreach (string name in new string[] { "resource15", "resource17", "resource18" })
				this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject(name)));
			this.ilLarge.ImageSize = new System.Drawing.Size(32, 32);
			string[] names = { "Analyze Data", "Measure", "Quick Measure" };
			for (int i = 0; i < names.Length; i++)
				this.listView1.Items.Add(new ListViewItem(names[i], i));
			this.listView1.LargeImageList = this.ilLarge;
			this.listView1.Size = new System.Drawing.Size(312, 188);
			this.btnLogOff.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnLogOff.Location = new System.Drawing.Point(256, 2);
			this.btnLogOff.Size = new System.Drawing.Size(56, 20);
			this.btnLogOff.Text = "Log Off";
			this.btnLogOff.Click += new System.EventHandler(this.btnLogOff_Click);
			this.timer1.Interval = 2000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.ClientSize = new System.Drawing.Size(314, 208);
			this.ControlBox = false;
			this.Controls.Add(this.btnLogOff);
			this.Controls.Add(this.tabControl1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MinimizeBox = false;
			this.Text = "         ObteLix - Daily User";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		}

		private void listView1_ItemActivate(object sender, EventArgs e)
		{
			if (bypass)
				return;
			bypass = true;			// Bypass other clicks for a couple of seconds..
			timer1.Enabled = true;

			// Run an executable..
			frmAdministrator.Launch(exeFileArr1[((ListView)sender).SelectedIndices[0]], false);
		}

		private void btnLogOff_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// The timer turns itself off, so each launch or start opens exactly one two-second
			// pause.
			timer1.Enabled = false;
			bypass = false;
		}
	}
}
