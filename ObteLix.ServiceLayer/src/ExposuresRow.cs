/*
 * Turns raw counts from a ten-chamber detector into accumulated doses for one exposure, derives
 * flatness, symmetry and central-axis pass/fail results from them, and stores the row in a SQL
 * Server CE table or appends it to a CSV file. Per-chamber calibration coefficients come from the
 * registry when the row is built, and Leakage and Offset must be assigned before AddFrame converts
 * each frame and adds it to integratedDose. AddFrame and Clear set m_NeedRecalc, and the next read
 * of a result property runs GetAnalzResults. That method picks chambers by the definition's region
 * and formulas by the machine's calculation method. The insert, update and delete commands bind
 * the backing fields by position.
 */
using System;
using ObteLix.Util;
using System.Data.SqlServerCe;
using OpenNETCF.Win32;
using System.IO;

namespace ObteLix.ServiceLayer
{
	/// <summary>
	/// Represents a data row in the <see cref="Exposures"/> table.
	/// </summary>
	public class ExposuresRow : DBBaseRow, IComparable, IDose, IRate, INormalizedRate, INormalizedDose
	{
		/// <summary>
		/// Running dose per chamber, summed over all frames since construction or Clear. Index 7 is
		/// the middle point of every profile and the divisor of every normalization.
		/// </summary>
		internal double[] integratedDose;
		double[] CalA,CalB, CalC;
		/// <summary>
		/// Per-chamber corrections subtracted in AddFrame: offset in counts and leakage in counts
		/// per frame tick. The constructor does not allocate either array.
		/// </summary>
		double[] leakage, offset;
		bool m_CalFactorsRead;
        
		/// <summary>
		/// Scratch outputs of the flatness and symmetry helpers. GetAnalzResults copies them into
		/// the X and Y fields after each profile.
		/// </summary>
		private double flatness;
		private double symmetry;
		/// <summary>
		/// Length of the profile being analyzed, 3 or 5. GetAnalzResults sets it before each
		/// calcAnalzResults call.
		/// </summary>
		private int numCalcChambers;
		/// <summary>
		/// Most recent frame added. The rate indexers read it and return 0 while it is null.
		/// </summary>
		private FramesRow lastFrame;

		Guid m_ID = GuidGenerator.NewGuid();
		private Guid m_ExpDefID;
		private DateTime m_DateStamp;
		private double m_Temperature;
		private double m_Pressure;
		private double m_CaxHigh;
		private double m_CaxLow;
		private double m_SymmPct;
		private double m_FlatPct;
		private bool m_CaxPass;
		private bool m_SymmXPass;
		private bool m_SymmYPass;
		private bool m_FlatXPass;
		private bool m_FlatYPass;
		private double m_SymmetryX;
		private double m_SymmetryY;
		private double m_FlatnessX;
		private double m_FlatnessY;
		private Guid m_BaselineID;

		/// <summary>
		/// True when the stored results may no longer match the doses. It starts true, so the first
		/// read of a result property computes them.
		/// </summary>
		private bool m_NeedRecalc=true;
    
        /// <summary>
        /// Cached rows resolved lazily from m_ExpDefID and m_BaselineID by the matching properties.
        /// </summary>
        ExposureDefsRow m_ExposureDefRow;
		BaselinesRow m_BaselineRow;


    
            
		/// <summary>
		/// Initializes a new instance of the <see cref="ExposuresRow"/> class with default values.
		/// </summary>
		public ExposuresRow()
		{
            // All per-chamber arrays hold ten entries, and the loops across the class assume this
            // count.
            integratedDose = new double[10];
            CalA = new double[10];
            CalB = new double[10];
            CalC = new double[10];
            ReadCalFactors();
        }
        
        /// <summary>
        /// Starts a fresh accumulation under a new ID. Calibration, leakage, offset and the
        /// definition link are kept.
        /// </summary>
        public void Clear()
        {
            for(int i=0;i<10;i++)
            {
                integratedDose[i] = 0;
            }
            lastFrame = null;
            ID = GuidGenerator.NewGuid();
            m_NeedRecalc = true;
        }

        /// <summary>
        /// Adds one detector frame. Each chamber's counts, less its offset and the leakage over the
        /// frame, become a dose through the calibration curve, times the definition's calibration
        /// factor and chamber scale factor and, where the definition applies it, the air-density
        /// correction (273.15 + T) / 295.15 * 760 / P (reference 22 °C and 760 mmHg). The doses
        /// add to the integrated dose and stay as the last frame, which the rates read.
        /// </summary>
        public void AddFrame(int frameTicks, int accTicks, int c1, int c2, int c3, int c4, int c5, int c6, int c7, int c8, int c9, int c10)
        {
            int[] counts = { c1, c2, c3, c4, c5, c6, c7, c8, c9, c10 };
            ScaleFactorsRow factors = ExposureDefsRow.ScaleFactorsRow;
            // With T=30 and P=750 the factor is 303.15/295.15·760/750 ≈ 1.0408. When the
            // definition does not apply it, the factor is 1.
            double adcf = ExposureDefsRow.ApplyADCF ? (273.15 + m_Temperature) / 295.15 * 760.0 / m_Pressure : 1.0;
            float[] dose = new float[10];
            for (int i = 0; i < 10; i++)
            {
                double d = ToDose(counts[i] - offset[i] - leakage[i] * frameTicks, i) * factors.CalFactor * factors[i] * adcf;
                // The sum keeps double precision, while the frame stores each dose as float.
                integratedDose[i] += d;
                dose[i] = (float)d;
            }
            // Builds the frame under this row's ID with the float doses; the rate indexers read
            // FrameTicks and the doses from it.
            lastFrame = new FramesRow(m_ID, frameTicks, accTicks, dose[0], dose[1], dose[2], dose[3], dose[4],
                dose[5], dose[6], dose[7], dose[8], dose[9]);
            // Any new frame invalidates the flatness, symmetry and pass results.
            m_NeedRecalc = true;
        }

