namespace ObteLix.GuiServices.Baseline
{
	/// <summary>
	/// Summary description for Baseline.
	/// </summary>
	public class Baseline
	{
		/// <summary>
		/// Has no fields or behaviour; constructing it does nothing.
		/// </summary>
		public Baseline()
		{
		}
	}
}
