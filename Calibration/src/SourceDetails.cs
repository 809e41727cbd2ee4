/*
 * Describes the radioactive source used for calibration: name, serial number, calibration date,
 * decay value and ten per-channel rates. Load fills these from the first row of a CSV file. The
 * indexer returns each channel's rate decayed from CalDate to the current time. Defaults from the
 * constructor remain wherever Load fails before reaching a field.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Windows.Forms;
using OpenNETCF.Data.CSV;

namespace Calibration
{
	public class SourceDetails
	{
		// ---------------------------- module level variables
		private double[] m_Rate;
		public DateTime CalDate;
		public string Name;
		public double Decay;
		public double[] RateAtCal;
		public string SerialNumber;

		// ---------------------------- object framework
		public SourceDetails()
		{
			m_Rate = new double[10];
			RateAtCal = new double[10];
			// Default value used until Load replaces it. It also serves as the half-life in years
			// in the indexer.
			Decay = 5.271;
			Name = "Picker";
		}

		// ---------------------------- properties
		public double this[int Channel]
		{
			get
			{
				double Rate = 0;
				double Check = 0;
				// Channel must be 0 to 9, or the array access throws.
				Rate = RateAtCal[Channel] / 24000;
				TimeSpan span = DateTime.Now - this.CalDate;
				try
				{
					// Exponential decay with −0.693 ≈ −ln 2, so the rate halves every Decay years.
					// Example: after Decay×365 days the factor is 0.5. If this line threw, Check
					// would stay 0 and the rate would be 0.
					Check = Math.Exp((-0.693 * span.TotalDays) / (Decay * 365));
				}
				catch
				{
					;
				}
				Rate = Rate * Check;
				return Rate;
			}
		}

		// ---------------------------- methods
		public void Load(string FileName)
		{
			DataSet dsSourceCal = new DataSet();
			CSVDataAdapter da = new CSVDataAdapter(FileName, true);
			try
			{
				// Zero rows leaves every existing field unchanged and returns early.
				if (da.Fill(dsSourceCal, "Cal") == 0)
				{
					MessageBox.Show("No records in the source calibration file.");
					frmCalibration.calFileLoaded = false;
					return;
				}
				// Only row 0 is read. Columns 0 to 3 are name, serial number, date and decay, and
				// columns 4 to 13 are the rates for channels 0 to 9.
				Name = Convert.ToString(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(0));
				SerialNumber = (string)dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(1);
				CalDate = Convert.ToDateTime(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(2));
				Decay = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(3));
				RateAtCal[0] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(4));
				RateAtCal[1] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(5));
				RateAtCal[2] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(6));
				RateAtCal[3] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(7));
				RateAtCal[4] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(8));
				RateAtCal[5] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(9));
				RateAtCal[6] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(10));
				RateAtCal[7] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(11));
				RateAtCal[8] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(12));
				RateAtCal[9] = Convert.ToDouble(dsSourceCal.Tables["Cal"].Rows[0].ItemArray.GetValue(13));
			}
			catch (Exception)
			{
				// Fields assigned before the failing column keep their new values.
				frmCalibration.calFileLoaded = false;
				MessageBox.Show("Source calibration file has problem.");
			}
		}

	}
}