        /// <summary>
        /// Inverts the calibration curve. With A=0 it is linear, (counts − C)/B; otherwise it takes
        /// the root (−B + √(B² − 4A(C − counts)))/(2A). Example: A=1, B=2, C=0 and counts 8 give
        /// √36 = 6 and (6 − 2)/2 = 2, which checks as 1·4 + 2·2 = 8. A negative discriminant makes
        /// Math.Sqrt return NaN.
        /// </summary>
        private double ToDose(double counts, int chamberIndex)
		{
			double dose;
			if (CalA[chamberIndex] == 0)
				dose = (counts - CalC[chamberIndex]) / CalB[chamberIndex];
			else
				dose = -( CalB[chamberIndex] -
					Math.Sqrt( Math.Pow( CalB[chamberIndex],2 ) - 4 * CalA[chamberIndex] *
					(CalC[chamberIndex] - counts ) ) ) / (2*CalA[chamberIndex]);
			return dose;
		}

		/// <summary>
		/// Scales a frame dose by 60/(FrameTicks·0.0025). For example, 400 ticks gives a divisor of
		/// 1, so a dose of 0.5 becomes 30. lastFrame must be non-null, and a FrameTicks of 0 yields
		/// an infinite or NaN double.
		/// </summary>
		private double ToRate(double Dose)
		{
			int FrameTicks;
			double msTick = 0.0025;
			FrameTicks = lastFrame.FrameTicks;
			return Dose*60*1/(FrameTicks*msTick);

		}
		/// <summary>
		/// Gives the same result as the one-argument overload because chamberIndex is never read.
		/// Any call to it draws the Obsolete compiler warning.
		/// </summary>
		[Obsolete("To Rate function with 2 parameters (Dose, ChamberIndex)")]
		private double ToRate(double Dose, int chamberIndex)
		{
			int FrameTicks;
			double msTick = 0.0025;

			FrameTicks = lastFrame.FrameTicks;
			return Dose*60*1/(FrameTicks*msTick);

		}
        
		void ReadCalFactors()
		{
			RegistryKey RootKey;
			RootKey=Registry.LocalMachine.CreateSubKey( "ObteLix\\Calibration" );
			string s;
			RegistryKey CalibrationInfo;
			object nValue;

			for( int i=0;i<10;i++)
			{
				s="Chamber"+i.ToString();
				// CreateSubKey opens an existing subkey or creates it, so a missing chamber key
				// yields the default values rather than an error.
				CalibrationInfo = RootKey.CreateSubKey(s);

				nValue = CalibrationInfo.GetValue("A", 0);
				CalA[i] = Convert.ToDouble(nValue);

				nValue = CalibrationInfo.GetValue("B", 1);
				CalB[i]= Convert.ToDouble(nValue);

				nValue = CalibrationInfo.GetValue("C", 0); 
				CalC[i]= Convert.ToDouble(nValue);
            
				CalibrationInfo.Close();
			}

			RootKey.Close();
			m_CalFactorsRead = true;
		}

		/// <summary>
		/// Applies the curve of chamber index 7 forward and adds that chamber's offset. For
		/// example, A=0, B=1, C=0, offset 100 and 5 cGy give 105. The cast to ushort drops the
		/// fraction, and Offset must be set first.
		/// </summary>
		public ushort cGyToCounts(double cGy)
		{
			return (ushort)(cGy*cGy*CalA[7] + cGy*CalB[7]+CalC[7] + Offset[7]);
		}

		/// <summary>
		/// Finds max and min over the first numCalcChambers entries, then applies the method's
		/// formula. For [98, 100, 102], Varian gives (102−98)/100/2·100 = 2, IEC gives 102/98·100 ≈
		/// 104.08, and any other method gives (102−98)/(102+98)·100 = 2.
		/// </summary>
		private void getFlatness(double[] dArray)
		{
			double max = double.MinValue, min = double.MaxValue;

			for(int i=0;i<this.numCalcChambers;i++)
			{
				if(max < dArray[i])
					max = dArray[i];
				if(min > dArray[i])
					min = dArray[i];
			}

        
			// Varian divides by the middle entry, so a zero centre dose gives an infinite or NaN
			// result. IEC yields a ratio of at least 100 rather than a spread, which is why its
			// pass test measures distance from 100.
			if (this.FlatnessCalcMethod == CalculationMethods.Varian)
				this.flatness = (max - min) / dArray[this.numCalcChambers/2] / 2 * 100;
			else if (this.FlatnessCalcMethod == CalculationMethods.IEC)
				this.flatness = max/min*100.0;
			else
				this.flatness = (max - min) / (max + min) * 100.00;

			// The sign is dropped, so only the magnitude is stored.
			this.flatness = Math.Abs(this.flatness);
		}


		/// <summary>
		/// Compares mirrored pairs from the outside in and keeps the signed difference with the
		/// largest magnitude. That difference is halved and taken as a percentage of the middle
		/// entry. For [95, 98, 100, 99, 97] the pairs give 2 and 1, so the result is 2/2/100·100 =
		/// 1.
		/// </summary>
		private void getMirrorSymmetry(double[] dArray)
		{
			double temp, max;
			int index;

			index = this.numCalcChambers / 2;
			max = 0;
			for(int i=0;i<index ;i++)
			{
				temp = dArray[this.numCalcChambers-1-i] - dArray[i];
				// The strict comparison keeps the earlier, outer pair on a tie.
				if(Math.Abs(max) < Math.Abs(temp))
					max = temp;
			}

			this.symmetry = max / 2 / dArray[this.numCalcChambers/2] * 100;

			this.symmetry = Math.Abs(this.symmetry);
		}

