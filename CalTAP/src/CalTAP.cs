/*
 * Lets a user correct the temperature and pressure a TAPDriver reports, by entering a true reading
 * or an offset for each, and writes the result through the driver's offset properties. The
 * constructor creates the driver, Load fills the four labels from it, and the four TextChanged
 * handlers enable Apply whenever any entry box holds text. Apply and OK run the same checks and
 * write path. OK then closes, while Apply stays open and disables itself until the next edit.
 * Default zeroes both offsets, and Cancel either closes or, for three exact codes in the
 * temperature box, runs an external program and waits for it.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Diagnostics;
using System.IO;

namespace ObteLix
{
	/// <summary>
	/// Dialog for correcting temperature and pressure readings. For each quantity the user enters
	/// either a true reading or a new offset, never both. Some codes typed in the temperature field
	/// make Cancel start a service tool instead of closing.
	/// </summary>
	public class frmCalTAP : System.Windows.Forms.Form
	{
        /// <summary>
        /// Starts disabled. Its Enabled state is also the flag OK reads to decide whether the
        /// entries still need writing, so the TextChanged handlers, Apply and Default all set it.
        /// </summary>
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// The one driver instance for the life of the dialog. Every raw and corrected value is
        /// read from it and every offset is written to it, so after each write the labels are
        /// refilled from what it then reports.
        /// </summary>
        private ObteLix.TAPDriver tp;
        private System.Windows.Forms.Button btnClrOffset;
        private OpenNETCF.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtTemp;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblTemp;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtTempOffset;
		private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label lblTempOffset;
        private System.Windows.Forms.Label label12;
        private OpenNETCF.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtPress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lblPress;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtPressOffset;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label lblPressOffset;
        private ObteLix.GuiServices.NumericEntryForm NumericEntry;
        private IntPtr hkeyHive;
        /// <summary>
        /// P/Invoke to the Windows CE core library's RegFlushKey, which commits changes made under
        /// an open registry key to persistent storage and returns a Win32 error code, zero on
        /// success.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        public static extern int RegFlushKey(IntPtr hKey);

        /// <summary>
        /// Handle values of the predefined Win32 registry root keys, declared as uint because they
        /// lie above the range of int.
        /// </summary>
        public enum HKEY : uint
        {
            HKEY_CLASSES_ROOT = 0x80000000,
            HKEY_CURRENT_USER = 0x80000001,
            HKEY_LOCAL_MACHINE = 0x80000002,
            HKEY_USERS = 0x80000003,
            HKEY_PERFORMANCE_DATA = 0x80000004,
            HKEY_PERFORMANCE_TEXT = 0x80000050,
            HKEY_PERFORMANCE_NLSTEXT = 0x80000060,
            HKEY_CURRENT_CONFIG = 0x80000005
        }


        /// <summary>
        /// InitializeComponent runs first so the controls exist, then the driver is created, so
        /// both are ready before the Load handler reads from the driver.
        /// </summary>
        public frmCalTAP()
        {
            InitializeComponent();
            tp = new ObteLix.TAPDriver();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the 314 by 192 layout: two group boxes, each with a current value and offset row,
        /// a reading entry box and an offset entry box, and four buttons along the bottom.
        /// ControlBox is false, so the dialog is closed through its buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnApply = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnClrOffset = new System.Windows.Forms.Button();
            this.groupBox1 = new OpenNETCF.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.lblTempOffset = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.txtTempOffset = new System.Windows.Forms.TextBox();
            this.txtTemp = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblTemp = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new OpenNETCF.Windows.Forms.GroupBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtPressOffset = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.lblPressOffset = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtPress = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.lblPress = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            // 
            // btnApply
            // 
            this.btnApply.Enabled = false;
            this.btnApply.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnApply.Location = new System.Drawing.Point(232, 168);
            this.btnApply.Size = new System.Drawing.Size(64, 20);
            this.btnApply.Text = "Apply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnCancel.Location = new System.Drawing.Point(160, 168);
            this.btnCancel.Size = new System.Drawing.Size(64, 20);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnOK.Location = new System.Drawing.Point(88, 168);
            this.btnOK.Size = new System.Drawing.Size(64, 20);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnClrOffset
            // 
            this.btnClrOffset.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.btnClrOffset.Location = new System.Drawing.Point(16, 168);
            this.btnClrOffset.Size = new System.Drawing.Size(64, 20);
            this.btnClrOffset.Text = "Default";
            this.btnClrOffset.Click += new System.EventHandler(this.btnClrOffset_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.lblTempOffset);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.txtTempOffset);
            this.groupBox1.Controls.Add(this.txtTemp);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.lblTemp);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(8, 0);
            this.groupBox1.Size = new System.Drawing.Size(296, 80);
            this.groupBox1.Text = "Temperature";
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label12.Location = new System.Drawing.Point(240, 16);
            this.label12.Size = new System.Drawing.Size(16, 20);
            this.label12.Text = "°C";
            // 
            // lblTempOffset
            // 
            this.lblTempOffset.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblTempOffset.Location = new System.Drawing.Point(208, 16);
            this.lblTempOffset.Size = new System.Drawing.Size(32, 16);
            this.lblTempOffset.Text = "-0.2";
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label10.Location = new System.Drawing.Point(8, 56);
            this.label10.Size = new System.Drawing.Size(104, 20);
            this.label10.Text = "Or change offset to";
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label9.Location = new System.Drawing.Point(184, 56);
            this.label9.Size = new System.Drawing.Size(24, 20);
            this.label9.Text = "°C";
            // 
            // txtTempOffset
            // 
            this.txtTempOffset.Location = new System.Drawing.Point(112, 56);
            this.txtTempOffset.Size = new System.Drawing.Size(64, 22);
            this.txtTempOffset.Text = "";
            this.txtTempOffset.TextChanged += new System.EventHandler(this.txtTempOffset_TextChanged);
            // 
            // txtTemp
            // 
            this.txtTemp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtTemp.Location = new System.Drawing.Point(112, 32);
            this.txtTemp.Size = new System.Drawing.Size(64, 21);
            this.txtTemp.Text = "";
            this.txtTemp.TextChanged += new System.EventHandler(this.txtTemp_TextChanged);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label5.Location = new System.Drawing.Point(8, 36);
            this.label5.Size = new System.Drawing.Size(56, 20);
            this.label5.Text = "Change to";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(184, 32);
            this.label4.Size = new System.Drawing.Size(16, 20);
            this.label4.Text = "°C";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(152, 16);
            this.label3.Size = new System.Drawing.Size(56, 20);
            this.label3.Text = "°C/Offset:";
            // 
            // lblTemp
            // 
            this.lblTemp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblTemp.Location = new System.Drawing.Point(120, 16);
            this.lblTemp.Size = new System.Drawing.Size(32, 20);
            this.lblTemp.Text = "-22.5";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Size = new System.Drawing.Size(112, 20);
            this.label1.Text = "Current temperature:";
            // 
            // groupBox2
            // 
            this.groupBox2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.groupBox2.Controls.Add(this.label15);
            this.groupBox2.Controls.Add(this.txtPressOffset);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.lblPressOffset);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.txtPress);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.lblPress);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Location = new System.Drawing.Point(8, 80);
            this.groupBox2.Size = new System.Drawing.Size(296, 80);
            this.groupBox2.Text = "Pressure";
            // 
            // label15
            // 
            this.label15.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label15.Location = new System.Drawing.Point(184, 56);
            this.label15.Size = new System.Drawing.Size(40, 16);
            this.label15.Text = "mmHg";
            // 
            // txtPressOffset
            // 
            this.txtPressOffset.Location = new System.Drawing.Point(112, 56);
            this.txtPressOffset.Size = new System.Drawing.Size(64, 22);
            this.txtPressOffset.Text = "";
            this.txtPressOffset.TextChanged += new System.EventHandler(this.txtPressOffset_TextChanged);
            // 
            // label14
            // 
            this.label14.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label14.Location = new System.Drawing.Point(8, 56);
            this.label14.Size = new System.Drawing.Size(104, 20);
            this.label14.Text = "Or change offset to";
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label13.Location = new System.Drawing.Point(248, 16);
            this.label13.Size = new System.Drawing.Size(40, 20);
            this.label13.Text = "mmHg";
            // 
            // lblPressOffset
            // 
            this.lblPressOffset.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblPressOffset.Location = new System.Drawing.Point(208, 16);
            this.lblPressOffset.Size = new System.Drawing.Size(40, 20);
            this.lblPressOffset.Text = "-500.5";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(184, 36);
            this.label7.Size = new System.Drawing.Size(40, 20);
            this.label7.Text = "mmHg";
            // 
            // txtPress
            // 
            this.txtPress.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.txtPress.Location = new System.Drawing.Point(112, 32);
            this.txtPress.Size = new System.Drawing.Size(64, 21);
            this.txtPress.Text = "";
            this.txtPress.TextChanged += new System.EventHandler(this.txtPress_TextChanged);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(8, 36);
            this.label2.Size = new System.Drawing.Size(56, 20);
            this.label2.Text = "Change to";
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label8.Location = new System.Drawing.Point(136, 16);
            this.label8.Size = new System.Drawing.Size(80, 20);
            this.label8.Text = "mmHg/Offset:";
            // 
            // lblPress
            // 
            this.lblPress.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.lblPress.Location = new System.Drawing.Point(96, 16);
            this.lblPress.Size = new System.Drawing.Size(56, 20);
            this.lblPress.Text = "-734.5";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(8, 16);
            this.label6.Size = new System.Drawing.Size(96, 20);
            this.label6.Text = "Current pressure:";
            // 
            // frmCalTAP
            // 
            this.ClientSize = new System.Drawing.Size(314, 192);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnClrOffset);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
            this.Text = "Calibrate Temperature/Pressure";
            this.Load += new System.EventHandler(this.CalTAP_Load);
        }

        /// <summary>
        /// Runs the dialog as the application's main form, so closing it ends the message loop.
        /// </summary>
        static void Main()
        {
            Application.Run(new frmCalTAP());
        }

        /// <summary>
        /// The checks run in order. After a successful Apply, OK takes the first branch and closes
        /// before the conflict tests are reached.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // && binds tighter than ||, so this closes when all four fields are empty or when
            // Apply is disabled. Apply is disabled after a successful Apply, so OK then closes
            // without writing the same values again.
            if ((txtTemp.Text == "") && (txtPress.Text == "") &&
                (txtTempOffset.Text == "") && (txtPressOffset.Text == "") || !(btnApply.Enabled))
                this.Close();
            else if (txtTemp.Text != "" && txtTempOffset.Text != "")
                MessageBox.Show("Temperature reading and offset cannot be set at the same time.");
            else if (txtPress.Text != "" && txtPressOffset.Text != "")
                MessageBox.Show("Pressure reading and offset cannot be set at the same time.");
            else
            {
                // Convert.ToSingle throws on text that is not a number. If only the pressure text
                // is bad, the temperature offset has already been written before the message
                // appears. The return keeps the dialog open so the entry can be corrected.
                try
                {
                    // The earlier conflict tests ensure that at most one of the two temperature
                    // boxes is filled here, so this if and else if choose between a reading and an
                    // offset.
                    if (txtTemp.Text != "")
                    {
                        // The offset is the entered true value minus the raw reading. For example,
                        // a true 21.0 with a raw 21.4 gives an offset of -0.4.
                        tp.TemperatureOffset = Convert.ToSingle(txtTemp.Text) - tp.RawTemperature;
                        // The label is read back from the driver after the write, so it shows the
                        // corrected value the driver now reports, rounded to one decimal place.
                        lblTemp.Text = tp.Temperature.ToString("F1");
                        lblTempOffset.Text = tp.TemperatureOffset.ToString("F1");
                    }
                    else if (txtTempOffset.Text != "")
                    {
                        tp.TemperatureOffset = Convert.ToSingle(txtTempOffset.Text);
                        lblTemp.Text = tp.Temperature.ToString("F1");
                        lblTempOffset.Text = tp.TemperatureOffset.ToString("F1");
                    }
                    // This is a separate if, not an else, so one click can set both the
                    // temperature and the pressure correction.
                    if (txtPress.Text != "")
                    {
                        // Same derivation as for temperature. For example, a true 760.0 with a raw
                        // 757.5 gives an offset of 2.5.
                        tp.PressureOffset = Convert.ToSingle(txtPress.Text) - tp.RawPressure;
                        lblPress.Text = tp.Pressure.ToString("F1");
                        lblPressOffset.Text = tp.PressureOffset.ToString("F1");
                    }
                    else if (txtPressOffset.Text != "")
                    {
                        tp.PressureOffset = Convert.ToSingle(txtPressOffset.Text);
                        lblPress.Text = tp.Pressure.ToString("F1");
                        lblPressOffset.Text = tp.PressureOffset.ToString("F1");
                    }
                }
                catch
                {
                    MessageBox.Show("Please enter correct data.", "Wrong Data Format");
                    return;
                }
                // Reached only when no conversion threw, including when just one quantity was
                // entered.
                this.Close();
            }
        }

        /// <summary>
        /// The temperature box is read as a launch code before anything else, so a reading typed
        /// there is dropped when Cancel is pressed.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            string ExeName ;
            // The code is matched as exact text, so "7600.10" or a code with spaces does not match
            // and Cancel just closes.
            if (txtTemp.Text.ToString() == "7600.1")
            {
                // The existence check returns before any process is created, so a missing program
                // leaves the dialog open with the code still typed.
                ExeName = @"\File Store\Calibration\Calibration.exe";
                if (!File.Exists(ExeName))
                {
                    MessageBox.Show("The calibration software does not exist.");
                    return;
                }
            }
            else if (txtTemp.Text.ToString() == "7600.2")
            {
                ExeName = @"\File Store\Test128\Test128.exe";
                if (!File.Exists(ExeName))
                {
                    MessageBox.Show("The test software does not exist.");
                    return;
                }
            }
            else if (txtTemp.Text.ToString() == "7600.3")
            {
                ExeName = @"\File Store\ElectrometerTest\ElectrometerTest.exe";
                if (!File.Exists(ExeName))
                {
                    MessageBox.Show("The test software does not exist.");
                    return;
                }
            }
            else
            {
                // Any other temperature text is discarded here. Cancel never writes an entered
                // value.
                this.Close();
                return;
            }
            try
            {
                // ProcessStartInfo and Process come from OpenNETCF.Diagnostics, imported at the
                // top.
                ProcessStartInfo startInfo = new ProcessStartInfo(ExeName);
                // The tool is started directly from its full path rather than through the shell.
                startInfo.UseShellExecute = false;
                Process Exe = new Process();
                Exe.StartInfo = startInfo;
                // If the program cannot be launched, the exception goes to the catch below and the
                // dialog stays open.
                Exe.Start();
                // This blocks the dialog's UI thread until the tool exits.
                Exe.WaitForExit();
                // The code is cleared only after a normal start and exit, so the next Cancel
                // closes the dialog. If the start fails, the code stays and Cancel tries the same
                // tool again.
                this.txtTemp.Text = "";
            }
            catch (Exception err)
            {
                // Shows the exception's own message text. The dialog stays open.
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// This applies the entries without closing the dialog. It uses the same rules as OK.
        /// </summary>
        private void btnApply_Click(object sender, System.EventArgs e)
        {
            // With nothing entered this only disables the button, and no offset is changed.
            if ((txtTemp.Text == "") && (txtPress.Text == "") &&
                (txtTempOffset.Text == "") && (txtPressOffset.Text == ""))
                btnApply.Enabled = false;
            else if (txtTemp.Text != "" && txtTempOffset.Text != "")
                MessageBox.Show("Temperature reading and offset cannot be set at the same time.");
            else if (txtPress.Text != "" && txtPressOffset.Text != "")
                MessageBox.Show("Pressure reading and offset cannot be set at the same time.");
            else
            {
                // Writes in the same order as OK, temperature first and then pressure. A bad
                // pressure entry therefore still leaves a new temperature offset in place, and
                // Apply stays enabled so the entry can be retried.
                try
                {
                    if (txtTemp.Text != "")
                    {
                        tp.TemperatureOffset = Convert.ToSingle(txtTemp.Text) - tp.RawTemperature;
                        lblTemp.Text = tp.Temperature.ToString("F1");
                        lblTempOffset.Text = tp.TemperatureOffset.ToString("F1");
                    }
                    else if (txtTempOffset.Text != "")
                    {
                        tp.TemperatureOffset = Convert.ToSingle(txtTempOffset.Text);
                        lblTemp.Text = tp.Temperature.ToString("F1");
                        lblTempOffset.Text = tp.TemperatureOffset.ToString("F1");
                    }
                    if (txtPress.Text != "")
                    {
                        tp.PressureOffset = Convert.ToSingle(txtPress.Text) - tp.RawPressure;
                        lblPress.Text = tp.Pressure.ToString("F1");
                        lblPressOffset.Text = tp.PressureOffset.ToString("F1");
                    }
                    else if (txtPressOffset.Text != "")
                    {
                        tp.PressureOffset = Convert.ToSingle(txtPressOffset.Text);
                        lblPress.Text = tp.Pressure.ToString("F1");
                        lblPressOffset.Text = tp.PressureOffset.ToString("F1");
                    }
                    // This is reached only when every conversion succeeded. The entry boxes keep
                    // their text, so editing them enables Apply again.
                    btnApply.Enabled = false;
                }
                catch (Exception)
                {
                    MessageBox.Show("Please enter correct data.", "Wrong Data Format");
                }
            }
        }

        /// <summary>
        /// The labels are filled from the driver each time the dialog loads, not kept from the
        /// design-time sample values.
        /// </summary>
        private void CalTAP_Load(object sender, System.EventArgs e)
        {
            // Every label is formatted with "F1", one decimal place, the same format every later
            // update uses.
            lblTemp.Text = tp.Temperature.ToString("F1");
            lblTempOffset.Text = tp.TemperatureOffset.ToString("F1");
            lblPress.Text = tp.Pressure.ToString("F1");
            lblPressOffset.Text = tp.PressureOffset.ToString("F1");
        }

        private void txtTemp_TextChanged(object sender, System.EventArgs e)
        {
            // Apply is enabled whenever any of the four fields holds text. It does not check
            // whether that text is a number; that check waits until Apply or OK. All four
            // TextChanged handlers apply this same rule and must stay in step.
            if ((txtPressOffset.Text == "") && (txtTemp.Text == "") &&
                (txtPress.Text == "") && (txtTempOffset.Text == ""))
                btnApply.Enabled = false;
            else
                btnApply.Enabled = true;
        }

        /// <summary>
        /// Runs on every keystroke and also on text set in code, such as the clears in Default.
        /// </summary>
        private void txtPress_TextChanged(object sender, System.EventArgs e)
        {
            if ((txtPressOffset.Text == "") && (txtTemp.Text == "") &&
                (txtPress.Text == "") && (txtTempOffset.Text == ""))
                btnApply.Enabled = false;
            else
                btnApply.Enabled = true;
        }

        private void txtTempOffset_TextChanged(object sender, System.EventArgs e)
        {
            if ((txtPressOffset.Text == "") && (txtTemp.Text == "") &&
                (txtPress.Text == "") && (txtTempOffset.Text == ""))
                btnApply.Enabled = false;
            else
                btnApply.Enabled = true;
        }

        private void txtPressOffset_TextChanged(object sender, System.EventArgs e)
        {
            if ((txtPressOffset.Text == "") && (txtTemp.Text == "") &&
                (txtPress.Text == "") && (txtTempOffset.Text == ""))
                btnApply.Enabled = false;
            else
                btnApply.Enabled = true;
        }

        /// <summary>
        /// Writes zero offsets to the driver at once, with no confirmation. The message at the end
        /// only reports what was done.
        /// </summary>
        private void btnClrOffset_Click(object sender, System.EventArgs e)
        {
            tp.TemperatureOffset = 0.0f;
            tp.PressureOffset = 0.0f;

            // With both offsets now zero, the raw readings are what the corrected values will
            // show.
            lblTemp.Text = tp.RawTemperature.ToString("F1");
            lblPress.Text = tp.RawPressure.ToString("F1");
            lblTempOffset.Text = tp.TemperatureOffset.ToString("F1");
            lblPressOffset.Text = tp.PressureOffset.ToString("F1");
            // Clearing the boxes fires their TextChanged handlers, which disable Apply once all
            // four are empty.
            txtTemp.Text = "";
            txtPress.Text = "";
            txtTempOffset.Text = "";
            txtPressOffset.Text = "";

            // This sets the final state directly, whatever order the handlers ran in.
            btnApply.Enabled = false;

            MessageBox.Show("Temperature and pressure offsets are set to zero.");
        }
	}

    /// <summary>
    /// Index values for the Win32 GetWindowLong call. Negative indices select predefined window
    /// attributes, and non-negative ones address a window's extra memory.
    /// </summary>
    public enum GetWindowLongParam
    {
        GWL_WNDPROC = -4,
        GWL_HINSTANCE = -6,
        GWL_HWNDPARENT = -8,
        GWL_STYLE = -16,
        GWL_EXSTYLE = -20,
        GWL_USERDATA = -21,
        GWL_ID = -12
    }
}
