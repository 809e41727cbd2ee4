using System;
using System.IO;
using System.Windows.Forms;
using DataAnalysisApp;
using ObteLix.ServiceLayer;
using Xunit;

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
			ExposuresRow exposure = new ExposuresRow();
			exposure.ExposureDefsRow = def;
			for (int i = 0; i < 10; i++)
				exposure.GetType().GetProperty("Chamber" + (i + 1)).SetValue(exposure, i == chamber ? dose : 100.0);
			exposure.Temperature = 22;
			exposure.Pressure = 760;
			exposure.BaselineID = baselineID;
			exposure.Save();
			return Exposures.FindByID(exposure.ID);
		}

		static string[] Row(ListView list, int index)
		{
			ListViewItem item = list.Items[index];
			return new[] { item.SubItems[0].Text, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[3].Text };
		}

		[Fact]
		public void CompareShowsBothExposuresAndTheDifference()
		{
			frmCompare form = new frmCompare();
			form.ShowExposures(Store(Guid.Empty, 7, 100), Store(Guid.Empty, 2, 102));
			ListView list = TestDatabase.Field<ListView>(form, "listView");
			Assert.Equal(new[] { "-X1", "100.000", "102.000", "2.000" }, Row(list, 2));
			// IEC flatness over the inner chambers -X1, Cax, X1: max / min in percent.
			Assert.Equal(new[] { "Flatness X %", "100.00", "102.00", "2.00" }, Row(list, 10));
			Assert.Equal(new[] { "Flatness Y %", "100.00", "100.00", "0.00" }, Row(list, 11));
		}

		[Fact]
		public void BaselineCompareGivesPercentOfTheBaselineOrSaysThereIsNone()
		{
			BaselinesRow baseline = new BaselinesRow();
			baseline.Chamber8 = 80;
			baseline.Save();
			frmBaselineCompare form = new frmBaselineCompare();
			form.ShowExposure(Store(baseline.ID, 7, 84));
			ListView list = TestDatabase.Field<ListView>(form, "listView");
			Assert.Equal(new[] { "Cax", "84.000", "80.000", "5.00" }, Row(list, 7));
			Assert.Equal(new[] { "X1", "100.000", "100.000", "0.00" }, Row(list, 8));

			form.ShowExposure(Store(Guid.Empty, 7, 84));
			Assert.Equal(0, list.Items.Count);
			Assert.Contains("no baseline", TestDatabase.Field<Label>(form, "lblExposure").Text);
		}

		[Fact]
		public void ExportWritesTheDefinitionAndTheChosenExposuresToTheFile()
		{
			Store(Guid.Empty, 7, 100);
			Store(Guid.Empty, 2, 102);
			string file = Path.Combine(Path.GetTempPath(), "ObteLixExport-" + Guid.NewGuid() + ".csv");
			frmExport form = new frmExport();
			TestDatabase.Field<ComboBox>(form, "comboMachine").SelectedValue = machine.ID;
			form.ExposureDefinitionID = def.ID;
			foreach (ListViewItem item in TestDatabase.Field<ListView>(form, "listView").Items)
				item.Checked = true;
			TestDatabase.Field<TextBox>(form, "txtFilename").Text = file;
			form.GetType().GetMethod("Finish", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, null);

			string[] lines = File.ReadAllText(file).Split(new[] { "\r\n" }, StringSplitOptions.None);
			File.Delete(file);
			Assert.Equal("Name,Machine,Energy,MUDose, MURate, Field size,SID, SSD, Buildup,Collimator Angle, Gantry Angle", lines[0]);
			Assert.StartsWith(def.Name + ",Linac D,", lines[1]);
			Assert.Equal(new[] { "", "" }, new[] { lines[2], lines[3] });
			Assert.StartsWith("Date,Temperature,Pressure,Constancy, -X2,", lines[4]);
			string date = DateTime.Now.ToShortDateString() + ",22,760,";
			Assert.Contains(date + "100,100,100,100,100,100,100,100,100,100,100,100,100,100,Inner,IEC,", lines);
			Assert.Contains(date + "100,100,102,100,100,100,100,100,100,100,100,100,102,102,Inner,IEC,", lines);
			Assert.Equal(8, lines.Length);
		}
	}
}
