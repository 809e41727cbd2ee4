/*
 * Owns the calibration state: two zero data sets, one calibration data set and the source details.
 * From these it derives per-channel offset lines and gain coefficients. Init must run first,
 * because the arrays and data sets are null until then. OnReCalc runs Validate, then
 * CalculateOffsets, then CalculateCoefficients. The coefficients depend on the OCFM and OCFB
 * values that CalculateOffsets just wrote. CalFactorValidate then checks the spread of
 * CoefficientB across the ten channels.
 */
using System.Xml.Serialization;

namespace Calibration
{
	public class CalibrationManager
	{

		// ---------------------------- module level variables
		public CalData[] m_ZeroData;
		public CalData m_CalData;
		public SourceDetails m_SourceDetails;
		public double[] OCFM;
		public double[] OCFB;
		public double[] CoefficientA;
		public double[] CoefficientB;
		public double[] CoefficientC;
		public double Temperature;
		public double Pressure;
		public string InvalidString = "";
		/// <summary>
		/// Limits for the coefficient checks, with column 0 for the average and column 1 for the
		/// standard deviation. CalFactorValidate reads only row 1, giving an average of 380 to 570
		/// and a standard deviation of 0 to 38.
		/// </summary>
		double[,] calFactorMaxAr = new double[,] { { .228, .228 }, { 570, 38 }, { 7.6, 19 } };
		double[,] calFactorMinAr = new double[,] { { -.228, 0 }, { 380, 0 }, { -7.6, 0 } };
		CommFunc myCommFunc = new CommFunc();

		// ---------------------------- object framework
		public CalibrationManager()
		{
			m_SourceDetails = new SourceDetails();
			Temperature = 22;
			Pressure = 740;
		}

		// ---------------------------- properties
		private static CalibrationManager instance;

		/// <summary>
		/// The one manager of the program, made on first use.
		/// </summary>
		public static CalibrationManager Instance
		{
			get
			{
				// Created on first read. Later reads return the same object.
				if (instance == null)
					instance = new CalibrationManager();
				return instance;
			}
		}

		public double ADCF
		{
			get
			{
				// Converts the Celsius Temperature to kelvin and divides by Pressure. With the
				// defaults 22 and 740 this gives 295.15/740 × 2.57496 ≈ 1.0270.
				return ((273.15 + Temperature) / Pressure * 2.5749618837879047);
			}
		}

		// ---------------------------- methods
		public void Init(string CalFile)
		{
			m_ZeroData = new CalData[2];
			OCFM = new double[10];
			OCFB = new double[10];
			CoefficientA = new double[10];
			CoefficientB = new double[10];
			CoefficientC = new double[10];
			this.m_CalData = new CalData(this);
			m_ZeroData[0] = new CalData(this);
			m_ZeroData[1] = new CalData(this);
			// The source file is loaded last, after every data set exists.
			this.m_SourceDetails.Load(CalFile);
		}
		public void OnReCalc()
		{
			// Validate fills InvalidString for callers. The calculations below run whatever it
			// returns.
			if (!this.Validate())
			{
			}
			this.CalculateOffsets();
			this.CalculateCoefficients();
		}
		public bool Validate()
		{
			this.InvalidString = string.Empty;
			// Messages from all three data sets are joined, in the order calibration data, zero 0,
			// zero 1.
			if (!m_CalData.IsValid())
				this.InvalidString += m_CalData.InvalidString;
			if (!m_ZeroData[0].IsValid())
				this.InvalidString += m_ZeroData[0].InvalidString;
			if (!m_ZeroData[1].IsValid())
				this.InvalidString += m_ZeroData[1].InvalidString;
			return (InvalidString.Length == 0);
		}
		public void CalculateOffsets()
		{
			for (int ch = 0; ch < 10; ch++)
			{
				// Straight line through the two zero points for each channel: slope against
				// AverageTicks, then intercept. Example: zero 0 has average 10 at 100 ticks and
				// zero 1 has 30 at 300 ticks, so OCFM = 20/200 = 0.1 and OCFB = 30 − 0.1×300 = 0.
				// Equal AverageTicks gives an infinite or NaN slope rather than an exception.
				OCFM[ch] = (m_ZeroData[1].Average(ch) - m_ZeroData[0].Average(ch)) / (m_ZeroData[1].AverageTicks - m_ZeroData[0].AverageTicks);
				OCFB[ch] = m_ZeroData[1].Average(ch) - OCFM[ch] * m_ZeroData[1].AverageTicks;
			}

		}

