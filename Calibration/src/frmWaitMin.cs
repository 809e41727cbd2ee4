/*
 * Shows a borderless wait dialog, centred on the screen's working area, with a label and a
 * progress bar that a form timer moves forward every half second. The bar cycles from 0 to 10 and
 * starts again, so it does not measure any real progress. The constructor builds the controls,
 * positions the form and starts the timer. EndWait disposes of the timer and then closes the form,
 * and it can be hooked to any event.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;

namespace Calibration
{
	/// <summary>
	/// Summary description for frmWaitMin.
	/// </summary>
	public class frmWaitMin : System.Windows.Forms.Form
	{
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_WINDOWEDGE = 0x100;

        private Panel panel1;
        private ProgressBarEx progressBarEx1;
        private int counter;
 
        private System.Windows.Forms.Label label1;

        private System.Windows.Forms.Timer waitTimer;
        
    
        public frmWaitMin()
        {
            counter = 0;
            this.waitTimer = null;

            
            InitializeComponent();
            this.Location = new Point(160 - this.Size.Width / 2, 120 - this.Size.Height / 2);
            panel1.Location = new Point(0, 0);
            panel1.Size = this.Size;
                
            IntPtr hWnd = WinAPI.GetHWnd(this.panel1);
		    // Replaces the panel's extended style with WS_EX_WINDOWEDGE, so the panel gets a
		    // raised edge inside the borderless form.
		    OpenNETCF.Win32.Win32Window.SetWindowLong(hWnd, GWL_EXSTYLE, WS_EX_WINDOWEDGE);

            label1.BackColor = panel1.BackColor;

            progressBarEx1.BackColor = Color.AntiqueWhite;

            //Get Screen size
            Rectangle rc = new Rectangle();
            rc = Screen.PrimaryScreen.WorkingArea;

            // For example, a working area 320 high and a form 72 high give Top = (320 - 72) / 2 =
            // 124.
            this.Top = (rc.Height - this.Height)/2;
            this.Left = (rc.Width - this.Width)/2;
            
                           
            this.progressBarEx1.Minimum = 0;
            this.progressBarEx1.Maximum = 10;
            this.progressBarEx1.Value = 1;

            // Create a timer that ticks every 0.5 seconds on this form's thread.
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

        private void InitializeComponent()
        {            
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBarEx1 = new OpenNETCF.Windows.Forms.ProgressBarEx();
            
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.progressBarEx1);
            this.panel1.Size = new System.Drawing.Size(224, 72);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(24, 16);
            this.label1.Size = new System.Drawing.Size(176, 16);
            this.label1.Text = "Finding trig point. Please wait...";
            // 
            // progressBarEx1
            // 
            this.progressBarEx1.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.progressBarEx1.BarColor = System.Drawing.SystemColors.Highlight;
            this.progressBarEx1.BarGradientColor = System.Drawing.Color.White;
            this.progressBarEx1.BorderColor = System.Drawing.Color.Black;
            this.progressBarEx1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.progressBarEx1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.progressBarEx1.GradiantDrawmode = OpenNETCF.Windows.Forms.GradiantDrawMode.Both;
            this.progressBarEx1.Location = new System.Drawing.Point(24, 40);
            this.progressBarEx1.Maximum = 10;
            this.progressBarEx1.Minimum = 0;
            this.progressBarEx1.ProgressBarExStyle = OpenNETCF.Windows.Forms.ProgressBarExStyle.Continuous;
            this.progressBarEx1.ShowPercentValueText = false;
            this.progressBarEx1.ShowValueText = false;
            this.progressBarEx1.Size = new System.Drawing.Size(176, 23);
            this.progressBarEx1.Step = 0;
            this.progressBarEx1.Text = "0%";
            this.progressBarEx1.Value = 0;            
            // 
            // frmWaitMin
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ClientSize = new System.Drawing.Size(224, 72);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Text = "frmWaitMin";
            this.Load += new System.EventHandler(this.frmWaitMin_Load);

        }

        private void frmWaitMin_Load(object sender, System.EventArgs e)
		{
			
		}

        public void EndWait(object sender, System.EventArgs e)
        {
            // Disposing of the timer before Close stops further ticks from reaching a closed form.
            waitTimer.Dispose();
            this.Close();
        }

        protected void UpdateProgressBar(Object o, EventArgs e)
        {
            counter++;
            // The counter wraps from 11 to 0, so Value stays within the bar's range of 0 to 10.
            if (counter > 10)
                counter = 0;
            
            progressBarEx1.Value = counter;

        }


	}

}
