/*
 * Draws a horizontal meter of 4-pixel segments every 5 pixels, each coloured by how far across the
 * control it lies. Before any SetPos call, segments are green up to half-way and yellow beyond.
 * After that, GetColorAtPos picks colours from the PercentColor list in alPercentColor and uses
 * pale variants for segments beyond the held position.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace SydaRo
{
	/// <summary>
	/// Segmented level meter control.
	/// </summary>
	public class LevelMeterControl : System.Windows.Forms.Control
	{
		/// <summary>
		/// Full colours sit at even indexes, each followed by its pale variant, which GetColorAtPos
		/// reaches by adding 1.
		/// </summary>
		static Color[] itemColors = {
																Color.FromArgb(255,  0,  0) , 	//	0  Red
																Color.FromArgb(220,192,192) , 	//	1  LavRed
																Color.FromArgb(  0,255,  0) ,  	//	2  Green
																Color.FromArgb(192,220,192) ,   //	3  LavGrn
																Color.FromArgb(255,255,  0) ,   //	4  Yellow
																Color.FromArgb(220,220,192) };  //	5  LavYel
		private PercentColor percColor;
		ArrayList alPercColor=new ArrayList();

		private int m_Pos = 0;
		private int m_Min = 0;
		private int m_Max = 100;
		bool cmd=false;

		public LevelMeterControl()
		{
			alPercColor=null;
			percColor=null;
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			//empty implementation to remove flickering
			//that would otherwise occur
		}
		private void DrawIndicator(Graphics e)
		{
			int j, k, width, height;
			j = 0;
			k = 0;
			width = Width;
			height = Height;
			int i;

			Bitmap B=new Bitmap(width, height);
			Graphics G=Graphics.FromImage(B);
			G.Clear(this.BackColor);
			SolidBrush solidBrush=new SolidBrush(Color.Black);
			Pen pen=new Pen(Color.Black);
			//i is the position in pixels across width of window
			for(i=j; i<width; i=i+5)
			{
				// Segment position as a whole percentage of the width; example: x = 100 of 200
				// gives 50.
				solidBrush.Color=this.GetColorAtPos(i*100/width);
				G.FillRectangle(solidBrush, i, k, 4, height);
				//if right edge..
				if(i+4+1>width)
					break;
			}
			G.DrawRectangle(pen, 0, 0, Width-1, Height-1);

			e.DrawImage(B, j, k);

			pen.Dispose();
			solidBrush.Dispose();
			G.Dispose();
			B.Dispose();
		}

		private System.Drawing.Color GetColorAtPos(int nPercentThrough)
		{
			int nFindColorIndex=0;
			if(!cmd)
			{
				if( nPercentThrough<=50)
					return itemColors[2];
				else
					return itemColors[4];
			}
			// Throws when rangeMax equals rangeMin.
			int nPercentPos = (m_Pos-m_Min)*100/(m_Max-m_Min);
			// Entries must be in ascending nPercent order: searching from the end takes the
			// highest threshold below the segment's percentage, falling back to entry 0. Example
			// with thresholds 0 green, 60 yellow and 85 red, and a position of 70: the segment at
			// 80 gets yellow, then pale yellow because 80 is past 70.
			for (int i=alPercentColor.Count-1;i>=0;--i)
			{
				percColor=null;
				percColor = (PercentColor)alPercColor[i];
				if (percColor.nPercent<nPercentThrough || i==0)
				{
					nFindColorIndex = percColor.nColorIndex;
					break;
				}
			}
			if(nPercentThrough>nPercentPos || nPercentPos==0)
			{
				if(nFindColorIndex<5)
					nFindColorIndex +=1;
			}
			return itemColors[nFindColorIndex];
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			//call this to handle the actual drawing in of the control
			this.DrawIndicator(e.Graphics);
		}

		/// <summary>
		/// Holds the peak: lower positions are ignored until Reset, which sets the position to zero
		/// without repainting.
		/// </summary>
		public void SetPos(int nPos)
		{
			cmd=true;
			if(m_Pos < nPos)
				m_Pos = nPos;
			Invalidate();
		}

		public void Reset()
		{
			m_Pos=0;
		}

		public int rangeMin
		{
			get
			{
				return m_Min;
			}
			set
			{
				m_Min = value;
			}
		}
		public int rangeMax
		{
			get
			{
				return m_Max;
			}
			set
			{
				m_Max = value;
			}
		}

		public ArrayList alPercentColor
		{
			get
			{
				if(alPercColor==null)
				{	
					alPercColor=new ArrayList();
				}
				return alPercColor;
			}
			set
			{
				alPercColor=value;
			}
		}
	}
}
