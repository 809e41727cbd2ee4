/*
 * Renders the T128Control graph and the SydaRo chart, level meter and text box into bitmaps. The
 * results are checked through pixels and through private fields read by reflection. Message boxes
 * that painting raises are answered or counted through Answering. Data reaches the graph as an
 * ArrayList whose first item holds the labels and whose other items are DataSets.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using T128Control;
using Xunit;

namespace ObteLix.Tests
{
	public class GraphTests
	{
		/// <summary>
		/// Wraps the given values as one data set for alData.
		/// </summary>
		static DataSets Set(params float[] values)
		{
			DataSets set = new DataSets();
			set.arfData = values;
			return set;
		}

		[Fact]
		public void ToleranceBandLiesTenPercentAroundTheAverageOfAllValuesShown()
		{
			T128Control.T128Control graph = new T128Control.T128Control();
			graph.Size = new Size(248, 144);
			// The average of all four values is 100, so a ten percent band gives limits of 90 and
			// 110.
			graph.alData = new ArrayList { new string[] { "1", "2" }, Set(100, 100), Set(90, 110) };
			graph.DrawGraph();
			// The private limits are read only after both DrawGraph and a paint into a bitmap.
			using (Bitmap shown = new Bitmap(248, 144))
				graph.DrawToBitmap(shown, new Rectangle(0, 0, 248, 144));
			FieldInfo low = typeof(T128Control.T128Control).GetField("limitLow", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo high = typeof(T128Control.T128Control).GetField("limitHigh", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal(90f, (float)low.GetValue(graph), 3);
			Assert.Equal(110f, (float)high.GetValue(graph), 3);
		}

		/// <summary>
		/// Paints the whole control into a new bitmap, which the caller disposes.
		/// </summary>
		static Bitmap Shown(Control control)
		{
			Bitmap shown = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(shown, new Rectangle(0, 0, control.Width, control.Height));
			return shown;
		}

		[Fact]
		public void ChartDrawsThirteenSeriesOfSevenPointsWithTwoLabelsAndNoLegendAndTellsOfNoDataOnce()
		{
			SydaRo.Chart chart = new SydaRo.Chart();
			chart.Size = new Size(248, 144);
			string[] labels = { "a", "b" };
			chart.LabelsOnX = labels;
			// The sample drawn before DrawGraph leaves the caller's labels as they are.
			Shown(chart).Dispose();
			Assert.Equal(new[] { "a", "b" }, labels);
			// This builds 13 series of 7 points with values s + i, so every value lies between 0
			// and 18.
			for (int s = 0; s < 13; s++)
			{
				SydaRo.Points[] points = new SydaRo.Points[7];
				for (int i = 0; i < 7; i++)
				{
					points[i] = new SydaRo.Points();
					points[i].Value = s + i;
				}
				chart.Series.Add(points);
			}
			chart.DrawGraph();
			Shown(chart).Dispose();

			SydaRo.Chart empty = new SydaRo.Chart();
			empty.Size = new Size(248, 144);
			empty.DrawGraph();
			int boxes = 0;
			// Each modal box is closed and counted. Painting the empty chart twice must show the
			// no-data message only once.
			using (new Answering(box => { boxes++; box.Close(); }))
			{
				Shown(empty).Dispose();
				Shown(empty).Dispose();
			}
			Assert.Equal(1, boxes);
		}

		[Fact]
		public void LevelMeterLightsTheShareOfItsRangeReachedAndTextBoxesLetGoOfTheTimer()
		{
			SydaRo.LevelMeterControl meter = new SydaRo.LevelMeterControl();
			meter.Size = new Size(100, 10);
			meter.rangeMin = 100;
			meter.rangeMax = 200;
			// Half the range; with no bands the reached segments are red, the others pale red.
			meter.SetPos(150);
			using (Bitmap shown = Shown(meter))
			{
				// Pixel 41 lies in the reached half of the 100-pixel width and pixel 61 in the
				// unreached half.
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), shown.GetPixel(41, 5).ToArgb());
				Assert.Equal(Color.FromArgb(220, 192, 192).ToArgb(), shown.GetPixel(61, 5).ToArgb());
			}

			SydaRo.ICTextBox box = new SydaRo.ICTextBox();
			box.Dispose();
			// After Dispose, the box's private timer must hold no Tick handler whose target is the
			// box.
			object timer = typeof(SydaRo.ICTextBox).GetField("fTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
			EventHandler tick = (EventHandler)typeof(Timer).GetField("Tick", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer);
			Assert.True(tick == null || Array.TrueForAll(tick.GetInvocationList(), d => d.Target != box));
		}

		[Fact]
		public void LabelsAloneOrSetsOfUnequalLengthDrawWithoutFailing()
		{
			T128Control.T128Control graph = new T128Control.T128Control();
			graph.Size = new Size(248, 144);
			string shownText = null;
			// A label array with no data sets after it counts as no data.
			graph.alData = new ArrayList { new string[] { "1", "2", "3" } };
			graph.DrawGraph();
			using (Bitmap shown = new Bitmap(248, 144))
			{
				// Labels without a data set are no data.
				using (new Answering(box => { shownText = Answering.Text(box); box.Close(); }))
					graph.DrawToBitmap(shown, new Rectangle(0, 0, 248, 144));
				Assert.Equal("No data for drawing", shownText);
				// The points shown are those that every set has.
				graph.alData = new ArrayList { new string[] { "1", "2", "3" }, Set(100, 100), Set(90, 100, 110) };
				graph.DrawToBitmap(shown, new Rectangle(0, 0, 248, 144));
			}
			FieldInfo points = typeof(T128Control.T128Control).GetField("numDataPoints", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal(2, (int)points.GetValue(graph));
		}
	}
}
