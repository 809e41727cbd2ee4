using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObteLix.Detector;
using ObteLix.GuiServices;
using ObteLix.ServiceLayer;
using ObteLix.Util;
using OpenNETCF.Win32;
using Xunit;
using static ObteLix.Tests.TestDatabase;

namespace ObteLix.Tests
{
	/// <summary>
	/// The data layer (ObteLix.ServiceLayer on the SQL CE stand-in, in a database that DatabaseManager's DBCreator made) and the
	/// measurement arithmetic of ExposuresRow and Measurement.
	/// </summary>
	public class DataLayerTests
	{
		static readonly Guid DefaultScaleFactor = new Guid("00000000-0000-0000-0000-000000000001");
		static readonly Guid DefaultCriteria = new Guid("00000000-0000-0000-0000-000000000002");

		static ExposuresRow Store(ExposureDefsRow def, double cax)
		{
			ExposuresRow exposure = new ExposuresRow();
			exposure.ExposureDefsRow = def;
			exposure.Temperature = 23.5;
			exposure.Pressure = 750;
			exposure.Chamber8 = cax;
			exposure.Save();
			return exposure;
		}

		// An unsaved exposure of a stored definition on a machine of the method, its region and its
		// criteria (flatness and symmetry pct, CAX +-cax), with the ten chambers' doses.
		static ExposuresRow Exposure(CalculationMethods method, ChamberCombinations region, double pct, double cax, params double[] doses)
		{
			PassFailCriteriaRow criteria = new PassFailCriteriaRow();
			criteria.Name = "Test";
			criteria.FlatPct = criteria.SymmPct = pct;
			criteria.CaxHigh = cax;
			criteria.CaxLow = -cax;
			criteria.Save();
			ExposureDefsRow def = Definition(Machine("Linac " + method, method), region.ToString());
			def.ChambersUsed = region;
			def.PassFailCriteriaID = criteria.ID;
			def.Save();
			ExposuresRow exposure = new ExposuresRow();
			exposure.ExposureDefsRow = ExposureDefs.FindByID(def.ID);
			for (int i = 0; i < 10; i++)
				typeof(ExposuresRow).GetProperty("Chamber" + (i + 1)).SetValue(exposure, doses[i]);
			return exposure;
		}

		[Fact]
		public void RowsAreStoredAndFoundByTheirKeys()
		{
			Use();
			MachinesRow machine = Machine("Linac R", CalculationMethods.Siemens);
			BaselinesRow baseline = new BaselinesRow();
			baseline.Chamber8 = 98;
			ExposureDefsRow def = new ExposureDefsDataTable().NewExposureDefsRow();
			def.MachineID = machine.ID;
			def.Name = "10MV";
			def.Buildup = "";
			def.ScaleFactorID = DefaultScaleFactor;
			def.PassFailCriteriaID = DefaultCriteria;
			def.BaselinesRow = baseline;
			def.Save();
			ExposureDefsRow other = Definition(machine, "6MV");

			// The definition, its machine, the scale factor and criteria the database ships, its baseline.
			ExposureDefsRow stored = ExposureDefs.FindByID(def.ID);
			Assert.Equal(new[] { "10MV", "Linac R", "Default", "Default (none)" },
				new[] { stored.Name, stored.MachinesRow.Name, stored.ScaleFactorsRow.Name, stored.PassFailCriteriaRow.Name });
			Assert.Equal(CalculationMethods.Siemens, stored.MachinesRow.CalculationMethod);
			Assert.Equal(1.0, stored.ScaleFactorsRow.CalFactor);
			Assert.Equal(98f, stored.BaselinesRow.Chamber8);
			Assert.Equal(new[] { "10MV", "6MV" }, ExposureDefs.Get(machine.ID).Cast<ExposureDefsRow>().Select(d => d.Name).OrderBy(n => n));

			ExposuresRow first = Store(def, 101.25);
			Store(def, 99);
			Store(other, 100);
			ExposuresRow back = Exposures.FindByID(first.ID);
			Assert.Equal(new[] { 101.25, 23.5, 750 }, new[] { back.Chamber8, back.Temperature, back.Pressure });
			Assert.Equal(def.ID, back.ExpDefID);
			Assert.Equal(2, Exposures.Get(def.ID).Count);
			Assert.Equal(2, Exposures.Get(def.ID, DateTime.Now).Count);
			Assert.Equal(0, Exposures.Get(def.ID, DateTime.Now.AddDays(-1)).Count);
			Assert.Equal(0, Exposures.Get(def.ID, DateTime.Now.AddDays(1)).Count);

			// A database not yet upgraded lacks the date index: that read fails, and later reads still work.
			Sql("DROP INDEX idx_ExposureDefs_DateStamp");
			try
			{
				Assert.ThrowsAny<Exception>(() => Exposures.Get(def.ID, DateTime.Now));
				Assert.Equal(2, Exposures.Get(def.ID).Count);
			}
			finally
			{
				Sql("CREATE INDEX idx_ExposureDefs_DateStamp ON Exposures (ExpDefID, DateStamp)");
			}
		}

