using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DatabaseManager
{
	/// <summary>
	/// Offsets passed to SetWindowLong to select which window attribute is written.
	/// </summary>
	public enum GetWindowLongParam 
	{
		GWL_WNDPROC = (-4),
		GWL_HINSTANCE = (-6),
		GWL_HWNDPARENT = (-8),
		GWL_STYLE = (-16),
		GWL_EXSTYLE = (-20),
		GWL_USERDATA = (-21),
		GWL_ID = (-12),
	}

	public class WinAPI
	{
		public WinAPI()
		{
		}
		// Win API Stuff
		[DllImport("coredll.dll")]
		private static extern IntPtr SetCapture(IntPtr hWnd);
		[DllImport("coredll.dll")]
		private static extern IntPtr GetCapture();

		[DllImport("coredll")]
		public static extern void SetWindowLong(IntPtr hWnd, int GetWindowLongParam, int nValue);

		// Helper API functions
		public static IntPtr GetHWnd(Control ctrl)
		{
			// Capture is set on the control and read back to learn its native handle, then
			// handed back to the window that held it before.
			IntPtr hPrevCapture = GetCapture();
			ctrl.Capture = true;
			IntPtr hWnd = GetCapture();
			ctrl.Capture = false;
			if (hPrevCapture != IntPtr.Zero)
				SetCapture(hPrevCapture);
			return hWnd;
		}
	}
}
