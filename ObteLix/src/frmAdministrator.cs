/*
 * Administrator screen that starts device programs and settings panels from two icon lists on
 * separate tabs. An activated item's position indexes exeFileArr1 or exeFileArr2, so list order
 * and array order must stay in step. A shared bypass flag and the one-shot timer1 ignore further
 * activations for about two seconds after the form opens and after each launch. The Password item
 * runs setPassword instead, which may require frmPassword before frmSetPassword. Log Off returns
 * Cancel to Dispatcher, which closes and disposes this form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using OpenNETCF.Win32;
using OpenNETCF.Diagnostics;

namespace ObteLix
{
	public class frmAdministrator : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.ImageList ilLarge;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.ListView listView2;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.TabPage tabPage2;
		private bool bypass = false;
		/// <summary>
		/// Five paths for the Applications list, in item order; index 4 is started through the
		/// shell and is not waited for.
		/// </summary>
		private string[] exeFileArr1 = { @"\File Store\7600\DataAnalysisApp.exe", @"\File Store\7600\ProcedureDefinitionApp.exe", @"\File Store\7600\ProcedureMeasure.exe", @"\File Store\7600\QuickMeasure.exe", @"Windows\cerdisp.exe"};
		private System.Windows.Forms.Button btnLogOff;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Fifteen rows for the System Settings list, in item order: column 0 is the program and
		/// column 1 its argument. An empty argument starts the program directly; anything else,
		/// including the single space in row 7, goes through the shell. Row 8 belongs to the
		/// Password item and is never launched.
		/// </summary>
		private string[,] exeFileArr2 =  { {@"\File Store\Control Panel\BriteCtl.exe", ""}, {@"\File Store\Control Panel\CalTAP.exe", ""}, {@"\File Store\Control Panel\DatabaseManager.exe", ""}, {@"Windows\ctlpnl.exe", @"Windows\clock.cpl"}, {@"Windows\ctlpnl.exe", @"Windows\cplmain.cpl ,7"}, {@"Windows\ctlpnl.exe", @"Windows\cplmain.cpl ,2"}, {@"Windows\ctlpnl.exe", @"Windows\cplmain.cpl ,8"}, {@"Windows\connpnl.cpl", " "}, {@"Windows\ctlpnl.exe", @"Windows\cplmain.cpl ,9"}, {@"Windows\ctlpnl.exe", @"Windows\cplmain.cpl ,5"}, {@"Windows\ctlpnl.exe", @"Windows\intll.cpl ,0"}, {@"Windows\ctlpnl.exe", @"Windows\cplmain.cpl ,9"}, {@"Windows\ctlpnl.exe", @"Windows\cplmain.cpl ,6"}, {@"\File Store\Control Panel\UnitInfo.exe", ""}, {@"Windows\ctlpnl.exe", @"Windows\cplmain.cpl ,10"} };

		public frmAdministrator()
		{
			InitializeComponent();
			this.listView1.Activation = ItemActivation.OneClick;
			this.listView2.Activation = ItemActivation.OneClick;
			this.listView1.ItemActivate +=new EventHandler(listView1_ItemActivate);
			this.listView2.ItemActivate +=new EventHandler(listView2_ItemActivate);
			// timer1 runs at 2000 ms, and timer1_Tick clears the flag.
			bypass = true;			// Wait a bit before launching any applications..
			timer1.Enabled = true;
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
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAdministrator));
			System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem11 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem12 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem13 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem14 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem15 = new System.Windows.Forms.ListViewItem();
			System.Windows.Forms.ListViewItem listViewItem16 = new System.Windows.Forms.ListViewItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.listView1 = new System.Windows.Forms.ListView();
			this.ilLarge = new System.Windows.Forms.ImageList();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.listView2 = new System.Windows.Forms.ListView();
			this.btnLogOff = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer();
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(328, 220);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.listView1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Size = new System.Drawing.Size(320, 194);
			this.tabPage1.Text = "Applications";
			// 
			// listView1
			// 
			listViewItem1.Text = "Analyze Data";
			listViewItem1.ImageIndex = 15;
			listViewItem2.Text = "Define Exposure";
			listViewItem2.ImageIndex = 16;
			listViewItem3.Text = "Measure";
			listViewItem3.ImageIndex = 17;
			listViewItem4.Text = "Quick Measure";
			listViewItem4.ImageIndex = 18;
			listViewItem5.Text = "Remote Control";
			listViewItem5.ImageIndex = 19;
			this.listView1.Items.Add(listViewItem1);
			this.listView1.Items.Add(listViewItem2);
			this.listView1.Items.Add(listViewItem3);
			this.listView1.Items.Add(listViewItem4);
			this.listView1.Items.Add(listViewItem5);
			this.listView1.LargeImageList = this.ilLarge;
			this.listView1.Size = new System.Drawing.Size(312, 188);
			// 
			// ilLarge
			// 
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource1")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource2")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource3")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource4")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource5")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource6")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource7")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource8")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource9")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource10")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource11")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource12")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource13")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource14")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource15")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource16")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource17")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource18")));
			this.ilLarge.Images.Add((System.Drawing.Image)(resources.GetObject("resource19")));
			this.ilLarge.ImageSize = new System.Drawing.Size(32, 32);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.listView2);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Size = new System.Drawing.Size(320, 194);
			this.tabPage2.Text = "System Settings";
			// 
			// listView2
			// 
			listViewItem6.Text = "Backlight Contrast";
			listViewItem6.ImageIndex = 0;
			listViewItem7.Text = "Calibrate Temp/Press";
			listViewItem7.ImageIndex = 1;
			listViewItem8.Text = "Database";
			listViewItem8.ImageIndex = 2;
			listViewItem9.Text = "Date/Time";
			listViewItem9.ImageIndex = 3;
			listViewItem10.Text = "Display";
			listViewItem10.ImageIndex = 4;
			listViewItem11.Text = "Keyboard";
			listViewItem11.ImageIndex = 5;
			listViewItem12.Text = "Mouse";
			listViewItem12.ImageIndex = 6;
			listViewItem13.Text = "Network";
			listViewItem13.ImageIndex = 7;
			listViewItem14.Text = "Password";
			listViewItem14.ImageIndex = 8;
			listViewItem15.Text = "Power";
			listViewItem15.ImageIndex = 9;
			listViewItem16.Text = "Regional Settings";
			listViewItem16.ImageIndex = 10;
			var listViewItem17 = new System.Windows.Forms.ListViewItem();
			listViewItem17.Text = "Stylus";
			listViewItem17.ImageIndex = 11;
			var listViewItem18 = new System.Windows.Forms.ListViewItem();
			listViewItem18.Text = "System";
			listViewItem18.ImageIndex = 12;
			var listViewItem19 = new System.Windows.Forms.ListViewItem();
			listViewItem19.Text = "Unit ID";
			listViewItem19.ImageIndex = 13;
			var listViewItem20 = new System.Windows.Forms.ListViewItem();
			listViewItem20.Text = "Volume & Sounds";
			listViewItem20.ImageIndex = 14;
			this.listView2.Items.Add(listViewItem6);
			this.listView2.Items.Add(listViewItem7);
			this.listView2.Items.Add(listViewItem8);
			this.listView2.Items.Add(listViewItem9);
			this.listView2.Items.Add(listViewItem10);
			this.listView2.Items.Add(listViewItem11);
			this.listView2.Items.Add(listViewItem12);
			this.listView2.Items.Add(listViewItem13);
			this.listView2.Items.Add(listViewItem14);
			this.listView2.Items.Add(listViewItem15);
			this.listView2.Items.Add(listViewItem16);
			this.listView2.Items.Add(listViewItem17);
			this.listView2.Items.Add(listViewItem18);
			this.listView2.Items.Add(listViewItem19);
			this.listView2.Items.Add(listViewItem20);
			this.listView2.LargeImageList = this.ilLarge;
			this.listView2.Size = new System.Drawing.Size(312, 188);
			// 
			// btnLogOff
			// 
			this.btnLogOff.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.btnLogOff.Location = new System.Drawing.Point(256, 2);
			this.btnLogOff.Size = new System.Drawing.Size(56, 20);
			this.btnLogOff.Text = "Log Off";
			this.btnLogOff.Click += new System.EventHandler(this.btnLogOff_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 2000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// frmAdministrator
			// 
			this.ClientSize = new System.Drawing.Size(314, 208);
			this.ControlBox = false;
			this.Controls.Add(this.btnLogOff);
			this.Controls.Add(this.tabControl1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.MinimizeBox = false;
			this.Text = "         Double Check® Pro - Administrator";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		}
		#endregion

		private void listView1_ItemActivate(object sender, EventArgs e)
		{
			if (bypass)
				return;
			bypass = true;			// Bypass other clicks for a couple of seconds..
			timer1.Enabled = true;

			// Run an executable..
			ListView lv = (ListView)sender;
			// Index 4 is Remote Control, the only Applications entry started without waiting.
			if (lv.SelectedIndices[0] < lv.Items.Count)
				Launch(exeFileArr1[lv.SelectedIndices[0]], lv.SelectedIndices[0] == 4);
		}

		/// <summary>
		/// Runs one of the user programs (frmUser launches them the same way); a shell-executed
		/// one is not waited for.
		/// </summary>
		internal static void Launch(string exeLoc, bool shellExecute)
		{
			// A missing file only shows a message; nothing is started and no exception reaches the
			// caller.
			if (!System.IO.File.Exists(exeLoc))
				MessageBox.Show("The executable does not exist.");
			else
			{
				try
				{
					ProcessStartInfo p1 = new ProcessStartInfo(exeLoc);
					p1.UseShellExecute = shellExecute;
					Process p2 = new Process();
					p2.StartInfo = p1;
					p2.Start();
					// Waiting blocks the UI thread until the child exits, so timer1_Tick cannot
					// run before then, and neither can the clearing of bypass.
					if (!shellExecute)
						p2.WaitForExit();
				}
				catch (Exception eek)
				{
					MessageBox.Show(eek.Message);
				}
			}
		}

		private void listView2_ItemActivate(object sender, EventArgs e)
		{
			if (bypass)
				return;
			bypass = true;			// Bypass other clicks for a couple of seconds..
			timer1.Enabled = true;

			ListView lv = (ListView)sender;
			if (lv.SelectedIndices[0] < lv.Items.Count)
			{
				// Item 8 is Password, so its exeFileArr2 row is bypassed.
				if (lv.SelectedIndices[0] == 8)
				{	// Password..
					// Make sure the user is 'logged on'..
					setPassword();
				}
				else
				{
					string exeLoc = exeFileArr2[lv.SelectedIndices[0], 0];
					if (!System.IO.File.Exists(exeLoc))
						MessageBox.Show("The executable does not exist.");
					else
					{
						string progLoc = exeFileArr2[lv.SelectedIndices[0], 1];
						try
						{
							ProcessStartInfo p1 = new ProcessStartInfo(exeLoc, progLoc);
							// Example: Date/Time (row 3) runs ctlpnl.exe through the shell with
							// clock.cpl as its argument, while Backlight Contrast (row 0) runs
							// BriteCtl.exe directly.
							if (progLoc == "")
								p1.UseShellExecute = false;
							else
								p1.UseShellExecute = true;
							Process p2 = new Process();
							p2.StartInfo = p1;
							p2.Start();
							// Unlike Launch, this waits even for shell-executed entries.
							p2.WaitForExit();
						}
						catch (Exception eek)
						{
							MessageBox.Show(eek.Message);
						}
					}
				}
			}
		}

		private void setPassword()
		{
			// When logon is not required, frmSetPassword opens with no check.
			if (Dispatcher.logonRequired)
			{
				// Make the user verify the password before allowing a change..
				frmPassword f = new frmPassword();
				f.ShowDialog();
				if (f.DialogResult == DialogResult.Cancel)
				{
					f.Close();
					return;
				}
			}

			frmSetPassword f1 = new frmSetPassword();
			f1.ShowDialog();
			if (f1.DialogResult == DialogResult.Cancel)
				f1.Close();
		}

		private void btnLogOff_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the modal form, and Dispatcher then disposes it.
			this.DialogResult = DialogResult.Cancel;
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Disabling first makes the tick fire once; the next activation enables the timer
			// again.
			timer1.Enabled = false;
			bypass = false;
		}
	}
}
