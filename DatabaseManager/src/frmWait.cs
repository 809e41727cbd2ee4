/*
 * Shows a borderless, centered box with a label and a marquee-style bar that a timer steps round
 * while a long task runs elsewhere. Form1 runs this form in its own message loop on a separate
 * thread and closes it by invoking EndWait.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using OpenNETCF.Win32;

namespace DatabaseManager
{
	public class frmWait : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private OpenNETCF.Windows.Forms.ProgressBarEx progressBarEx1;
		private System.Windows.Forms.Panel panel1;
		private int counter;
		private System.Windows.Forms.Timer waitTimer;

		// Constructor
		public frmWait()
		{
			counter = 0;
			waitTimer = null;
			// Required for Windows Form Designer support
			InitializeComponent();

			//Center Dialog
			Location = new Point(160 - this.Size.Width/2,
				120 - this.Size.Height/2);

			// This is protected. Adjust for out custom bits
			this.panel1.Location = new Point(0, 0);
			this.panel1.Size     = this.Size;

			// The panel's native handle is read through WinAPI.GetHWnd before its extended style
			// is set.
			IntPtr hWnd = WinAPI.GetHWnd(panel1);
			Win32Window.SetWindowLong(hWnd, (int)GetWindowLongParam.GWL_EXSTYLE, 0x100);

			//Adjust all background colours
			label1.BackColor = panel1.BackColor;
			progressBarEx1.BackColor = Color.AntiqueWhite;

			// Re-centers on the primary screen's working area, replacing the fixed position set
			// above.
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			Top  = (workingArea.Height - Height) / 2;
			Left = (workingArea.Width - Width)/2; 

			progressBarEx1.Minimum = 0;
			progressBarEx1.Maximum = 10;
			progressBarEx1.Value = 1;
			// The first tick comes after 500 ms, then one tick every 500 ms, on this form's thread.
			waitTimer = new System.Windows.Forms.Timer();
			waitTimer.Interval = 500;
			waitTimer.Tick += new EventHandler(UpdateProgressBar);
			waitTimer.Enabled = true;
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.progressBarEx1 = new OpenNETCF.Windows.Forms.ProgressBarEx();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.Controls.Add(this.progressBarEx1);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Size = new System.Drawing.Size(224, 72);
			this.progressBarEx1.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.progressBarEx1.BarColor = System.Drawing.SystemColors.Highlight;
			this.progressBarEx1.BarGradientColor = System.Drawing.Color.White;
			this.progressBarEx1.BorderColor = System.Drawing.Color.Black;
			this.progressBarEx1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.progressBarEx1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.progressBarEx1.GradiantDrawmode = OpenNETCF.Windows.Forms.GradiantDrawMode.Horzontial;
			this.progressBarEx1.Location = new System.Drawing.Point(24, 40);
			this.progressBarEx1.Maximum = 10;
			this.progressBarEx1.Minimum = 0;
			this.progressBarEx1.ProgressBarExStyle = OpenNETCF.Windows.Forms.ProgressBarExStyle.Marquee;
			this.progressBarEx1.ShowPercentValueText = false;
			this.progressBarEx1.ShowValueText = false;
			this.progressBarEx1.Size = new System.Drawing.Size(176, 23);
			this.progressBarEx1.Step = 0;
			this.progressBarEx1.Text = "0%";
			this.progressBarEx1.Value = 0;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(24, 16);
			this.label1.Size = new System.Drawing.Size(176, 16);
			this.label1.Text = "Creating database. Please wait...";
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ClientSize = new System.Drawing.Size(224, 72);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Load += new System.EventHandler(this.frmWait_Load);
		}
		#endregion

		private void frmWait_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Must run on the form's own thread; disposing the timer first stops further ticks before
		/// the form closes and its message loop ends.
		/// </summary>
		public void EndWait(object sender, EventArgs e)
		{
			waitTimer.Dispose();
			this.Close();
		}

        protected void UpdateProgressBar(object o, EventArgs e)
        {
            // The counter cycles from 0 to 10 and wraps to 0 after 10, so the bar shows 1, 2, up
            // to 10, then 0, 1 and so on.
            counter++;
            if (counter > 10) counter = 0;
            progressBarEx1.Value = counter;
        }
	}
}
