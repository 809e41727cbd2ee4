/*
 * Holds the result of one multi-chamber dose exposure: per-chamber integrated doses, temperature,
 * pressure, frame rows, and beam flatness and symmetry in X and Y. The constructor reads
 * per-chamber quadratic calibration coefficients from the registry; those coefficients convert
 * between counts and dose. The private analysis path sets the chamber count, picks fixed chambers
 * for each axis, and runs flatness and one of three symmetry formulas. Results are stored through
 * AdminManager as an exposure row whose ID is stamped onto every frame. They can also be appended
 * as comma-separated lines after a matching header line. A small EventArgs class pairs an exposure
 * row with its DataRowAction.
 */
using System;

using System.IO;
using System.Data;
using System.Runtime.InteropServices;
using OpenNETCF.Win32;
using OpenNETCF.Net;
using OpenNETCF.IO;
namespace ObteLix.ServiceLayer
{
	/// <summary>
	/// For events.
	/// </summary>
	internal class ExposuresRowChangeEvent : EventArgs
	{
		// class vars
		private ExposuresRow	eventRow;
		private DataRowAction	eventAction;

		/// <summary>
		/// Keeps the row and action exactly as given; neither is checked for null.
		/// </summary>
		public ExposuresRowChangeEvent(ExposuresRow row, DataRowAction action) 
		{
			eventRow		= row;
			eventAction		= action;
		}

		public ExposuresRow Row 
		{
			get {return eventRow;}
		}

		public DataRowAction Action 
		{
			get {return eventAction;}
		}
	}

	/// <summary>
	/// This is the Exposure class. This class and most importantly the 
	/// Save method is used to save the results of an exposure to a device.
	/// The only method that one can use without modifying an existing
	/// database is the ExposureDefRow property, so one must inherit or use
	/// a defined constructor. From an ExposureDefRow one can create a new
	/// exposure and save it to the device. The linked ExposureDef MUST have
	/// a number of frames assigned to it before the exposure is saved.
	/// <br>Use:</br>
	/// <br>
	/// <br>Exposure exp = new Exposure();</br>
	/// <br>exp.ExposureDefRow = expDefRow;</br>
	/// <br>...[set, get things here]...;</br>
	/// <br>[Monitor the TriggerIn property of the Peripheral class.]</br>
	/// <br>exp.Save();</br>
	/// </br>
	/// </summary>
	public class Exposure : IRaw, IRate, INormalizedRate, IDose, INormalizedDose
	{
		AdminManager adminMan;
		int numChambers;
		ExposureDefsRow exposureDefRow;
		FramesDataTable frames;
		FramesRow lastFrame;
		/// <summary>
		/// One accumulated value per chamber, indexed by chamber number minus one (index 7 is
		/// chamber 8), as the analysis code's chamber comments show.
		/// </summary>
		internal double[] integratedDose;
		/// <summary>
		/// Coefficients of counts = A*dose^2 + B*dose + C, one entry per chamber.
		/// </summary>
		private double[] CalA;
		double[] CalB;
		double[] CalC;
		private double[] leakage;
		private double[] offset;
		private double temperature;
		private double pressure;
		
		public double[] ScaleFactor;
		public double CalFactor;
		private double HFlatness;
		private double VFlatness;
		private double HSymmetry;
		private double VSymmetry;

		private double flatness;
		private double symmetry;
		int numCalcChambers;
		/// <summary>
		/// One integer is cast to both FltCalcMethod and SymmCalcMethod, so a single setting
		/// chooses both formulas; the two enums share values 0, 1 and 2.
		/// </summary>
		private int _CalculationMethod = (int)FltCalcMethod.FLATNESS_METHOD_IEC;
		
		

		public Guid ExposureID = Guid.Empty;
		public DateTime DateStamp;
		public enum CalcRegion{CALC_REGION_ALL,CALC_REGION_INNER,CALC_REGION_OUTER};
		private Exposure.CalcRegion cRegion;

		public Guid BaselineID = Guid.Empty;
		public double CaxHigh = 0.0;
		public double CaxLow = 0.0;
		public double SymmPct = 0.0;
		public double FlatPct = 0.0;
		public bool CaxPass = true;
		public bool FlatXPass = true;
		public bool FlatYPass = true;
		public bool SymmXPass = true;
		public bool SymmYPass = true;