		public void CalculateCoefficients()
		{
			double[] expectedADC = new double[10];
			double[] DeltaOCF = new double[10];

			for (int ch = 0; ch < 10; ch++)
			{
				// The expected reading is the decayed source rate times the calibration ticks,
				// divided by ADCF.
				expectedADC[ch] = (m_SourceDetails[ch] * m_CalData.AverageTicks) / ADCF;
				// Removes the zero offset predicted at the calibration ticks. Example: average
				// 2100, OCFM 0.1, 1000 ticks and OCFB 0 give 2100 − 100 = 2000. With an expected
				// reading of 2000, CoefficientB is 1.
				DeltaOCF[ch] = m_CalData.Average(ch)
					- OCFM[ch] * m_CalData.AverageTicks
					- OCFB[ch];
				this.CoefficientB[ch] = DeltaOCF[ch] / expectedADC[ch];
				// The model is linear only, so A and C are zeroed.
				CoefficientA[ch] = 0;
				CoefficientC[ch] = 0;
			}
		}

		public void CalFactorValidate()
		{
			// ---------------------------- calibration factors
			double average = 0;
			double stdev;

			average = 0;
			// The average and the standard deviation are both taken over all ten channels'
			// CoefficientB.
			for (int ch = 0; ch < 10; ch++)
			{
				// coefficient B
				average += CoefficientB[ch];
			}
			average /= 10;
			stdev = myCommFunc.GetStdev(CoefficientB, CoefficientB.Length);
			// Unlike the CalData validators, messages here are appended, so every failing check is
			// reported.
			this.InvalidString = "";
			if (average > calFactorMaxAr[1, 0])
			{
				this.InvalidString += "Coefficient B average(" + average.ToString("F4") + ") is out of high limit(" + calFactorMaxAr[1, 0] + ").\r\n";
			}

			if (average < calFactorMinAr[1, 0])
			{
				this.InvalidString += "Coefficient B average(" + average.ToString("F4") + ") is out of low limit(" + calFactorMinAr[1, 0] + ").\r\n";
			}

			if (stdev > calFactorMaxAr[1, 1])
			{
				this.InvalidString += "Coefficient B standard deviation(" + stdev.ToString("F4") + ") is out of high limit(" + calFactorMaxAr[1, 1] + ").\r\n";
			}

			if (stdev < calFactorMinAr[1, 1])
			{
				this.InvalidString += "Coefficient B standard deviation(" + stdev.ToString("F4") + ") is out of low limit(" + calFactorMinAr[1, 1] + ").\r\n";
			}

			double max = myCommFunc.Max(CoefficientB, CoefficientB.Length);
			// The maximum must lie between the average and the average plus 5σ. The minimum must
			// lie between the average minus 5σ and the average.
			double compare = (average + 5 * stdev);
			if (max > compare)
			{
				this.InvalidString += "Coefficient B maximum(" + max.ToString("F4") + ") is out of high limit(" + compare.ToString("F4") + ").\r\n";
			}

			if (max < average)
			{
				this.InvalidString += "Coefficient B maximum(" + max.ToString("F4") + ") is out of low limit(" + average.ToString("F4") + ").\r\n";
			}

			double min = myCommFunc.Min(CoefficientB, CoefficientB.Length);
			compare = (average - 5 * stdev);
			if (min > average)
			{
				this.InvalidString += "Coefficient B minimum(" + min.ToString("F4") + ") is out of high limit(" + average.ToString("F4") + ").\r\n";
			}

			if (min < compare)
			{
				this.InvalidString += "Coefficient B minimum(" + min.ToString("F4") + ") is out of low limit(" + compare.ToString("F4") + ").\r\n";
			}

		}


	}

}
