/*
 * Lets the user set a logon password and choose whether logon is required, saving both under the
 * ObteLix key in HKEY_LOCAL_MACHINE. The same flag is mirrored into Dispatcher.logonRequired. On
 * load the dialog centres itself and sets the checkbox from that flag. OK validates the two
 * password boxes only when the box is checked, then writes the registry values.
 */
using ObteLix.GuiServices;
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Win32;

namespace ObteLix;

public class frmSetPassword : Form
{
    private Label label1;
    private Button btnCancel;
    private Button btnOK;
    private Label label2;
    private TextBox txtNewPsw;
    private TextBox txtConfirmPsw;
    private CheckBox chkLogonRequired;
    private AlphaNumeric AlphaEntry;

    public frmSetPassword()
    {
        this.InitializeComponent();
        // InitializeComponent must run first so both text boxes exist before they are registered
        // with AlphaEntry.
        this.AlphaEntry = new AlphaNumeric();
        this.AlphaEntry.AddControl(this.txtNewPsw);
        this.AlphaEntry.AddControl(this.txtConfirmPsw);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.txtNewPsw = new TextBox();
        this.txtConfirmPsw = new TextBox();
        this.btnCancel = new Button();
        this.btnOK = new Button();
        this.label1 = new Label();
        this.label2 = new Label();
        this.chkLogonRequired = new CheckBox();
        this.txtNewPsw.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
        this.txtNewPsw.Location = new Point(136, 16);
        this.txtNewPsw.PasswordChar = '*';
        this.txtNewPsw.Size = new Size(136, 21);
        this.txtNewPsw.Text = "";
        this.txtConfirmPsw.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
        this.txtConfirmPsw.Location = new Point(136, 48);
        this.txtConfirmPsw.PasswordChar = '*';
        this.txtConfirmPsw.Size = new Size(136, 21);
        this.txtConfirmPsw.Text = "";
        this.btnCancel.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
        this.btnCancel.Location = new Point(208, 80);
        this.btnCancel.Size = new Size(64, 20);
        this.btnCancel.Text = "Cancel";
        this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
        this.btnOK.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
        this.btnOK.Location = new Point(136, 80);
        this.btnOK.Size = new Size(64, 20);
        this.btnOK.Text = "OK";
        this.btnOK.Click += new EventHandler(this.btnOK_Click);
        this.label1.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
        this.label1.Location = new Point(8, 56);
        this.label1.Size = new Size(128, 20);
        this.label1.Text = "Confirm new password:";
        this.label2.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
        this.label2.Location = new Point(8, 24);
        this.label2.Text = "New password:";
        this.chkLogonRequired.Checked = true;
        this.chkLogonRequired.CheckState = CheckState.Checked;
        this.chkLogonRequired.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
        this.chkLogonRequired.Location = new Point(8, 80);
        this.chkLogonRequired.Size = new Size(104, 20);
        this.chkLogonRequired.Text = "Logon Required";
        this.ClientSize = new Size(282, 112);
        this.ControlBox = false;
        this.Controls.Add(this.chkLogonRequired);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.txtConfirmPsw);
        this.Controls.Add(this.txtNewPsw);
        this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
        this.Location = new Point(0, 4);
        this.Text = "Set Password";
        this.Load += new EventHandler(this.frmSetPassword_Load);
    }

    private void frmSetPassword_Load(object sender, EventArgs e)
    {
        Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
        // For example, a working area 300 high and a form 112 high give Top = (300 - 112) / 2 =
        // 94.
        this.Top = (workingArea.Height - this.Height) / 2;
        this.Left = (workingArea.Width - this.Width) / 2;
        // This replaces the Checked default from InitializeComponent, so the box shows the current
        // setting.
        if (Dispatcher.logonRequired)
            this.chkLogonRequired.CheckState = CheckState.Checked;
        else
            this.chkLogonRequired.CheckState = CheckState.Unchecked;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        RegistryKey registryKey = Registry.LocalMachine.CreateSubKey("ObteLix");
        try
        {
            if (this.chkLogonRequired.CheckState == CheckState.Checked)
            {
                // Empty or mismatched entries return while the dialog stays open; the unchecked
                // branch skips these checks and stores no password.
                if (this.txtNewPsw.Text == "")
                {
                    MessageBox.Show("Please enter new password.");
                    return;
                }
                if (this.txtNewPsw.Text != this.txtConfirmPsw.Text)
                {
                    MessageBox.Show("The password you typed do not match.");
                    return;
                }
                RegistryKey passwordKey = registryKey.CreateSubKey("Password");
                // The value name repeats the subkey name, so the password sits at
                // ObteLix\Password\Password.
                passwordKey.SetValue("Password", this.txtNewPsw.Text);
                passwordKey.Close();
                RegistryKey logonRequiredKey = registryKey.CreateSubKey("LogonRequired");
                logonRequiredKey.SetValue("LogonRequired", "true");
                Dispatcher.logonRequired = true;
                logonRequiredKey.Close();
            }
            else
            {
                RegistryKey logonRequiredKey = registryKey.CreateSubKey("LogonRequired");
                logonRequiredKey.SetValue("LogonRequired", "false");
                logonRequiredKey.Close();
                Dispatcher.logonRequired = false;
            }
            registryKey.Close();
            // Both branches close the dialog with Cancel once the registry writes finish.
            this.DialogResult = DialogResult.Cancel;
        }
        catch (ObjectDisposedException ex)
        {
            // On this exception the dialog stays open, and the message tells the user to cycle
            // power.
            registryKey.Close();
            MessageBox.Show(ex.Message + ".\r\nCycle power then try again.");
        }
    }
}
