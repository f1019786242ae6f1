/*
 * Pairs one fixed color with a brush and five pens, each created on first request and returned
 * again on every later call, so all callers share the same GDI+ objects; the class itself never
 * disposes them.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SyriFen.Controls.Library
{
	public class ColorDrawingPack
	{
		private readonly Color color;
		private SolidBrush solidBrush;
		private Pen thinPen;
		private Pen mediumPen;
		private Pen thickPen;
		private Pen dottedPen;
		private Pen looselyDottedPen;

		public ColorDrawingPack(Color color)
		{
			this.color = color;
		}

		/// <summary>
		/// Gets the raw color.
		/// </summary>
		public Color Color { get { return color; } }

		public SolidBrush SolidBrush
		{
			get
			{
				if (solidBrush == null)
				{
					solidBrush = new SolidBrush(color);
				}
				return solidBrush;
			}
		}

		public Pen ThinPen
		{
			get
			{
				if (thinPen == null)
				{
					thinPen = new Pen(color);
				}
				return thinPen;
			}
		}

		public Pen MediumPen
		{
			get
			{
				if (mediumPen == null)
				{
					// Width 2 pixels; ThinPen takes the default width of 1 and ThickPen 3.
					mediumPen = new Pen(color, 2);
				}
				return mediumPen;
			}
		}

		public Pen ThickPen
		{
			get
			{
				if (thickPen == null)
				{
					thickPen = new Pen(color, 3);
				}
				return thickPen;
			}
		}

		public Pen DottedPen
		{
			get
			{
				if (dottedPen == null)
				{
					dottedPen = new Pen(color, 1);
					dottedPen.DashStyle = DashStyle.Dot;
				}
				return dottedPen;
			}
		}

		public Pen LooselyDottedPen
		{
			get
			{
				if (looselyDottedPen == null)
				{
					looselyDottedPen = new Pen(color);
					// Each dash is 1 pen width long followed by a 3-width gap, sparser than the
					// Dot style above.
					float[] pattern = { 1, 3 };
					looselyDottedPen.DashPattern = pattern;
				}
				return looselyDottedPen;
			}
		}
	}
}
