/*
 * Declares the coredll.dll registry functions and the handle and enum types passed to them. A
 * caller opens a key under HKCU with RegOpenKeyEx, reads a value into a byte buffer with
 * RegQueryValueEx and releases the handle with RegCloseKey.
 */
using System;
using System.Runtime.InteropServices;

namespace ObteLix.GuiServices
{
	public partial class Keyboard
	{
		/// <summary>
		/// The CE registry API that IsKeyboardPresent reads the shell's HasKeyboard value through.
		/// </summary>
		private static class Registry
		{
			/// <summary>
			/// The predefined HKEY_CURRENT_USER root handle.
			/// </summary>
			public static readonly UIntPtr HKCU = new UIntPtr(0x80000001);

			public enum KeyAccess : uint
			{
				None = 0,
			}

			public enum KeyType : uint
			{
				None = 0,
			}

			[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
			public static extern int RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions, KeyAccess samDesired, ref UIntPtr phkResult);

			[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
			public static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, IntPtr lpReserved, ref KeyType lpType, byte[] lpData, ref uint lpcbData);

			[DllImport("coredll.dll")]
			public static extern int RegCloseKey(UIntPtr hKey);
		}
	}
}
