/*
 * Presents a borderless, maximized menu form whose buttons each open an analysis dialog modally.
 * Main clears the debug listeners, runs this form, and reports any exception that escapes in a
 * message box. The trend button first asks for an exposure definition and opens the graph only if
 * that prompt returns OK, passing along the chosen ID. Done closes the form, which ends the loop
 * started in Main.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace DataAnalysisApp
{
	/// <summary>
	/// Contains code for executing main menu item commands.
	/// </summary>
	public class frmDataAnalysis : System.Windows.Forms.Form
   {
      private System.Windows.Forms.Button btnExposure;
      private System.Windows.Forms.Button btnCompare;
      private System.Windows.Forms.Button btnTrend;
      private System.Windows.Forms.Button btnDone;
      private System.Windows.Forms.Button btnBaselineCompare;
      private System.Windows.Forms.Label Title;
      private System.Windows.Forms.Button btnExport;

		public frmDataAnalysis()
		{
			// Shows a wait cursor while the designer code builds the controls; it is set back to
			// the default once setup finishes.
			Cursor.Current = Cursors.WaitCursor;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Gives the title strip the system caption colour at run time, to match the caption
			// text colour set in InitializeComponent.
			Title.BackColor = SystemColors.ActiveCaption;
			Cursor.Current = Cursors.Default;
		}


		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
		    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmDataAnalysis));
         this.Title = new System.Windows.Forms.Label();
         this.btnExposure = new System.Windows.Forms.Button();
         this.btnCompare = new System.Windows.Forms.Button();
         this.btnTrend = new System.Windows.Forms.Button();
         this.btnDone = new System.Windows.Forms.Button();
         this.btnBaselineCompare = new System.Windows.Forms.Button();
         this.btnExport = new System.Windows.Forms.Button();
         // 
         // Title
         // 
         this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
         this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
         this.Title.Size = new System.Drawing.Size(320, 15);
         this.Title.Text = "Analyze Data";
         this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
         // 
         // btnExposure
         // 
         this.btnExposure.Location = new System.Drawing.Point(175, 45);
         this.btnExposure.Size = new System.Drawing.Size(125, 25);
         this.btnExposure.Text = "View Exposure";
         this.btnExposure.Click += new System.EventHandler(this.btnExposure_Click);
         // 
         // btnCompare
         // 
         this.btnCompare.Location = new System.Drawing.Point(35, 45);
         this.btnCompare.Size = new System.Drawing.Size(125, 25);
         this.btnCompare.Text = "Compare Exposures";
         this.btnCompare.Click += new System.EventHandler(this.btnCompare_Click);
         // 
         // btnTrend
         // 
         this.btnTrend.Location = new System.Drawing.Point(35, 125);
         this.btnTrend.Size = new System.Drawing.Size(125, 25);
         this.btnTrend.Text = "Trend";
         this.btnTrend.Click += new System.EventHandler(this.btnTrend_Click);
         // 
         // btnDone
         // 
         this.btnDone.Location = new System.Drawing.Point(250, 175);
         this.btnDone.Size = new System.Drawing.Size(60, 25);
         this.btnDone.Text = "Done";
         this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
         // 
         // btnBaselineCompare
         // 
         this.btnBaselineCompare.Location = new System.Drawing.Point(35, 85);
         this.btnBaselineCompare.Size = new System.Drawing.Size(125, 25);
         this.btnBaselineCompare.Text = "Compare Baseline";
         this.btnBaselineCompare.Click += new System.EventHandler(this.btnBaselineCompare_Click);
         // 
         // btnExport
         // 
         this.btnExport.Location = new System.Drawing.Point(175, 85);
         this.btnExport.Size = new System.Drawing.Size(125, 25);
         this.btnExport.Text = "Export";
         this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
         // 
         // frmDataAnalysis
         // 
         this.BackColor = System.Drawing.SystemColors.Control;
         this.ClientSize = new System.Drawing.Size(320, 212);
         this.ControlBox = false;
         this.Controls.Add(this.btnExport);
         this.Controls.Add(this.btnBaselineCompare);
         this.Controls.Add(this.btnDone);
         this.Controls.Add(this.btnTrend);
         this.Controls.Add(this.btnCompare);
         this.Controls.Add(this.btnExposure);
         this.Controls.Add(this.Title);
         this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Text = "Data Analysis";
         this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
         this.Load += new System.EventHandler(this.frmDataAnalysis_Load);
      }


		/// <summary> 
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			try
			{
				// Any error from removing the debug listeners is ignored, so startup still reaches
				// Application.Run.
				Debug.Listeners.Clear();
			}
			catch {}

			try
			{
				Application.Run(new frmDataAnalysis());
			}
			catch(Exception ex)
			{
				MessageBox.Show("An exception has occurred:\r\n" + ex.Message);
			}
		}

      private void btnExposure_Click(object sender, System.EventArgs e)
      {
         Cursor.Current = Cursors.WaitCursor;
         try
         {
            frmExposure frm = new frmExposure();
            frm.ShowDialog();
            frm.Dispose();
         }
         catch (Exception ex)
         {
            MessageBox.Show("An exception has occurred:\r\n" + ex.Message);
         }
      }

      private void btnDone_Click(object sender, System.EventArgs e)
      {
         this.DialogResult = DialogResult.OK;
         this.Close();
      }

      private void btnCompare_Click(object sender, System.EventArgs e)
      {
         frmCompare frm = new frmCompare();
         frm.ShowDialog();	
      }

      private void btnTrend_Click(object sender, System.EventArgs e)
      {
         Cursor.Current = Cursors.WaitCursor;
         //Prompt for what type of trending to use
         ExposureDefDlg frm = new ExposureDefDlg();
         frm.ShowDialog();
         frm.Dispose();
         // Only an OK from the prompt leads on to the graph; any other result returns without
         // opening frmTrend.
         if(frm.DialogResult != DialogResult.OK)
            return;
         //Display graph
         Cursor.Current = Cursors.WaitCursor;
         frmTrend frm2 = new frmTrend();
         // Hands the definition chosen in the prompt to the trend form before it is shown.
         frm2.ExposureDefinitionID = frm.ExposureDefinitionID;
         frm2.ShowDialog();
         frm2.Dispose();
      }

      private void btnBaselineCompare_Click(object sender, System.EventArgs e)
      {
         frmBaselineCompare frm = new frmBaselineCompare();
         frm.ShowDialog();
      }

      private void btnExport_Click(object sender, EventArgs e)
      {
         frmExport frm = new frmExport();
         frm.ShowDialog();
      }

      private void frmDataAnalysis_Load(object sender, EventArgs e)
      {

      }
	}
}
