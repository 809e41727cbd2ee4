using System;
using System.Collections;

namespace Calibration
{
	public partial class CalData : CollectionBase
	{
		/// <summary>
		/// Recomputes the statistics of the readings: each channel's average, the average frame
		/// ticks, and the average, standard deviation, maximum and minimum of the ten channel
		/// averages, which the series validators check.
		/// </summary>
		private void OnReCalc()
		{
			double ticks = 0;
			for (int ch = 0; ch < 10; ch++)
			{
				double sum = 0;
				for (int i = 0; i < this.List.Count; i++)
					sum += this[i].ADCData[ch];
				m_Average[ch] = (this.List.Count == 0) ? 0 : sum / this.List.Count;
			}
			for (int i = 0; i < this.List.Count; i++)
				ticks += this[i].FrameTicks;
			AverageTicks = (this.List.Count == 0) ? 0 : ticks / this.List.Count;

			seriesAverage = 0;
			for (int ch = 0; ch < 10; ch++)
				seriesAverage += m_Average[ch];
			seriesAverage /= 10;
			seriesStdev = myCommFunc.GetStdev(m_Average, 10);
			seriesMax = myCommFunc.Max(m_Average, 10);
			seriesMin = myCommFunc.Min(m_Average, 10);
		}
	}
}
