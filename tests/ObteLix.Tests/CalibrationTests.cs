/*
 * Tests the calibration code: the channel statistics of CalData, the entry checks of frmInfo and
 * frmCalibration, how CalibrationManager turns zero and source frames into coefficients, saving a
 * calibration, the export and import of the calibration held in the registry, frmUnitInfo's labels
 * and frmCalTAP's temperature offset. Manager feeds a manager one source file and AddFrames gives
 * it frames. Several tests change state that lives beyond one test: a fixed temporary file, the
 * registry key ObteLix\Calibration, the current directory, environment variables,
 * CalibrationManager.Instance and the Application.Idle event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calibration;
using ObteLix.Detector;
using ObteLix.GuiServices;
using OpenNETCF.Win32;
using Xunit;

namespace ObteLix.Tests
{
	public class CalibrationTests
	{
		/// <summary>
		/// Instance members only; the static field calFileLoaded needs NonPublic with Static
		/// instead.
		/// </summary>
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		// A manager (a new one unless given) loaded with a source of rate 13.7 per chamber, calibrated today.
		static CalibrationManager Manager(CalibrationManager m = null)
		{
			// Every call rewrites the same temporary file, so Init always reads the contents of
			// the latest call.
			string file = Path.Combine(Path.GetTempPath(), "obtelix-source.csv");
			// One header row and one source row with ten rate columns, one for each chamber; the
			// date is written in the current culture's short date format.
			File.WriteAllText(file, "Name,Serial,Date,HalfLife,R0,R1,R2,R3,R4,R5,R6,R7,R8,R9\r\n" +
				"Sr90,S-1," + DateTime.Today.ToShortDateString() + ",5.271,13.7,13.7,13.7,13.7,13.7,13.7,13.7,13.7,13.7,13.7\r\n");
			// A manager that is passed in, such as CalibrationManager.Instance, is initialized
			// again rather than replaced.
			m = m ?? new CalibrationManager();
			m.Init(file);
			return m;
		}

		// Five frames of the given ticks; chamber ch reads counts(ch) on average, spread by -2..+2.
		static void AddFrames(CalData data, uint ticks, Func<int, int> counts)
		{
			// The offsets sum to zero, so the averages come out exactly: ticks 400 give frames of
			// 398, 402, 400, 399 and 401, which average 400.
			int[] spread = { -2, 2, 0, -1, 1 };
			foreach (int s in spread)
			{
				// Ten channels; counts(ch) + s must stay within 0..65535 for the ushort cast.
				replyData frame = new replyData(10);
				frame.FrameTicks = (uint)(ticks + s);
				for (int ch = 0; ch < 10; ch++)
					frame.ADCData[ch] = (ushort)(counts(ch) + s);
				data.Add(frame);
			}
		}

		[Fact]
		public void CalDataKeepsTheStatisticsOfItsChannels()
		{
			// The channels read 80..89, so channel 5 averages 85 and the series runs from 80 to 89
			// with a mean of 84.5.
			CalData zero = Manager().m_ZeroData[0];
			AddFrames(zero, 400, ch => 80 + ch);
			Assert.Equal(85.0, zero.Average(5), 9);
			Assert.Equal(400.0, zero.AverageTicks, 9);
			Assert.Equal(84.5, zero.seriesAverage, 9);
			Assert.Equal(89.0, zero.seriesMax, 9);
			Assert.Equal(80.0, zero.seriesMin, 9);
			// The spread of the channel averages 80..89 is 3.0277, over the first zero series' limit of 2.
			zero.SeriesStdevValidate(0, true);
			// 3.0277 is the sample deviation: the squared distances from 84.5 sum to 82.5, divided
			// by 9 that gives 9.167, and its root is 3.0277.
			Assert.Contains("standard deviation(3.0277) is out of high limit(2)", zero.InvalidString);
			// Min over the first two values picks 120000.
			Assert.Equal(120000.0, new CommFunc().Min(new double[] { 150000, 120000 }, 2));
		}

		[Fact]
		public void EntriesThatAreNoNumberAreAskedForAgain()
		{
			MeasureTests.Device();
			frmInfo info = new frmInfo();
			frmCalibration form = new frmCalibration();
			List<string> shown = new List<string>();
			// Every form that opens is recorded and closed, so each message box is answered at
			// once.
			using (new Answering(f => { shown.Add(Answering.Text(f)); f.Close(); }))
			{
				// The first entry has a temperature that is not a number, the second a pressure
				// that is not a number.
				foreach (string[] entry in new[] { new[] { "x", "750" }, new[] { "22", "x" } })
				{
					TestDatabase.Field<TextBox>(info, "txtSerialNum").Text = "SN-1";
					TestDatabase.Field<TextBox>(info, "txtCalibratorID").Text = "QA";
					TestDatabase.Field<TextBox>(info, "txtTemp").Text = entry[0];
					TestDatabase.Field<TextBox>(info, "txtPress").Text = entry[1];
					TestDatabase.Click(info, "btnOK_Click");
				}
				// Both flags are set before the click, so the only message the test expects from
				// it is the one about the interval.
				typeof(frmCalibration).GetField("calFileLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
				typeof(frmCalibration).GetField("zeroDone", Private).SetValue(form, true);
				// "1O" ends in a letter O, not a zero, so it does not parse as a number.
				TestDatabase.Field<TextBox>(form, "txtInterval50").Text = "1O";
				TestDatabase.Click(form, "btnCalibrate_Click");
			}
			// Only messages that begin with P or T are compared, so any other box shown during the
			// run is ignored.
			Assert.Equal(new[] { "Temperature must be between 10 to 40°C.", "Please check entered pressure", "Please enter calibration interval" },
				shown.Where(m => m.StartsWith("P") || m.StartsWith("T")));
			// DialogResult None means that neither entry closed the info form as accepted.
			Assert.Equal(DialogResult.None, info.DialogResult);
			Assert.Equal(0, typeof(frmCalibration).GetField("m_CalibrationState", Private).GetValue(form));
			info.Dispose();
			form.Dispose();
		}

		[Fact]
		public void CoefficientsComeFromTheZeroLineAndTheSource()
		{
			CalibrationManager m = Manager();
			// Zero: 80 counts at 400 ticks, 98 at 4000, so offset 78 + 0.005 per tick; source signal 1900 + 10 x ch.
			AddFrames(m.m_ZeroData[0], 400, ch => 80 + ch);
			// The zero line's slope is (98 - 80) / (4000 - 400) = 0.005 counts a tick, and its
			// intercept is 80 - 0.005 x 400 = 78.
			AddFrames(m.m_ZeroData[1], 4000, ch => 98 + ch);
			// At 7200 ticks the zero line gives 78 + 36 = 114, so only 1900 + 10 x ch remains as
			// source signal.
			AddFrames(m.m_CalData, 7200, ch => 78 + ch + 36 + 1900 + 10 * ch);
			Assert.True(m.Validate());
			m.OnReCalc();
			double adcf = 295.15 / 740 * 2.5749618837879047;
			for (int ch = 0; ch < 10; ch++)
			{
				// OCFM holds the zero line's slope for each chamber.
				Assert.Equal(0.005, m.OCFM[ch], 9);
				Assert.Equal((1900 + 10 * ch) / (m.m_SourceDetails[ch] * 7200 / adcf), m.CoefficientB[ch], 4);
				Assert.Equal(0, m.CoefficientA[ch]);
			}
			Assert.InRange(m.CoefficientB[0], 474, 476);
			// An empty InvalidString means that no factor is outside its limits.
			m.CalFactorValidate();
			Assert.Equal("", m.InvalidString);
		}

		[Fact]
		public void TheFileDialogStillReadsItsRootsAfterACalibrationIsSaved()
		{
			// The dialog's roots are relative, as on the device: here they are in the current directory.
			string root = Path.Combine(Path.GetTempPath(), "CalibrationRoots-" + Guid.NewGuid()), cwd = Environment.CurrentDirectory;
			Directory.CreateDirectory(Path.Combine(root, "File Store"));
			File.WriteAllText(Path.Combine(root, "File Store", "source.csv"), "");
			// The current directory belongs to the whole process; the finally block sets it back.
			Environment.CurrentDirectory = root;
			MeasureTests.Device();
			Manager(CalibrationManager.Instance);
			frmCalibration form = new frmCalibration();
			try
			{
				typeof(frmCalibration).GetField("calResultFileName", Private).SetValue(form, Path.Combine(root, "7600-1.csv"));
				typeof(frmCalibration).GetMethod("saveToFile", Private).Invoke(form, null);
				ListView files = TestDatabase.Field<ListView>(new SaveAsDlg(), "listView");
				// A SaveAsDlg opened after the save must still list the file under its relative
				// "File Store" root.
				Assert.Equal("source.csv", files.Items[0].Text);
			}
			finally
			{
				form.Dispose();
				Environment.CurrentDirectory = cwd;
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void ExportedCalibrationIsReadBackByImport()
		{
			// Each value is written as a string, as the export reads it.
			RegistryKey cal = Registry.LocalMachine.CreateSubKey(@"ObteLix\Calibration");
			cal.SetValue("CalDate", "3/4/2024");
			cal.SetValue("Calibrator", "QA");
			cal.SetValue("Temperature", "22");
			cal.SetValue("Pressure", "740");
			cal.SetValue("Model", "7600");
			cal.SetValue("Serial Number", "SN-42");
			for (int i = 0; i < 10; i++)
			{
				RegistryKey chamber = cal.CreateSubKey("Chamber" + i);
				chamber.SetValue("A", "0");
				chamber.SetValue("B", (470 + i).ToString());
				chamber.SetValue("C", "0");
				chamber.Close();
			}
			RegistryKey source = cal.CreateSubKey("Source");
			source.SetValue("Source0", "Sr90");
			source.SetValue("Source1", "S-1");
			source.SetValue("Source2", "5.271");
			source.SetValue("Source3", "1/2/2024");
			for (int i = 0; i < 10; i++)
				source.SetValue("SourceData" + i, "13.7");
			source.Close();
			string first = Path.Combine(Path.GetTempPath(), "obtelix-cal1.csv");
			string second = Path.Combine(Path.GetTempPath(), "obtelix-cal2.csv");
			frmExportData.Export(first);
			Assert.StartsWith("Sr90,S-1,1/2/2024,5.271,13.7,", File.ReadAllText(first));
			// The b row holds each chamber's B value, 470 to 479, followed by four empty cells.
			Assert.Contains("\r\nb,470,471,472,473,474,475,476,477,478,479,,,,\r\n", File.ReadAllText(first));

			// These two values are changed before the import, so the second export can only match
			// the first if the import writes them back.
			cal.SetValue("Serial Number", "other");
			cal.CreateSubKey("Chamber3").SetValue("B", "1");
			Import(first);
			Assert.Equal("SN-42", ObteLix.Util.SystemSettings.SerialNumber);
			frmExportData.Export(second);
			Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
			cal.Close();
		}

		// Runs frmInfo's Import as the user does: the file chosen in its dialog, its messages answered.
		static void Import(string file)
		{
			// The import runs its dialogs modally, and Application.Idle fires while they wait.
			// Each time it fires, the handler chooses the file in a SaveAsDlg and accepts it, and
			// it closes every other form except info.
			frmInfo info = new frmInfo();
			EventHandler answer = delegate
			{
				// The open forms are copied first, because closing a form changes
				// Application.OpenForms during the loop.
				foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
				{
					SaveAsDlg dlg = f as SaveAsDlg;
					if (dlg != null)
					{
						dlg.FullPath = file;
						dlg.DialogResult = DialogResult.OK;
					}
					else if (f != info)
						f.Close();
				}
			};
			Application.Idle += answer;
			try
			{
				typeof(frmInfo).GetMethod("btnImport_Click", Private).Invoke(info, new object[] { null, EventArgs.Empty });
			}
			finally
			{
				// The handler is removed even if the import throws, so it cannot answer forms in
				// later tests.
				Application.Idle -= answer;
				info.Dispose();
			}
		}

		[Fact]
		public void UnitInfoShowsTheDetectorsFirmwareAndTheCalibrationsSerialAndDate()
		{
			// The programs whose file versions it lists, at their device places.
			foreach (string project in new[] { "DataAnalysisApp", "ProcedureDefinitionApp", "ProcedureMeasure", "QuickMeasure" })
				ShellTests.Place(project, "7600");
			MeasureTests.Device("--version", "2.1.3");
			RegistryKey cal = Registry.LocalMachine.CreateSubKey(@"ObteLix\Calibration");
			cal.SetValue("Serial Number", "SN-7");
			cal.SetValue("CalDate", "5/6/2024");
			cal.Close();
			frmUnitInfo form = new frmUnitInfo();
			form.Show();
			// The form is shown before its labels are read and closed before the asserts.
			string[] captions = TestDatabase.Field<Label>(form, "label1").Text.Split('\n');
			string[] values = TestDatabase.Field<Label>(form, "label2").Text.Split('\n');
			form.Close();
			// The two labels pair line by line; the version's minor digits 1 and 3 run together.
			Assert.Equal(new[] { "Firmware Version: 2.13", "Serial Number: SN-7", "Factory Calibration Date: 5/6/2024" },
				captions.Zip(values, (c, v) => c.Trim() + ": " + v.Trim()).Skip(8));
		}

		[Fact]
		public void CalTAPSetsTheOffsetFromATrueReading()
		{
			// With the reading set to 21.4 and a true value of 21.0 entered, the offset to expect
			// is -0.4.
			Environment.SetEnvironmentVariable("TAP_TEMPERATURE", "21.4");
			Environment.SetEnvironmentVariable("TAP_PRESSURE", "750");
			frmCalTAP form = new frmCalTAP();
			((TextBox)typeof(frmCalTAP).GetField("txtTemp", Private).GetValue(form)).Text = "21.0";
			typeof(frmCalTAP).GetMethod("btnApply_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
			Assert.Equal(-0.4f, new TAPDriver().TemperatureOffset, 4);
			Assert.Equal(21.0f, new TAPDriver().Temperature, 4);
			// A fresh TAPDriver still sees the stored offset, so it is set back to 0 for the other
			// tests.
			new TAPDriver().TemperatureOffset = 0;
			form.Dispose();
		}
	}
}