		static void Sql(string text)
		{
			AdminManager.Instance.sqlConnection1.Open();
			new System.Data.SqlServerCe.SqlCeCommand(text, AdminManager.Instance.sqlConnection1).ExecuteNonQuery();
			AdminManager.Instance.sqlConnection1.Close();
		}

		[Fact]
		public void StoredValuesComeBackAsTheyWereWritten()
		{
			Use();
			// Limits, factors and doses are kept in 8-byte float columns; 200 s frames are 80000 ticks.
			PassFailCriteriaRow criteria = new PassFailCriteriaRow();
			criteria.Name = "Test";
			criteria.CaxHigh = 1.1;
			criteria.Save();
			ExposureDefsRow def = Definition(Machine("Linac S", CalculationMethods.IEC), "6MV");
			def.ScaleFactorID = ScaleFactor(1.1, 0.9).ID;
			def.PassFailCriteriaID = criteria.ID;
			def.FrameRate = 200;
			def.Save();
			ExposureDefsRow stored = ExposureDefs.FindByID(def.ID);
			Assert.Equal(200, stored.FrameRate);
			Assert.Equal(new[] { 1.1, 1.1, 0.9, 101.1 }, new[] { stored.PassFailCriteriaRow.CaxHigh,
				stored.ScaleFactorsRow.CalFactor, stored.ScaleFactorsRow.Chamber8, Exposures.FindByID(Store(def, 101.1).ID).Chamber8 });

			// A new BaselineID brings its own baseline.
			BaselinesRow baseline = new BaselinesRow();
			baseline.Chamber8 = 90;
			baseline.Save();
			Assert.NotEqual(baseline.ID, stored.BaselinesRow.ID);
			stored.BaselineID = baseline.ID;
			Assert.Equal(baseline.ID, stored.BaselinesRow.ID);
		}

		[Fact]
		public void DeletingAMachineDeletesItsDefinitionsExposuresAndSchedules()
		{
			Use();
			MachinesRow machine = Machine("Linac X", CalculationMethods.IEC);
			ExposureDefsRow def = Definition(machine, "6MV");
			def.Schedule[DayOfWeek.Monday].Position = 0;
			// Deleting an entry empties its day and keeps the seven days in place.
			def.Schedule[DayOfWeek.Tuesday].Position = 1;
			def.Schedule.Delete(def.Schedule[DayOfWeek.Tuesday].ID);
			Assert.Equal(new[] { -1, -1 }, new[] { def.Schedule[DayOfWeek.Tuesday].Position, new ScheduleDataTable(def.ID)[DayOfWeek.Tuesday].Position });
			Assert.Equal(new[] { DayOfWeek.Tuesday, DayOfWeek.Saturday }, new[] { def.Schedule[DayOfWeek.Tuesday].DayOfWeek, def.Schedule[DayOfWeek.Saturday].DayOfWeek });
			ExposuresRow exposure = Store(def, 100);
			Assert.Equal(0, new ScheduleDataTable(def.ID)[DayOfWeek.Monday].Position);
			Assert.NotNull(Exposures.FindByID(exposure.ID));

			// As ProcedureDefinitionApp's Delete button does.
			Machines.GetAll().Delete(machine.ID);
			Assert.Null(Machines.FindByID(machine.ID));
			Assert.Null(ExposureDefs.FindByID(def.ID));
			Assert.Null(Exposures.FindByID(exposure.ID));
			Assert.Equal(-1, new ScheduleDataTable(def.ID)[DayOfWeek.Monday].Position);

			// A definition saved after its machine went is not stored, and Save says so.
			def.Name = "6MV again";
			Assert.ThrowsAny<Exception>(() => def.Save());
			Assert.Null(ExposureDefs.FindByID(def.ID));
		}

