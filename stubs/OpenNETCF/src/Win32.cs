// Stand-in for OpenNETCF.Win32 (Smart Device Framework): the registry hands on to Mono's
// Microsoft.Win32.Registry (file-backed, shared between processes); window cosmetics are no-ops
// on this host; SendKeyboardString types into the control behind a window handle.
using System;
using System.Windows.Forms;

namespace OpenNETCF.Win32
{
	public sealed class Registry
	{
		public static RegistryKey LocalMachine
		{
			get { return new RegistryKey(""); }
		}
	}

	// A key is held by its path and opened for each call, so every read sees what any process
	// has written last (Mono keeps a key's values cached while a handle to it is open), and every
	// write reaches the file at once, as on the device.
	public sealed class RegistryKey
	{
		private string path;

		internal RegistryKey(string path)
		{
			this.path = path;
		}

		public RegistryKey CreateSubKey(string subkey)
		{
			string name = SubPath(subkey);
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(name).Close();
			return new RegistryKey(name);
		}

		public RegistryKey OpenSubKey(string name)
		{
			name = SubPath(name);
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(name);
			if (key == null)
				return null;
			key.Close();
			return new RegistryKey(name);
		}

		public string[] GetSubKeyNames()
		{
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path))
				return key == null ? new string[0] : key.GetSubKeyNames();
		}

		public object GetValue(string name)
		{
			return GetValue(name, null);
		}

		public object GetValue(string name, object defaultValue)
		{
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path))
				return key == null ? defaultValue : key.GetValue(name, defaultValue);
		}

		// An int is stored as a DWORD and read back as an int; anything else as its text.
		public void SetValue(string name, object value)
		{
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(path))
			{
				key.SetValue(name, value);
				key.Flush();
			}
		}

		public void Close()
		{
		}

		private string SubPath(string name)
		{
			return path == "" ? name : path + "\\" + name;
		}
	}

	// Window styles and z-order: the host's window manager owns them, so these change nothing.
	public sealed class Win32Window
	{
		public enum SetWindowPosZOrder
		{
			HWND_NOTOPMOST = -2,
		}

		[Flags]
		public enum SetWindowPosFlags
		{
			SWP_NOSIZE = 0x0001,
			SWP_NOMOVE = 0x0002,
		}

		public static void SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong)
		{
		}

		public static void SetWindowStyle(IntPtr hWnd, int style)
		{
		}

		public static void SetWindowPos(IntPtr hWnd, SetWindowPosZOrder pos, int x, int y, int cx, int cy, SetWindowPosFlags flags)
		{
		}
	}

	public sealed class Core
	{
		public enum KeyStateFlags
		{
			None = 0,
		}

		// Types the text into the control whose window handle is given, at its caret, as
		// keystrokes would; "\r" is the Enter key. Safe to call from any thread: the typing is
		// queued to the control's own thread, in order.
		public static void SendKeyboardString(string keyString, KeyStateFlags flags, IntPtr hWnd)
		{
			Control target = Control.FromHandle(hWnd);
			if (target == null)
				return;
			MethodInvoker type = delegate
			{
				TextBoxBase box = target as TextBoxBase;
				string text = keyString.Replace("\r", box != null && box.Multiline ? "\r\n" : "");
				if (box != null)
					box.SelectedText = text;
				else
					target.Text += text;
			};
			if (target.InvokeRequired)
				target.BeginInvoke(type);
			else
				type();
		}
	}
}
