using System;
using System.Collections;
using System.Windows.Forms;

namespace T128Example
{
	/// <summary>
	/// The one example of the T128Control library: a window that graphs ten chamber readings
	/// of two data sets passed in by this example.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			T128Control.T128Control graph = new T128Control.T128Control();
			graph.Dock = DockStyle.Fill;
			graph.YAxisName = "Dose";
			graph.XAxisName = "Chamber";

			ArrayList data = new ArrayList();
			data.Add(new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" });
			data.Add(DataSet("Baseline", new float[] { 100, 101, 99, 100, 102, 100, 98, 100, 101, 100 }));
			data.Add(DataSet("Today", new float[] { 99, 103, 98, 101, 104, 100, 95, 101, 100, 99 }));
			graph.alData = data;
			graph.DrawGraph();

			Form form = new Form();
			form.Text = "T128Control example";
			form.Width = 480;
			form.Height = 320;
			form.Controls.Add(graph);
			Application.Run(form);
		}

		private static T128Control.DataSets DataSet(string description, float[] values)
		{
			T128Control.DataSets set = new T128Control.DataSets();
			set.strDesc = description;
			set.arfData = values;
			return set;
		}
	}
}
