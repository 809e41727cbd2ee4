using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static ObteLix.Tests.TestDatabase;

namespace ObteLix.Tests
{
	/// <summary>
	/// Answers the windows that a job opens modally on this thread: every 100 ms the topmost one,
	/// once it has been on top for a tick, is handed to act, from the window's own queue so that act
	/// may open the next (a message box's text is Text(box)). The tick's wait keeps act off a window
	/// whose Load lets messages through (DoEvents) and off the one under a dialog that is closing.
	/// </summary>
	internal sealed class Answering : IDisposable
	{
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		readonly List<Form> acting = new List<Form>();
		Form last;

		public Answering(Action<Form> act)
		{
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form top = null;
				foreach (Form f in new ArrayList(Application.OpenForms))
					if (f.Visible && f.Modal)
						top = f;
				bool settled = top == last;
				last = top;
				if (top != null && settled && !acting.Contains(top))
				{
					acting.Add(top);
					top.BeginInvoke((MethodInvoker)delegate { act(top); acting.Remove(top); });
				}
			};
			timer.Start();
		}

		public static string Text(Form box)
		{
			FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return text == null ? box.GetType().Name : (string)text.GetValue(box);
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}

	public class ShellTests
	{
		static void SetPassword(string password, bool logonRequired)
		{
			frmSetPassword f = new frmSetPassword();
			Field<TextBox>(f, "txtNewPsw").Text = password;
			Field<TextBox>(f, "txtConfirmPsw").Text = password;
			Field<CheckBox>(f, "chkLogonRequired").Checked = logonRequired;
			Click(f, "btnOK_Click");
		}

		[Fact]
		public void AdministratorLogOnAsksForThePasswordSet()
		{
			SetPassword("7600", true);
			Dispatcher shell = new Dispatcher();
			Click(shell, "Dispatcher_Load");	// a new start reads the flag
			List<string> seen = new List<string>();
			string typed = "wrong";
			using (new Answering(f =>
			{
				if (!(f is frmPassword))
				{
					seen.Add(f is frmAdministrator ? "Administrator" : Answering.Text(f));
					f.DialogResult = DialogResult.Cancel;
				}
				else if (seen.Contains(typed))
					f.DialogResult = DialogResult.Cancel;
				else
				{
					seen.Add(typed);
					Field<TextBox>(f, "txtPassword").Text = typed;
					Click(f, "btnOK_Click");
				}
			}))
			{
				Click(shell, "btnAdmin_Click");
				Assert.Equal(new[] { "wrong", "Password is not correct." }, seen);
				seen.Clear();
				typed = "7600";
				Click(shell, "btnAdmin_Click");
				Assert.Equal(new[] { "7600", "Administrator" }, seen);
			}
			SetPassword("", false);
		}

		/// <summary>
		/// Lays a project's build out at its place under \File Store, as ./start does.
		/// </summary>
		internal static void Place(string project, string place)
		{
			string repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
			if (!Directory.Exists("/File Store"))
			{
				Directory.CreateDirectory(repo + "/device/File Store");
				System.Diagnostics.Process.Start("ln", "-s '" + repo + "/device/File Store' '/File Store'").WaitForExit();
			}
			Directory.CreateDirectory("/File Store/" + place);
			foreach (string file in Directory.GetFiles(repo + "/" + project + "/bin/Debug"))
				File.Copy(file, "/File Store/" + place + "/" + Path.GetFileName(file), true);
		}

		/// <summary>
		/// Activates a launcher's list entry: the command line of the program it starts, found among
		/// this process's children (and closed), or the message it shows instead.
		/// </summary>
		static string Started(Form launcher, string list, int entry)
		{
			string started = null;
			string me = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
			Thread watch = new Thread(() =>
			{
				for (int i = 0; i < 300 && started == null; i++, Thread.Sleep(100))
					foreach (string proc in Directory.GetDirectories("/proc"))
						try
						{
							string cmd = File.ReadAllText(proc + "/cmdline").Replace('\0', ' ');
							if (cmd.Contains("/File Store/") && File.ReadAllText(proc + "/stat").Split(')')[1].Split(' ')[2] == me)
							{
								started = cmd;
								System.Diagnostics.Process.GetProcessById(int.Parse(Path.GetFileName(proc))).Kill();
							}
						}
						catch (Exception) { }
			});
			watch.Start();
			ListView items = Field<ListView>(launcher, list);
			launcher.GetType().GetField("bypass", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(launcher, false);
			items.Items[entry].Selected = true;
			using (new Answering(f => { started = Answering.Text(f); f.Close(); }))
				launcher.GetType().GetMethod(list + "_ItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(launcher, new object[] { items, EventArgs.Empty });
			watch.Join();
			return started;
		}

		[Fact]
		public void AdministratorListStartsDatabaseManager()
		{
			Place("DatabaseManager", "Control Panel");
			frmAdministrator admin = new frmAdministrator();
			admin.Show();
			Field<TabControl>(admin, "tabControl1").SelectedIndex = 1;
			string started = Started(admin, "listView2", 2);	// Database
			admin.Close();
			Assert.Contains("/File Store/Control Panel/DatabaseManager.exe", started);
		}

		[Fact]
		public void DailyUserListStartsItsProgram()
		{
			Place("QuickMeasure", "7600");
			frmUser user = new frmUser();
			user.Show();
			string started = Started(user, "listView1", 2);	// Quick Measure
			user.Close();
			Assert.Contains("/File Store/7600/QuickMeasure.exe", started);
		}
	}
}
