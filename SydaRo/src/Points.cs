/*
 * Holds one chart point: the plotted Value, and ErrorMin and ErrorMax limits that Chart uses only
 * when DrawLimitLine is set. Chart uses those limits to widen the Y range, draw red limit ticks
 * and mark values outside them; DrawLimitLine starts false.
 */
namespace SydaRo
{
	/// <summary>
	/// A data point of a chart series with optional limit values.
	/// </summary>
	public class Points
	{
		private float pointValue;
		private float pointEMax;
		private float pointEMin;
		private bool drawLimitLn;

		public Points()
		{
			drawLimitLn=false;
		}

		public float Value
		{
			get
			{
				return pointValue;
			}
			set
			{
				pointValue = value;
			}
		}

		public float ErrorMax
		{
			get
			{
				return pointEMax;
			}
			set
			{
				pointEMax = value;
			}
		}

		public float ErrorMin
		{
			get
			{
				return pointEMin;
			}
			set
			{
				pointEMin = value;
			}
		}

		public bool DrawLimitLine
		{
			get
			{
				return drawLimitLn;
			}
			set
			{
				drawLimitLn = value;
			}
		}
	}
}
