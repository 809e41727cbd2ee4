/*
 * Lets the user view, add, remove and edit pass/fail criteria rows held in one table loaded from
 * the service layer. The combo lists rows by Name and uses ID as its value. The five text boxes
 * are bound to the same table, so picking a row in the combo changes what they show. OK saves the
 * whole table before setting DialogResult, and callers read the edited table through
 * PassFailCriteria.
 */
using System;
using System.Drawing;
using OpenNETCF.Windows.Forms;
using System.Windows.Forms;
using ObteLix.ServiceLayer;


namespace ObteLix.GuiServices
{
	/// <summary>
	/// Dialog for editing the pass/fail criteria.
	/// </summary>
	public class PassFailMgr : System.Windows.Forms.Form
	{
        #region Data
        /// <summary>
        /// The single table that the combo, the text boxes and the Add and Remove handlers all work
        /// on; it is assigned only in the default constructor.
        /// </summary>
        private ServiceLayer.PassFailCriteriaDataTable thePassFail;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// Created in the constructor, not in InitializeComponent, and given only txtName.
        /// </summary>
        private AlphaNumeric AlphaEntry;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ComboBox comboPassFail;
        private System.Windows.Forms.Panel panelName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Panel panelAbsolute;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox txtSymmetry;
        private System.Windows.Forms.TextBox txtFlatness;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblCax;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox txtCaxLow;
        private System.Windows.Forms.TextBox txtCaxHigh;
        private System.Windows.Forms.Label lblSymmetry;
        private System.Windows.Forms.Label lblFlatness;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label Title;
        /// <summary>
        /// Created in the constructor and given the four numeric criteria boxes.
        /// </summary>
        private NumericEntryForm NumericEntry;
        #endregion //Data

