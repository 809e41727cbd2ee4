/*
 * Drives the DatabaseManager form through its button handlers, as a user would, and checks the
 * database setting and the files left behind. Each test instance points
 * SystemSettings.DatabaseFile at a file in its own temporary folder. Dispose puts the earlier
 * value back, then deletes the folder. Press answers every message box with Yes and records its
 * text, so tests can check which boxes appeared and in what order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Windows.Forms;
using DatabaseManager;
using ObteLix.Util;
using Xunit;
using static ObteLix.Tests.TestDatabase;

namespace ObteLix.Tests
{
	public class DatabaseManagerTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "DatabaseManagerTests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
		/// <summary>
		/// Field initializers run before the constructor body, so this captures the setting before
		/// the constructor changes it.
		/// </summary>
		readonly string before = SystemSettings.DatabaseFile;
		readonly Form1 form = new Form1();
		readonly List<string> shown = new List<string>();

		// The database in use is one of this test's own, so that a fault reaches no other.
		public DatabaseManagerTests()
		{
			Directory.CreateDirectory(dir);
			SystemSettings.DatabaseFile = dir + "/InUse.sdf";
		}

		public void Dispose()
		{
			SystemSettings.DatabaseFile = before;
			Directory.Delete(dir, true);
		}

		// Presses a button of the form as the user does, each message box answered Yes (or OK).
		void Press(string handler)
		{
			// Texts are appended in the order the boxes open, which the expected sequences rely
			// on.
			using (new Answering(f => { shown.Add(Answering.Text(f)); f.DialogResult = DialogResult.Yes; }))
				Click(form, handler);
		}

		[Fact]
		public void CreateMoveAndCompactTheDatabase()
		{
			string created = dir + "/Test.sdf", moved = dir + "/Moved.sdf";
			Field<TextBox>(form, "txtDatabaseFile").Text = created;
			Press("btnCreateDatabase_Click");
			Assert.Equal(created, SystemSettings.DatabaseFile);
			Field<TextBox>(form, "txtMoveDestination").Text = moved;
			Press("btnMove_Click");
			Assert.False(File.Exists(created));
			Assert.Equal(moved, SystemSettings.DatabaseFile);
			Press("btnCompact_Click");
			// The move's confirmation box comes before its completion box; answering it Yes lets
			// the move go ahead.
			Assert.Equal(new[] { "Database created", "Source database will be removed.\r\nContinue?", "Move completed.", "Compact completed." }, shown);
			Assert.False(File.Exists(moved + ".tmp"));
			// The compacted file is the database, with its default rows.
			SqlCeConnection conn = new SqlCeConnection("Data Source=" + moved);
			conn.Open();
			SqlCeCommand cmd = conn.CreateCommand();
			cmd.CommandText = "SELECT COUNT(*) FROM ScaleFactors";
			Assert.NotEqual(0, Convert.ToInt32(cmd.ExecuteScalar()));
			conn.Close();
		}

		[Fact]
		public void FailedCreateKeepsTheDatabaseSetting()
		{
			Field<TextBox>(form, "txtDatabaseFile").Text = dir + "/no such folder/Test.sdf";
			Press("btnCreateDatabase_Click");
			// Only the one box shows, and the setting still names the file the constructor chose.
			Assert.Single(shown);
			Assert.Equal(dir + "/InUse.sdf", SystemSettings.DatabaseFile);
		}
	}
}
