using System;
using System.Collections;
using System.IO;
using ObteLix.Detector;

namespace ObteLix.GuiServices
{
	public partial class Measurement
	{
		/// <summary>
		/// Raised on the UI thread for each frame, after the frame is added to Exposure.
		/// </summary>
		public delegate void NewFrame(replyData data);
		public event NewFrame OnNewFrame;

		public delegate void MeasurementComplete();
		public event MeasurementComplete OnMeasurementComplete;

		public delegate void MeasurementCanceled();
		public event MeasurementCanceled OnMeasurementCanceled;

		private void getOffsetLeakage()
		{
			WriteOffsets(m_ZeroFrames, Offset, Leakage);
		}

		/// <summary>
		/// Fits each chamber's zero frames to ADC = Offset + Leakage x FrameTicks: a straight line
		/// through the averages of the two series (the first half of the frames at the short frame
		/// length, the second half at the long one). Fills offset and leakage and writes them to the
		/// Offsets file, one "offset TAB leakage" line a chamber, where IsZeroed reads them back.
		/// </summary>
		internal static void WriteOffsets(ArrayList frames, double[] offset, double[] leakage)
		{
			double[] ticks = new double[2];
			double[,] adc = new double[2, offset.Length];
			int[] count = new int[2];
			for (int i = 0; i < frames.Count; i++)
			{
				replyData data = (replyData)frames[i];
				int series = (i < frames.Count / 2) ? 0 : 1;
				count[series]++;
				ticks[series] += data.FrameTicks;
				for (int ch = 0; ch < offset.Length; ch++)
					adc[series, ch] += data.ADCData[ch];
			}

			using (StreamWriter offsetStream = File.CreateText(@"Offsets"))
			{
				for (int ch = 0; ch < offset.Length; ch++)
				{
					double average0 = adc[0, ch] / count[0];
					double average1 = adc[1, ch] / count[1];
					leakage[ch] = (average1 - average0) / (ticks[1] / count[1] - ticks[0] / count[0]);
					offset[ch] = average1 - leakage[ch] * ticks[1] / count[1];
					offsetStream.WriteLine(offset[ch].ToString("R") + "\t" + leakage[ch].ToString("R"));
				}
			}
		}
	}
}
