/*
 * Array statistics over the first Count elements: maximum, minimum and sample standard deviation.
 * Count must not exceed the array length.
 */
using System;

namespace Calibration
{
	public class CommFunc
	{
		public double Max(double[] DataArray, int Count)
		{
			// With Count 0 this returns double.MinValue. Min likewise returns double.MaxValue.
			double xMax = double.MinValue;
			for (int i = 0; i < Count; i++)
				if (xMax < DataArray[i])
					xMax = DataArray[i];
			return xMax;
		}
		public double Min(double[] DataArray, int Count)
		{
			double xMin = double.MaxValue;
			for (int i = 0; i < Count; i++)
				if (xMin > DataArray[i])
					xMin = DataArray[i];
			return xMin;
		}

		public double GetStdev(double[] DataArray, int Count)
		{
			double sum1 = 0;
			double sum2 = 0;
			for (int i = 0; i < Count; i++)
			{
				sum1 += DataArray[i];
				sum2 += Math.Pow(DataArray[i], 2);
			}
			// Same running-sum sample formula as CalData.GetStandardDeviation. Count below 2 gives
			// NaN.
			double numerator = ((Count * sum2) - Math.Pow(sum1, 2));
			double fSigma = Math.Sqrt(numerator / (Count * (Count - 1)));
			return fSigma;
		}

	}
}
