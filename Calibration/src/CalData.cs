/*
 * Holds the readings of one calibration data set and checks them against fixed limits. Readings
 * are replyData items in the CollectionBase list, and each has ten ADCData channels.
 * GetStandardDeviation and Uncertainty work per channel from those items. The validators each
 * reset InvalidString and then write at most one message, which a later message can overwrite.
 * IsValid reads InvalidString after a validator has run, so a failed check stays failed until the
 * next validator clears it.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using ObteLix.Detector;

namespace Calibration
{
	public partial class CalData : CollectionBase
	{
		// ---------------------------- module level variables
		public double[] m_Average;

		/// <summary>
		/// The series statistics and AverageTicks are public and read by the validators here, but
		/// none of them is computed in this file.
		/// </summary>
		public double seriesAverage;
		double seriesStdev;
		CalibrationManager m_Cal;
		/// <summary>
		/// Per-row limits for calibration data. Columns as the validators use them: 0 is
		/// per-channel uncertainty, 1 is the series average and 2 is the series standard deviation.
		/// Only row 1 is read here.
		/// </summary>
		public double[,] dataMax = new double[,] { { 1, 764, 50 }, { 1, 2166, 150 }, { 1, 3525, 400 } };
		public double[,] dataMin = new double[,] { { 0, 684, 0 }, { 0, 1910, 0 }, { 0, 3101, 0 } };
		/// <summary>
		/// Upper limits for zero data, one row per Series (0 or 1), with the same columns as
		/// dataMax. Any other Series throws IndexOutOfRangeException.
		/// </summary>
		double[,] zeroMax = new double[,] { { 2, 100, 2 }, { 2, 100, 3 } };
		/// <summary>
		/// Lower limits for zero data, shared by both series.
		/// </summary>
		double[] zeroMin = new double[] { 0, 70, 0 };
		public int ProblemChannel;
		public double seriesMax;
		public double seriesMin;
		public double AverageTicks;
		CommFunc myCommFunc = new CommFunc();
		public string InvalidString = "";

		// ---------------------------- object framework
		internal CalData(CalibrationManager cal)
		{
			m_Cal = cal;
			// Ten slots, one per channel, matching the ten-channel loops in the validators.
			m_Average = new double[10];

		}

		// ---------------------------- properties
		public bool IsValid()
		{
			// Fewer than five readings sets a message. Five or more leaves any message a validator
			// already set, so the result is valid only if InvalidString is empty.
			if (this.List.Count < 5)
				this.InvalidString = "Not Enough Data\r";
			// no items, how can it be valid?
			return (InvalidString.Length == 0);

		}

		// ---------------------------- methods
		public double Average(int Channel)
		{
			// Channels above 9 give 0 rather than throwing. Negative channels still throw.
			if (Channel > 9) return 0;
			return m_Average[Channel];
		}

		/// <summary>
		/// Sample standard deviation from running sums: sqrt((nΣx² − (Σx)²) / (n(n−1))). Example:
		/// readings 2 and 4 give n=2, Σx=6, Σx²=20, numerator 40−36=4, then sqrt(4/2)=1.414. With
		/// fewer than two readings the division is 0/0 and the result is NaN.
		/// </summary>
		public double GetStandardDeviation(int Channel)
		{
            double sum1 = 0;
            double sum2 = 0;
            for (int i = 0; i < this.List.Count; i++)
            {
                sum1 += this[i].ADCData[Channel];
                sum2 += Math.Pow(this[i].ADCData[Channel], 2);
            }
            double numerator = ((this.List.Count * sum2) - Math.Pow(sum1, 2));
            double fSigma = Math.Sqrt(numerator / (this.List.Count * (this.List.Count - 1)));
            return fSigma;
		}

		/// <summary>
		/// Twice the standard error, relative to the channel average. Example: σ=10, n=25, average
		/// 100 gives 10/5×2/100 = 0.04. An average of 0 gives an infinite or NaN result.
		/// </summary>
		public double Uncertainty(int Channel)
		{
			return (GetStandardDeviation(Channel) / Math.Sqrt(this.List.Count)) * 2 / Average(Channel);
		}
		public replyData this[int index]
		{
			get
			{
				// An item that is not a replyData throws InvalidCastException.
				return ((replyData)List[index]);
			}
			set
			{
				List[index] = value;
			}
		}
		public int Add(replyData value)
		{
			int retVal;
			// List.Add returns the new item's index. OnReCalc runs afterwards so that it sees the
			// new item.
			retVal = List.Add(value);
			OnReCalc();
			return retVal;
		}

		public int IndexOf(replyData value)
		{
			return (List.IndexOf(value));
		}



		public void Insert(int index, replyData value)
		{
			// Unlike Add and Remove, this does not call OnReCalc.
			List.Insert(index, value);
		}
		public void Remove(replyData value)
		{
			List.Remove(value);
			OnReCalc();
		}

		public bool Contains(replyData value)
		{
			return (List.Contains(value));
		}

		/// <summary>
		/// Checks each channel's Uncertainty in order and stops at the first channel out of range.
		/// InvalidString then holds only that channel's message.
		/// </summary>
		public void SerialUncertaintyValidate(int Series, bool zero)
		{
			// ---------------------------- serial uncertainty
			double fSigma;
			InvalidString = "";
			for (int i = 0; i < 10; i++)
			{
				fSigma = Uncertainty(i);
				// Zero data uses zeroMax row Series (upper limit 2) and zeroMin (lower limit 0).
				// Calibration data uses row 1 of dataMax and dataMin (1 and 0).
				if (zero)
				{
					if (fSigma > zeroMax[Series,0])
					{
						InvalidString = "Channel " + i + " zero data serial " + Series + " uncertainty(" + fSigma.ToString("F4") + ") is out of high limit(" + zeroMax[Series, 0] + ").\r\nStop calibration?";
						break;
					}

					if (fSigma < zeroMin[0])
					{
						InvalidString = "Channel " + i + " zero data serial " + Series + " uncertainty(" + fSigma.ToString("F4") + ") is out of low limit(" + zeroMin[0] + ").\r\nStop calibration?";
						break;
					}
				}
				else
				{
					if (fSigma > dataMax[1,0])
					{
						InvalidString = "Channel " + i + " calibration data uncertainty(" + fSigma.ToString("F4") + ") is out of high limit(" + dataMax[1, 0] + ").\r\nStop calibration?";
						break;
					}

					if (fSigma < dataMin[1,0])
					{
						InvalidString = "Channel " + i + " calibration data uncertainty(" + fSigma.ToString("F4") + ") is out of low limit(" + dataMin[1, 0] + ").\r\nStop calibration?";
						break;
					}

				}
			}

		}

		/// <summary>
		/// Compares seriesAverage with column 1. Zero data must lie between 70 and 100. Calibration
		/// data must lie between 1910 and 2166. Both bounds are tested, and a low-limit message
		/// would replace a high-limit one.
		/// </summary>
		public void SeriesAverageValidate(int Series, bool zero)
		{
			// ---------------------------- series average
			InvalidString = "";
			if (zero)
			{
				if (seriesAverage > zeroMax[Series,1])
				{
					InvalidString = "Zero data serial " + Series + " average(" + seriesAverage.ToString("F4") + ") is out of high limit(" + zeroMax[Series,1] + ").\r\nStop calibration?";
				}

				if (seriesAverage < zeroMin[1])
				{
					InvalidString = "Zero data serial " + Series + " average(" + seriesAverage.ToString("F4") + ") is out of low limit(" + zeroMin[1] + ").\r\nStop calibration?";
				}
			}
			else
			{
				if (seriesAverage > dataMax[1, 1])
				{
					InvalidString = "Calibration data average(" + seriesAverage.ToString("F4") + ") is out of high limit(" + dataMax[1, 1] + ").\r\nStop calibration?";
				}

				if (seriesAverage < dataMin[1, 1])
				{
					InvalidString = "Calibration data average(" + seriesAverage.ToString("F4") + ") is out of low limit(" + dataMin[1, 1] + ").\r\nStop calibration?";
				}

			}

		}

		/// <summary>
		/// Compares seriesStdev with column 2. Zero data must lie between 0 and zeroMax[Series,2].
		/// Calibration data must lie between 0 and 150.
		/// </summary>
		public void SeriesStdevValidate(int Series, bool zero)
		{
			// ---------------------------- series standard deviation
			InvalidString = "";
			if (zero)
			{
				if (seriesStdev > zeroMax[Series, 2])
				{
					InvalidString = "Zero data serial " + Series + " standard deviation(" + seriesStdev.ToString("F4") + ") is out of high limit(" + zeroMax[Series, 2] + ").\r\nStop calibration?";
				}

				if (seriesStdev < zeroMin[2])
				{
					InvalidString = "Zero data serial " + Series + " standard deviation(" + seriesStdev.ToString("F4") + ") is out of low limit(" + zeroMin[2] + ").\r\nStop calibration?";
				}
			}
			else
			{
				if (seriesStdev > dataMax[1, 2])
				{
					InvalidString = "Calibration data standard deviation(" + seriesStdev.ToString("F4") + ") is out of high limit(" + dataMax[1, 2] + ").\r\nStop calibration?";
				}

				if (seriesStdev < dataMin[1, 2])
				{
					InvalidString = "Calibration data standard deviation(" + seriesStdev.ToString("F4") + ") is out of low limit(" + dataMin[Series, 2] + ").\r\nStop calibration?";
				}

			}

		}

		public void SerialMaxValidate(int Series, bool zero)
		{
			// ---------------------------- serial maximum
			double limit;
			InvalidString = "";
			// The maximum must lie between the average and the average plus four standard
			// deviations. Example: average 100 and σ 5 give 120, so a maximum of 125 fails.
			limit = (seriesAverage + 4 * (seriesStdev));
			if (seriesMax > limit)
				if (zero)
				{
					InvalidString = "Zero data serial " + Series + " maximum(" + seriesMax.ToString("F4") + ") is out of high limit(" + limit.ToString("F4") + ").\r\nStop calibration?";
				}
				else
				{
					InvalidString = "Calibration data maximum(" + seriesMax.ToString("F4") + ") is out of high limit(" + limit.ToString("F4") + ").\r\nStop calibration?";
				}

			// A maximum below the average can only come from inconsistent series statistics, so it
			// is reported as a low-limit failure.
			if (seriesMax < seriesAverage)
				if (zero)
				{
					InvalidString = "Zero data serial " + Series + " maximum(" + seriesMax.ToString("F4") + ") is out of low limit(" + seriesAverage.ToString("F4") + ").\r\nStop calibration?";
				}
				else
				{
					InvalidString = "Calibration data maximum(" + seriesMax.ToString("F4") + ") is out of low limit(" + seriesAverage.ToString("F4") + ").\r\nStop calibration?";
				}



		}

		public void SerialMinValidate(int Series, bool zero)
		{
			// ---------------------------- serial minimum
			double limit;
			InvalidString = "";
			// Mirror of SerialMaxValidate. The minimum must lie between the average minus 4σ and
			// the average. Example: average 100 and σ 5 give a range of 80 to 100.
			limit = (seriesAverage - 4 * (seriesStdev));
			if (seriesMin > seriesAverage)
				if (zero)
				{
					InvalidString = "Zero data serial " + Series + " minimum(" + seriesMin.ToString("F4") + ") is out of high limit(" + seriesAverage.ToString("F4") + ").\r\nStop calibration?";
				}
				else
				{
					InvalidString = "Calibration data minimum(" + seriesMin.ToString("F4") + ") is out of high limit(" + seriesAverage.ToString("F4") + ").\r\nStop calibration?";
				}

			if (seriesMin < limit)
				if (zero)
				{
					InvalidString = "Zero data serial " + Series + " minimum(" + seriesMin.ToString("F4") + ") is out of low limit(" + limit.ToString("F4") + ").\r\nStop calibration?";
				}
				else
				{
					InvalidString = "Calibration data minimum(" + seriesMin.ToString("F4") + ") is out of low limit(" + limit.ToString("F4") + ").\r\nStop calibration?";
				}



		}

	}

}