		public enum FltCalcMethod {FLATNESS_METHOD_IEC = 0, FLATNESS_METHOD_VARIAN, FLATNESS_METHOD_SIEMENS};
		public enum SymmCalcMethod { SYMMETRY_METHOD_IEC = 0, SYMMETRY_METHOD_VARIAN, SYMMETRY_METHOD_SIEMENS};

		/// <summary>
		/// CalA, CalB and CalC must be allocated before ReadCalFactors fills them. Offset and
		/// Leakage are not allocated here and must be assigned before cGyToCounts reads Offset[7].
		/// </summary>
		public Exposure(int numChambers)
		{
			exposureDefRow =null;
			adminMan = AdminManager.Instance;

			this.numChambers = numChambers;
			integratedDose = new double[numChambers];
			frames = new FramesDataTable();
			CalA = new double[numChambers];
			CalB = new double[numChambers];
			CalC = new double[numChambers];
			ReadCalFactors();
			this._CalculationMethod = (int)FltCalcMethod.FLATNESS_METHOD_IEC;
			this.cRegion = CalcRegion.CALC_REGION_ALL;
		}


		/// <summary>
		/// Linked to Exposure
		/// </summary>
		public ExposureDefsRow ExposureDefRow 
		{
			get {return exposureDefRow;}
			set { exposureDefRow = value;}
		}


		/// <summary>
		/// Zeroes the doses and drops all frames; with lastFrame null the rate indexers return 0.
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < numChambers; i++)
			integratedDose[i] = 0;

