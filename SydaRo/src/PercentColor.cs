namespace SydaRo
{
	/// <summary>
	/// Colour index used by the level meter from a given percentage on.
	/// </summary>
	public class PercentColor
	{
		private int Percent;
		private int ColorIndex;

		public PercentColor()
		{

		}

		public int nPercent
		{
			get
			{
				return Percent;
			}
			set
			{
				Percent = value;
			}
		}
		public int nColorIndex
		{
			get
			{
				return ColorIndex;
			}
			set
			{
				ColorIndex = value;
			}
		}
	}
}
