using System;
using System.Windows.Forms;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// On-screen keyboard for text: letters (the aA key switches case), digits, a few signs and a
	/// space. A password box's text stays hidden on the keyboard too.
	/// </summary>
	public class AlphaNumeric : KeypadForm
	{
		private Button[] m_Letters;

		public AlphaNumeric() : base("Enter Text", new string[] { "1234567890", "qwertyuiop", "asdfghjkl_", "zxcvbnm.-" })
		{
			AddKey("aA", 256, m_BottomRow - 26, 24, new EventHandler(this.btnShift_Click));
			AddKey("Space", 116, m_BottomRow, 52, new EventHandler(this.btnSpace_Click));

			System.Collections.ArrayList letters = new System.Collections.ArrayList();
			foreach (Control control in this.Controls)
			{
				if (control.Text.Length == 1 && Char.IsLetter(control.Text[0]))
					letters.Add(control);
			}
			m_Letters = (Button[])letters.ToArray(typeof(Button));
		}

		protected override void OnOpen()
		{
			TextBox textBox = m_Control as TextBox;
			txtValue.PasswordChar = (textBox != null) ? textBox.PasswordChar : '\0';
		}

		private void btnShift_Click(object sender, EventArgs e)
		{
			foreach (Button key in m_Letters)
			{
				key.Text = Char.IsLower(key.Text[0]) ? key.Text.ToUpper() : key.Text.ToLower();
			}
		}

		private void btnSpace_Click(object sender, EventArgs e)
		{
			txtValue.Text += " ";
		}
	}
}
