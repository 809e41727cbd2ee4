using System;
using System.Collections;

namespace ObteLix.ServiceLayer
{
	/// <summary>
	/// Orders exposure definitions by their position in one day's schedule: the day given, or
	/// today when none is. The day is fixed when the comparer is made, so a sort never mixes two
	/// days.
	/// </summary>
	public class ScheduledExpDefsComparer : IComparer
	{
		private DayOfWeek m_Day;

		public ScheduledExpDefsComparer() : this(DateTime.Now.DayOfWeek)
		{
		}

		public ScheduledExpDefsComparer(DayOfWeek day)
		{
			m_Day = day;
		}

		public int Compare(object x, object y)
		{
			return ((ExposureDefsRow)x).Schedule[m_Day].Position -
				((ExposureDefsRow)y).Schedule[m_Day].Position;
		}
	}
}