		/// <summary>
		/// Reports the larger-over-smaller ratio of mirrored entries times 100, so a perfectly
		/// symmetric profile gives 100 rather than 0. It branches on the array length, 3 or 5, not
		/// on numCalcChambers.
		/// </summary>
		private void getIECSymmetry(double[] dArray)
		{
			double[] dosearray = new double[2];


			if (dArray.Length == 3)
			{
				// With three entries only the two ends are compared; for example, 95 and 97 give
				// 97/95·100 ≈ 102.1.
				this.symmetry = Math.Abs(Math.Max(dArray[0],dArray[2]) / Math.Min(dArray[0],dArray[2]));
				symmetry = symmetry * 100;
				return;
			}

			// With five entries, the outer pair and the inner pair are each reduced to a ratio of
			// at least 1, and the larger ratio wins. The middle entry is not used.
			dosearray[0] = Math.Abs(Math.Max(dArray[0],dArray[4]) / Math.Min(dArray[0],dArray[4]));
			dosearray[1] = Math.Abs(Math.Max(dArray[1],dArray[3]) / Math.Min(dArray[1],dArray[3]));

			symmetry = Math.Abs(Math.Max(dosearray[0],dosearray[1]));
			symmetry = symmetry*100;
		}


		/// <summary>
		/// Averages the entries left of the middle and those right of it, skipping the middle, and
		/// reports half their relative difference as a percentage. For [95, 98, 100, 99, 97], the
		/// means 96.5 and 98 give |−1.5/194.5/2·100| ≈ 0.39.
		/// </summary>
		private void getSiemensSymmetry(double[] dArray)
		{
			double sum1 = 0, sum2 = 0;
			int index;

			index = this.numCalcChambers / 2;

			for(int i=0;i<index ;i++)
				sum1 += dArray[i];


			sum1 /= index;

			// Starts past the middle index so the centre entry never counts. Both halves have
			// index entries, so one divisor serves both.
			for(int i=index+1;i<this.numCalcChambers;i++)
				sum2 += dArray[i];

			sum2 /= index;

			this.symmetry = Math.Abs((sum1 - sum2) / (sum1 + sum2) / 2 * 100);

		}

		/// <summary>
		/// Builds an X and a Y profile from integratedDose according to CalculationRegion, with
		/// index 7 always in the middle, and runs calcAnalzResults on each. It then sets the pass
		/// flags from the definition's criteria and the baseline. Going by the CSV header labels,
		/// the five-chamber X profile is −X2, −X1, Cax, X1, X2 and Y is −Y2, −Y1, Cax, Y1, Y2.
		/// Inner keeps the inner pair of each and Outer the outer pair.
		/// </summary>
		private void GetAnalzResults()
		{
			double[] dataArray;
			switch (this.CalculationRegion)
			{
				case ChamberCombinations.Inner:
					// In the three-chamber profiles, position 1 of each array holds the centre
					// chamber, index 7.
					this.numCalcChambers = 3;
					dataArray = new double[this.numCalcChambers];
					dataArray[0] = this.integratedDose[2];
					dataArray[1] = this.integratedDose[7];
					dataArray[2] = this.integratedDose[8];

					calcAnalzResults(dataArray);
					m_FlatnessX = flatness;
					m_SymmetryX = symmetry;

					// The same array is refilled for Y. The X results were copied out first,
					// because calcAnalzResults overwrites flatness and symmetry.
					dataArray[0] = this.integratedDose[6];
					dataArray[1] = this.integratedDose[7];
					dataArray[2] = this.integratedDose[4];
					calcAnalzResults(dataArray);
					m_FlatnessY = flatness;
					m_SymmetryY = symmetry;
					break;


				case ChamberCombinations.Outer:
					this.numCalcChambers = 3;
					dataArray = new double[this.numCalcChambers];
					dataArray[0] = this.integratedDose[1];
					dataArray[1] = this.integratedDose[7];
					dataArray[2] = this.integratedDose[9];

					calcAnalzResults(dataArray);
					m_FlatnessX = flatness;
					m_SymmetryX = symmetry;

					dataArray[0] = this.integratedDose[5];
					dataArray[1] = this.integratedDose[7];
					dataArray[2] = this.integratedDose[3];
					calcAnalzResults(dataArray);
					m_FlatnessY = flatness;
					m_SymmetryY = symmetry;
					break;

				default:
					this.numCalcChambers = 5;
					dataArray = new double[this.numCalcChambers];
					dataArray[0] = integratedDose[1];
					dataArray[1] = integratedDose[2];
					dataArray[2] = integratedDose[7];
					dataArray[3] = integratedDose[8];
					dataArray[4] = integratedDose[9];

					calcAnalzResults(dataArray);
					// This branch stores non-finite results, such as those from a zero centre
					// dose, as 0.
					if ( Double.IsNaN(flatness) || Double.IsNegativeInfinity(flatness) ||
						Double.IsPositiveInfinity(flatness) )
						flatness = 0;
					if ( Double.IsNaN(symmetry) || Double.IsNegativeInfinity(symmetry) ||
						Double.IsPositiveInfinity(symmetry) )
						symmetry = 0;
				
					m_FlatnessX = flatness;
					m_SymmetryX = symmetry;

					dataArray[0] = integratedDose[5];
					dataArray[1] = integratedDose[6];
					dataArray[2] = integratedDose[7];
					dataArray[3] = integratedDose[4];
					dataArray[4] = integratedDose[3];
					calcAnalzResults(dataArray);
					if (Double.IsNaN(flatness) || Double.IsNegativeInfinity(flatness) ||
						Double.IsPositiveInfinity(flatness))
						flatness = 0;
					if (Double.IsNaN(symmetry) || Double.IsNegativeInfinity(symmetry) ||
						Double.IsPositiveInfinity(symmetry))
						symmetry = 0;
					m_FlatnessY = flatness;
					m_SymmetryY = symmetry;
					break;
			}

			// Every flag starts as pass. A check whose limit is 0 is skipped and so leaves its
			// flag true.
			this.m_CaxPass = m_FlatXPass = m_FlatYPass = m_SymmXPass = m_SymmYPass = true;

			// The limits are copied into this row's own fields, which the insert and update
			// commands write out with the results.
			this.m_CaxHigh = this.ExposureDefsRow.PassFailCriteriaRow.CaxHigh;
			this.m_CaxLow = this.ExposureDefsRow.PassFailCriteriaRow.CaxLow;
			this.m_SymmPct = this.ExposureDefsRow.PassFailCriteriaRow.SymmPct;
			this.m_FlatPct = this.ExposureDefsRow.PassFailCriteriaRow.FlatPct;

			if (FlatPct != 0)
			{
				// IEC values are ratios centred on 100, so their distance from 100 is tested; for
				// example, flatness 104.08 with FlatPct 3 fails because 4.08 is not below 3.
				// Values from the other methods are tested directly, strictly below the limit.
				if (this.CalculationMethod == CalculationMethods.IEC)
				{
					this.m_FlatXPass = Math.Abs(this.m_FlatnessX - 100) < FlatPct;
					this.m_FlatYPass = Math.Abs(this.m_FlatnessY - 100) < FlatPct;
				}
				else
				{
					this.m_FlatXPass = Math.Abs(this.m_FlatnessX) < FlatPct;
					this.m_FlatYPass = Math.Abs(this.m_FlatnessY) < FlatPct;
				}
			}
			
			if (SymmPct != 0)
			{
				if (this.CalculationMethod == CalculationMethods.IEC)
				{
					this.m_SymmXPass = Math.Abs(this.m_SymmetryX-100) < m_SymmPct;
					this.m_SymmYPass = Math.Abs(this.m_SymmetryY-100) < m_SymmPct;
				}
				else
				{
					this.m_SymmXPass = Math.Abs(this.m_SymmetryX) < SymmPct;
					this.m_SymmYPass = Math.Abs(this.m_SymmetryY) < SymmPct;
				}
			}


			m_CaxPass = true;
			// The CAX check needs a baseline ID that resolves to a row and both limits non-zero;
			// otherwise CaxPass stays true.
			if (BaselineID != Guid.Empty)
			{
				IDose thisRow = this;
				BaselinesRow baseRow = BaselinesRow;
				if (baseRow != null)
				{
					double baseVal = baseRow.Chamber8;
					double reading = thisRow[7];
					// Percent change of the central chamber against the baseline's Chamber8. For
					// example, baseline 100 and reading 102 give 2, which passes for limits −3 and
					// 3; both bounds are exclusive.
					double percentChange = (reading - baseVal) / baseVal * 100;
					if ((m_CaxHigh != 0) && (m_CaxLow != 0))
						m_CaxPass = (m_CaxLow < percentChange) && (percentChange < m_CaxHigh);
				}
			}

			// From here the result getters return cached values until AddFrame or Clear sets the
			// flag again.
			m_NeedRecalc = false;
		}