			frames.Clear();
			lastFrame = null;
		}
		/// <summary>
		/// Saves the current exposure and the current frames to the device.
		/// </summary>
		/// <returns>The number of frames saved.</returns>
		public int Save() 
		{
			ExposuresDataTable exposures = adminMan.GetExposures();
			// Without a linked definition that has an ID, nothing is added and 0 is returned.
			if (exposureDefRow == null || exposureDefRow.ID == Guid.Empty)
				return 0;

			// Reads integratedDose[0] through [9], so the exposure needs at least ten chambers or
			// this call throws.
			ExposuresRow exposureRow = exposures.AddExposuresRow(
				exposureDefRow.ID,	// expdefid
				DateTime.Now,		// timestamp
				this.temperature,	// temperature
				this.pressure,		// pressure
				integratedDose[0], // chamb1
				integratedDose[1], // chamb2
				integratedDose[2], // chamb3
				integratedDose[3], // chamb4
				integratedDose[4], // chamb5
				integratedDose[5], // chamb6
				integratedDose[6], // chamb7
				integratedDose[7], // chamb8
				integratedDose[8], // chamb9
				integratedDose[9], // chamb10
				CaxHigh,
				CaxLow,
				SymmPct,
				FlatPct,
				CaxPass,
				SymmXPass,
				SymmYPass,
				FlatXPass,
				FlatYPass,
				SymmetryX,
				SymmetryY,
				FlatnessX,
				FlatnessY,
				BaselineID);

			if (exposureDefRow != null) 
			{
				// OK we have a def
				this.ExposureID = exposureRow.ID; // update the ExposureID
				// Assign it as the current ExposureDef.
				if (exposureDefRow.ID != Guid.Empty) 
				{
					exposureRow.ExpDefID = exposureDefRow.ID;
					// Set the framerows' exposure pointer.
					for (int i = 0; i < frames.Count; i++)
					{
						// Links each frame to the new exposure row before saving, so the frames
						// are stored under that exposure.
						frames[i].ExpID = exposureRow.ID;
					}
					// Save the table and its linked tables.
					adminMan.SaveExposures();
					// The return value is the frame count at save time, not a count read back from
					// storage.
					return frames.Count;
				}
				else
				{
					return 0;
				}
			}
			else
				return 0;
		}

		/// <summary>
		/// Inverts the calibration curve counts = A*d^2 + B*d + C for dose d. With A = 0 it is
		/// linear: B=2, C=10, counts=30 gives (30-10)/2 = 10.
		/// </summary>
		private double ToDose(double counts, int chamberIndex) 
		{
			double retVal;

			if (this.CalA[chamberIndex] == 0.0)
				retVal = (counts - this.CalC[chamberIndex]) / this.CalB[chamberIndex];
			else
			{
				// Quadratic root: A=1, B=2, C=0, counts=8 gives -(2 - sqrt(4 + 32))/2 = -(2-6)/2 =
				// 2, and 1*4 + 2*2 = 8 checks it.
				retVal  = -1.0 * (CalB[chamberIndex] - Math.Sqrt( Math.Pow(CalB[chamberIndex],2.0) - 4.0 * CalA[chamberIndex] * (CalC[chamberIndex] - counts))) / (2.0 * CalA[chamberIndex]);
			}

			return retVal;
		}


		/// <summary>
		/// Uses the tick count of the last frame for every chamber; chamberIndex does not affect
		/// the result. Example: 400 ticks is 1 s, so a dose of 2 becomes 2*60/1 = 120 per minute.
		/// Zero ticks makes the divisor 0.
		/// </summary>
		private double ToRate(double Dose, int chamberIndex) 
		{
			int ticks = lastFrame.FrameTicks; //4-byte long. in frmates ticks. ie 4 is 1 second/100 
			double seconds = ticks * 0.0025; //each tick is 2.5 ms
			double minutes = 60; // 60 seconds in a minute.

			return Dose * minutes / seconds;
		}

		/// <summary>
		/// CreateSubKey opens the key or creates it, so a missing key gives the defaults instead of
		/// failing.
		/// </summary>
		private void ReadCalFactors() 
		{
			RegistryKey reg = Registry.LocalMachine.CreateSubKey(@"ObteLix\Calibration");
			
			for (int i=0;i < numChambers ;i++) 
			{
				RegistryKey chamberKey = reg.CreateSubKey("Chamber"+i.ToString());
				CalA[i] = Convert.ToDouble(chamberKey.GetValue("A", 0));
				CalB[i] = Convert.ToDouble(chamberKey.GetValue("B", 1));
				CalC[i] = Convert.ToDouble(chamberKey.GetValue("C", 0));
				chamberKey.Close();
			}

			reg.Close();

		}


		/// <summary>
		/// Converts a cGy value into an integer count for Chamber 8
		/// </summary>
		/// <param name="cGy">Dose in cGy</param>
		/// <returns>The count as an unsigned short</returns>
		public ushort cGyToCounts (double cGy) 
		{
			// Forward form of the chamber-8 curve plus Offset[7], truncated to ushort. Example:
			// A=0, B=2, C=10, offset 0 and 5 cGy give 20 counts.
			return 
				(ushort) (
				this.CalA[7] * cGy * cGy + 
				this.CalB[7] * cGy + 
				this.CalC[7] + Offset[7]);
		}


		/// <summary>
		/// Reads only the first numCalcChambers values, so numCalcChambers must be set before the
		/// call.
		/// </summary>
		private void getFlatness(double [] dArray)
		{
			double maxFlt = 0.0;
			// These starting bounds assume values between 0 and 2,000,000.
			double minFlt = 2000000;
			for (int i = 0; i < numCalcChambers; i++)
			{
				if (maxFlt < dArray[i])
				{
					maxFlt = dArray[i];
				}
				if (minFlt > dArray[i])
				{
					minFlt= dArray[i];
				}
			}
			// Varian divides the spread by the middle value: 95, 100, 105 gives 10/100*100 = 10.
			// Every other method uses (max-min)/(max+min): 10/200*100 = 5.
			if (this.FlatnessCalcMethod == FltCalcMethod.FLATNESS_METHOD_VARIAN)
			{
				flatness = (maxFlt - minFlt) / dArray[numCalcChambers/2] * 100.0;
			}
			else
			{
				flatness = (maxFlt - minFlt) / ( maxFlt + minFlt) * 100;
			}
		}

		/// <summary>
		/// Keeps the signed point-pair ratio whose size is largest, pairing each point with its
		/// mirror. Example: 98, 100, 102 gives 102/98 - 1, about 4.08%.
		/// </summary>
		private void getMirrorSymmetry(double[] dArray)
		{
			double summ,temp;
			int halfPlane = numCalcChambers/2;
			summ = 0;
			for (int i = 0; i < halfPlane; i++)
			{
				// A zero value in the first half makes this ratio infinite or NaN.
				temp = dArray[numCalcChambers-1-i]/dArray[i] - 1;
				if (Math.Abs(summ) < Math.Abs(temp))
				{
					summ = temp;
				}					
			}
			this.symmetry = summ * 100.0;
		}

		/// <summary>
		/// Compares the areas on either side of the middle point with trapezoids.
		/// </summary>
		private void getAreaSymmetry(double[] dArray)
		{
			double summ, temp;
			int halfPlane = numCalcChambers/2;
			summ = 0;
			for (int i = 0; i < halfPlane; i++)
			{
				summ = summ + dArray[i];
			}
			// Adds half of (middle - first) to the left sum, so its end and middle points count at
			// half weight.
			summ = summ + (dArray[halfPlane]-dArray[0])/2.0;
			temp = 0;
			for (int i = halfPlane+1; i < numCalcChambers;i++)
			{
				temp = temp+dArray[i];
			}
			temp = temp + (dArray[halfPlane]-dArray[numCalcChambers-1])/2.0;
			// Example: 90, 95, 100, 97, 92 gives left 185+5=190 and right 189+4=193, so
			// (190-193)/383*200 is about -1.57.
			this.symmetry = (summ-temp)/(summ+temp)*200.0;
		}

		/// <summary>
		/// Sums the values on each side of the middle point, leaving the middle out, with no end
		/// weighting.
		/// </summary>
		private void getSiemensSymmetry(double []dArray)
		{
			double summ,temp;
			int halfPlane = numCalcChambers/2;
			summ = 0;
			for (int i = 0; i < halfPlane; i++)
			{
				summ = summ + dArray[i];
			}
			temp = 0;
			for (int i = halfPlane+1; i < numCalcChambers;i++)
			{
				temp = temp+dArray[i];
			}
			// Dividing by 2 and multiplying by 100 scales the relative difference by 50.
			this.symmetry = (summ-temp)/(summ+temp)/2.0*100.0;
		}

		/// <summary>
		/// Sets numCalcChambers before calcAnalzResults, since the helper methods size their loops
		/// by it. Each axis is written in a fixed chamber order, with chamber 8 in the middle, and
		/// the same array is reused for the vertical pass.
		/// </summary>
		private void GetAnalzResults()
		{
			double[] dataArray;
			switch(this.cRegion)
			{
				case CalcRegion.CALC_REGION_INNER: //Horizontal -- hardcoded for now (9/24/4)
					this.numCalcChambers = 3;
					dataArray = new double[numCalcChambers];
					dataArray[0] = integratedDose[2+0]; //chamber 3
					dataArray[1] = integratedDose[7+0]; //chamber 8
					dataArray[2] = integratedDose[8+0]; //chamber 9
					this.calcAnalzResults(dataArray);
					this.HFlatness = this.flatness;
					this.HSymmetry = this.symmetry;					
					dataArray[0] = integratedDose[6+0]; //chamber 7
					dataArray[1] = integratedDose[7+0]; //chamber 8
					dataArray[2] = integratedDose[4+0]; //chamber 5
					this.calcAnalzResults(dataArray);
					this.VFlatness = this.flatness;
					this.VSymmetry = this.symmetry;
					break;
				case CalcRegion.CALC_REGION_OUTER: //hardcoded for now
					this.numCalcChambers = 3;
					dataArray = new double[numCalcChambers];
					dataArray[0] = integratedDose[1+0]; //chamber 2
					dataArray[1] = integratedDose[7+0]; //chamber 8
					dataArray[2] = integratedDose[9+0]; //chamber 10
					this.calcAnalzResults(dataArray);
					this.HFlatness = this.flatness;
					this.HSymmetry = this.symmetry;
					dataArray[0] = integratedDose[5+0]; //chamber 6
					dataArray[1] = integratedDose[7+0]; //chamber 8
					dataArray[2] = integratedDose[3+0]; //chamber 4
					this.calcAnalzResults(dataArray);
					this.VFlatness = this.flatness;
					this.VSymmetry = this.symmetry;
					break;
				default:
					// Only this five-chamber branch replaces NaN or infinite results with 0; the
					// three-chamber branches store them unchanged.
					this.numCalcChambers = 5;
					dataArray = new double[numCalcChambers];
					dataArray[0] = integratedDose[1+0]; //chamber 2
					dataArray[1] = integratedDose[2+0]; //chamber 3
					dataArray[2] = integratedDose[7+0]; //chamber 8
					dataArray[3] = integratedDose[8+0]; //chamber 9
					dataArray[4] = integratedDose[9+0]; //chamber 10
					this.calcAnalzResults(dataArray);

					if (Double.IsNaN(this.flatness) || Double.IsNegativeInfinity(this.flatness) || Double.IsPositiveInfinity(this.flatness))
						this.flatness = 0;
					if (Double.IsNaN(this.symmetry) || Double.IsNegativeInfinity(this.symmetry) || Double.IsPositiveInfinity(this.symmetry))
						this.symmetry = 0;
					this.HFlatness = this.flatness;
					this.HSymmetry = this.symmetry;

					dataArray[0] = integratedDose[5+0]; //chamber 6
					dataArray[1] = integratedDose[6+0]; //chamber 7
					dataArray[2] = integratedDose[7+0]; //chamber 8
					dataArray[3] = integratedDose[4+0]; //chamber 5
					dataArray[4] = integratedDose[3+0]; //chamber 4
					this.calcAnalzResults(dataArray);
					if (Double.IsNaN(this.flatness) || Double.IsNegativeInfinity(this.flatness) || Double.IsPositiveInfinity(this.flatness))
						this.flatness = 0;
					if (Double.IsNaN(this.symmetry) || Double.IsNegativeInfinity(this.symmetry) || Double.IsPositiveInfinity(this.symmetry))
						this.symmetry = 0;
					this.VFlatness = this.flatness;
					this.VSymmetry = this.symmetry;
					break;
			}
		}

		/// <summary>
		/// Flatness and symmetry each write to their own shared field, which the caller copies
		/// before the next call replaces them.
		/// </summary>
		private void calcAnalzResults(double[] dataArray)
		{
			this.getFlatness(dataArray);
			// An out-of-range method value falls to the default and uses the area formula, like
			// IEC.
			switch(this.SymmetryCalcMethod)
			{
				case SymmCalcMethod.SYMMETRY_METHOD_VARIAN: //Varian
					this.getMirrorSymmetry(dataArray);
					break;
				case SymmCalcMethod.SYMMETRY_METHOD_SIEMENS: //Siemens
					this.getSiemensSymmetry(dataArray);
					break;
				case SymmCalcMethod.SYMMETRY_METHOD_IEC: //IEC
					this.getAreaSymmetry(dataArray);
					break;
				default:
					this.getAreaSymmetry(dataArray);
					break;
			}		
		}

		/// <summary>
		/// Appends one line: date, temperature, pressure, every chamber dose, then Y flatness, Y
		/// symmetry, X flatness, X symmetry, region and method. Returns an empty string on success
		/// or the IOException message.
		/// </summary>
		public string SaveToFile(string FileName)
		{
			string sData = string.Empty;

			string RegInner = "Inner";
			string RegOuter = "Outer";
			string RegAll = "All";
			string FltVarian = "Varian";
			string FltSiemens = "Siemens";

			string delimiter = ",";

			sData += this.DateStamp.ToShortDateString() + delimiter;
			sData += this.temperature + delimiter;
			sData += this.pressure + delimiter;
			for (int i=0; i<numChambers; i++) 
			{
				sData += integratedDose[i] + delimiter;
			}
			sData += this.VFlatness + delimiter;
			sData += this.VSymmetry + delimiter;
			sData += this.HFlatness + delimiter;
			sData += this.HSymmetry + delimiter;

			if (this.cRegion == CalcRegion.CALC_REGION_INNER)
			{
				sData += RegInner;
			}
			else if (this.cRegion == CalcRegion.CALC_REGION_OUTER)
			{
				sData += RegOuter;
			}
			else
			{
				sData += RegAll;
			}
			sData += delimiter;
			// Any method other than Varian, including IEC, is written as "Siemens".
			if (this.FlatnessCalcMethod == FltCalcMethod.FLATNESS_METHOD_VARIAN)
			{
				sData += FltVarian;
			}
			else
			{
				sData += FltSiemens;
			}
			sData += delimiter;
			sData += "\r\n";
			
			try
			{
				// FileMode.Append creates the file if it is missing and adds to its end otherwise.
				using (StreamWriter sw = new StreamWriter(
					new FileStream(FileName, FileMode.Append)))
				{
					sw.Write(sData);
				}
				
			}
			catch (System.IO.IOException IOexp)
			{
				return IOexp.Message;
			}
			return string.Empty;
		}

		/// <summary>
		/// The column order must match SaveToFile, including the Y values before the X values.
		/// </summary>
		public string SaveHeaderToFile(string FileName)
		{
			string sData = string.Empty;

			string Date = "Date,";
			string Temperature =  "Temperature,";
			string Pressure = "Pressure,";
			string VFlatness = "Flatness Y(%),";
			string VSymmetry = "Symmetry Y(%),";
			string HFlatness = "Flatness X(%),";
			string HSymmetry = "Symmetry X(%),";
			string Region = "Calculation Region,";
			string CalMethod = "Calculation Method,";


			sData += Date;
			sData += Temperature;			
			sData += Pressure;
			// These ten labels line up with the ten chamber values that SaveToFile writes.
			sData += "Constancy,";
			sData += " -X2,";
			sData += " -X1,";
			sData += " Y2,";
			sData += " Y1,";
			sData += " -Y2,";
			sData += " -Y1,";
			sData += " Cax,";
			sData += " X1,";
			sData += " X2,";

			sData += VFlatness;
			sData += VSymmetry;
			sData += HFlatness;
			sData += HSymmetry;
			sData += Region;
			sData += CalMethod;
			sData += "\r\n";
			
			try
			{
				using (StreamWriter sw = new StreamWriter(
					new FileStream(FileName, FileMode.Append)))
				{
					sw.Write(sData);
				}
				
			}
			catch (System.IO.IOException IOexp)
			{
				return IOexp.Message;
			}
			return string.Empty;
		}

		public double[] Leakage
		{
			get {return leakage;}
			set {leakage = value;}
		}


		public double[] Offset
		{
			get { return offset;}
			set {offset =value;}
		}

		public double Temperature
		{
			get {return temperature;}
			set {temperature=value;}
		}

		public double Pressure
		{
			get {return pressure;}
			set {pressure=value;}
		}

		public Exposure.CalcRegion CalculationRegion
		{
			get { return cRegion; }
			set { this.cRegion = value; }
		}

		public int CalculationMethod
		{
			get { return this._CalculationMethod; }
			set { this._CalculationMethod = value; }
		}

		/// <summary>
		/// Converts the shared method integer; the same number reads as a SymmCalcMethod in
		/// SymmetryCalcMethod.
		/// </summary>
		private Exposure.FltCalcMethod FlatnessCalcMethod
		{
			get { return (Exposure.FltCalcMethod)this._CalculationMethod; }
		}

		private Exposure.SymmCalcMethod SymmetryCalcMethod
		{
			get { return (Exposure.SymmCalcMethod)this._CalculationMethod; }
		}

		#region New Properties

		public double FlatnessY
		{
			get { return this.VFlatness; }
			set { this.VFlatness = value; }
		}

		public double SymmetryY
		{
			get { return this.VSymmetry; }
			set { this.VSymmetry = value; }
		}

		public double FlatnessX
		{
			get { return this.HFlatness; }
			set { this.HFlatness = value; }
		}

		public double SymmetryX
		{
			get { return this.HSymmetry; }
			set { this.HSymmetry = value; }
		}

		/// <summary>
		/// Uses non-short-circuit &amp;; the result is true only when all five flags are true.
		/// </summary>
		public bool Passed
		{
			get 
			{
				return SymmXPass & SymmYPass & FlatXPass & FlatYPass & CaxPass;
			}
		}

		#endregion

		/// <summary>
		/// Gets the FramesRow object.
		/// </summary>
		FramesRow IRaw.this[int i] 
		{
			get{ return frames[i];}
		}

		/// <summary>
		/// Gets the number of frames in this Exposure.
		/// </summary>
		int IRaw.FrameCount 
		{
			get{ return frames.Count;}
		}

		/// <summary>
		/// Gets the dose (counts/CalibrationFactor) of the ith sensor.
		/// </summary>
		public double this[int i] 
		{
			get{ return integratedDose[i];}
		}

		/// <summary>
		/// Gets the rate (counts/CalibrationFactor)/minute of the ith sensor.
		/// </summary>
		double IRate.this[int i]
		{
			get 
			{
				if (null == lastFrame) 
				{
					return 0;
				}
				else 
				{
					return ToRate(
						Convert.ToDouble(lastFrame[i+4]),
						i);
				}
			}
		}

		/// <summary>
		/// Gets the rate of the ith sensor normalized by Sensor 8.
		/// </summary>
		double INormalizedRate.this[int i]
		{
			get 
			{
				if (null == lastFrame) 
				{
					return 0;
				}
				else 
				{
					double chamberRate = ToRate(
						Convert.ToDouble(lastFrame[i+4]),
						i);

					// Reads the Chamber8 column; the index 2 passed here does not change ToRate's
					// result.
					double referenceRate = ToRate(
						lastFrame.Chamber8, // we are assuming chamber 8 is the reference (Monitor 0).
						2);

					return chamberRate / referenceRate;
				}
			}
		}

		/// <summary>
		/// Gets the dose of the ith sensor normalized by Sensor 8.
		/// </summary>
		double INormalizedDose.this[int i] 
		{
			get
			{
				// Divides by chamber 8's dose (index 7); a zero reference gives infinity or NaN.
				return integratedDose[i]/ integratedDose[7];
			}
		}

	}
}
