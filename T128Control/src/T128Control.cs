/*
 * A Windows Forms control that draws one or more float series as a line chart. Each point is
 * checked against a ±10% band around the mean of all plotted values. The chart is drawn into an
 * off-screen bitmap and copied to the screen in one step. Until DrawGraph is called, each paint
 * shows a five-point placeholder ramp. After that, it reads alData: element 0 is a string array of
 * x-axis labels and each later element is a DataSets. Most layout distances scale with the
 * control's size against a 248 by 144 reference, and values map to pixel rows by value /
 * axisMaxValue * 90 * kludgeY above the origin.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace T128Control
{
	/// <summary>
	/// One series, stored in alData from index 1 on; drawing reads only arfData.
	/// </summary>
	public class DataSets
	{
		private float[] arData;
		private string desc;
		public	DataSets()
		{
		}
		public string strDesc
		{
			set {desc = value;}
			get {return desc;}
		}
		public float[] arfData
		{
			set {arData = value;}
			get {return arData;}
		}
	}
	
	public class T128Control : Control
	{
		private static Color[] itemColors = new Color[]
		{
			Color.FromArgb(65,105,225), Color.FromArgb(0,0,255),
			Color.FromArgb(0,255,127), Color.FromArgb(189,183,107), 
			Color.FromArgb(0,0,0), Color.FromArgb(154,205,50),
			Color.FromArgb(205,92,92), Color.FromArgb(32,178,170),
			Color.FromArgb(0,191,255), Color.FromArgb(192,192,192),
			Color.FromArgb(255,0,255), Color.FromArgb(255,0,0),
			Color.FromArgb(255,255,255)
		};
		private DataSets ds;
		private ArrayList alDataSets = new ArrayList();
		private string nameOfYAxis = "Value";
		private string nameOfXAxis = "Chamber";
		private int numDataSets = 1;
		private int numDataPoints = 5;
		private Random rand = new Random();
		private bool flagLoad = true; // First time files were loaded
		private float limitLow = 0.0f;
		private float limitHigh = 0.0f;
		private Font fntLabels = new Font("Tahoma",7,FontStyle.Regular);
		
		public T128Control()
		{
			// Replaces the initializer's empty list, so alData is null until assigned; in data
			// mode a null list is reported as having no data.
			alDataSets = null;
			ds = null;
		}
		
		/// <summary>
		/// Left empty so the control is not erased before OnPaint; DrawLine covers the whole client
		/// area with its own white bitmap.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Do not paint background
		}

		private void DrawLine(Graphics e)
		{
			Point[] Points;
			string[] strFormats;
			char[] nameYaxisChars;
			Point pntStart = new Point();
			Point pntEnd = new Point();
			SizeF strSize;
			int i;
			int x;
			int y,width,height;
			int limitHigh1, limitLow1,newpoint;
			// Scale factors against the 248 by 144 reference; at 496 by 288 both are 2, doubling
			// every scaled offset and length.
			float kludgeX = ((float)Width)/248.0f;
			float kludgeY = ((float)Height)/144.0f;
			Point pntZero = new Point(35,(int)(110.0f*kludgeY));
			float offsetX = 15.0f * kludgeX;
			float stepY = 18.0f * kludgeY;
			float lenYaxis = 95.0f * kludgeY;
			// Length of x-axis
			float lenXaxis = 180.0f * kludgeX; 
			float valueNameY = ((float)pntZero.Y)-lenYaxis;
			float valueNameX = ((float)pntZero.X) + (int)lenXaxis;
			float yLabelDescOffset = 2.0f * kludgeX;
			float offYaxisMark = 3.0f * kludgeX;
			float offXaxisMark = 3.0f * kludgeY;
			float xLabelDescOffset = 2.0f * kludgeY;
			float axisMaxValue = (float)0.0;
			x = 0;
			y = 0;
			width = base.Width;
			height = base.Height;
			int a,b;
			// Index 0 holds labels, so checking starts at 1; a null or empty series shows a
			// message box and the paint ends without drawing.
			if(flagLoad == false)
			{
				if((alDataSets == null) || (alDataSets.Count < 2))
				{
					MessageBox.Show("No data for drawing");
					return;
				}
				for(a = 1; a <= (alDataSets.Count-1); a++)
				{
					ds = null;
					ds = (DataSets)alDataSets[a];
					if((ds == null) || (ds.arfData.Length == 0))
					{
						MessageBox.Show("Data set " + a.ToString() + " is empty");
						return;
					}
				}
			}
			if(flagLoad == true)
			{
				numDataPoints = 5;
				numDataSets = 1;
			}
			else
			{
				numDataSets = alDataSets.Count-1;
				// The point count is that of the shortest data set checked above, so every set
				// has at least this many values.
				numDataPoints = ds.arfData.Length;
				for(a = 1; a <= numDataSets; a++)
					numDataPoints = Math.Min(numDataPoints, ((DataSets)alDataSets[a]).arfData.Length);
			}
			// In data mode strFormats becomes alDataSets[0], which must be a string[] covering
			// every point index that gets a label.
			strFormats = new string[numDataPoints];
			for(i=0;i<numDataPoints;i++)
				if(flagLoad == true)
					strFormats[i] = i.ToString();
				else
					strFormats = (string[])alDataSets[0];
			Points = new Point[numDataPoints];
			Bitmap Buffer = new Bitmap(width,height);
			Graphics g = Graphics.FromImage(Buffer);
			g.Clear(Color.White);
			SolidBrush brush = new SolidBrush(Color.Black);
			Pen pen = new Pen(Color.Black);
			g.DrawRectangle(pen,0,0,base.Width-1,base.Height-1);
			g.DrawLine(pen, pntZero.X, (int)valueNameY, pntZero.X, pntZero.Y);
			float stepX;
			// Over ten points the points span the full axis; otherwise they are inset by offsetX
			// at both ends. With kludgeX 1 and 5 points, stepX = (180 - 30) / 4 = 37.5, giving X
			// 50, 87, 125, 162, 200.
			if(numDataPoints > 10)
			{
				stepX = lenXaxis / (numDataPoints - 1);
				g.DrawLine(pen, pntZero.X, pntZero.Y, ((int)valueNameX + (int)(lenXaxis / 30.0f)), pntZero.Y);
			}
			else
			{
				stepX = (lenXaxis - offsetX * 2) / (numDataPoints-1);
				g.DrawLine(pen, pntZero.X, pntZero.Y, (int)valueNameX, pntZero.Y);
			}
			SizeF blank = g.MeasureString("S", fntLabels);
			strSize = g.MeasureString(this.nameOfXAxis, this.fntLabels);
			// Splits the space below the axis into three equal gaps: axis to tick labels, tick
			// labels to axis name, and axis name to bottom edge.
			xLabelDescOffset = ((float)height-pntZero.Y-strSize.Height*2.0f)/3.0f;
			g.DrawString(this.nameOfXAxis, this.fntLabels, brush, 
				(float)pntZero.X+(int)((lenXaxis-strSize.Width)/2.0f),
				(float)pntZero.Y+(int)(xLabelDescOffset*2.0f+strSize.Height));
			// limitHigh first accumulates the sum of all values of all sets, then becomes their
			// average and finally the upper band edge.
			limitHigh = 0.0f;
			// In placeholder mode the maximum and the band centre are both fixed at 4; otherwise
			// the loop sums and takes the maximum over the first numDataPoints values of each set.
			for(a = 1; a <= numDataSets; a++)
			{
				if(flagLoad == true)
				{
					axisMaxValue = 4.0f;
					limitHigh = axisMaxValue;
					continue;
				}
				ds = null;
				ds = (DataSets)alDataSets[a];
				for(b = 0; b < numDataPoints; b++)
				{
					limitHigh += ds.arfData[b];
					if(axisMaxValue < ds.arfData[b])
						axisMaxValue = ds.arfData[b];
				}
				
			}
			// stepValue is a quarter of the raw maximum, so the y labels run up to 5 * stepValue,
			// the maximum after the 1.25 headroom; a maximum of 80 gives labels 0, 20, …, 100 and
			// axisMaxValue 100.
			float stepValue = axisMaxValue / 4.0f;
			axisMaxValue *= 1.25f;
			if(flagLoad == false)
			{
				// Calculate avarage value
				limitHigh /= numDataPoints * numDataSets;
			}
			// Calculate 10% tolerance
			limitLow = 0.9f * limitHigh;
			limitHigh *= 1.1f;
			// Pixel rows of the band edges and of the value 100, using the same mapping as the
			// points, where larger values give smaller rows. In placeholder mode the band is 3.6
			// to 4.4 on an axis topped at 5.
			limitHigh1 = pntZero.Y - (int)((limitHigh / axisMaxValue)*90.0f*kludgeY);
			newpoint = pntZero.Y - (int)(100.0f / axisMaxValue*90.0f*kludgeY);
			limitLow1 = pntZero.Y - (int)((limitLow / axisMaxValue)*90.0f*kludgeY);
			// Center x-axis arrows
			for(i=0; i<numDataPoints; i++)
			{
				if(i == 0)
					if(numDataPoints <= 10)
						Points[i].X = pntZero.X + (int)offsetX;
					else Points[i].X = pntZero.X;
				else
					Points[i].X = Points[0].X + (int)(stepX*i);
			}
			for(a = 1; a <= numDataSets; a++)
			{
				// All series are drawn in blue; the brush is reset for each set because point
				// marking switches it to red and back.
				pen.Color = Color.Blue;
				brush.Color = Color.Black;
				if(flagLoad == false)
				{
					ds = null;
					ds = (DataSets)alDataSets[a];
				}
				// Placeholder points stand for the values 0 to 4, since 0.2 * b * 90 equals b / 5
				// * 90 on the 0 to 5 axis.
				for(b = 0; b < numDataPoints; b++)
					if(flagLoad == false)
						Points[b].Y = pntZero.Y - (int)(ds.arfData[b]
							/axisMaxValue*90.0f*kludgeY);
					else Points[b].Y = pntZero.Y-(int)(0.2f*b*90.0f*kludgeY);

				for(i=0; i<numDataPoints-1; i++)
				{
					// A point is red when its row lies on or past either band edge, or at or above
					// the row for 100; row truncation makes a value equal to an edge count as
					// outside.
					if((Points[i].Y <= limitHigh1) || (Points[i].Y >= limitLow1) || (Points[i].Y <= newpoint))
					{
						brush.Color = Color.Red;
						g.FillEllipse(brush, Points[i].X-1,
							Points[i].Y-1, 3, 3);
						brush.Color = Color.Black;
					}
					else
						g.FillEllipse(brush, Points[i].X-1,
							Points[i].Y-1, 3, 3);
					g.DrawLine(pen,Points[i].X,Points[i].Y, 
						Points[i+1].X,Points[i+1].Y);
				}
				// Draw the last point
				if((Points[numDataPoints-1].Y <= limitHigh1) || (Points[numDataPoints-1].Y >= limitLow1) || (Points[numDataPoints-1].Y <= newpoint))
				{
					brush.Color = Color.Red;
					g.FillEllipse(brush, Points[numDataPoints-1].X-1,
						Points[numDataPoints-1].Y-1, 3, 3);
					brush.Color = Color.Black;
				}
				else
					g.FillEllipse(brush, Points[numDataPoints-1].X-1,
						Points[numDataPoints-1].Y-1, 3, 3);
			}
			pen.Color = Color.Black;
			brush.Color = Color.Black;
			// Draw y-axis arrows
			pntStart.X = pntZero.X - (int)offYaxisMark;
			pntEnd.X = pntZero.X;

			// Ticks stepY apart reach 90 * kludgeY at i = 5, the same height as axisMaxValue in
			// the point mapping, so labels line up with the data; the origin gets a label but no
			// tick.
			for(i=0; i<6; i++)
			{
				pntStart.Y = pntEnd.Y =
					pntZero.Y-(int)(stepY*i);
				if(i != 0)
					g.DrawLine(pen, pntStart.X,
						pntStart.Y, pntEnd.X,
						pntEnd.Y);
				string strFormat = (stepValue*i).ToString("F0");
				strSize = g.MeasureString(strFormat, this.fntLabels);
				g.DrawString(strFormat, this.fntLabels, brush, 
					pntStart.X-(int)yLabelDescOffset-
					strSize.Width, pntStart.Y-
					strSize.Height/2.0f);
			}
			// Text of description of graphic on the y-axis
			int dataNameLength = nameOfYAxis.Length;
			nameYaxisChars = new char[dataNameLength];
			nameYaxisChars = nameOfYAxis.ToCharArray();
			// Centres the vertical stack of single characters on the middle of the y-axis: that
			// middle minus half the stack height.
			pntStart.Y = (int)(pntZero.Y-(lenYaxis+blank.Height*dataNameLength)/2.0f);
			pntStart.X = 3;
			for(i=0; i < dataNameLength; i++)
			{
				g.DrawString(nameYaxisChars[i].ToString(), this.fntLabels, 
					brush, (float)pntStart.X, (float)pntStart.Y);
				pntStart.Y += (int)blank.Height;
			}
			// Draw limits
			pntStart.X = Points[0].X-(int)offYaxisMark;
			pntEnd.X = Points[numDataPoints-1].X+(int)offYaxisMark;
			pntStart.Y = pntEnd.Y =
				limitHigh1;
			g.DrawLine(pen, pntStart.X, pntStart.Y, pntEnd.X, pntEnd.Y);
			pntStart.Y = pntEnd.Y =
				limitLow1;
			g.DrawLine(pen, pntStart.X, pntStart.Y, pntEnd.X, pntEnd.Y);
			brush.Color = Color.Black;
			pen.Color = Color.Black;
			// Draw x-axis arrows
			pntStart.Y = pntZero.Y-(int)offXaxisMark;
			pntEnd.Y = pntZero.Y;
			// With ten or fewer points, every point gets a tick and a label.
			if(numDataPoints <= 10)
			{
				for(i=0; i < numDataPoints; i++)
				{
					g.DrawLine(pen,Points[i].X,pntStart.Y,
						Points[i].X,pntEnd.Y);
					strSize = g.MeasureString(strFormats[i], this.fntLabels);
					g.DrawString(strFormats[i], this.fntLabels, brush,
						(float)Points[i].X-strSize.Width/2,
						(float)pntEnd.Y+xLabelDescOffset);
				}
			}
			else
			{
				for(i=0; i < numDataPoints; i++)
				{
					g.DrawLine(pen,Points[i].X,pntStart.Y,
						Points[i].X,pntEnd.Y);
					// With more points, only indices 4, 9, 14 and so on get a taller tick and a
					// label.
					if((i + 1) % 5 == 0)
					{
						g.DrawLine(pen,Points[i].X,
							pntStart.Y - (int)offXaxisMark,
							Points[i].X,
							pntEnd.Y - (int)offXaxisMark);
						strSize = g.MeasureString(strFormats[i], this.fntLabels);
						g.DrawString(strFormats[i], this.fntLabels, brush,
							(float)Points[i].X-strSize.Width/2,
							(float)pntEnd.Y+xLabelDescOffset);
					}
				}
			}
			// One DrawImage call puts the finished picture on screen; the GDI objects created here
			// are disposed afterwards.
			e.DrawImage(Buffer, x, y);
			pen.Dispose();
			brush.Dispose();
			g.Dispose();
			Buffer.Dispose();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			this.DrawLine(e.Graphics);
		}

		/// <summary>
		/// Leaves placeholder mode; nothing sets flagLoad back. Call this after assigning alData,
		/// since that setter does not repaint.
		/// </summary>
		public void DrawGraph()
		{
			flagLoad = false;
			Invalidate();
		}
		public string YAxisName
		{
			get {return nameOfYAxis;}
			set 
			{
				nameOfYAxis = value;
				Invalidate();
			}
		}
		public string XAxisName
		{
			get {return nameOfXAxis;}
			set 
			{
				nameOfXAxis = value;
				Invalidate();
			}
		}
		/// <summary>
		/// Element 0 must be the label string[] and elements 1 onward DataSets; assigning it alone
		/// does not trigger a repaint.
		/// </summary>
		public ArrayList alData
		{
			set {alDataSets = value;}
			get {return alDataSets;}
		}
		
	}
}
