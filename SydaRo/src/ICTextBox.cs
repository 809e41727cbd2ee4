/*
 * Draws a white box with a black border, an inner two-pixel border that alternates between red and
 * white while flashing, and its text left-aligned and vertically centred, or "####" when the text
 * is too wide. Every instance hooks the one shared ICTimer, so all boxes flash in step. A tick
 * only toggles and repaints boxes whose flashOn is true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SydaRo
{
	/// <summary>
	/// Text box control with a flashing red border.
	/// </summary>
	public class ICTextBox : System.Windows.Forms.Control
	{
		ICTimer fTimer;
		private Font fntText = new Font("Tahoma", 7, FontStyle.Regular);
		private string strText="ICTextBox";
		bool m_bFlashOn=false;
		int flashIntrvl = 500;
		bool onOff=false;

		public ICTextBox()
		{
			//set default colors
			this.BackColor = Color.White;
			this.ForeColor = Color.Black;

			//initialize the timer
			fTimer = ICTimer.Instance;
			// Every instance subscribes to the shared timer and unsubscribes when disposed.
			fTimer.Tick+=new EventHandler(timer1_Tick);
			// Each new box sets the shared interval to 500 ms and enables the timer, so the flash
			// rate is common to all boxes.
			fTimer.Interval=flashIntrvl;
			fTimer.Enabled=true;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
				fTimer.Tick-=new EventHandler(timer1_Tick);
			base.Dispose(disposing);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			//empty implementation to remove flickering
			//that would otherwise occur
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			//call this to handle the actual drawing in of the control
			this.DrawRedRec(e.Graphics);
		}

		private void DrawRedRec(Graphics e)
		{
			int j, k, width, height;
			j = 0;
			k = 0;
			width = Width;
			height = Height;
			Color rectColor;
			if(onOff)
				rectColor=Color.Red;
			else
				rectColor=Color.White;

			Bitmap B=new Bitmap(width, height);
			Graphics G=Graphics.FromImage(B);
			G.Clear(Color.White);
			Pen pen=new Pen(Color.Black);
			SolidBrush solidBrush=new SolidBrush(Color.Black);
			G.DrawRectangle(pen, j, k, width-1, height-1);
			pen.Color = rectColor;
			G.DrawRectangle(pen, j+1, k+1, width-3, height-3);
			G.DrawRectangle(pen, j+2, k+2, width-5, height-5);

			string str;
			SizeF textSize = G.MeasureString(strText, fntText);
			// Text wider than the control less five pixels is replaced by "####"; the text starts
			// at x = 4, inside the borders.
			if((int)textSize.Width>width-5)
			{
				str="####";
				textSize = G.MeasureString(str, fntText);
			}
			else
				str=strText;
			float strtY=(Height-textSize.Height-1)/2;
			G.DrawString(str, fntText, solidBrush, j+4, strtY);

			e.DrawImage(B, j, k);

			solidBrush.Dispose();
			pen.Dispose();
			G.Dispose();
			B.Dispose();
		}

		private void timer1_Tick(Object sender, EventArgs e)
		{
			if(m_bFlashOn)
			{
				onOff=!onOff;
				Invalidate();
			}
		}

		[
		Category("Behavior"), 
		Description(""), 
		]
		public bool flashOn
		{
			get
			{
				return m_bFlashOn;
			}
			set
			{
				// Turning flashing on paints red at once, and the next tick turns it white;
				// turning it off leaves the inner border white.
				fTimer.Enabled=true;
				m_bFlashOn = value;
				if(m_bFlashOn)
				{
					onOff=true;
					Invalidate();
				}
				else
				{
					onOff=false;
					Invalidate();
				}
			}
		}
		[
		Category("Behavior"), 
		Description(""), 
		]
		public override Font Font
		{
			get
			{
				return fntText;
			}
			set
			{
				fntText = value;
				Invalidate();
			}
		}
		public override string Text
		{
			get
			{
				return strText;
			}
			set
			{
				strText=value;
				Invalidate();
			}
		}
	}
}
