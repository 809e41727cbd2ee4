/*
 * Orders ScheduleRow objects by ascending Position by subtracting the two positions.
 */
using System.Collections;

namespace ObteLix.ServiceLayer
{
	internal class ScheduleRowComparer : IComparer
	{
		public int Compare(object x,object y)
		{
			return ((ScheduleRow)x).Position - ((ScheduleRow)y).Position;
		}
	}
}
