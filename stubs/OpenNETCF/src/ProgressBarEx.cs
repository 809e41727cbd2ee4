// Stand-in for OpenNETCF.Windows.Forms.ProgressBarEx (Smart Device Framework): a bar painted
// from Minimum..Maximum in BarColor, shaded towards BarGradientColor, with an optional value text.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public enum GradiantDrawMode
	{
		Horzontial,
		Both,
	}

	public enum ProgressBarExStyle
	{
		Continuous,
		// A block that moves along as the value changes.
		Marquee,
	}

	public class ProgressBarEx : Control
	{
		private int minimum = 0;
		private int maximum = 100;
		private int current = 0;
		private Color barColor = SystemColors.Highlight;
		private Color barGradientColor = Color.White;
		private Color borderColor = Color.Black;
		private BorderStyle borderStyle = BorderStyle.FixedSingle;
		private GradiantDrawMode drawMode = GradiantDrawMode.Horzontial;
		private ProgressBarExStyle style = ProgressBarExStyle.Continuous;
		private bool showPercent;
		private bool showValue;

		public ProgressBarEx()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public int Minimum { get { return minimum; } set { minimum = value; Invalidate(); } }
		public int Maximum { get { return maximum; } set { maximum = value; Invalidate(); } }
		public int Step { get; set; }
		public int Value
		{
			get { return current; }
			set { current = Math.Max(minimum, Math.Min(maximum, value)); Invalidate(); }
		}
		public Color BarColor { get { return barColor; } set { barColor = value; Invalidate(); } }
		public Color BarGradientColor { get { return barGradientColor; } set { barGradientColor = value; Invalidate(); } }
		public Color BorderColor { get { return borderColor; } set { borderColor = value; Invalidate(); } }
		public BorderStyle BorderStyle { get { return borderStyle; } set { borderStyle = value; Invalidate(); } }
		public GradiantDrawMode GradiantDrawmode { get { return drawMode; } set { drawMode = value; Invalidate(); } }
		public ProgressBarExStyle ProgressBarExStyle { get { return style; } set { style = value; Invalidate(); } }
		public bool ShowPercentValueText { get { return showPercent; } set { showPercent = value; Invalidate(); } }
		public bool ShowValueText { get { return showValue; } set { showValue = value; Invalidate(); } }

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle inner = ClientRectangle;
			g.Clear(BackColor);
			int range = Math.Max(1, maximum - minimum);
			int done = (int)((long)(current - minimum) * inner.Width / range);
			Rectangle bar = style == ProgressBarExStyle.Marquee
				? new Rectangle(inner.X + done - inner.Width / 5, inner.Y, inner.Width / 5, inner.Height)
				: new Rectangle(inner.X, inner.Y, done, inner.Height);
			bar.Intersect(inner);
			if (bar.Width > 0 && bar.Height > 0)
			{
				// Horizontal shades along the bar; Both shades from the middle line out to the edges.
				LinearGradientMode mode = drawMode == GradiantDrawMode.Both ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal;
				using (LinearGradientBrush brush = new LinearGradientBrush(inner, barGradientColor, barColor, mode))
				{
					if (drawMode == GradiantDrawMode.Both)
						brush.SetBlendTriangularShape(0.5f);
					g.FillRectangle(brush, bar);
				}
			}
			string text = showPercent ? ((current - minimum) * 100 / range) + "%" : showValue ? current.ToString() : null;
			if (text != null)
				TextRenderer.DrawText(g, text, Font, inner, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			if (borderStyle == BorderStyle.Fixed3D)
				ControlPaint.DrawBorder3D(g, inner, Border3DStyle.Sunken);
			else if (borderStyle == BorderStyle.FixedSingle)
				ControlPaint.DrawBorder(g, inner, borderColor, ButtonBorderStyle.Solid);
		}
	}
}