		/// <summary>
		/// Forces a full recomputation whether or not the flag is set. The result getters call it
		/// on demand.
		/// </summary>
		public void ReCalc()
		{
			GetAnalzResults();
		}

		/// <summary>
		/// Computes flatness first, then one symmetry formula chosen by the machine's method; an
		/// unlisted method falls back to mirror symmetry, the same as Varian. Both helpers write
		/// the shared flatness and symmetry fields, which the caller reads right after the call.
		/// </summary>
		private void calcAnalzResults(double[] dataArray)
		{
			getFlatness( dataArray );
            
			switch ( this.SymmetryCalcMethod )
			{
				case CalculationMethods.Siemens:
					this.getSiemensSymmetry(dataArray);
					break;

				case CalculationMethods.Varian:
					this.getMirrorSymmetry(dataArray);
					break;

				case CalculationMethods.IEC:
					this.getIECSymmetry(dataArray);
					break;

				default:
					this.getMirrorSymmetry(dataArray);
					break;
			}
		}


    
        
		/// <summary>
		/// Persists changes to this instance.
		/// </summary>
		public new void Save()
		{
			// Save is declared with new, so a call through a DBBaseRow reference runs the base
			// Save and skips this time stamp and the ID check.
			DateStamp = DateTime.Now;
			m_bChanged = true;
			// An empty ID is replaced before the base class saves, so the save commands see a
			// non-empty ID.
			if (ID == Guid.Empty)
				ID = GuidGenerator.NewGuid();
			base.Save();
		}

        /// <summary>
        /// Appends one comma-separated line in the column order SaveHeaderToFile writes: date,
        /// temperature, pressure, the ten chamber doses, Y then X flatness and symmetry, region and
        /// method, with a comma before CR LF. Reading the flatness and symmetry properties may
        /// trigger ReCalc. Returns an empty string on success or the message of an IOException;
        /// other exceptions propagate.
        /// </summary>
        public string SaveToFile(string FileName)
        {
            string str = string.Empty;
            string comma = ",";
            str = str + this.DateStamp.ToShortDateString() + comma;
            str = str + this.Temperature.ToString() + comma;
            str = str + this.Pressure.ToString() + comma;
            for (int i = 0; i < 10; i++)
            {
                str = str + this.integratedDose[i].ToString() + ",";
            }
            str = str + this.FlatnessY.ToString() + comma;
            str = str + this.SymmetryY.ToString() + comma;
            str = str + this.FlatnessX.ToString() + comma;
            str = str + this.SymmetryX.ToString() + comma;
            str = str + this.CalculationRegion.ToString();
            str = str + comma;
            str = str + this.CalculationMethod.ToString();
            str = str + comma;
            str = str + "\r\n";
            try
            {
                // FileMode.Append creates the file if it is absent and writes at its end, so
                // repeated calls add rows.
                StreamWriter sw = new StreamWriter(new FileStream(FileName, FileMode.Append));

                sw.Write(str);
                sw.Close();
            }
            catch (IOException e)
            {
                return e.Message;
            }
            return string.Empty;
        }


