using System;
using System.Windows.Forms;
using ObteLix.GuiServices.Forms;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// On-screen number pad. A control that is an IValidator (TextBoxValidation) is checked when OK
	/// is pressed: a value it rejects shows the validator's message, the control keeps its old text
	/// and the pad stays open.
	/// </summary>
	public class NumericEntryForm : KeypadForm
	{
		public NumericEntryForm() : base("Enter a Number", new string[] { "789", "456", "123", "0.-" })
		{
		}

		protected override void key_Click(object sender, EventArgs e)
		{
			string key = ((Button)sender).Text;
			// The minus key changes the sign, and a number holds one decimal point at most.
			if (key == "-")
				txtValue.Text = txtValue.Text.StartsWith("-") ? txtValue.Text.Substring(1) : "-" + txtValue.Text;
			else if (key != "." || txtValue.Text.IndexOf('.') < 0)
				txtValue.Text += key;
		}

		protected override bool Accept()
		{
			string oldText = m_Control.Text;
			m_Control.Text = txtValue.Text;
			IValidator validator = m_Control as IValidator;
			if (validator == null)
				return true;

			ValidEventArgs ve;
			try
			{
				ve = validator.IsValid();
			}
			catch (FormatException ex)
			{
				ve = new ValidEventArgs();
				ve.Valid = false;
				ve.Message = ex.Message;
			}
			if (ve.Valid)
				return true;
			MessageBox.Show(ve.Message);
			m_Control.Text = oldText;
			return false;
		}
	}
}
