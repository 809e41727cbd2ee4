// Stand-in for OpenNETCF.Windows.Forms (Smart Device Framework): the extended controls over
// their System.Windows.Forms counterparts, SoundPlayer over System.Media, and the WinAPI helpers.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public class ButtonEx : Button
	{
		private BorderStyle borderStyle = BorderStyle.Fixed3D;

		public new OpenNETCF.Drawing.ContentAlignment ImageAlign
		{
			get { return (OpenNETCF.Drawing.ContentAlignment)base.ImageAlign; }
			set { base.ImageAlign = (System.Drawing.ContentAlignment)value; }
		}

		public BorderStyle BorderStyle
		{
			get { return borderStyle; }
			set
			{
				borderStyle = value;
				FlatStyle = value == BorderStyle.Fixed3D ? FlatStyle.Standard : FlatStyle.Flat;
				FlatAppearance.BorderSize = value == BorderStyle.None ? 0 : 1;
			}
		}
	}

	// The frame and caption are drawn by the base group box.
	public class GroupBox : System.Windows.Forms.GroupBox
	{
		public BorderStyle BorderStyle { get; set; }
	}

	public class TextBoxEx : TextBox
	{
	}

	public enum DateTimePickerFormat
	{
		Long = System.Windows.Forms.DateTimePickerFormat.Long,
		Custom = System.Windows.Forms.DateTimePickerFormat.Custom,
	}

	public class DateTimePicker : System.Windows.Forms.DateTimePicker
	{
		public new DateTimePickerFormat Format
		{
			get { return (DateTimePickerFormat)base.Format; }
			set { base.Format = (System.Windows.Forms.DateTimePickerFormat)value; }
		}

		// Text that is not a date in the picker's format (a designer name) leaves the value as it is.
		public override string Text
		{
			get { return base.Text; }
			set { try { base.Text = value; } catch (FormatException) { } }
		}
	}

	// Plays a wave file given by its device path; a missing file or no sound device is ignored.
	public class SoundPlayer
	{
		public SoundPlayer()
		{
		}

		public SoundPlayer(string soundLocation)
		{
			SoundLocation = soundLocation;
		}

		public string SoundLocation { get; set; }

		public void Play()
		{
			ThreadPool.QueueUserWorkItem(delegate { PlaySync(); });
		}

		public void PlaySync()
		{
			string file = OpenNETCF.IO.DevicePath.ToHost(SoundLocation);
			if (file == null || !File.Exists(file))
				return;
			try
			{
				new System.Media.SoundPlayer(file).PlaySync();
			}
			catch (Exception)
			{
			}
		}
	}

	public class WinAPI
	{
		public enum WindowLongFlags
		{
			GWL_EXSTYLE = -20,
		}

		public static IntPtr GetHWnd(Control ctl)
		{
			// Asking for the handle would create a hidden control's window early (Mono then never shows it).
			return ctl.IsHandleCreated ? ctl.Handle : IntPtr.Zero;
		}

		// Window styles belong to the host's window manager: nothing to change.
		public static void SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong)
		{
		}
	}
}