		static ScaleFactorsRow ScaleFactor(double calFactor, double chamber8)
		{
			ScaleFactorsRow factors = new ScaleFactorsRow();
			factors.ID = GuidGenerator.NewGuid();
			factors.Name = "Test";
			factors.CalFactor = calFactor;
			factors.Chamber8 = chamber8;
			factors.Save();
			return factors;
		}

		[Fact]
		public void AScaleFactorInUseIsNotDeleted()
		{
			Use();
			ScaleFactorsRow factors = ScaleFactor(1, 1);
			ExposureDefsRow def = Definition(Machine("Linac F", CalculationMethods.IEC), "12MeV");
			def.ScaleFactorID = factors.ID;
			def.Save();
			ScaleFactorsDataTable all = ScaleFactors.GetAll();
			List<string> shown = new List<string>();
			using (new Answering(f => { shown.Add(Answering.Text(f)); f.DialogResult = DialogResult.OK; }))
				all.Delete(factors.ID);
			Assert.Equal(new[] { "The scale factor cannot be deleted." }, shown);
			Assert.NotNull(ScaleFactors.FindByID(factors.ID));

			// Once no definition uses it, it goes.
			def.Delete();
			all.Delete(factors.ID);
			Assert.Null(ScaleFactors.FindByID(factors.ID));
		}

		// Doses by chamber index: 1 -X2, 2 -X1, 7 Cax, 8 X1, 9 X2 across; 5, 6, 7, 4, 3 along Y.
		// Inner takes 2,7,8 and 6,7,4; Outer 1,7,9 and 5,7,3; All the five of each axis.
		[Theory]
		// Varian: (max - min) / centre / 2; symmetry half the largest mirrored difference over the centre.
		[InlineData(CalculationMethods.Varian, ChamberCombinations.Inner, 2.2, 2.0, 2.5, 2.0, 2.5, true, false, true, false)]
		// Siemens: (max - min) / (max + min); symmetry from the means of the two sides.
		[InlineData(CalculationMethods.Siemens, ChamberCombinations.Outer, 3, 4.0, 2.02020202, 2.0, 1.01010101, false, true, true, true)]
		// IEC: max / min and the largest mirrored ratio, both near 100: the limit is the distance from 100.
		[InlineData(CalculationMethods.IEC, ChamberCombinations.All, 6, 108.33333333, 106.31578947, 108.33333333, 105.26315789, false, false, false, true)]
		public void FlatnessAndSymmetryFollowTheMachinesMethodOverTheDefinitionsChambers(CalculationMethods method,
			ChamberCombinations region, double pct, double flatX, double flatY, double symmX, double symmY,
			bool flatXPass, bool flatYPass, bool symmXPass, bool symmYPass)
		{
			Use();
			ExposuresRow exposure = Exposure(method, region, pct, 0, 100, 96, 98, 101, 100, 97, 95, 100, 102, 104);
			Assert.Equal(flatX, exposure.FlatnessX, 6);
			Assert.Equal(flatY, exposure.FlatnessY, 6);
			Assert.Equal(symmX, exposure.SymmetryX, 6);
			Assert.Equal(symmY, exposure.SymmetryY, 6);
			Assert.Equal(new[] { flatXPass, flatYPass, symmXPass, symmYPass },
				new[] { exposure.FlatXPass, exposure.FlatYPass, exposure.SymmXPass, exposure.SymmYPass });
		}

		[Fact]
		public void CentralAxisPassesWithinItsLimitsAroundTheBaseline()
		{
			Use();
			BaselinesRow baseline = new BaselinesRow();
			baseline.Chamber8 = 80;
			baseline.Save();
			// 81.2 is 1.5 % over the baseline's 80, 82 is 2.5 % over, 78 2.5 % under: the limits are +-2 %.
			foreach (double cax in new[] { 81.2, 82, 78 })
			{
				ExposuresRow exposure = Exposure(CalculationMethods.Varian, ChamberCombinations.All, 0, 2, 100, 100, 100, 100, 100, 100, 100, cax, 100, 100);
				exposure.BaselineID = baseline.ID;
				Assert.Equal(cax == 81.2, exposure.Passed);
			}
		}

		static void Frame(ExposuresRow exposure, int ticks, int accTicks, Func<int, int> counts)
		{
			exposure.AddFrame(ticks, accTicks, counts(0), counts(1), counts(2), counts(3), counts(4),
				counts(5), counts(6), counts(7), counts(8), counts(9));
		}

