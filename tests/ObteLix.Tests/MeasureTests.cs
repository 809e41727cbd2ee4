using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ObteLix.GuiServices;
using ObteLix.ServiceLayer;
using ObteLix.Stubs;
using OpenNETCF.Win32;
using Xunit;
using static ObteLix.Tests.TestDatabase;

namespace ObteLix.Tests
{
	/// <summary>
	/// QuickMeasure and ProcedureMeasure measuring through Measurement and ICDetector with the
	/// detector's device stand-in on COM2. Its defaults: chamber i reads 74 + 2i counts a frame,
	/// 0.001 a tick of leakage and 0.264 a tick of beam; every chamber here is 2 counts a cGy.
	/// </summary>
	public class MeasureTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "MeasureTests-" + Guid.NewGuid());
		readonly string cwd = Environment.CurrentDirectory;

		public MeasureTests()
		{
			Use();
			RegistryKey cal = Registry.LocalMachine.CreateSubKey(@"ObteLix\Calibration");
			for (int i = 0; i < 10; i++)
			{
				RegistryKey chamber = cal.CreateSubKey("Chamber" + i);
				chamber.SetValue("A", "0");
				chamber.SetValue("B", "2");
				chamber.SetValue("C", "0");
				chamber.Close();
			}
			cal.Close();
			// The Offsets file of zeroing is relative: it is in the current directory.
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = cwd;
			Directory.Delete(dir, true);
			Restore();
		}

		internal static void Device(params string[] options)
		{
			Environment.SetEnvironmentVariable("COM2", "127.0.0.1:" + new DetectorDevice(options).Listen(0));
		}

		/// <summary>
		/// The zeroing the device's inputs give.
		/// </summary>
		static void Offsets()
		{
			string[] lines = new string[10];
			for (int i = 0; i < 10; i++)
				lines[i] = (74 + 2 * i) + "\t0.001";
			File.WriteAllLines("Offsets", lines);
		}

		static void Until(Func<bool> condition, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(condition());
		}

		static QuickMeasure Quick()
		{
			QuickMeasure form = new QuickMeasure();
			Click(form, "QuickMeasure_Load");
			return form;
		}

		/// <summary>
		/// QuickMeasure's settings (0.5 s frames, a manual start, the stop given, no air-density
		/// correction), measured as its Measure button measures.
		/// </summary>
		static Measurement Run(QuickMeasure form, string stop, string box, string value)
		{
			Field<TextBox>(form, "txtRange").Text = "0.5";
			Field<RadioButton>(form, "radioStartManual").Checked = true;
			Field<RadioButton>(form, stop).Checked = true;
			Field<TextBox>(form, box).Text = value;
			Field<CheckBox>(form, "chkUseADCF").Checked = false;
			Measurement measure = Field<Measurement>(form, "measure");
			Assert.True(measure.IsZeroed);
			// OK to the start prompt, and Done once the results are in.
			using (new Answering(f => { if (!(f is Measurement) || Field<Button>(f, "btnDone").Visible) f.DialogResult = DialogResult.OK; }))
				Click(form, "btnMeasure_Click");
			return measure;
		}

		[Fact]
		public void TimeLimitRunGivesTheDoseOfItsFrames()
		{
			Device("--beam", "--noise", "0");
			Offsets();
			QuickMeasure form = Quick();
			// A sample time that is no number is refused.
			Field<ObteLix.GuiServices.Forms.TextBoxValidation>(form, "txtRange").Text = "0.5.";
			Assert.False(Field<ObteLix.GuiServices.Forms.TextBoxValidation>(form, "txtRange").IsValid().Valid);
			// 2 s of 0.5 s frames: 4 x 200 ticks x 0.264 counts = 211.2 counts, 105.6 cGy.
			Measurement measure = Run(form, "radioStopTime", "txtStopTime", "2");
			for (int i = 0; i < 10; i++)
				Assert.InRange(measure.Exposure[i], 103.6, 107.6);
			form.Dispose();
		}

		[Fact]
		public void ThresholdStopEndsTheRunOnceTheBeamFallsBelowIt()
		{
			// The beam is on for the device's first 3 s, from before the run starts.
			Device("--beam-at", "0", "--beam-for", "3");
			Offsets();
			QuickMeasure form = Quick();
			// 10 cGy a frame (1200 cGy/min); a beam frame gives 26.4 cGy (3168 cGy/min), 3 s of beam 158.4.
			Measurement measure = Run(form, "radioStopThreshold", "txtThreshold", "10");
			Assert.InRange(measure.Exposure[7], 26.4, 158.4);
			Assert.InRange(((IRate)measure.Exposure)[7], -1200, 1200);
			form.Dispose();
		}

		[Fact]
		public void ZeroWritesTheOffsetAndLeakageOfEachChamber()
		{
			// No noise and 0.0025 counts a tick of leakage: whole counts in frames of 400 and 4000 ticks.
			Device("--noise", "0", "--leak", "0.0025");
			QuickMeasure form = Quick();
			Click(form, "btnZero_Click");
			Until(() => File.Exists("Offsets"), 60);
			Measurement measure = Field<Measurement>(form, "measure");
			Assert.True(measure.IsZeroed);
			for (int i = 0; i < 10; i++)
			{
				Assert.Equal(74 + 2 * i, measure.Offset[i], 6);
				Assert.Equal(0.0025, measure.Leakage[i], 9);
			}
			form.Dispose();
		}

		[Fact]
		public void OverrangeWhileReZeroingUnhooksTheZeroFramesAndClosedViewsLetGo()
		{
			try
			{
				// A detector type the factory does not know: the form still opens.
				DetectorType("NoSuchDetector");
				new Measurement().Dispose();

				DetectorType("ObteLix.Detector.Test.DetectorStub");
				Offsets();
				Measurement measure = new Measurement();
				ObteLix.Detector.DetectorBase detector = Field<ObteLix.Detector.DetectorBase>(measure, "detector");
				// Zeroing again (state StateZero1, zero frames hooked) over an earlier zero's file.
				typeof(Measurement).GetField("m_MeasurementState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(measure, 1);
				detector.NewData += (ObteLix.Detector.DetectorBase.DataArrived)Delegate.CreateDelegate(typeof(ObteLix.Detector.DetectorBase.DataArrived), measure,
					typeof(Measurement).GetMethod("detector_ZeroData", BindingFlags.NonPublic | BindingFlags.Instance));
				using (new Answering(box => box.Close()))
					Click(measure, "detector_OnOverrangeInvoked");
				Assert.Null(Field<object>(detector, "dataArrived"));

				new Analysis(measure).Dispose();
				Assert.Null(Field<object>(measure, "OnMeasurementCanceled"));
				measure.Dispose();
			}
			finally
			{
				DetectorType("ObteLix.Detector.ICDetector");
			}
		}

		static void DetectorType(string type)
		{
			RegistryKey settings = Registry.LocalMachine.CreateSubKey("ObteLix");
			settings.SetValue("DetectorType", type);
			settings.Close();
		}

		[Fact]
		public void SaveAsListStillUpdatesAfterAFolderThatCannotBeListed()
		{
			SaveAsDlg dlg = new SaveAsDlg();
			dlg.CurrentDirectory = Path.Combine(dir, "missing");
			typeof(SaveAsDlg).GetMethod("PopulateListView", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, null);
			Assert.False((bool)typeof(ListView).GetField("updating", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Field<ListView>(dlg, "listView")));
			dlg.Dispose();
		}

		[Fact]
		public void Emu7200RecordHoldsTheStampMachineEnergyAndDosesNormalizedToTheCax()
		{
			TcpListener recorder = new TcpListener(IPAddress.Loopback, 0);
			recorder.Start();
			Environment.SetEnvironmentVariable("COM8", "127.0.0.1:" + ((IPEndPoint)recorder.LocalEndpoint).Port);
			// The device's list of loaded drivers names the FTDI adapter that the recorder is on.
			RegistryKey driver = Registry.LocalMachine.CreateSubKey(@"Drivers\Active\MeasureTests");
			driver.SetValue("Key", @"Drivers\USB\FTDI_DEVICE");
			driver.SetValue("Name", "COM8:");
			driver.Close();
			ExposuresRow exposure = new ExposuresRow();
			exposure.ExposureDefsRow = new ExposureDefsRow();
			exposure.ExposureDefsRow.MachinesRow = new MachinesRow();
			exposure.ExposureDefsRow.MachinesRow.Name = "Linac E";
			exposure.ExposureDefsRow.Energy = "6MV";
			exposure.DateStamp = new DateTime(2024, 3, 5, 14, 7, 0);
			for (int i = 0; i < 10; i++)
				typeof(ExposuresRow).GetProperty("Chamber" + (i + 1)).SetValue(exposure, i + 1.0);
			try
			{
				new Emu7200().Send(exposure);
			}
			finally
			{
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Drivers\Active\MeasureTests");
			}
			string record = new StreamReader(new NetworkStream(recorder.AcceptSocket())).ReadToEnd();
			recorder.Stop();
			// The cax (index 7) as measured, then the others over it in the recorder's order.
			Assert.Equal("03-05-24\t02:07P\tLinac E \t6MV \t1.00\t8.000\t0.625\t1.125\t0.875\t0.375\t0.500\t1.250\t0.750\t0.250\t0.125\t\r\n\r\n", record);
		}

		[Fact]
		public void PerformStoresTheExposureOfTheChosenDefinitionWithItsPassFlags()
		{
			Device("--beam");
			Offsets();
			MachinesRow machine = Machine("Linac P", CalculationMethods.Varian);
			ExposureDefsRow def = Definition(machine, "6MV " + Guid.NewGuid());
			PassFailCriteriaRow criteria = new PassFailCriteriaRow();
			criteria.FlatPct = criteria.SymmPct = 5;
			criteria.Save();
			def.PassFailCriteriaID = criteria.ID;
			// A threshold start (no start dialog), two 0.5 s frames; the TAP sensor or 22 °C, 760 mmHg.
			def.FrameRate = 0.5;
			def.StartTrig = MeasurementTriggers.Threshold;
			def.DoseThreshold = 1;
			def.StopTrig = MeasurementTriggers.TimeLimit;
			def.TimeLimit = 1;
			def.AutoTempPress = true;
			def.Save();
			def.Schedule[DateTime.Now.DayOfWeek].Position = 0;
			def.Schedule[DateTime.Now.DayOfWeek].Save();
			ExposureDefsRow next = Definition(machine, "6MV " + Guid.NewGuid());
			next.Schedule[DateTime.Now.DayOfWeek].Position = 1;
			next.Schedule[DateTime.Now.DayOfWeek].Save();

			ProcMeasure form = new ProcMeasure();
			form.Show();
			ComboBox machines = Field<ComboBox>(form, "cboMachine");
			foreach (MachinesRow m in machines.Items)
				if (m.ID == machine.ID)
					machines.SelectedItem = m;
			ListView list = Field<ListView>(form, "lv");
			// A Perform All cancelled at the first setup, then a single Perform: it runs one setup.
			using (new Answering(f => f.DialogResult = f is MeasureConfig ? DialogResult.Cancel : DialogResult.OK))
				Click(form, "btnPerformAll_Click");
			list.Items[0].Selected = true;
			// OK to the setup shown, and Done once the results are in (and the record sent).
			DateTime start = DateTime.Now, stamp = default(DateTime);
			int setups = 0;
			using (new Answering(f =>
			{
				if (f is Measurement && Field<Button>(f, "btnDone").Visible)
					stamp = ((Measurement)f).Exposure.DateStamp;
				if (!(f is Measurement) || Field<Button>(f, "btnDone").Visible)
					f.DialogResult = f is MeasureConfig && setups++ > 0 ? DialogResult.Cancel : DialogResult.OK;
			}))
				Click(form, "btnPerform_Click");
			Assert.Equal(1, setups);
			Assert.InRange(stamp, start, DateTime.Now);
			ExposuresDataTable today = Exposures.Get(def.ID, DateTime.Now);
			Assert.Equal(1, today.Count);
			Assert.InRange(today[0].Chamber8, 50, 56);
			Assert.True(today[0].FlatXPass && today[0].FlatYPass && today[0].SymmXPass && today[0].SymmYPass && today[0].CaxPass);
			Assert.Equal("Passed", list.Items[0].SubItems[2].Text);
			// Yes to overwriting, then a cancelled setup, keeps the exposure.
			list.Items[0].Selected = true;
			using (new Answering(f => f.DialogResult = f is MeasureConfig ? DialogResult.Cancel : DialogResult.Yes))
				Click(form, "btnPerform_Click");
			Assert.Equal(today[0].ID, Exposures.Get(def.ID, DateTime.Now)[0].ID);
			Assert.Equal(4, list.Items[0].SubItems.Count);
			form.Dispose();
		}

		/// <summary>
		/// GetNextIndexToPerform from the row given, on a thread of its own: a selection that does
		/// not move on would loop for ever.
		/// </summary>
		static int Next(ProcMeasure form, ListView list, int from)
		{
			list.Items[from].Selected = true;
			int next = -2;
			Thread t = new Thread(() => next = (int)typeof(ProcMeasure).GetMethod("GetNextIndexToPerform", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null));
			t.IsBackground = true;
			t.Start();
			Assert.True(t.Join(5000));
			return next;
		}

		[Fact]
		public void NextToPerformIsTheFirstRowWithoutAResult()
		{
			ProcMeasure form = new ProcMeasure();
			form.Show();
			ListView list = Field<ListView>(form, "lv");
			list.Items.Clear();
			foreach (string result in new string[] { "Passed", null, "Failed", "Passed" })
			{
				ListViewItem item = list.Items.Add("definition");
				item.SubItems.Add(Guid.NewGuid().ToString());
				if (result != null)
					item.SubItems.Add(result);
			}
			Assert.Equal(1, Next(form, list, 0));
			Assert.Equal(-1, Next(form, list, 2));
			form.Dispose();
		}
	}
}
