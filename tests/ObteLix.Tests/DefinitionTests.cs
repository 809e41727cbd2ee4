/*
 * Gives each test process its own SQL CE database, made once by DatabaseManager's DBCreator, and
 * reaches the forms' private controls and handlers through reflection. Use points
 * SystemSettings.DatabaseFile at that file and makes AdminManager upgrade it. Restore puts back
 * the setting that was read when the type was first used. DefinitionTests calls Use before each
 * test and Restore after it, then fills MachineDefinitionForm, ExposureDefinitionForm, MainForm's
 * machine and schedule tabs and BaselineDlg as a user would. It checks what ends up in the
 * database.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DatabaseManager;
using ObteLix.ServiceLayer;
using ObteLix.Util;
using ProcedureDefinitionApp;
using Xunit;
using static ObteLix.Tests.TestDatabase;

namespace ObteLix.Tests
{
	/// <summary>
	/// A database of this run's own, made by DatabaseManager's DBCreator, and the way into the
	/// forms' controls and handlers.
	/// </summary>
	internal static class TestDatabase
	{
		/// <summary>
		/// The process id in the name keeps two test processes from sharing one database file.
		/// </summary>
		static readonly string file = Path.Combine(Path.GetTempPath(), "ObteLixTests-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".sdf");

		/// <summary>
		/// Static initializers run before the static constructor, so this captures the unit's own
		/// setting before Use ever changes it.
		/// </summary>
		static readonly string setting = SystemSettings.DatabaseFile;

		static TestDatabase()
		{
			// This removes a file left behind by an earlier process with the same id; File.Delete
			// does nothing when the file is missing.
			File.Delete(file);
			EventHandler remove = delegate { File.Delete(file); };
			AppDomain.CurrentDomain.DomainUnload += remove;
			AppDomain.CurrentDomain.ProcessExit += remove;
		}

		public static void Use()
		{
			SystemSettings.DatabaseFile = file;
			// The database is created only once in each process; later calls reuse the same file
			// and its rows.
			if (!File.Exists(file))
				// DBCreator reports its success in a message box.
				using (new Answering(box => box.Close()))
					DBCreator.CreateObteLixSDF();
			Connect();
		}

		/// <summary>
		/// Apart from Use: Mono runs AdminManager's initializer as it compiles a method that reads
		/// Instance, and that must come after the setting. AdminManager is one a process: this
		/// points it at the file (and brings the file up to date).
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static void Connect()
		{
			// This runs on every Use, including on a file that is already up to date.
			typeof(AdminManager).GetMethod("UpgradeDatabase", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(AdminManager.Instance, null);
		}

		/// <summary>
		/// Gives the unit its own database setting back.
		/// </summary>
		public static void Restore()
		{
			SystemSettings.DatabaseFile = setting;
		}

		/// <summary>
		/// The machine is saved at once, so its ID can be used as a foreign key straight away.
		/// </summary>
		public static MachinesRow Machine(string name, CalculationMethods method)
		{
			MachinesRow machine = new MachinesDataTable().NewMachinesRow();
			machine.Name = name;
			machine.CalculationMethod = method;
			machine.Save();
			return machine;
		}

		public static ExposureDefsRow Definition(MachinesRow machine, string name)
		{
			ExposureDefsRow def = new ExposureDefsDataTable().NewExposureDefsRow();
			def.MachineID = machine.ID;
			def.Name = name;
			def.Buildup = "";
			// These are the ids of the scale factor and the criteria that the created database
			// ships, named "Default" and "Default (none)".
			def.ScaleFactorID = new Guid("00000000-0000-0000-0000-000000000001");
			def.PassFailCriteriaID = new Guid("00000000-0000-0000-0000-000000000002");
			def.Save();
			return def;
		}

		public static T Field<T>(object form, string name)
		{
			// GetField returns null for a missing name, so a misspelt field ends in a
			// NullReferenceException, not in a clear error.
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		public static void Click(object form, string handler)
		{
			// The handler is called with a null sender and EventArgs.Empty, so it must take
			// exactly those two parameters.
			form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
		}
	}

	public class DefinitionTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test runs with the setting pointed
		/// at the test database.
		/// </summary>
		public DefinitionTests()
		{
			TestDatabase.Use();
		}

		public void Dispose()
		{
			TestDatabase.Restore();
		}

		[Fact]
		public void MachineAndDefinitionFromTheFormsAreStored()
		{
			MachinesRow machine = new MachinesDataTable().NewMachinesRow();
			MachineDefinitionForm machineForm = new MachineDefinitionForm(machine);
			TestDatabase.Field<TextBox>(machineForm, "txtName").Text = "Linac A";
			TestDatabase.Field<ComboBox>(machineForm, "comboMethod").SelectedItem = CalculationMethods.Varian;
			// The OK handler only fills in the row; this test saves it itself.
			TestDatabase.Click(machineForm, "btnOK_Click");
			// MainForm saves the machine the form has filled in.
			machine.Save();
			Assert.Equal("Linac A", Machines.FindByID(machine.ID).Name);
			Assert.Equal(CalculationMethods.Varian, Machines.FindByID(machine.ID).CalculationMethod);

			ExposureDefsRow def = new ExposureDefsDataTable().NewExposureDefsRow();
			def.MachineID = machine.ID;
			ExposureDefinitionForm defForm = new ExposureDefinitionForm(def);
			TestDatabase.Field<TextBox>(defForm, "txtName").Text = "6MV 10x10";
			// A fractional rate, so the test also checks that 0.5 survives the form and the
			// database.
			TestDatabase.Field<TextBox>(defForm, "txtFrameRate").Text = "0.5";
			TestDatabase.Field<ComboBox>(defForm, "comboStopTrig").SelectedItem = MeasurementTriggers.TimeLimit;
			TestDatabase.Click(defForm, "btnOK_Click");
			// The form saves the definition itself, with the first scale factor and criteria picked.
			ExposureDefsRow stored = ExposureDefs.FindByID(def.ID);
			Assert.Equal("6MV 10x10", stored.Name);
			Assert.Equal(0.5, stored.FrameRate, 6);
			Assert.Equal(MeasurementTriggers.TimeLimit, stored.StopTrig);
			Assert.Equal(new Guid("00000000-0000-0000-0000-000000000002"), stored.PassFailCriteriaID);
		}

		[Fact]
		public void MachinesAddedToAnEmptyListAreChosenForDefinitionsAndTheSchedule()
		{
			MachinesDataTable all = Machines.GetAll();
			// The rows are copied first, because Delete changes the table while the loop runs.
			foreach (MachinesRow m in new System.Collections.ArrayList(all))
				all.Delete(m.ID);
			// With no machine yet the Schedule tab and ProcedureMeasure's other tab show empty lists.
			ProcMeasure measure = new ProcMeasure();
			measure.Show();
			Field<TabControl>(measure, "tabControl1").SelectedIndex = 1;
			measure.Dispose();
			MainForm form = new MainForm();
			form.Show();
			Field<TabControl>(form, "tabControl1").SelectedIndex = 2;
			Assert.Equal(0, Field<ListBox>(form, "lbUnscheduled").Items.Count);
			Field<TabControl>(form, "tabControl1").SelectedIndex = 0;
			// Each machine form that opens is given a name and accepted, so clicking Add stores
			// three machines.
			foreach (string name in new string[] { "Linac N", "Linac M", "Spare" })
				using (new Answering(f => { Field<TextBox>(f, "txtName").Text = name; Click(f, "btnOK_Click"); }))
					Click(form, "btnAddMachine_Click");
			Assert.NotNull(Field<ComboBox>(form, "comboMachine").SelectedValue);
			// The Schedule tab reads the schedule combo's machine.
			Field<TabControl>(form, "tabControl1").SelectedIndex = 2;
			Assert.Equal("Linac N", Field<ComboBox>(form, "comboMachineSchedule").Text);
			// After a machine is removed both combos still choose one.
			Field<TabControl>(form, "tabControl1").SelectedIndex = 0;
			ListView machines = Field<ListView>(form, "lvMachines");
			// The focused item decides which machine the delete acts on.
			machines.FocusedItem = machines.FindItemWithText("Spare");
			// The confirmation box is answered Yes.
			using (new Answering(f => f.DialogResult = DialogResult.Yes))
				Click(form, "btnDeleteMachine_Click");
			Assert.Equal(2, machines.Items.Count);
			Assert.NotNull(Field<ComboBox>(form, "comboMachine").SelectedValue);
			Assert.NotNull(Field<ComboBox>(form, "comboMachineSchedule").SelectedValue);
			// And after one is edited.
			machines.FocusedItem = machines.FindItemWithText("Linac M");
			using (new Answering(f => { Field<TextBox>(f, "txtName").Text = "Linac K"; Click(f, "btnOK_Click"); }))
				Click(form, "btnViewMachine_Click");
			Assert.NotNull(Field<ComboBox>(form, "comboMachine").SelectedValue);
			Assert.NotNull(Field<ComboBox>(form, "comboMachineSchedule").SelectedValue);
			form.Dispose();
		}

		[Fact]
		public void ScheduleTabAddsReordersAndRemovesADaysDefinitions()
		{
			MachinesRow machine = TestDatabase.Machine("Linac S", CalculationMethods.IEC);
			Guid a = TestDatabase.Definition(machine, "A").ID, b = TestDatabase.Definition(machine, "B").ID, c = TestDatabase.Definition(machine, "C").ID;
			MainForm form = new MainForm();
			TestDatabase.Field<ComboBox>(form, "comboMachineSchedule").SelectedValue = machine.ID;
			// The day combo is set by index to the numeric value of Tuesday.
			TestDatabase.Field<ComboBox>(form, "comboDaySchedule").SelectedIndex = (int)DayOfWeek.Tuesday;
			ListBox unscheduled = TestDatabase.Field<ListBox>(form, "lbUnscheduled");
			ListBox scheduled = TestDatabase.Field<ListBox>(form, "lbScheduled");
			// Adding A, B and C in turn gives positions 0, 1 and 2. Moving index 2 up gives A, C,
			// B, and removing index 0 leaves C at 0 and B at 1.
			foreach (string name in new string[] { "A", "B", "C" })
			{
				unscheduled.SelectedIndex = unscheduled.FindStringExact(name);
				TestDatabase.Click(form, "AddExposureToSchedule");
			}
			scheduled.SelectedIndex = 2;
			TestDatabase.Click(form, "SwapUp");
			scheduled.SelectedIndex = 0;
			TestDatabase.Click(form, "RemoveExposureFromSchedule");
			// The asserts read fresh ScheduleDataTables, so they see only what the form stored.
			form.Dispose();

			// Tuesday holds C then B, A is off the schedule, the other days are untouched.
			Assert.Equal(-1, new ScheduleDataTable(a)[DayOfWeek.Tuesday].Position);
			Assert.Equal(1, new ScheduleDataTable(b)[DayOfWeek.Tuesday].Position);
			Assert.Equal(0, new ScheduleDataTable(c)[DayOfWeek.Tuesday].Position);
			Assert.Equal(-1, new ScheduleDataTable(c)[DayOfWeek.Wednesday].Position);
		}

		[Fact]
		public void BaselineWithAnEmptyChamberIsReportedAndNotTaken()
		{
			ExposureDefsRow def = TestDatabase.Definition(TestDatabase.Machine("Linac B", CalculationMethods.IEC), "B");
			ObteLix.GuiServices.Baseline.BaselineDlg dlg = new ObteLix.GuiServices.Baseline.BaselineDlg(def);
			// Chamber 1 is left empty, and every other field keeps what the dialog filled in.
			TestDatabase.Field<TextBox>(dlg, "txtChamber1").Text = "";
			string shown = null;
			using (new Answering(box => { shown = Answering.Text(box); box.Close(); }))
				TestDatabase.Click(dlg, "btnOK_Click");
			Assert.StartsWith("Attention", shown);
			// Anything other than OK means the dialog did not accept the baseline.
			Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
			dlg.Dispose();
		}

		[Fact]
		public void ComparerOrdersByTheGivenDaysSchedule()
		{
			MachinesRow machine = TestDatabase.Machine("Linac C", CalculationMethods.IEC);
			ExposureDefsRow a = TestDatabase.Definition(machine, "A"), b = TestDatabase.Definition(machine, "B");
			// Monday puts A before B and Thursday puts B before A, so each sort must follow the
			// day it is given.
			a.Schedule[DayOfWeek.Monday].Position = 0;
			b.Schedule[DayOfWeek.Monday].Position = 1;
			b.Schedule[DayOfWeek.Thursday].Position = 0;
			a.Schedule[DayOfWeek.Thursday].Position = 1;

			ExposureDefsDataTable defs = ExposureDefs.Get(machine.ID);
			// The table is indexed through IList, and the asserts expect a row's ToString to give
			// its name.
			System.Collections.IList list = defs;
			defs.Sort(new ScheduledExpDefsComparer(DayOfWeek.Monday));
			Assert.Equal("A", list[0].ToString());
			defs.Sort(new ScheduledExpDefsComparer(DayOfWeek.Thursday));
			Assert.Equal("B", list[0].ToString());
		}
	}
}
