/*
 * A progress window for zeroing: BeginZero resets and shows it, SetZeroStatus updates it, and
 * EndZero only hides it, so the same instance can be shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// Shows the progress of zeroing the detector while Measurement collects its six zero frames.
	/// The same form is shown again for every zero.
	/// </summary>
	public class frmZero : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar progressBar;

		public frmZero()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 8);
			this.lblStatus.Size = new System.Drawing.Size(224, 32);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 44);
			this.progressBar.Maximum = 6;
			this.progressBar.Size = new System.Drawing.Size(224, 16);
			// 
			// frmZero
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ClientSize = new System.Drawing.Size(240, 68);
			this.ControlBox = false;
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.progressBar);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Zero";
			this.TopMost = true;
		}

		public void BeginZero()
		{
			SetZeroStatus(0);
			Show();
			Refresh();
		}

		public void SetZeroStatus(int framesDone)
		{
			// The Value setter throws above Maximum, so the bar is clamped while the label keeps
			// the real count; 7 gives a full bar and "Frame 7 of 6".
			progressBar.Value = Math.Min(framesDone, progressBar.Maximum);
			lblStatus.Text = "Zeroing the detector, please wait.  Frame " + framesDone.ToString() + " of " + progressBar.Maximum.ToString();
			lblStatus.Refresh();
		}

		public void EndZero()
		{
			Hide();
		}
	}
}