        /// <summary>
        /// Appends the header line naming SaveToFile's columns. The ten chamber labels, from
        /// Constancy to X2, follow integratedDose indices 0 to 9, with Cax at index 7. It appends
        /// and reports errors the same way SaveToFile does, so a header written once before the
        /// data lines heads the file.
        /// </summary>
        public string SaveHeaderToFile(string FileName)
        {
            string str = string.Empty;
            string Date = "Date,";
            string Temperature = "Temperature,";
            string Pressure = "Pressure,";
            string FlatnessY = "Flatness Y(%),";
            string SymmetryY = "Symmetry Y(%),";
            string FlatnessX = "Flatness X(%),";
            string SymmetryX = "Symmetry X(%),";
            string CalculationRegion = "Calculation Region,";
            string CalculationMethod = "Calculation Method,";
            str = str + Date;
            str = str + Temperature;
            str = str + Pressure;
            str = str + "Constancy,";
            str = str + " -X2,";
            str = str + " -X1,";
            str = str + " Y2,";
            str = str + " Y1,";
            str = str + " -Y2,";
            str = str + " -Y1,";
            str = str + " Cax,";
            str = str + " X1,";
            str = str + " X2,";
            str = str + FlatnessY;
            str = str + SymmetryY;
            str = str + FlatnessX;
            str = str + SymmetryX;
            str = str + CalculationRegion;
            str = str + CalculationMethod;
           
            str = str + "\r\n";
            try
            {
                StreamWriter sw = new StreamWriter(new FileStream(FileName, FileMode.Append));
                sw.Write(str);
                sw.Close();
            }
            catch (IOException e)
            {
                return e.Message;
            }
            return string.Empty;
        }
        
        #region Public Properties

        /// <summary>
        /// Returns the stored array itself, not a copy. It needs at least ten entries before
        /// AddFrame runs.
        /// </summary>
        public double[] Leakage
        {
            get { return leakage; }
            set { leakage = value; }
        }

        /// <summary>
        /// Shares its array the same way; AddFrame and cGyToCounts both read it.
        /// </summary>
        public double[] Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>
        /// Stored on the linked definition row, not on this row. GetAnalzResults reads it to pick
        /// chambers.
        /// </summary>
        public ChamberCombinations CalculationRegion
        {
            get { return this.ExposureDefsRow.ChambersUsed; }
            set { ExposureDefsRow.ChambersUsed = value; }
        }

        /// <summary>
        /// Stored on the definition's machine row. It selects the flatness and symmetry formulas
        /// and the IEC-style pass test.
        /// </summary>
        public CalculationMethods CalculationMethod
        {
            get { return this.ExposureDefsRow.MachinesRow.CalculationMethod; }
            set { this.ExposureDefsRow.MachinesRow.CalculationMethod = value; }
        }

        /// <summary>
        /// Both formula selectors return the same machine setting, so flatness and symmetry always
        /// use one method.
        /// </summary>
        private CalculationMethods FlatnessCalcMethod
        {
            get { return this.CalculationMethod; }
        }

        private CalculationMethods SymmetryCalcMethod
        {
            get { return this.CalculationMethod; }
        }
        /// <summary>
        /// True only when all five checks pass. The first getter read recalculates if needed.
        /// </summary>
        public bool Passed
        {
            get { return this.SymmXPass && this.SymmYPass && this.FlatXPass &&this.FlatYPass &&this.CaxPass; }
        }
        
        #endregion

		#region IDose Members

		/// <summary>
		/// IDose view: the accumulated dose of chamber i, 0 to 9; any other index throws
		/// IndexOutOfRangeException.
		/// </summary>
		public double this[int i]
		{
			get { return integratedDose[i]; }
		}
		#endregion


		#region IRate Members

		/// <summary>
		/// Rate of chamber i from the last frame only, not from the accumulated dose; 0 before any
		/// frame.
		/// </summary>
		double IRate.this[int i]
		{
			get 
			{ 
				if (lastFrame == null)
					return 0;

				return ToRate(Convert.ToDouble(lastFrame[i]));
			}
		}

		#endregion

		#region INormalizedRate Members

		/// <summary>
		/// Frame ticks cancel in the ratio, so this equals lastFrame[i]/lastFrame[7]. A zero
		/// central reading gives an infinite or NaN value.
		/// </summary>
		double INormalizedRate.this[int i]
		{

			get 
			{
				if (lastFrame == null)
					return 0;
				double rate = ToRate(Convert.ToDouble(lastFrame[i])); 
				double referenceRate = ToRate(lastFrame[7]);
				return (rate/referenceRate); 
			}
		}

		#endregion

		#region INormalizedDose Members