		[Fact]
		public void FramesBecomeDosesThroughOffsetLeakageCalibrationAndFactors()
		{
			Use();
			// Chamber index 7 is calibrated as counts = 0.5 d^2 + 2 d, the others as counts = 2 d + 10.
			RegistryKey cal = Registry.LocalMachine.CreateSubKey(@"ObteLix\Calibration");
			for (int i = 0; i < 10; i++)
			{
				RegistryKey chamber = cal.CreateSubKey("Chamber" + i);
				chamber.SetValue("A", i == 7 ? "0.5" : "0");
				chamber.SetValue("B", "2");
				chamber.SetValue("C", i == 7 ? "0" : "10");
				chamber.Close();
			}
			cal.Close();
			ExposureDefsRow def = Definition(Machine("Linac F", CalculationMethods.IEC), "6MV");
			def.ScaleFactorID = ScaleFactor(2, 1.5).ID;
			def.ApplyADCF = true;
			def.Save();
			ExposuresRow exposure = new ExposuresRow();
			exposure.ExposureDefsRow = ExposureDefs.FindByID(def.ID);
			exposure.Offset = new double[] { 80, 81, 82, 83, 84, 85, 86, 87, 88, 89 };
			exposure.Leakage = Enumerable.Repeat(0.01, 10).ToArray();
			// The air-density correction (273.15 + 22) / 295.15 * 760 / 380 is 2.
			exposure.Temperature = 22;
			exposure.Pressure = 380;

			// Each frame: offset + leakage x ticks + the counts of 5 cGy (index 7: 10 cGy, 70 counts).
			Frame(exposure, 400, 400, i => 80 + i + 4 + (i == 7 ? 70 : 20));
			Frame(exposure, 800, 1200, i => 80 + i + 8 + (i == 7 ? 70 : 20));
			// 5 x CalFactor 2 x ADCF 2 = 20 a frame; index 7: 10 x 2 x its factor 1.5 x 2 = 60.
			Assert.Equal(40, exposure[0], 9);
			Assert.Equal(40, exposure[9], 9);
			Assert.Equal(120, exposure[7], 9);
			// Rates per minute from the last frame of 800 ticks (2 s).
			Assert.Equal(600, ((IRate)exposure)[0], 4);
			Assert.Equal(1800, ((IRate)exposure)[7], 4);
			// A threshold of 10 cGy at index 7: 0.5 x 10^2 + 2 x 10 counts over its offset of 87.
			Assert.Equal(157, exposure.cGyToCounts(10));
		}

		[Fact]
		public void ZeroFramesGiveTheOffsetsThatTheNextRunReadsBack()
		{
			Use();
			string dir = Path.Combine(Path.GetTempPath(), "DataLayerTests-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			string cwd = Environment.CurrentDirectory;
			Environment.CurrentDirectory = dir;
			try
			{
				Measurement measure = new Measurement();
				// As a zero run starts: fresh Offset and Leakage, the frames kept in m_ZeroFrames.
				measure.Offset = new double[10];
				measure.Leakage = new double[10];
				ArrayList frames = Field<ArrayList>(measure, "m_ZeroFrames");
				// Three frames of 400 ticks, three of 4000: chamber ch reads 80 + ch + 0.005 a tick, spread -1..+1.
				foreach (uint ticks in new uint[] { 400, 4000 })
					for (int spread = -1; spread <= 1; spread++)
					{
						replyData frame = new replyData(10);
						frame.FrameTicks = frame.AccTicks = ticks;
						for (int ch = 0; ch < 10; ch++)
							frame.ADCData[ch] = (ushort)(80 + ch + ticks / 200 + spread);
						frames.Add(frame);
					}
				typeof(Measurement).GetMethod("getOffsetLeakage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(measure, null);
				Assert.True(File.Exists("Offsets"));

				// IsZeroed reads the file back into Offset and Leakage.
				measure.Offset = measure.Leakage = null;
				Assert.True(measure.IsZeroed);
				Assert.Equal(new double[] { 80, 81, 82, 83, 84, 85, 86, 87, 88, 89 }, measure.Offset.Select(o => Math.Round(o, 9)));
				Assert.All(measure.Leakage, l => Assert.Equal(0.005, l, 9));
				measure.Dispose();
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
				Directory.Delete(dir, true);
			}
		}
	}
}