        #region Construction
        // Add a contrust to allow misc callers to set the pass/fail criteria.
        public PassFailMgr(System.Guid InitialID) : this()
        {
            // If selecting the given ID throws, the error is swallowed and the dialog opens on
            // whatever row the binding made current first.
            try
            {
                comboPassFail.SelectedValue = InitialID;
            }
            catch
            {
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because the binding and AddControl calls below use
        /// the controls it creates.
        /// </summary>
        public PassFailMgr()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // If GetAll returns no rows, the combo is empty and SelectedValue stays null.
            thePassFail = ServiceLayer.PassFailCriteria.GetAll();
            comboPassFail.DataSource = thePassFail;
            comboPassFail.DisplayMember = "Name";
            comboPassFail.ValueMember = "ID";
            // The text boxes and the combo share the same data source, so they share one
            // CurrencyManager and always show the row picked in the combo.
            txtFlatness.DataBindings.Add("Text", thePassFail, "FlatPct");
            txtSymmetry.DataBindings.Add("Text", thePassFail, "SymmPct");
            txtCaxLow.DataBindings.Add("Text", thePassFail, "CaxLow");
            txtCaxHigh.DataBindings.Add("Text", thePassFail, "CaxHigh");
            txtName.DataBindings.Add("Text", thePassFail, "Name");

            AlphaEntry = new AlphaNumeric();
            AlphaEntry.AddControl(txtName);

            NumericEntry = new NumericEntryForm();
            NumericEntry.AddControl(txtFlatness);
            NumericEntry.AddControl(txtSymmetry);
            NumericEntry.AddControl(txtCaxLow);
            NumericEntry.AddControl(txtCaxHigh);

            // Overrides the designer position of (5, 80). panelName spans y 53 to 78, so this
            // panel overlaps it by 3 pixels.
            panelAbsolute.Location = new Point(5, 75);
            
            // The same extended style value is applied to each of the three panels, and this needs
            // the controls that InitializeComponent has already created.
            IntPtr pt = WinAPI.GetHWnd(panel1);
            WinAPI.SetWindowLong(pt, (int)WinAPI.WindowLongFlags.GWL_EXSTYLE, 256);
            pt = WinAPI.GetHWnd(panelAbsolute);
            WinAPI.SetWindowLong(pt, (int)WinAPI.WindowLongFlags.GWL_EXSTYLE, 256);
            pt = WinAPI.GetHWnd(panelName);
            WinAPI.SetWindowLong(pt, (int)WinAPI.WindowLongFlags.GWL_EXSTYLE, 256);

            // Set at runtime to match the ActiveCaptionText foreground that InitializeComponent
            // gives the title.
            Title.BackColor = SystemColors.ActiveCaption;

        }
        #endregion //Construction

        #region Dispose

        protected override void Dispose(bool disposing)
		{
			
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.comboPassFail = new System.Windows.Forms.ComboBox();
            this.panelName = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.panelAbsolute = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.txtSymmetry = new System.Windows.Forms.TextBox();
            this.txtFlatness = new System.Windows.Forms.TextBox();
            this.txtCaxLow = new System.Windows.Forms.TextBox();
            this.lblSymmetry = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblFlatness = new System.Windows.Forms.Label();
            this.lblCax = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtCaxHigh = new System.Windows.Forms.TextBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.Title = new System.Windows.Forms.Label();
            // 
            // btnOK
            // 
            this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnOK.Location = new System.Drawing.Point(185, 180);
            this.btnOK.Size = new System.Drawing.Size(55, 21);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnCancel.Location = new System.Drawing.Point(250, 180);
            this.btnCancel.Size = new System.Drawing.Size(55, 21);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnRemove);
            this.panel1.Controls.Add(this.btnAdd);
            this.panel1.Controls.Add(this.comboPassFail);
            this.panel1.Location = new System.Drawing.Point(5, 17);
            this.panel1.Size = new System.Drawing.Size(305, 35);
            // 
            // btnRemove
            // 
            this.btnRemove.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnRemove.Location = new System.Drawing.Point(230, 5);
            this.btnRemove.Size = new System.Drawing.Size(55, 21);
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnAdd.Location = new System.Drawing.Point(165, 5);
            this.btnAdd.Size = new System.Drawing.Size(55, 21);
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // comboPassFail
            // 
            this.comboPassFail.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular);
            this.comboPassFail.Location = new System.Drawing.Point(15, 5);
            this.comboPassFail.Size = new System.Drawing.Size(130, 24);
            // 
            // panelName
            // 
            this.panelName.Controls.Add(this.label1);
            this.panelName.Controls.Add(this.txtName);
            this.panelName.Location = new System.Drawing.Point(5, 53);
            this.panelName.Size = new System.Drawing.Size(305, 25);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(130, 5);
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.Text = "Name";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtName
            // 
            this.txtName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtName.Location = new System.Drawing.Point(210, 1);
            this.txtName.Size = new System.Drawing.Size(80, 21);
            this.txtName.Text = "New name";
            this.txtName.LostFocus += new System.EventHandler(this.txtName_LostFocus);
            // 
            // panelAbsolute
            // 
            this.panelAbsolute.Controls.Add(this.label4);
            this.panelAbsolute.Controls.Add(this.txtSymmetry);
            this.panelAbsolute.Controls.Add(this.txtFlatness);
            this.panelAbsolute.Controls.Add(this.txtCaxLow);
            this.panelAbsolute.Controls.Add(this.lblSymmetry);
            this.panelAbsolute.Controls.Add(this.label6);
            this.panelAbsolute.Controls.Add(this.lblFlatness);
            this.panelAbsolute.Controls.Add(this.lblCax);
            this.panelAbsolute.Controls.Add(this.label3);
            this.panelAbsolute.Controls.Add(this.label2);
            this.panelAbsolute.Controls.Add(this.txtCaxHigh);
            this.panelAbsolute.Controls.Add(this.label25);
            this.panelAbsolute.Controls.Add(this.label23);
            this.panelAbsolute.Location = new System.Drawing.Point(5, 80);
            this.panelAbsolute.Size = new System.Drawing.Size(305, 130);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(5, 110);
            this.label4.Size = new System.Drawing.Size(165, 15);
            this.label4.Text = "Note: enter 0 to disable.";
            // 
            // txtSymmetry
            // 
            this.txtSymmetry.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtSymmetry.Location = new System.Drawing.Point(190, 30);
            this.txtSymmetry.Size = new System.Drawing.Size(35, 21);
            this.txtSymmetry.Text = "2";
            // 
            // txtFlatness
            // 
            this.txtFlatness.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtFlatness.Location = new System.Drawing.Point(190, 5);
            this.txtFlatness.Size = new System.Drawing.Size(35, 21);
            this.txtFlatness.Text = "2";
            // 
            // txtCaxLow
            // 
            this.txtCaxLow.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtCaxLow.Location = new System.Drawing.Point(200, 60);
            this.txtCaxLow.Size = new System.Drawing.Size(30, 21);
            this.txtCaxLow.Text = "2";
            // 
            // lblSymmetry
            // 
            this.lblSymmetry.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblSymmetry.Location = new System.Drawing.Point(15, 35);
            this.lblSymmetry.Size = new System.Drawing.Size(180, 15);
            this.lblSymmetry.Text = "Symmetry must be within ±";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Symbol", 9.75F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(230, 10);
            this.label6.Size = new System.Drawing.Size(15, 15);
            this.label6.Text = "%";
            // 
            // lblFlatness
            // 
            this.lblFlatness.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblFlatness.Location = new System.Drawing.Point(15, 10);
            this.lblFlatness.Size = new System.Drawing.Size(175, 15);
            this.lblFlatness.Text = "Flatness must be within  ±";
            // 
            // lblCax
            // 
            this.lblCax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblCax.Location = new System.Drawing.Point(15, 65);
            this.lblCax.Size = new System.Drawing.Size(180, 15);
            this.lblCax.Text = "Central Axis dose must be between";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(75, 85);
            this.label3.Size = new System.Drawing.Size(20, 16);
            this.label3.Text = "%";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(235, 65);
            this.label2.Size = new System.Drawing.Size(40, 16);
            this.label2.Text = "% and";
            // 
            // txtCaxHigh
            // 
            this.txtCaxHigh.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtCaxHigh.Location = new System.Drawing.Point(45, 80);
            this.txtCaxHigh.Size = new System.Drawing.Size(30, 21);
            this.txtCaxHigh.Text = "2";
            // 
            // label25
            // 
            this.label25.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label25.Location = new System.Drawing.Point(80, 85);
            this.label25.Size = new System.Drawing.Size(96, 16);
            this.label25.Text = "of the baseline.";
            this.label25.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label23
            // 
            this.label23.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label23.Location = new System.Drawing.Point(225, 35);
            this.label23.Size = new System.Drawing.Size(20, 16);
            this.label23.Text = "%";
            this.label23.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Title
            // 
            this.Title.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.Title.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.Title.Size = new System.Drawing.Size(320, 15);
            this.Title.Text = "Pass/Fail Criteria";
            this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PassFailMgr
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(320, 212);
            this.ControlBox = false;
            this.Controls.Add(this.Title);
            this.Controls.Add(this.panelName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelAbsolute);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "frmPassFail";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;

        }
		#endregion

