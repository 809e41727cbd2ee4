// Stand-in for the third-party DateTimePickerControl library: its DateTimePicker over the
// WinForms DateTimePicker (Value, ValueChanged, CloseUp, Font, BackColor come from the base).
namespace DateTimePickerControl
{
	public enum DateTimePickerFormat
	{
		Short = System.Windows.Forms.DateTimePickerFormat.Short,
	}

	public class DateTimePicker : System.Windows.Forms.DateTimePicker
	{
		public new DateTimePickerFormat Format
		{
			get { return (DateTimePickerFormat)base.Format; }
			set { base.Format = (System.Windows.Forms.DateTimePickerFormat)value; }
		}
	}
}
