/*
 * Draws a line chart into an off-screen bitmap and copies it to the screen on each paint, with the
 * background-paint step left empty. Until DrawGraph is first called it shows a fixed five-point
 * sample series. After that it plots every Points[] array in Series, colouring each series by its
 * index into itemColors and adding LegendArray, LabelsOnX and the axis names as text. Layout sizes
 * come from a 248 by 144 reference scaled to the control's size, and the Y scale is rebuilt from
 * the data on every paint. Only the axis-name setters repaint, so callers set the data and then
 * call DrawGraph.
 */
namespace SydaRo
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Line chart control drawing one or more data series.
	/// </summary>
	public class Chart : System.Windows.Forms.Control
	{
		/// <summary>
		/// Palette indexed by series number; entry 11 is also the colour for out-of-limit points,
		/// so a twelfth series is drawn in the same red as error dots; a thirteenth starts again at 0.
		/// </summary>
		private static Color[] itemColors = { 
																Color.FromArgb(  0,  0,255) , 	//	0  blue
																Color.FromArgb(165,105,225) , 	//	1  lt blue
																Color.FromArgb(  0,255,127) ,  	//	2  green
																Color.FromArgb(189,183,107) ,   //	3  khaki or dk yellow
																Color.FromArgb(  0,  0,  0) , 		//	4  black
																Color.FromArgb(154,205, 50) , 	//	5  lt green
																Color.FromArgb(205, 92, 92) , 	//	6  lt red
																Color.FromArgb( 32,178,170) ,  	//	7  light seagreen
																Color.FromArgb(  0,191,255) ,  	//	8  dp sky blue
																Color.FromArgb(192,192,192) , 	//	9  silver gray
																Color.FromArgb(255,  0,255) , 	//	10 fuchsia
																Color.FromArgb(255,  0,  0)       //  11 Red
															};

		/// <summary>
		/// Series currently being read; DrawLine reassigns it from alDataSets, so after the
		/// validation loop it holds the last series.
		/// </summary>
		private Points[] ds;

		private ArrayList alDataSets=new ArrayList();
		private string nameOfYAxis="Value";
		private string nameOfXAxis="Chamber";
		private string strX="X";
		private string[] numOnX;
		private int numDataSets=1;
		private int numDataPoints=5;
		private string[] arLegend;
		System.Random rand = new Random();
		/// <summary>
		/// True until DrawGraph is called; while true, DrawLine draws the built-in sample instead
		/// of Series.
		/// </summary>
		private bool flagLoad=true;
		private bool showZero=true;
		/// <summary>
		/// Set after a no-data message is shown, so each DrawGraph shows at most one such message;
		/// DrawGraph clears it.
		/// </summary>
		private bool flagNoData=false;
		private float m_YAxisMax;

		private Font fntLabels = new Font("Tahoma",7,FontStyle.Regular);

		public Chart()
		{
			ds = null;
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			//empty implementation to remove flickering
			//that would otherwise occur
		}

		/// <summary>
		/// Builds the whole chart in a bitmap the size of the control and draws that onto e at
		/// (0,0) in one call. Example at 248 by 144: both ratios are 1, the axes meet at (50,110),
		/// the Y axis runs up 95 pixels to y = 15, and the X axis spans 150 pixels to x = 200.
		/// </summary>
		private void DrawLine(Graphics e)
		{
			Point[] points, ptsMaxY, ptsMinY;;
			bool[] errX;
			Point p=new Point();
			Point p1=new Point();
			SizeF textSize;
			int i;

			// get graph size ratios
			float xRatio = (float)Width / 248; 
			float yRatio = (float)Height / 144; 
			Point center = new Point(5 + (int)(45 * xRatio), (int)(110 * yRatio));
			int j, k, width, height;
			float deltaX;
			int length = (int)(18 * yRatio);
			int vLength = (int)(95 * yRatio);
			float refWidth = (float)150 * xRatio;
			int yMin = center.Y - vLength;
			int xMax = center.X + (int)refWidth;
			int markerLength = (int)(2 * xRatio);
			int delta1 = (int)(3 * xRatio);
			int delta2 = (int)(3 * yRatio);
			int deltaVer = (int)(2 * yRatio);
			float chartMax, chartMin;
			chartMax = -100000000.0F;
			chartMin = 100000000.0F;

			if (m_YAxisMax != 0)
				chartMax = m_YAxisMax;

			j = 0;
			k = 0;
			width = Width;
			height = Height;

			//validate values
			if (!flagLoad)
			{
				if(alDataSets==null || alDataSets.Count == 0)
				{
					//ds is empty; told once for each DrawGraph, not at every repaint
					if(!flagNoData)
					{
						flagNoData=true;
						MessageBox.Show("No data for drawing");
					}
					return;
				}
				// Any null or empty series stops the paint before anything is drawn.
				for(i=0; i<alDataSets.Count; i++)
				{
					ds=null;
					ds=(Points[])(alDataSets[i]);
					if(ds==null || ds.Length==0)
					{
						if(!flagNoData)
						{
							flagNoData=true;
							MessageBox.Show("Data set "+i.ToString()+ " is empty");
						}
						return;
					}
				}
			}

			if (flagLoad)
			{
				numDataPoints = 5;
				numDataSets = 1;
			}
			else
			{
				numDataSets = alDataSets.Count;
				// The point count comes from the last series left in ds by the check above, and it
				// is used for every series.
				numDataPoints=ds.Length;
			}

			// The sample's labels and any labels missing for the points go into a copy, so the
			// caller's array is left as it is.
			string[] labelsOnX = new string[numDataPoints];
			if (numOnX != null && !flagLoad)
				Array.Copy(numOnX, labelsOnX, Math.Min(numOnX.Length, numDataPoints));

			for (i = 0; i < numDataPoints; i++)
			{
				if(flagLoad)
					labelsOnX[i]=i.ToString();
			}

			points = new Point[numDataPoints];
			ptsMaxY = new Point[numDataPoints];
			ptsMinY = new Point[numDataPoints];
			errX = new bool[numDataPoints];
			Bitmap B=new Bitmap(width, height);
			Graphics G=Graphics.FromImage(B);
			G.Clear(Color.White);
			SolidBrush solidBrush=new SolidBrush(Color.Black);;
			Pen pen=new Pen(Color.Black);

			G.DrawRectangle(pen, 0, 0, Width-1, Height-1);
			// Y axis
			G.DrawLine(pen, center.X, yMin, center.X, center.Y);
			// With a single point this divides by zero and gives infinity, but only index 0 is
			// placed, and that placement does not use deltaX.
			deltaX = refWidth/(float)(numDataPoints-1);
			// X axis
			G.DrawLine(pen, center.X, center.Y, xMax+(int)(refWidth/30), center.Y);

			SizeF charSize=G.MeasureString("S", fntLabels);

			// name of X axis
			textSize = G.MeasureString(nameOfXAxis, fntLabels);
			// Splits the space below the X axis into three gaps: tick labels sit one gap below the
			// axis, and the axis name sits one more gap plus a text height below.
			deltaVer = (int)((height-center.Y-textSize.Height*2)/3);
			G.DrawString(nameOfXAxis, fntLabels, solidBrush,
				center.X+((int)refWidth-textSize.Width)/2, center.Y+deltaVer*2+textSize.Height);

			// find value range
			for (k = 0; k < numDataSets; k++)
			{
				// Sample mode fixes the maximum at 4. Otherwise the range covers every value and,
				// for points with a limit line, their ErrorMin and ErrorMax as well.
				if (flagLoad)
					chartMax = 4.0F;
				else
				{
					ds = null;
					ds = (Points[])(alDataSets[k]);
					for (i = 0; i < numDataPoints; i++)
					{
						if (chartMax < ds[i].Value)
							chartMax = ds[i].Value;
						if (ds[i].DrawLimitLine)
						{
							if (chartMin > ds[i].ErrorMin)
								chartMin = ds[i].ErrorMin;
							if (chartMax < ds[i].ErrorMax)
								chartMax = ds[i].ErrorMax;
						}
						if (chartMin > ds[i].Value)
							chartMin = ds[i].Value;
					}
				}
			}

			//if true, start a non-negative chart at zero
			if(chartMin>=0 && showZero)
			{
				// chartMax already equals the span above a zero minimum, which is the same meaning
				// it gets in the other branch.
				chartMin=0;
			}
			else
			{
				// chartMax becomes the span above chartMin, and a negative minimum is pushed down
				// by a tenth of that span. Example: data from -10 to 30 gives a span of 40 and a
				// chartMin of -14.
				chartMax-=chartMin;
				if(chartMin<0)
				{
					chartMin-=(chartMax*0.1F);
				}
			}

			// Four ticks cover the span, and widening chartMax by 1.25 leaves a fifth tick of
			// headroom. Example: a span of 40 gives a tick of 10 and a scale of 50, so a value 10
			// above chartMin maps to 10/50*90 = 18 pixels at a ratio of 1, which is exactly one
			// divider step (length).
			float tick = chartMax / 4;

			chartMax *= 1.25F;

			for (i = 0; i < numDataPoints; i++)
			{
				if (i == 0)
					points[i].X = center.X;
				else
					points[i].X = points[0].X + (int)(deltaX * i);
			}

			// draw "0" line;
			G.DrawLine(pen, center.X,
				center.Y  - (int)((0 - chartMin) / chartMax * 90 * yRatio),
				xMax +(int)(refWidth/30),
				center.Y  - (int)((0 - chartMin) / chartMax * 90 * yRatio));

			// Becomes true when any point of any series has a limit line; the red limit ticks are
			// then drawn once, after all series.
			bool drawLimit=false;
			for (j=0; j<numDataSets; j++)
			{
				pen.Color = itemColors[j % itemColors.Length];
				solidBrush.Color = itemColors[j % itemColors.Length];
				if (!flagLoad)
				{
					ds = null;
					ds = (Points[])alDataSets[j];
				}
				// put Y on coords
				for (i = 0; i < numDataPoints; i++)
				{
					if (!flagLoad)
					{
						// Maps a value to a pixel row: its distance above chartMin as a fraction
						// of the widened scale, times 90 reference pixels up from the X axis.
						points[i].Y  = center.Y  - (int)((ds[i].Value - chartMin) / chartMax * 90 * yRatio);

						if (ds[i].DrawLimitLine)
						{
							if (!drawLimit)
								drawLimit = true;
							ptsMaxY[i].Y = center.Y  - (int)((ds[i].ErrorMax - chartMin) / chartMax * 90 * yRatio);
							ptsMinY[i].Y = center.Y  - (int)((ds[i].ErrorMin - chartMin) / chartMax * 90 * yRatio);

							// errX marks a point whose value lies outside its limits; that point's
							// dot is drawn in itemColors[11].
							errX[i] = false;
							if (ds[i].Value < ds[i].ErrorMin
								|| ds[i].Value > ds[i].ErrorMax)
								errX[i] = true;
						}
					}
					else
						points[i].Y  = center.Y  - (int)(0.2F*i * 90 * yRatio);
				}

				// Draws each 3 by 3 dot and the segment to the next point; the last dot is drawn
				// after the loop because it has no segment.
				for (i = 0; i < numDataPoints - 1; i++)
				{
					if (errX[i])
					{
						solidBrush.Color=itemColors[11];
						G.FillEllipse(solidBrush, points[i].X - 1, points[i].Y - 1, 3, 3);
						solidBrush.Color=itemColors[j % itemColors.Length];
					}
					else
						G.FillEllipse(solidBrush, points[i].X - 1, points[i].Y - 1, 3, 3);
					G.DrawLine(pen, points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y);
				}
				if (errX[numDataPoints-1])
				{
					solidBrush.Color=itemColors[11];
					G.FillEllipse(solidBrush, points[numDataPoints-1].X - 1, points[numDataPoints-1].Y - 1, 3, 3);
					solidBrush.Color=itemColors[j % itemColors.Length];
				}
				else
					G.FillEllipse(solidBrush, points[numDataPoints-1].X - 1, points[numDataPoints-1].Y - 1, 3, 3);

				string legend=null;
				if (!flagLoad)
				{
					// Indexes the legend by series number; series past the legend array's end
					// get no legend.
					if (j < LegendArray.Length)
						legend = arLegend[j];
					else
						legend="";
				}
				else
					legend=strX;

				if(legend!=null&&legend!="")
				{
					// Only the first twelve series get a legend row, and row j sits (11 - j)
					// half-steps above the X axis, so series 0 is highest. Example at a ratio of
					// 1: length/2 is 9, so series 0 sits at y = 110 - 99 = 11 and series 11 sits
					// on the axis.
					if(j <= 11)
					{
						textSize = G.MeasureString(legend, fntLabels);
						// Each entry is a short line in the series colour with a dot at its middle
						// and the text just after its right end, vertically centred on the line.
						p.X=center.X+(int)(width-center.X+(int)refWidth-delta1-textSize.Width)/2;
						p1.X=p.X+(int)(refWidth/10);
						p.Y=p1.Y=center.Y-length/2*(11-j);
						G.DrawLine(pen, p.X, p.Y, p1.X, p1.Y);
						p1.X += delta1;
						p1.Y -= (int)(textSize.Height/2);
						G.DrawString(legend, fntLabels, solidBrush, p1.X, p1.Y);
						p1.X = p.X+(int)(refWidth/20);
						p1.Y = p.Y;
						G.FillEllipse(solidBrush, p1.X - 1, p1.Y - 1, 3, 3);
					}
				}
			}
			// Limit markers are short red horizontal ticks from X-2 to X+2 at each point's stored
			// ErrorMax and ErrorMin rows.
			if (drawLimit)
			{
				pen.Color=Color.Red;
				for (i = 0; i < numDataPoints; i++)
				{
					G.DrawLine(pen, points[i].X - 2, ptsMaxY[i].Y, points[i].X + 2, ptsMaxY[i].Y);
					G.DrawLine(pen, points[i].X - 2, ptsMinY[i].Y, points[i].X + 2, ptsMinY[i].Y);
				}
			}

			pen.Color = Color.Black;
			solidBrush.Color=Color.Black;
			p.X=center.X-delta1;
			p1.X=center.X;
			// draw Y dividers
			for (j = 0; j < 6; j++)
			{
				// Six labels step up from chartMin by tick, each length pixels apart; the divider
				// at j = 0 is skipped because the X axis is there. The top label equals chartMin
				// plus the widened scale.
				p.Y = p1.Y = center.Y  - length * j;
				if (j != 0)
					G.DrawLine(pen, p.X, p.Y, p1.X, p1.Y);

				float value = chartMin + tick * j;
				textSize = G.MeasureString(value.ToString("F1"), fntLabels);
				G.DrawString(value.ToString("F1"), fntLabels, solidBrush,
					p.X - markerLength - textSize.Width, p.Y - textSize.Height / 2);
			}


			// name of Y axis
			i = nameOfYAxis.Length;
			char[] cName = new char[i];
			cName = nameOfYAxis.ToCharArray();

			// Writes the Y axis name one character per line, centred on the middle of the Y axis.
			// Its X centres one character in the gap left of the top tick label, whose size
			// textSize still holds.
			for (p.Y = (int)(center.Y - (vLength + charSize.Height * i) / 2), p.X =
				     (int)(center.X - delta1 - markerLength - textSize.Width - charSize.Width) / 2,
				     j = 0; j < i; j++)
			{
				G.DrawString(cName[j].ToString(), fntLabels, solidBrush, p.X, p.Y);
				p.Y += (int)charSize.Height;
			}

			// draw markers on axis
			solidBrush.Color=Color.Black;
			pen.Color = Color.Black;
			p1.Y = center.Y  - delta2;
			p.Y = center.Y;
			RectangleF prect=new RectangleF(0, 0, 0, 0);

			// Up to ten points, every label is drawn. Beyond that, a label is drawn only if it
			// starts more than one character width right of the last drawn label, and drawn labels
			// get a tick twice as tall.
			if(numDataPoints<=10)
			{
				for (i = 0; i < numDataPoints; i++)
				{
					G.DrawLine(pen, points[i].X, p1.Y, points[i].X, p.Y);
					textSize = G.MeasureString(labelsOnX[i], fntLabels);
					G.DrawString(labelsOnX[i], fntLabels, solidBrush,
						points[i].X - textSize.Width / 2, p.Y + deltaVer);
				}
			}
			else
			{
				for (i = 0; i<numDataPoints; i++)
				{
					G.DrawLine(pen, points[i].X, p1.Y, points[i].X, p.Y);
					textSize = G.MeasureString(labelsOnX[i], fntLabels);
					RectangleF rf=new RectangleF(points[i].X - textSize.Width / 2, p.Y + deltaVer, textSize.Width, textSize.Height);
					if(rf.X>prect.Right+charSize.Width)
					{
						G.DrawLine(pen, points[i].X, p1.Y-delta2, points[i].X, p.Y-delta2);
						G.DrawString(labelsOnX[i], fntLabels, solidBrush, rf);
						prect=rf;
					}
				}
			}

			e.DrawImage(B, 0, 0);

			pen.Dispose();
			solidBrush.Dispose();
			G.Dispose();
			B.Dispose();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			//call this to handle the actual drawing in of the control
			this.DrawLine(e.Graphics);
		}

		/// <summary>
		/// Leaves sample mode, re-arms the one-time no-data message and asks for a repaint; Series
		/// is read and checked during that repaint.
		/// </summary>
		public void DrawGraph()
		{
			flagLoad=false;
			flagNoData=false;
			Invalidate();
		}

		public String YAxisName
		{
			get
			{
				return nameOfYAxis;
			}
			set
			{
				nameOfYAxis=value;
				Invalidate();
			}
		}

		public String XAxisName
		{
			get
			{
				return nameOfXAxis;
			}
			set
			{
				nameOfXAxis=value;
				Invalidate();
			}
		}

		/// <summary>
		/// A null assignment is kept as is, and the getter replaces it with a new empty list.
		/// </summary>
		public ArrayList Series
		{
			get
			{
				if(alDataSets==null)
				{	
					alDataSets=new ArrayList();
				}
				return alDataSets;
			}
			set
			{
				alDataSets=value;
			}
		}

		/// <summary>
		/// When unset, the getter stores and returns a one-label array holding a space. DrawLine
		/// copies labels by position, so points past the array's end are left null in its copy.
		/// </summary>
		public string[] LabelsOnX
		{
			get
			{
				if(numOnX==null)
				{
					numOnX=new string[1];
					numOnX[0]=" ";
				}
				return numOnX;
			}
			set
			{
				numOnX=value;
			}
		}

		/// <summary>
		/// Reading this when it is unset stores a one-entry array holding an empty string; DrawLine
		/// reads it this way before indexing arLegend.
		/// </summary>
		public string[] LegendArray
		{
			get
			{
				if(arLegend == null)
				{
					arLegend=new string[1];
					arLegend[0]="";
				}
				return arLegend;
			}
			set
			{
				arLegend=value;
			}
		}

		/// <summary>
		/// When true and no plotted value or limit is negative, the Y scale starts at zero instead
		/// of at the smallest value.
		/// </summary>
		public bool AddZero
		{
			get
			{
				return showZero;
			}
			set
			{
				showZero=value;
			}
		}

		/// <summary>
		/// A non-zero value seeds the Y maximum before the data is scanned, and larger data still
		/// raise it; setting it does not repaint.
		/// </summary>
		public float YAxisMax
		{
			get
			{
				return m_YAxisMax;
			}
			set
			{
				m_YAxisMax = value;
			}
		}
	}
}
