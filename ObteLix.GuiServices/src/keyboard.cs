/*
 * Reports whether a keyboard is available, either from a DWORD value under a current-user shell
 * registry key or by asking the OS through GetKeyboardStatus in coredll. The registry path opens
 * the key, queries the value once to confirm it exists, queries again into a four-byte buffer, and
 * closes the key in a finally block on every exit.
 */
using System;
using System.Runtime.InteropServices;

namespace ObteLix.GuiServices
{
    public partial class Keyboard
    {
        /// <summary>
        /// P/Invoke into coredll; the returned bit mask is tested against the KBDI flags below.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern uint GetKeyboardStatus();


        // GetKeyboardStatus flags
        public const uint KBDI_KEYBOARD_PRESENT = 0x0001;
        public const uint KBDI_KEYBOARD_ENABLED = 0x0002;
        public const uint KBDI_KEYBOARD_ENTER_ESC = 0x0004;
        public const uint KBDI_KEYBOARD_ALPHA_NUM = 0x0008;

        /// <summary>
        /// Selects the source IsKeyboardPresent consults; any value other than kRegistry falls
        /// through to the OS query.
        /// </summary>
        public enum CheckMethod
        {
            kOS = 0,
            kRegistry = 1,
        }

        // Returns true if on-screen keyboard is presnet
        public static bool IsKeyboardPresent(CheckMethod method)
        {
            if (method == CheckMethod.kRegistry)
            {
                UIntPtr hKey = UIntPtr.Zero;

                try
                {
                    // Open the key
                    int iResult = Registry.RegOpenKeyEx(
                        Registry.HKCU, 
                        @"SOFTWARE\Microsoft\Shell",
                        0, 
                        Registry.KeyAccess.None, 
                        ref hKey
                        );

                    // Any non-zero result is treated as a missing key.
                    if (0 != iResult)
                    {
                        // Registry key not present
                        return false;
                    }

                    // Search for the value
                    byte[] buffer = null;
                    uint dwBufSize = 0;
                    Registry.KeyType KeyType = Registry.KeyType.None;

                    // The null buffer and zero size make this call only a check that the value
                    // exists.
                    iResult = Registry.RegQueryValueEx(
                        hKey,
                        "HasKeyboard",
                        IntPtr.Zero,
                        ref KeyType,
                        buffer,
                        ref dwBufSize
                        );

                    if (0 != iResult)
                    {
                        // Registry value not present
                        return false;
                    }

                    // The buffer is sized for a uint, so only the first four bytes are read.
                    buffer = new byte[Marshal.SizeOf(typeof(uint))];
                    dwBufSize = (uint)buffer.Length;
                    KeyType = Registry.KeyType.None;

                    iResult = Registry.RegQueryValueEx(
                        hKey,
                        "HasKeyboard",
                        IntPtr.Zero,
                        ref KeyType,
                        buffer,
                        ref dwBufSize
                        );

                    if (0 != iResult)
                    {
                        // Registry value not present
                        return false;
                    }

                    // Only exactly 1 counts as present; a stored 2 gives false.
                    uint value = BitConverter.ToUInt32(buffer, 0);

                    return (1 == value);
                }

                finally
                {
                    if (UIntPtr.Zero != hKey)
                    {
                        // Close the key if open
                        Registry.RegCloseKey(hKey);
                    }
                }
            }
            else
            {
                // Both bits must be set: a status of 0x0001 masks to 0x0001, not 0x0003, so the
                // result is false.
                uint dwFlags = Keyboard.KBDI_KEYBOARD_PRESENT | Keyboard.KBDI_KEYBOARD_ENABLED;

                return ((GetKeyboardStatus() & dwFlags) == dwFlags);
            }
        }
    }
}
