using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// The on-screen keypad behind AlphaNumeric and NumericEntryForm. A click on a control given to
	/// AddControl opens the keypad with the control's text; OK writes the typed text back into the
	/// control, Cancel leaves it as it was.
	/// </summary>
	public class KeypadForm : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.TextBox txtValue;
		protected Control m_Control = null;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		// Top of the bottom row (Back, Clear, OK, Cancel); its middle slot, x 116, is free.
		protected int m_BottomRow;

		protected KeypadForm(string title, string[] rows)
		{
			this.txtValue = new System.Windows.Forms.TextBox();
			this.txtValue.Location = new System.Drawing.Point(4, 4);
			this.txtValue.Size = new System.Drawing.Size(276, 21);
			this.Controls.Add(this.txtValue);

			// One button a character, a row of keys a string.
			int y = 30;
			foreach (string row in rows)
			{
				int x = 4;
				foreach (char c in row)
				{
					AddKey(c.ToString(), x, y, 26, new EventHandler(this.key_Click));
					x += 28;
				}
				y += 26;
			}
			AddKey("Back", 4, y, 54, new EventHandler(this.btnBack_Click));
			AddKey("Clear", 60, y, 54, new EventHandler(this.btnClear_Click));
			this.btnOK = AddKey("OK", 170, y, 54, new EventHandler(this.btnOK_Click));
			this.btnCancel = AddKey("Cancel", 226, y, 54, new EventHandler(this.btnCancel_Click));
			m_BottomRow = y;

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ClientSize = new System.Drawing.Size(284, y + 28);
			this.ControlBox = false;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = title;
		}

		protected Button AddKey(string text, int x, int y, int width, EventHandler click)
		{
			Button key = new Button();
			key.Location = new System.Drawing.Point(x, y);
			key.Size = new System.Drawing.Size(width, 24);
			key.Text = text;
			key.TabStop = false;
			key.Click += click;
			this.Controls.Add(key);
			return key;
		}

		/// <summary>
		/// Registers a control whose text the keypad edits.
		/// </summary>
		public void AddControl(Control control)
		{
			control.Click += new EventHandler(this.control_Click);
		}

		private void control_Click(object sender, EventArgs e)
		{
			m_Control = (Control)sender;
			txtValue.Text = m_Control.Text;
			OnOpen();
			txtValue.SelectionStart = txtValue.Text.Length;
			ShowDialog();
			m_Control = null;
		}

		protected virtual void OnOpen()
		{
		}

		protected virtual void key_Click(object sender, EventArgs e)
		{
			txtValue.Text += ((Button)sender).Text;
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			if (txtValue.Text.Length > 0)
				txtValue.Text = txtValue.Text.Substring(0, txtValue.Text.Length - 1);
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			txtValue.Text = "";
		}

		/// <summary>
		/// Writes the typed text into the control; returns false to keep the keypad open.
		/// </summary>
		protected virtual bool Accept()
		{
			m_Control.Text = txtValue.Text;
			return true;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (Accept())
				this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
