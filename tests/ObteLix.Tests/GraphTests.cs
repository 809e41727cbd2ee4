using System.Collections;
using System.Drawing;
using System.Reflection;
using T128Control;
using Xunit;

namespace ObteLix.Tests
{
	public class GraphTests
	{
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
			graph.alData = new ArrayList { new string[] { "1", "2" }, Set(100, 100), Set(90, 110) };
			graph.DrawGraph();
			using (Bitmap shown = new Bitmap(248, 144))
				graph.DrawToBitmap(shown, new Rectangle(0, 0, 248, 144));
			FieldInfo low = typeof(T128Control.T128Control).GetField("limitLow", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo high = typeof(T128Control.T128Control).GetField("limitHigh", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal(90f, (float)low.GetValue(graph), 3);
			Assert.Equal(110f, (float)high.GetValue(graph), 3);
		}
	}
}
