/*
 * Shows one stored exposure as a grid of detector doses or as a two-curve chart, alongside
 * flatness and symmetry percentages and a pass/fail mark. On load the form opens the exposure
 * picker at once, and a chosen ID is looked up into m_Exposure. UpdateWindow then fills every
 * control from that single field. Open replaces the field, while Remove deletes the stored row,
 * clears the field and reopens the picker. UpdateWindow must run after each change to m_Exposure,
 * because nothing else refreshes the controls.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ObteLix.ServiceLayer;
using ObteLix.GuiServices;
using DatabaseManager;


// Display the exposure test results

namespace DataAnalysisApp
{
	/// <summary>
	/// Summary description for frmExposure.
	/// </summary>
	public class frmExposure : System.Windows.Forms.Form
	{
		/// <summary>
		/// The exposure being shown, or null before one is chosen or after it is removed;
		/// UpdateWindow renders null as "NA".
		/// </summary>
		private ObteLix.ServiceLayer.ExposuresRow m_Exposure;
        private System.Windows.Forms.Panel panelData;
        private SydaRo.ICTextBox txtConstancy;
        private SydaRo.ICTextBox txtXn2;
        private SydaRo.ICTextBox txtXn1;
        private SydaRo.ICTextBox txtX2;
        private SydaRo.ICTextBox txtX1;
        private SydaRo.ICTextBox txtYn2;
        private SydaRo.ICTextBox txtYn1;
        private SydaRo.ICTextBox txtCax;
        private SydaRo.ICTextBox txtY1;
        private SydaRo.ICTextBox txtY2;
        private SydaRo.Chart Chart;
        private System.Windows.Forms.Button chkView;
        private System.Windows.Forms.Button btnDone;
        private OpenNETCF.Windows.Forms.GroupBox groupBox1;
        private SydaRo.ICTextBox txtFlatnessY;
        private System.Windows.Forms.Label label5;
        private SydaRo.ICTextBox txtSymmetryY;
        private System.Windows.Forms.Label label4;
        private OpenNETCF.Windows.Forms.GroupBox groupBox2;
        private SydaRo.ICTextBox txtSymmetryX;
        private SydaRo.ICTextBox txtFlatnessX;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblPassFail;
        private System.Windows.Forms.Label lblUnits;
        private System.Windows.Forms.Label Title;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label7;

		public frmExposure()
		{
			// Must come first, since every line below touches controls it creates.
			InitializeComponent();

			// Chart and data grid share one spot and one size, and only one of them is visible at
			// a time; the button swaps them.
			Chart.Location = new Point(2,17);
			panelData.Location = new Point(2,17);
			IntPtr hWnd = WinAPI.GetHWnd(panelData);
			// Sets an extended window style on the panel through its native handle; the style
			// bits are passed as a bare number.
			WinAPI.SetWindowLong(hWnd, (int)GetWindowLongParam.GWL_EXSTYLE, 256);

			// Clears the designer's "ICTextBox" placeholder text so the boxes show nothing until
			// an exposure loads.
			txtCax.Text= "";
			txtConstancy.Text= "";
			txtX1.Text= "";
			txtX2.Text= "";
			txtXn1.Text= "";
			txtXn2.Text= "";
			txtY1.Text= "";
			txtY2.Text= "";
			txtYn1.Text= "";
			txtYn2.Text= "";
			txtFlatnessX.Text= "";
			txtFlatnessY.Text= "";
			txtSymmetryX.Text= "";
			txtSymmetryY.Text= "";
			// Legend order follows series order: UpdateWindow adds the X points before the Y
			// points.
			Chart.LegendArray = new string[]{"X", "Y"};
			// Pairs with the ActiveCaptionText foreground set in the designer, so the label reads
			// like a caption bar on this borderless form with no control box.
			Title.BackColor = SystemColors.ActiveCaption;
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
		/// The panel and the chart get the same 248x135 size. The chart starts hidden, so the grid
		/// shows first. chkView is a plain Button whose Click goes to chkView_CheckStateChanged.
		/// </summary>
		private void InitializeComponent()
		{
            this.panelData = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.lblPassFail = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblUnits = new System.Windows.Forms.Label();
            this.txtCax = new SydaRo.ICTextBox();
            this.txtConstancy = new SydaRo.ICTextBox();
            this.txtX1 = new SydaRo.ICTextBox();
            this.txtX2 = new SydaRo.ICTextBox();
            this.txtXn1 = new SydaRo.ICTextBox();
            this.txtXn2 = new SydaRo.ICTextBox();
            this.txtY1 = new SydaRo.ICTextBox();
            this.txtY2 = new SydaRo.ICTextBox();
            this.txtYn1 = new SydaRo.ICTextBox();
            this.txtYn2 = new SydaRo.ICTextBox();
            this.Chart = new SydaRo.Chart();
            this.chkView = new System.Windows.Forms.Button();
            this.btnDone = new System.Windows.Forms.Button();
            this.groupBox1 = new OpenNETCF.Windows.Forms.GroupBox();
            this.txtFlatnessY = new SydaRo.ICTextBox();
            this.txtSymmetryY = new SydaRo.ICTextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new OpenNETCF.Windows.Forms.GroupBox();
            this.txtFlatnessX = new SydaRo.ICTextBox();
            this.txtSymmetryX = new SydaRo.ICTextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.Title = new System.Windows.Forms.Label();
            // 
            // panelData
            // 
            this.panelData.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelData.Controls.Add(this.label7);
            this.panelData.Controls.Add(this.lblPassFail);
            this.panelData.Controls.Add(this.label6);
            this.panelData.Controls.Add(this.lblUnits);
            this.panelData.Controls.Add(this.txtCax);
            this.panelData.Controls.Add(this.txtConstancy);
            this.panelData.Controls.Add(this.txtX1);
            this.panelData.Controls.Add(this.txtX2);
            this.panelData.Controls.Add(this.txtXn1);
            this.panelData.Controls.Add(this.txtXn2);
            this.panelData.Controls.Add(this.txtY1);
            this.panelData.Controls.Add(this.txtY2);
            this.panelData.Controls.Add(this.txtYn1);
            this.panelData.Controls.Add(this.txtYn2);
            this.panelData.Location = new System.Drawing.Point(2, 17);
            this.panelData.Size = new System.Drawing.Size(248, 135);
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(25, 110);
            this.label7.Size = new System.Drawing.Size(55, 15);
            this.label7.Text = "Constancy";
            // 
            // lblPassFail
            // 
            this.lblPassFail.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblPassFail.Location = new System.Drawing.Point(175, 5);
            this.lblPassFail.Size = new System.Drawing.Size(60, 15);
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(5, 5);
            this.label6.Size = new System.Drawing.Size(95, 15);
            this.label6.Text = "Detector Display";
            // 
            // lblUnits
            // 
            this.lblUnits.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblUnits.Location = new System.Drawing.Point(8, 24);
            this.lblUnits.Size = new System.Drawing.Size(67, 15);
            this.lblUnits.Text = "cGy";
            // 
            // txtCax
            // 
            this.txtCax.BackColor = System.Drawing.Color.White;
            this.txtCax.flashOn = false;
            this.txtCax.ForeColor = System.Drawing.Color.Black;
            this.txtCax.Location = new System.Drawing.Point(103, 57);
            this.txtCax.Size = new System.Drawing.Size(44, 21);
            this.txtCax.Text = "ICTextBox";
            // 
            // txtConstancy
            // 
            this.txtConstancy.BackColor = System.Drawing.Color.White;
            this.txtConstancy.flashOn = false;
            this.txtConstancy.ForeColor = System.Drawing.Color.Black;
            this.txtConstancy.Location = new System.Drawing.Point(29, 88);
            this.txtConstancy.Size = new System.Drawing.Size(44, 21);
            this.txtConstancy.Text = "ICTextBox";
            // 
            // txtX1
            // 
            this.txtX1.BackColor = System.Drawing.Color.White;
            this.txtX1.flashOn = false;
            this.txtX1.ForeColor = System.Drawing.Color.Black;
            this.txtX1.Location = new System.Drawing.Point(149, 57);
            this.txtX1.Size = new System.Drawing.Size(44, 21);
            this.txtX1.Text = "ICTextBox";
            // 
            // txtX2
            // 
            this.txtX2.BackColor = System.Drawing.Color.White;
            this.txtX2.flashOn = false;
            this.txtX2.ForeColor = System.Drawing.Color.Black;
            this.txtX2.Location = new System.Drawing.Point(197, 57);
            this.txtX2.Size = new System.Drawing.Size(44, 21);
            this.txtX2.Text = "ICTextBox";
            // 
            // txtXn1
            // 
            this.txtXn1.BackColor = System.Drawing.Color.White;
            this.txtXn1.flashOn = false;
            this.txtXn1.ForeColor = System.Drawing.Color.Black;
            this.txtXn1.Location = new System.Drawing.Point(53, 57);
            this.txtXn1.Size = new System.Drawing.Size(44, 21);
            this.txtXn1.Text = "ICTextBox";
            // 
            // txtXn2
            // 
            this.txtXn2.BackColor = System.Drawing.Color.White;
            this.txtXn2.flashOn = false;
            this.txtXn2.ForeColor = System.Drawing.Color.Black;
            this.txtXn2.Location = new System.Drawing.Point(5, 57);
            this.txtXn2.Size = new System.Drawing.Size(44, 21);
            this.txtXn2.Text = "ICTextBox";
            // 
            // txtY1
            // 
            this.txtY1.BackColor = System.Drawing.Color.White;
            this.txtY1.flashOn = false;
            this.txtY1.ForeColor = System.Drawing.Color.Black;
            this.txtY1.Location = new System.Drawing.Point(103, 32);
            this.txtY1.Size = new System.Drawing.Size(44, 21);
            this.txtY1.Text = "ICTextBox";
            // 
            // txtY2
            // 
            this.txtY2.BackColor = System.Drawing.Color.White;
            this.txtY2.flashOn = false;
            this.txtY2.ForeColor = System.Drawing.Color.Black;
            this.txtY2.Location = new System.Drawing.Point(103, 8);
            this.txtY2.Size = new System.Drawing.Size(44, 21);
            this.txtY2.Text = "ICTextBox";
            // 
            // txtYn1
            // 
            this.txtYn1.BackColor = System.Drawing.Color.White;
            this.txtYn1.flashOn = false;
            this.txtYn1.ForeColor = System.Drawing.Color.Black;
            this.txtYn1.Location = new System.Drawing.Point(103, 80);
            this.txtYn1.Size = new System.Drawing.Size(44, 21);
            this.txtYn1.Text = "ICTextBox";
            // 
            // txtYn2
            // 
            this.txtYn2.BackColor = System.Drawing.Color.White;
            this.txtYn2.flashOn = false;
            this.txtYn2.ForeColor = System.Drawing.Color.Black;
            this.txtYn2.Location = new System.Drawing.Point(103, 104);
            this.txtYn2.Size = new System.Drawing.Size(44, 21);
            this.txtYn2.Text = "ICTextBox";
            // 
            // Chart
            // 
            this.Chart.AddZero = true;
            this.Chart.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.Chart.LabelsOnX = new string[] {
        "0",
        "1",
        "2",
        "3",
        "4"};
            this.Chart.LegendArray = new string[] {
        ""};
            this.Chart.Location = new System.Drawing.Point(0, 17);
            this.Chart.Size = new System.Drawing.Size(248, 135);
            this.Chart.Visible = false;
            this.Chart.XAxisName = "Chamber";
            this.Chart.YAxisMax = 0F;
            this.Chart.YAxisName = "Value";
            // 
            // chkView
            // 
            this.chkView.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.chkView.Location = new System.Drawing.Point(125, 185);
            this.chkView.Size = new System.Drawing.Size(55, 21);
            this.chkView.Text = "Chart";
            this.chkView.Click += new System.EventHandler(this.chkView_CheckStateChanged);
            // 
            // btnDone
            // 
            this.btnDone.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnDone.Location = new System.Drawing.Point(185, 185);
            this.btnDone.Size = new System.Drawing.Size(55, 21);
            this.btnDone.Text = "Done";
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupBox1.Controls.Add(this.txtFlatnessY);
            this.groupBox1.Controls.Add(this.txtSymmetryY);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.groupBox1.Location = new System.Drawing.Point(251, 20);
            this.groupBox1.Size = new System.Drawing.Size(67, 90);
            this.groupBox1.Text = "Y Axis";
            // 
            // txtFlatnessY
            // 
            this.txtFlatnessY.BackColor = System.Drawing.Color.White;
            this.txtFlatnessY.flashOn = false;
            this.txtFlatnessY.ForeColor = System.Drawing.Color.Black;
            this.txtFlatnessY.Location = new System.Drawing.Point(8, 30);
            this.txtFlatnessY.Size = new System.Drawing.Size(40, 19);
            this.txtFlatnessY.Text = "ICTextBox";
            // 
            // txtSymmetryY
            // 
            this.txtSymmetryY.BackColor = System.Drawing.Color.White;
            this.txtSymmetryY.flashOn = false;
            this.txtSymmetryY.ForeColor = System.Drawing.Color.Black;
            this.txtSymmetryY.Location = new System.Drawing.Point(8, 65);
            this.txtSymmetryY.Size = new System.Drawing.Size(40, 19);
            this.txtSymmetryY.Text = "ICTextBox";
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label9.Location = new System.Drawing.Point(48, 66);
            this.label9.Size = new System.Drawing.Size(15, 15);
            this.label9.Text = "%";
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label8.Location = new System.Drawing.Point(48, 32);
            this.label8.Size = new System.Drawing.Size(15, 15);
            this.label8.Text = "%";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label5.Location = new System.Drawing.Point(8, 50);
            this.label5.Size = new System.Drawing.Size(54, 16);
            this.label5.Text = "Symmetry";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(8, 16);
            this.label4.Size = new System.Drawing.Size(56, 16);
            this.label4.Text = "Flatness";
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.groupBox2.Controls.Add(this.txtFlatnessX);
            this.groupBox2.Controls.Add(this.txtSymmetryX);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.groupBox2.Location = new System.Drawing.Point(251, 115);
            this.groupBox2.Size = new System.Drawing.Size(67, 90);
            this.groupBox2.Text = "X Axis";
            // 
            // txtFlatnessX
            // 
            this.txtFlatnessX.BackColor = System.Drawing.Color.White;
            this.txtFlatnessX.flashOn = false;
            this.txtFlatnessX.ForeColor = System.Drawing.Color.Black;
            this.txtFlatnessX.Location = new System.Drawing.Point(8, 30);
            this.txtFlatnessX.Size = new System.Drawing.Size(40, 19);
            this.txtFlatnessX.Text = "ICTextBox";
            // 
            // txtSymmetryX
            // 
            this.txtSymmetryX.BackColor = System.Drawing.Color.White;
            this.txtSymmetryX.flashOn = false;
            this.txtSymmetryX.ForeColor = System.Drawing.Color.Black;
            this.txtSymmetryX.Location = new System.Drawing.Point(8, 65);
            this.txtSymmetryX.Size = new System.Drawing.Size(40, 19);
            this.txtSymmetryX.Text = "ICTextBox";
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label11.Location = new System.Drawing.Point(48, 66);
            this.label11.Size = new System.Drawing.Size(15, 15);
            this.label11.Text = "%";
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label10.Location = new System.Drawing.Point(48, 32);
            this.label10.Size = new System.Drawing.Size(15, 15);
            this.label10.Text = "%";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(8, 50);
            this.label2.Size = new System.Drawing.Size(54, 16);
            this.label2.Text = "Symmetry";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(8, 15);
            this.label1.Size = new System.Drawing.Size(56, 16);
            this.label1.Text = "Flatness";
            // 
            // btnOpen
            // 
            this.btnOpen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnOpen.Location = new System.Drawing.Point(5, 185);
            this.btnOpen.Size = new System.Drawing.Size(55, 21);
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnDelete.Location = new System.Drawing.Point(65, 185);
            this.btnDelete.Size = new System.Drawing.Size(55, 21);
            this.btnDelete.Text = "Remove";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // Title
            // 
            this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.Title.Size = new System.Drawing.Size(320, 15);
            this.Title.Text = "Exposure Results";
            this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // frmExposure
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(320, 214);
            this.ControlBox = false;
            this.Controls.Add(this.Title);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.panelData);
            this.Controls.Add(this.Chart);
            this.Controls.Add(this.chkView);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Text = "Data Analysis";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.GotFocus += new System.EventHandler(this.frmExposure_GotFocus);
            this.Load += new System.EventHandler(this.frmExposure_Load);

		}
		#endregion


		private void btnDone_Click(object sender, System.EventArgs e)
		{
			// OK is the result seen by a caller that showed this form modally.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void chkView_CheckStateChanged(object sender, System.EventArgs e)
		{
			// Swap views
			Chart.Visible = !Chart.Visible;
			// Derived from the chart's new state rather than toggled on its own, so the two views
			// can never both show or both hide.
			panelData.Visible = !Chart.Visible;
			// The caption names the view a click will switch to, not the one now showing.
			if (Chart.Visible)
				chkView.Text = "Grid";
			else
				chkView.Text = "Chart";
		}

		private void btnOpen_Click(object sender, System.EventArgs e)
		{
			ExposureDlg dlg = new ExposureDlg();
			// Blocks until the picker closes; any result other than Cancel is treated as a choice.
			dlg.ShowDialog();
			// Cancel keeps the current exposure and skips the redraw.
			if (dlg.DialogResult == DialogResult.Cancel)
			{
				dlg.Dispose();
				// Leaves a normal cursor, because this path skips UpdateWindow, which would
				// otherwise reset it.
				Cursor.Current = Cursors.Default;
				return;
			}
			// A failed lookup is swallowed and leaves m_Exposure unchanged, so the window redraws
			// whatever was shown before.
			try
			{
				// If FindByID yields null instead of throwing, m_Exposure becomes null and the
				// redraw shows "NA".
				m_Exposure = Exposures.FindByID(dlg.ExposureID);
			}
			catch
			{
			}
			finally
			{
				dlg.Dispose();
				// Runs after both a successful lookup and a swallowed failure, so the dialog is
				// disposed and the window redrawn on every non-Cancel path.
				UpdateWindow();
			}
		}

		private void UpdateWindow()
		{
			Cursor.Current = Cursors.WaitCursor;
			// A null exposure shows "NA" everywhere and stops all flashing, but the chart keeps
			// the last drawn series.
			if (m_Exposure == null)
			{
				// Clear Window
				txtCax.Text = "NA";
				txtXn1.Text = "NA";
				txtXn2.Text = "NA";
				txtX1.Text = "NA";
				txtX2.Text = "NA";
				txtY1.Text = "NA";
				txtYn1.Text = "NA";
				txtY2.Text = "NA";
				txtYn2.Text = "NA";
				txtConstancy.Text = "NA";
				txtFlatnessX.Text = "NA"; 
				txtFlatnessY.Text = "NA"; 
				txtSymmetryX.Text = "NA"; 
				txtSymmetryY.Text = "NA";
				lblPassFail.Text = "";
				txtFlatnessX.flashOn = false;
				txtFlatnessY.flashOn = false;
				txtSymmetryX.flashOn = false;
				txtSymmetryY.flashOn = false;
				txtCax.flashOn = false;
				Cursor.Current = Cursors.Default;
				return;
			}

			// Load Dose Data
			ObteLix.ServiceLayer.IDose dose = m_Exposure;
			// Detector indices as shown: 0 constancy, 1/2 X negative side, 7 central axis, 8/9 X
			// positive side, 3/4 and 5/6 the two Y sides.
			txtCax.Text = dose[7].ToString("F3");
			txtXn1.Text = dose[2].ToString("F3");
			txtXn2.Text = dose[1].ToString("F3");
			txtX1.Text = dose[8].ToString("F3");
			txtX2.Text = dose[9].ToString("F3");
			txtY1.Text = dose[4].ToString("F3");
			txtYn1.Text = dose[6].ToString("F3");
			txtY2.Text = dose[3].ToString("F3");
			txtYn2.Text = dose[5].ToString("F3");
			// "F3" fixes three decimals, so a dose of 1.5 shows as "1.500".
			txtConstancy.Text = dose[0].ToString("F3");

			// Update chart
			SydaRo.Points[] pX = new SydaRo.Points[5];
			SydaRo.Points[] pY = new SydaRo.Points[5];
			string[] labelsOnX = new string[5];

			// Each array slot starts null and must hold a new Points before its Value is set.
			pX[0] = new SydaRo.Points();
			pX[1] = new SydaRo.Points();
			pX[2] = new SydaRo.Points();
			pX[3] = new SydaRo.Points();
			pX[4] = new SydaRo.Points();

			pY[0] = new SydaRo.Points();
			pY[1] = new SydaRo.Points();
			pY[2] = new SydaRo.Points();
			pY[3] = new SydaRo.Points();
			pY[4] = new SydaRo.Points();

			// Each series runs from the -2 position through the central axis to +2, so index 7
			// sits at slot 2 in both X and Y and the two curves cross at label "0".
			pX[0].Value = (float) dose[1];
			pX[1].Value = (float) dose[2];
			pX[2].Value = (float) dose[7];
			pX[3].Value = (float) dose[8];
			pX[4].Value = (float) dose[9];

			// Y reads outward from 5 to 6, then 7, then 4 to 3, mirroring the grid layout where
			// Yn2 is lowest and Y2 is highest.
			pY[0].Value = (float) dose[5];
			pY[1].Value = (float) dose[6];
			pY[2].Value = (float) dose[7];
			pY[3].Value = (float) dose[4];
			pY[4].Value = (float) dose[3];

			// Replaces the designer's 0 to 4 labels with offsets from the central axis, so slot 2
			// reads "0".
			labelsOnX[0] = "-2";
			labelsOnX[1] = "-1";
			labelsOnX[2] = "0";
			labelsOnX[3] = "1";
			labelsOnX[4] = "2";

			// Replaces the designer's generic "Value" axis name with the dose unit shown in the
			// grid.
			Chart.YAxisName = "cGy";
			Chart.LabelsOnX = labelsOnX;
			// A new list replaces the old series so a second open does not stack curves on the
			// previous exposure.
			Chart.Series = new ArrayList();
			Chart.Series.Add(pX);
			Chart.Series.Add(pY);
			// Drawn even while the grid is showing, so switching to the chart shows the current
			// exposure.
			Chart.DrawGraph();

			// Update Uniformity%
			txtFlatnessX.Text = m_Exposure.FlatnessX.ToString("F2");
			txtFlatnessY.Text = m_Exposure.FlatnessY.ToString("F2");
			txtSymmetryX.Text = m_Exposure.SymmetryX.ToString("F2");
			txtSymmetryY.Text = m_Exposure.SymmetryY.ToString("F2");

			// Update Pass/Fail Data
			lblPassFail.Text = m_Exposure.Passed ? "Pass" : "Fail";
			// Flashing marks a failing value; each flag is reset here as well as set, so a passing
			// exposure stops the flash left by an earlier failing one.
			this.txtFlatnessX.flashOn = !m_Exposure.FlatXPass;
			this.txtFlatnessY.flashOn = !m_Exposure.FlatYPass;
			this.txtSymmetryX.flashOn = !m_Exposure.SymmXPass;
			this.txtSymmetryY.flashOn = !m_Exposure.SymmYPass;
			this.txtCax.flashOn = !m_Exposure.CaxPass;

			Cursor.Current = Cursors.Default;
		}

		private void frmExposure_GotFocus(object sender, System.EventArgs e)
		{
			// Restores the normal cursor whenever the form regains focus, for example when the
			// picker dialog closes.
			Cursor.Current = Cursors.Default;
		}

		private void frmExposure_Load(object sender, System.EventArgs e)
		{
			// btnOpen_Click reads neither sender nor e, so null and Empty are enough here.
			Cursor.Current = Cursors.Default;
			// Select a test as soon as we startup
			btnOpen_Click(null, EventArgs.Empty);
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Button2 makes No the default, so a quick confirm does not delete.
			DialogResult result = MessageBox.Show("Remove exposure?  Press Yes to delete.", "Remove exposure", MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
			if (result == DialogResult.Yes)
			{
				// The prompt appears even with no exposure loaded; a Yes then does nothing.
				if (m_Exposure == null)
					return;
				// The row is looked up again by ID so the delete acts on the stored row, and a
				// vanished row ends quietly.
				ObteLix.ServiceLayer.ExposuresRow expRow = Exposures.FindByID(m_Exposure.ID);
				if (expRow == null)
					return;
				// The form's copy is cleared and the window redrawn with "NA" before the picker
				// reopens; if the user then cancels, "NA" stays on screen.
				expRow.Delete();
				m_Exposure = null;
				UpdateWindow();
				// After clearing, the picker reopens at once so the user can choose another
				// exposure.
				btnOpen_Click(null, EventArgs.Empty);
			}
		}
	}
}