		/// <summary>
		/// Accumulated dose relative to the central chamber, with no frame check. A zero central
		/// dose gives infinity or NaN.
		/// </summary>
		double INormalizedDose.this[int i]
		{
			get { return integratedDose[i]/integratedDose[7]; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Shows only the time stamp, in the current culture's default format.
		/// </summary>
		public override string ToString()
		{
			// Default string
			return m_DateStamp.ToString();
		}
		#endregion

		#region Property Wrappers
        /// <exclude/>
        public Guid ID
        {
            // Lazily replaces an empty ID with a new one, so reading ID never returns Guid.Empty.
            get
            {
                if (m_ID == Guid.Empty)
                    m_ID = GuidGenerator.NewGuid();
                return m_ID;
            }
            set { m_ID = value; }
        }
        
        /// <exclude/>
		public Guid ExpDefID
		{
			get { return this.m_ExpDefID; }
			set 
			{ 
				// Changing the ID drops the cached definition so ExposureDefsRow looks up the new
				// one. Setting the same ID keeps the cache.
				if (this.m_ExpDefID != value)
				{ 
					this.m_ExposureDefRow = null;
				}
				this.m_ExpDefID = value; 
			}
		}
		
		/// <exclude/>
		public DateTime DateStamp
		{
			get { return this.m_DateStamp; }
			set { this.m_DateStamp = value; }
		}
		
		/// <exclude/>
		public double Temperature
		{
			get { return this.m_Temperature; }
			set { this.m_Temperature = value; }
		}
		
		/// <exclude/>
		public double Pressure
		{
			get { return this.m_Pressure; }
			set { this.m_Pressure = value; }
		}
		
		/// <exclude/>
		public double Chamber1
		{
			// Chamber1 to Chamber10 map to integratedDose indices 0 to 9 and bypass AddFrame. The
			// insert and update commands bind through them.
			get { return this.integratedDose[0]; }
			set { this.integratedDose[0] = value; }
		}
		
		/// <exclude/>
		public double Chamber2
		{
			get { return this.integratedDose[1]; }
			set { this.integratedDose[1] = value; }
		}
		
		/// <exclude/>
		public double Chamber3
		{
			get { return this.integratedDose[2]; }
			set { this.integratedDose[2] = value; }
		}
		
		/// <exclude/>
		public double Chamber4
		{
			get { return this.integratedDose[3]; }
			set { this.integratedDose[3] = value; }
		}
		
		/// <exclude/>
		public double Chamber5
		{
			get { return this.integratedDose[4]; }
			set { this.integratedDose[4] = value; }
		}
		
		/// <exclude/>
		public double Chamber6
		{
			get { return this.integratedDose[5]; }
			set { this.integratedDose[5] = value; }
		}
		
		/// <exclude/>
		public double Chamber7
		{
			get { return this.integratedDose[6]; }
			set { this.integratedDose[6] = value; }
		}
		/// <exclude/>
		public double Chamber8
		{
			get { return this.integratedDose[7]; }
			set { this.integratedDose[7] = value; }
		}
        
		/// <exclude/>
		public double Chamber9
		{
			get { return this.integratedDose[8]; }
			set { this.integratedDose[8] = value; }
		}
        
		/// <exclude/>
		public double Chamber10
		{
			get { return this.integratedDose[9]; }
			set { this.integratedDose[9] = value; }
		}
        
		/// <exclude/>
		public double CaxHigh
		{
			get { return this.m_CaxHigh; }
			set { this.m_CaxHigh = value; }
		}
		
		/// <exclude/>
		public double CaxLow
		{
			get { return this.m_CaxLow; }
			set { this.m_CaxLow = value; }
		}
		
		/// <exclude/>
		public double SymmPct
		{
			get { return this.m_SymmPct; }
			set { this.m_SymmPct = value; }
		}
		
		/// <exclude/>
		public double FlatPct
		{
			get { return this.m_FlatPct; }
			set { this.m_FlatPct = value; }
		}
		
		/// <exclude/>
		public bool CaxPass
		{
			get 
			{ 
				// Each result getter recalculates first when m_NeedRecalc is set. The setters
				// write only the field, so a value set while the flag is true is overwritten on
				// the next read.
				if (this.m_NeedRecalc) 
					this.ReCalc();
				return this.m_CaxPass; 
			}
			set { this.m_CaxPass = value; }
		}
		
		/// <exclude/>
		public bool SymmXPass
		{
			get 
			{ 
				if (this.m_NeedRecalc)
					this.ReCalc();
				return this.m_SymmXPass; 
			}
			set { this.m_SymmXPass = value; }
		}
		
		/// <exclude/>
		public bool SymmYPass
		{
			get 
			{ 
				if (this.m_NeedRecalc)
					this.ReCalc();
				return this.m_SymmYPass; 
			}
			set { this.m_SymmYPass = value; }
		}
		
		/// <exclude/>
		public bool FlatXPass
		{
			get 
			{ 
				if (this.m_NeedRecalc)
					this.ReCalc();
				return this.m_FlatXPass; 
			}
			set { this.m_FlatXPass = value; }
		}
		
		/// <exclude/>
		public bool FlatYPass
		{
			get 
			{ 
				if (this.m_NeedRecalc)
					this.ReCalc();
				return this.m_FlatYPass; 
			}
			set { this.m_FlatYPass = value; }
		}
		
		/// <exclude/>
		public double SymmetryX
		{
			get 
			{
				if (this.m_NeedRecalc)
					this.ReCalc();
				return this.m_SymmetryX; }
			set { this.m_SymmetryX = value; }
		}
		
		/// <exclude/>
		public double SymmetryY
		{
			get 
			{
				if (this.m_NeedRecalc)
					this.ReCalc();
				return this.m_SymmetryY; }
			set { this.m_SymmetryY = value; }
		}
		
		/// <exclude/>
		public double FlatnessX
		{
			get 
			{ 
				if (this.m_NeedRecalc)
					this.ReCalc();
				return this.m_FlatnessX; 
			}
			set { this.m_FlatnessX = value; }
		}
		
		/// <exclude/>
		public double FlatnessY
		{
			get 
			{ 
				if (this.m_NeedRecalc)
					this.ReCalc();
				return this.m_FlatnessY; 
			}
			set { this.m_FlatnessY = value; }
		}
		
		/// <exclude/>
		public Guid BaselineID
		{
			get { return this.m_BaselineID; }
			set { this.m_BaselineID = value; }
		}
        
		/// <exclude/>
		public ExposureDefsRow ExposureDefsRow
		{
			get 
			{
                // Looks the definition up by m_ExpDefID on first use and caches it. The setter
                // keeps m_ExpDefID in step when given a non-null row.
                if (m_ExposureDefRow == null)
                    m_ExposureDefRow = ExposureDefs.FindByID(m_ExpDefID);
                return m_ExposureDefRow;
			}
			set 
			{
				m_ExposureDefRow = value;
				if (null != m_ExposureDefRow)
					m_ExpDefID = m_ExposureDefRow.ID;
			}
		}
		
		/// <exclude/>
		public BaselinesRow BaselinesRow
		{
			get 
			{
				// Looks up the baseline only when an ID is set. Assigning null clears the ID, and
				// assigning a row copies its ID.
				if (m_BaselineID != Guid.Empty && m_BaselineRow == null)
					m_BaselineRow = Baselines.FindByID(m_BaselineID);
				return m_BaselineRow;
			}
			set 
			{
				m_BaselineRow = value;
				if (null == value)
					m_BaselineID = Guid.Empty;
				else
					m_BaselineID = m_BaselineRow.ID;
			}
		}


		#endregion

		#region Update Commands

		public override SqlCeCommand GetInsertCommand()
		{
          // Uses the shared command on AdminManager.Instance when present; otherwise builds and
          // prepares one with 29 parameters. Only the Values are set per call, by index, so the
          // Add order, the column list and the index assignments must stay in step.
          SqlCeCommand c = AdminManager.Instance.sqlInsertExposures;
          if (c == null)
          {
              c = new SqlCeCommand();
              // Placeholders are positional question marks, so names like @ID only label the
              // parameters; binding follows the Add order.
              c.CommandText = "INSERT INTO Exposures (ID, ExpDefID, DateStamp, Temperature, " +
                "Pressure, Chamber1, Chamber2, Chamber3, Chamber4, Chamber5, Chamber6, Chamber7, " +
              "Chamber8, Chamber9, Chamber10, CaxHigh, CaxLow, SymmPct, FlatPct, CaxPass, " +
              "SymmXPass, SymmYPass, FlatXPass, FlatYPass, SymmetryX, SymmetryY, FlatnessX, FlatnessY, " +
              "BaselineID) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
              c.Connection = AdminManager.Instance.sqlConnection1;
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@ID", System.Data.SqlDbType.UniqueIdentifier, 16, "ID"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@ExpDefID", System.Data.SqlDbType.UniqueIdentifier, 16, "ExpDefID"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@DateStamp", System.Data.SqlDbType.DateTime, 8, "DateStamp"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Temperature", System.Data.SqlDbType.Float, 8, "Temperature"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Pressure", System.Data.SqlDbType.Float, 8, "Pressure"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber1", System.Data.SqlDbType.Float, 8, "Chamber1"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber2", System.Data.SqlDbType.Float, 8, "Chamber2"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber3", System.Data.SqlDbType.Float, 8, "Chamber3"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber4", System.Data.SqlDbType.Float, 8, "Chamber4"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber5", System.Data.SqlDbType.Float, 8, "Chamber5"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber6", System.Data.SqlDbType.Float, 8, "Chamber6"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber7", System.Data.SqlDbType.Float, 8, "Chamber7"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber8", System.Data.SqlDbType.Float, 8, "Chamber8"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber9", System.Data.SqlDbType.Float, 8, "Chamber9"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@Chamber10", System.Data.SqlDbType.Float, 8, "Chamber10"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@CaxHigh", System.Data.SqlDbType.Float, 8, "CaxHigh"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@CaxLow", System.Data.SqlDbType.Float, 8, "CaxLow"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@SymmPct", System.Data.SqlDbType.Float, 8, "SymmPct"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@FlatPct", System.Data.SqlDbType.Float, 8, "FlatPct"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@CaxPass", System.Data.SqlDbType.Bit, 1, "CaxPass"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@SymmXPass", System.Data.SqlDbType.Bit, 1, "SymmXPass"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@SymmYPass", System.Data.SqlDbType.Bit, 1, "SymmYPass"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@FlatXPass", System.Data.SqlDbType.Bit, 1, "FlatXPass"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@FlatYPass", System.Data.SqlDbType.Bit, 1, "FlatYPass"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@SymmetryX", System.Data.SqlDbType.Float, 8, "SymmetryX"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@SymmetryY", System.Data.SqlDbType.Float, 8, "SymmetryY"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@FlatnessX", System.Data.SqlDbType.Float, 8, "FlatnessX"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@FlatnessY", System.Data.SqlDbType.Float, 8, "FlatnessY"));
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@BaselineID", System.Data.SqlDbType.UniqueIdentifier, 16, "BaselineID"));

              c.Prepare();
          }
          // The results come from the backing fields, which do not trigger ReCalc, so they hold
          // whatever was last computed or set.
          c.Parameters[0].Value = m_ID;
          c.Parameters[1].Value = m_ExpDefID;
          c.Parameters[2].Value = m_DateStamp;
          c.Parameters[3].Value = m_Temperature;
          c.Parameters[4].Value = m_Pressure;
          c.Parameters[5].Value = this.Chamber1;
          c.Parameters[6].Value = this.Chamber2;
          c.Parameters[7].Value = this.Chamber3;
          c.Parameters[8].Value = this.Chamber4;
          c.Parameters[9].Value = this.Chamber5;
          c.Parameters[10].Value = this.Chamber6;
          c.Parameters[11].Value = this.Chamber7;
          c.Parameters[12].Value = this.Chamber8;
          c.Parameters[13].Value = this.Chamber9;
          c.Parameters[14].Value = this.Chamber10;
          c.Parameters[15].Value = m_CaxHigh;
          c.Parameters[16].Value = m_CaxLow;
          c.Parameters[17].Value = m_SymmPct;
          c.Parameters[18].Value = m_FlatPct;
          c.Parameters[19].Value = m_CaxPass;
          c.Parameters[20].Value = m_SymmXPass;
          c.Parameters[21].Value = m_SymmYPass;
          c.Parameters[22].Value = m_FlatXPass;
          c.Parameters[23].Value = m_FlatYPass;
          c.Parameters[24].Value = m_SymmetryX;
          c.Parameters[25].Value = m_SymmetryY;
          c.Parameters[26].Value = m_FlatnessX;
          c.Parameters[27].Value = m_FlatnessY;
          c.Parameters[28].Value = m_BaselineID;
          return c;
		}

