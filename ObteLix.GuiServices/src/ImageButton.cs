using System;
using System.Windows.Forms;

namespace ObteLix.GuiServices
{
	/// <summary>
	/// A button that shows an image (SaveAsDlg's folder buttons).
	/// </summary>
	public class ImageButton : System.Windows.Forms.Button
	{
		public ImageButton()
		{
		}
	}
}