        /// <summary>
        /// Returns the same instance the controls edit, so added, removed and changed rows are
        /// visible to the caller.
        /// </summary>
        public ObteLix.ServiceLayer.PassFailCriteriaDataTable PassFailCriteria
        {
            get
            {
                return thePassFail;
            }
        }

		private void btnOK_Click(object sender, System.EventArgs e)
		{
            Cursor.Current = Cursors.WaitCursor;
            // Save runs before DialogResult is set, so the dialog closes only after Save returns
            // without throwing.
            thePassFail.Save();
            Cursor.Current = Cursors.Default;

			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Nothing is saved, but edits stay in the in-memory table that PassFailCriteria
			// returns.
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
            // Only Name is set here. Any other column keeps whatever the table gives a new row,
            // including the ID read below.
            ObteLix.ServiceLayer.PassFailCriteriaRow newRow = thePassFail.NewPassFailCriteriaRow();
            newRow.Name = "Untitled";
            // Until this call the row is detached and does not show in the bound list.
            thePassFail.AddPassFailCriteriaRow(newRow);

            // Clearing and resetting DataSource makes the combo rebuild its list so the new row
            // appears.
            comboPassFail.DataSource = null;
            comboPassFail.DataSource = thePassFail;
            // Set again together with the new DataSource so the list still shows Name and
            // SelectedValue still yields ID.
            comboPassFail.DisplayMember = "Name";
            comboPassFail.ValueMember = "ID";
            // Selecting by ID makes the new row current, so the bound text boxes switch to it.
            comboPassFail.SelectedValue = newRow.ID;
		}

		/// <summary>
		/// Deletes the row whose ID the combo holds, then refreshes the list. The text boxes move
		/// to whatever row the shared CurrencyManager makes current.
		/// </summary>
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
            try
            {
                // An exception from the unboxing cast or from Delete is caught below and shown in
                // the same message box.
                thePassFail.Delete((System.Guid)comboPassFail.SelectedValue);

                // This is the same manager the text boxes use, because all of them bind to
                // thePassFail within the form's binding context.
                CurrencyManager cm = (CurrencyManager)comboPassFail.BindingContext[thePassFail];
                // Refresh makes the combo reread the table so the deleted row drops out of the
                // list.
                cm.Refresh();
            }
            catch (Exception ex)
            {
                // Every failure shows this text with the exception message added. For example, an
                // empty table leaves SelectedValue null, and unboxing null to Guid throws before
                // Delete runs.
                MessageBox.Show("Attention: Cannot delete the selected pass/fail criteria because it is used by an exposure definition\r\n " + ex.Message);
            }
        }

        /// <summary>
        /// The bound Name value is pushed to the row when the box loses focus, and the combo only
        /// shows it after a refresh.
        /// </summary>
        private void txtName_LostFocus(object sender, EventArgs e)
        {
            // Refresh makes the combo reread its items so an edited Name shows up in the list.
            CurrencyManager cm = (CurrencyManager)comboPassFail.BindingContext[thePassFail];
            cm.Refresh();
        }
    }
}