    public override SqlCeCommand GetUpdateCommand()
		{
        // Same binding as the insert, but ID moves to the last parameter to match the WHERE
        // clause. The statement also sets the Dirty column to 255 on every update.
        SqlCeCommand c = AdminManager.Instance.sqlUpdateExposures;
        if (c == null)
        {
            c = new SqlCeCommand();
            c.CommandText = "UPDATE Exposures SET ExpDefID = ?, DateStamp = ?, Temperature = ?, " +
              "Pressure = ?, Chamber1 = ?, Chamber2 = ?, Chamber3 = ?, Chamber4 = ?, Chamber5 = ?, " +
              "Chamber6 = ?, Chamber7 = ?, Chamber8 = ?, Chamber9 = ?, Chamber10 = ?, CaxHigh = ?, " +
              "CaxLow = ?, SymmPct = ?, FlatPct=?, CaxPass=?, SymmXPass=?, SymmYPass=?, FlatXPass=?, " +
              "FlatYPass=?, SymmetryX=?, SymmetryY=?, FlatnessX=?, FlatnessY=?, BaselineID=?, Dirty=255" +
              " WHERE (ID = ?)";
            c.Connection = AdminManager.Instance.sqlConnection1;
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@ExpDefID", System.Data.SqlDbType.UniqueIdentifier, 16, "ExpDefID"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@DateStamp", System.Data.SqlDbType.DateTime, 8, "DateStamp"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Temperature", System.Data.SqlDbType.Float, 8, "Temperature"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Pressure", System.Data.SqlDbType.Float, 8, "Pressure"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber1", System.Data.SqlDbType.Float, 8, "Chamber1"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber2", System.Data.SqlDbType.Float, 8, "Chamber2"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber3", System.Data.SqlDbType.Float, 8, "Chamber3"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber4", System.Data.SqlDbType.Float, 8, "Chamber4"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber5", System.Data.SqlDbType.Float, 8, "Chamber5"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber6", System.Data.SqlDbType.Float, 8, "Chamber6"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber7", System.Data.SqlDbType.Float, 8, "Chamber7"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber8", System.Data.SqlDbType.Float, 8, "Chamber8"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber9", System.Data.SqlDbType.Float, 8, "Chamber9"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@Chamber10", System.Data.SqlDbType.Float, 8, "Chamber10"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@CaxHigh", System.Data.SqlDbType.Float, 8, "CaxHigh"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@CaxLow", System.Data.SqlDbType.Float, 8, "CaxLow"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@SymmPct", System.Data.SqlDbType.Float, 8, "SymmPct"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@FlatPct", System.Data.SqlDbType.Float, 8, "FlatPct"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@CaxPass", System.Data.SqlDbType.Bit, 1, "CaxPass"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@SymmXPass", System.Data.SqlDbType.Bit, 1, "SymmXPass"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@SymmYPass", System.Data.SqlDbType.Bit, 1, "SymmYPass"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@FlatXPass", System.Data.SqlDbType.Bit, 1, "FlatXPass"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@FlatYPass", System.Data.SqlDbType.Bit, 1, "FlatYPass"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@SymmetryX", System.Data.SqlDbType.Float, 8, "SymmetryX"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@SymmetryY", System.Data.SqlDbType.Float, 8, "SymmetryY"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@FlatnessX", System.Data.SqlDbType.Float, 8, "FlatnessX"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@FlatnessY", System.Data.SqlDbType.Float, 8, "FlatnessY"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                "@BaselineID", System.Data.SqlDbType.UniqueIdentifier, 16, "BaselineID"));
            c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter(
                  "@ID", System.Data.SqlDbType.UniqueIdentifier, 16, "ID"));
            c.Prepare();
        }
        c.Parameters[0].Value = m_ExpDefID;
        c.Parameters[1].Value = m_DateStamp;
        c.Parameters[2].Value = m_Temperature;
        c.Parameters[3].Value = m_Pressure;
        c.Parameters[4].Value = this.Chamber1;
        c.Parameters[5].Value = this.Chamber2;
        c.Parameters[6].Value = this.Chamber3;
        c.Parameters[7].Value = this.Chamber4;
        c.Parameters[8].Value = this.Chamber5;
        c.Parameters[9].Value = this.Chamber6;
        c.Parameters[10].Value = this.Chamber7;
        c.Parameters[11].Value = this.Chamber8;
        c.Parameters[12].Value = this.Chamber9;
        c.Parameters[13].Value = this.Chamber10;
        c.Parameters[14].Value = m_CaxHigh;
        c.Parameters[15].Value = m_CaxLow;
        c.Parameters[16].Value = m_SymmPct;
        c.Parameters[17].Value = m_FlatPct;
        c.Parameters[18].Value = m_CaxPass;
        c.Parameters[19].Value = m_SymmXPass;
        c.Parameters[20].Value = m_SymmYPass;
        c.Parameters[21].Value = m_FlatXPass;
        c.Parameters[22].Value = m_FlatYPass;
        c.Parameters[23].Value = m_SymmetryX;
        c.Parameters[24].Value = m_SymmetryY;
        c.Parameters[25].Value = m_FlatnessX;
        c.Parameters[26].Value = m_FlatnessY;
        c.Parameters[27].Value = m_BaselineID;
        c.Parameters[28].Value = m_ID;
        return c;
		}

    public override SqlCeCommand GetDeleteCommand()
		{
          // Deletes by ID. The parameter is declared against the original row version, but its
          // value is set explicitly from m_ID on each call.
          SqlCeCommand c = AdminManager.Instance.sqlDeleteExposures;
          if (c == null)
          {
              c = new SqlCeCommand();
              c.CommandText = "DELETE Exposures WHERE (ID = ?)";
              c.Connection = AdminManager.Instance.sqlConnection1;
              c.Parameters.Add (new System.Data.SqlServerCe.SqlCeParameter("@Original_ID", System.Data.SqlDbType.UniqueIdentifier, 16, false, 0, 0, "ID", System.Data.DataRowVersion.Original, null));
              c.Prepare();
          }
          c.Parameters[0].Value = m_ID;
          return c;
		}
        #endregion

        /// <summary>
        /// Orders rows by DateStamp, oldest first. A non-ExposuresRow argument throws
        /// InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return m_DateStamp.CompareTo(((ExposuresRow)obj).DateStamp);
        }
    }

}
