/*
 * Drives the data-analysis screens end to end against the test database. Each test stores
 * exposures of a new definition with chosen chamber doses, starts a frmDataAnalysis action by
 * calling its click handler, and answers the forms that open through the handler given to
 * Answering. It then checks what those forms showed or what the database holds. Store writes the
 * rows, and Pick steers ExposureDlg to them in queue order. The constructor and Dispose bracket
 * every test with TestDatabase.Use and Restore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataAnalysisApp;
using ObteLix.ServiceLayer;
using Xunit;
using static ObteLix.Tests.TestDatabase;

namespace ObteLix.Tests
{
	public class AnalysisTests : IDisposable
	{
		MachinesRow machine;
		ExposureDefsRow def;

		public AnalysisTests()
		{
			TestDatabase.Use();
			machine = TestDatabase.Machine("Linac D", CalculationMethods.IEC);
			// The first four characters of a new GUID give each test's definition a name of its
			// own.
			def = TestDatabase.Definition(machine, "6MV " + Guid.NewGuid().ToString().Substring(0, 4));
		}

		public void Dispose()
		{
			TestDatabase.Restore();
		}

		/// <summary>
		/// Stores an exposure of the definition: every chamber 100 cGy but the one given.
		/// </summary>
		ExposuresRow Store(Guid baselineID, int chamber, double dose)
		{
			return Store(baselineID, i => i == chamber ? dose : 100.0);
		}

		/// <summary>
		/// Stores an exposure of the definition, of the given dose for each chamber index.
		/// </summary>
		ExposuresRow Store(Guid baselineID, Func<int, double> dose)
		{
			ExposuresRow exposure = new ExposuresRow();
			exposure.ExposureDefsRow = def;
			// Index i goes to property Chamber(i+1), so index 7 is Chamber8, which the baseline
			// test sets and expects under the Cax caption.
			for (int i = 0; i < 10; i++)
				exposure.GetType().GetProperty("Chamber" + (i + 1)).SetValue(exposure, dose(i));
			exposure.Temperature = 22;
			exposure.Pressure = 760;
			exposure.BaselineID = baselineID;
			exposure.Save();
			// The row handed back is the one found again by its ID after saving, not the object
			// that was filled in.
			return Exposures.FindByID(exposure.ID);
		}

		/// <summary>
		/// Answers ExposureDlg as the user does: the machine, the definition, the next of the
		/// exposures and Select; Cancel once none is left.
		/// </summary>
		void Pick(Form dlg, Queue<ExposuresRow> exposures)
		{
			if (exposures.Count == 0)
			{
				Click(dlg, "btnCancel_Click");
				return;
			}
			ExposuresRow exposure = exposures.Dequeue();
			ComboBox machines = Field<ComboBox>(dlg, "comboMachine"), defs = Field<ComboBox>(dlg, "comboDefinition");
			// First throws when no item matches, so a machine, definition or exposure that the
			// dialog does not list fails the test here instead of leaving the selection empty.
			machines.SelectedItem = machines.Items.Cast<MachinesRow>().First(m => m.ID == machine.ID);
			defs.SelectedItem = defs.Items.Cast<ExposureDefsRow>().First(d => d.ID == def.ID);
			ListBox list = Field<ListBox>(dlg, "listExposures");
			list.SelectedItem = list.Items.Cast<ExposuresRow>().First(x => x.ID == exposure.ID);
			Click(dlg, "btnSelect_Click");
		}

		static string[] Row(ListView list, int index)
		{
			ListViewItem item = list.Items[index];
			// Yields the caption and three value columns of a row, e.g. "-X1", the first
			// exposure's value, the second's, and their difference.
			return new[] { item.SubItems[0].Text, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[3].Text };
		}

		[Fact]
		public void CompareShowsBothExposuresAndTheDifference()
		{
			// Every chamber is 100 cGy apart from index 2 (-X1) of the second exposure, which is
			// 102; the first exposure's index 7 is set to 100 like the rest.
			Queue<ExposuresRow> picks = new Queue<ExposuresRow>(new[] { Store(Guid.Empty, 7, 100), Store(Guid.Empty, 2, 102) });
			ListView list = null;
			using (new Answering(f =>
			{
				if (f is ExposureDlg)
					Pick(f, picks);
				else
				{
					list = Field<ListView>(f, "listView");
					Click(f, "btnDone_Click");
				}
			}))
				Click(new frmDataAnalysis(), "btnCompare_Click");
			// Row 2 is -X1: 102 - 100 gives the 2.000 difference.
			Assert.Equal(new[] { "-X1", "100.000", "102.000", "2.000" }, Row(list, 2));
			// IEC flatness over the inner chambers -X1, Cax, X1: max / min in percent.
			Assert.Equal(new[] { "Flatness X %", "100.00", "102.00", "2.00" }, Row(list, 10));
			// No Y chamber changes, so Y flatness is 100 / 100 = 100.00 in both exposures.
			Assert.Equal(new[] { "Flatness Y %", "100.00", "100.00", "0.00" }, Row(list, 11));
		}

		[Fact]
		public void BaselineCompareGivesPercentOfTheBaselineOrSaysThereIsNone()
		{
			BaselinesRow baseline = new BaselinesRow();
			baseline.Chamber8 = 80;
			baseline.Save();
			// Both exposures hold 84 at index 7 (Cax), but only the first points to the baseline,
			// whose Chamber8 is 80.
			Queue<ExposuresRow> picks = new Queue<ExposuresRow>(new[] { Store(baseline.ID, 7, 84), Store(Guid.Empty, 7, 84) });
			string[][] rows = null;
			int count = -1;
			string label = null;
			using (new Answering(f =>
			{
				if (f is ExposureDlg)
					Pick(f, picks);
				else
				{
					ListView list = Field<ListView>(f, "listView");
					rows = new[] { Row(list, 7), Row(list, 8) };
					// The counts and label are read after opening the exposure that has no
					// baseline; the assertions below expect an empty list and a label saying so.
					Click(f, "btnOpen_Click");	// the exposure without a baseline
					count = list.Items.Count;
					label = Field<Label>(f, "lblExposure").Text;
					Click(f, "btnDone_Click");
				}
			}))
				Click(new frmDataAnalysis(), "btnBaselineCompare_Click");
			// Cax: (84 - 80) / 80 × 100 gives 5.00 percent.
			Assert.Equal(new[] { "Cax", "84.000", "80.000", "5.00" }, rows[0]);
			Assert.Equal(new[] { "X1", "100.000", "100.000", "0.00" }, rows[1]);
			Assert.Equal(0, count);
			Assert.Contains("no baseline", label);
		}

		[Fact]
		public void ExposureShowsTheStoredValuesAndRemoveDeletesIt()
		{
			// Chamber i (in dose index order, as the captions name them) holds 90 + i cGy.
			ExposuresRow stored = Store(Guid.Empty, i => 90 + i);
			Queue<ExposuresRow> picks = new Queue<ExposuresRow>(new[] { stored });
			// The first ten boxes follow dose index order, Constancy at index 0 to X2 at 9,
			// matching Store's chamber indices.
			string[] boxes = { "txtConstancy", "txtXn2", "txtXn1", "txtY2", "txtY1", "txtYn2", "txtYn1", "txtCax", "txtX1", "txtX2",
				"txtFlatnessX", "txtFlatnessY", "txtSymmetryX", "txtSymmetryY" };
			string[] shown = null;
			using (new Answering(f =>
			{
				if (f is ExposureDlg)
					Pick(f, picks);	// then Cancel to the picker that follows the removal
				else if (f is frmExposure)
				{
					shown = boxes.Select(b => Field<Control>(f, b).Text).ToArray();
					Click(f, "btnDelete_Click");
					Click(f, "btnDone_Click");
				}
				else
					f.DialogResult = DialogResult.Yes;	// Remove exposure?
			}))
				Click(new frmDataAnalysis(), "btnExposure_Click");
			// Index i holds 90 + i, so the ten boxes read 90.000 to 99.000.
			Assert.Equal(Enumerable.Range(90, 10).Select(d => d + ".000"), shown.Take(10));
			// The flatness and symmetry boxes are compared, to two decimals, with the values on
			// the row read back by Store.
			Assert.Equal(new[] { stored.FlatnessX, stored.FlatnessY, stored.SymmetryX, stored.SymmetryY }.Select(v => v.ToString("F2")), shown.Skip(10));
			// After the Yes answer to the removal question, the exposure can no longer be found by
			// its ID.
			Assert.Null(Exposures.FindByID(stored.ID));
		}

		[Fact]
		public void TrendPlotsTheExposuresBetweenTheDatesWithinTheCriteriaLimits()
		{
			PassFailCriteriaRow criteria = new PassFailCriteriaRow();
			criteria.FlatPct = 3;
			criteria.Save();
			def.PassFailCriteriaID = criteria.ID;
			def.Save();
			// Exposures 20, 10, 5 and 0 days ago, of IEC flatness X 101 to 104 (-X1 over the others).
			for (int i = 0; i < 4; i++)
			{
				// Exposure i has -X1 at 101 + i with the other chambers at 100, so its IEC
				// flatness X is 101 + i, e.g. 103 for i = 2.
				ExposuresRow exposure = Store(Guid.Empty, 2, 101 + i);
				exposure.DateStamp = DateTime.Now.AddDays(new[] { -20, -10, -5, 0 }[i]);
				typeof(DBBaseRow).GetField("m_bChanged", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(exposure, true);
				((DBBaseRow)exposure).Save();	// ExposuresRow's own Save stamps it now
			}
			// Select with a machine that has no definitions yet leaves the dialog open.
			Guid empty = TestDatabase.Machine("Linac E", CalculationMethods.IEC).ID;
			// This dialog is opened and closed outside Answering, only to check the machine
			// without definitions.
			ExposureDefDlg dlg = new ExposureDefDlg();
			dlg.Show();
			Field<ComboBox>(dlg, "comboMachine").SelectedValue = empty;
			Click(dlg, "btnSelect_Click");
			Assert.Equal(DialogResult.None, dlg.DialogResult);
			dlg.Close();
			SydaRo.Points[] points = null;
			using (new Answering(f =>
			{
				if (f is ExposureDefDlg)
				{
					Field<ComboBox>(f, "comboMachine").SelectedValue = machine.ID;
					Field<ComboBox>(f, "comboDefinition").SelectedValue = def.ID;
					Click(f, "btnSelect_Click");
					return;
				}
				Field<ComboBox>(f, "comboParameter").SelectedIndex = 10;	// Flatness X
				// The window from 12 to 5 days ago keeps the exposures from 10 and 5 days ago, at
				// 102 and 103; those from 20 days ago and today fall outside it.
				Field<DateTimePicker>(f, "dtpStart").Value = DateTime.Today.AddDays(-12);
				Field<DateTimePicker>(f, "dtpEnd").Value = DateTime.Today.AddDays(-5);
				// The series is taken while the form is still open, before Done closes it.
				points = (SydaRo.Points[])Field<SydaRo.Chart>(f, "Chart").Series[0];
				Click(f, "btnDone_Click");
			}))
				Click(new frmDataAnalysis(), "btnTrend_Click");
			Assert.Equal(new[] { "102.00", "103.00" }, points.Select(p => p.Value.ToString("F2")));
			// IEC flatness is near 100: the limits are 100 -+ the criteria's 3 %.
			Assert.Equal(new[] { "97..103", "97..103" }, points.Select(p => p.DrawLimitLine ? p.ErrorMin + ".." + p.ErrorMax : "none"));
		}

		[Fact]
		public void ExportWritesTheDefinitionAndTheChosenExposuresToTheFile()
		{
			Store(Guid.Empty, 7, 100);
			Store(Guid.Empty, 2, 102);
			// A new GUID in the temp file name keeps repeated runs apart, and the file is deleted
			// once read.
			string file = Path.Combine(Path.GetTempPath(), "ObteLixExport-" + Guid.NewGuid() + ".csv");
			frmExport form = new frmExport();
			TestDatabase.Field<ComboBox>(form, "comboMachine").SelectedValue = machine.ID;
			form.ExposureDefinitionID = def.ID;
			foreach (ListViewItem item in TestDatabase.Field<ListView>(form, "listView").Items)
				item.Checked = true;
			TestDatabase.Field<TextBox>(form, "txtFilename").Text = file;
			// Finish is not public, so it is reached by reflection.
			form.GetType().GetMethod("Finish", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, null);

			// The lines are split on CRLF, the separator the file is expected to use.
			string[] lines = File.ReadAllText(file).Split(new[] { "\r\n" }, StringSplitOptions.None);
			File.Delete(file);
			Assert.Equal("Name,Machine,Energy,MUDose, MURate, Field size,SID, SSD, Buildup,Collimator Angle, Gantry Angle", lines[0]);
			Assert.StartsWith(def.Name + ",Linac D,", lines[1]);
			// Two blank lines separate the definition from the exposure header.
			Assert.Equal(new[] { "", "" }, new[] { lines[2], lines[3] });
			Assert.StartsWith("Date,Temperature,Pressure,Constancy, -X2,", lines[4]);
			string date = DateTime.Now.ToShortDateString() + ",22,760,";
			Assert.Contains(date + "100,100,100,100,100,100,100,100,100,100,100,100,100,100,Inner,IEC,", lines);
			// The exposure with -X1 at 102 is told apart from the all-100 one by three of its
			// columns.
			Assert.Contains(date + "100,100,102,100,100,100,100,100,100,100,100,100,102,102,Inner,IEC,", lines);
			Assert.Equal(8, lines.Length);
		}
	}
}
