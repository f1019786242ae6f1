/*
 * Owner-drawn check box. It paints a 12-pixel square with shadowed inner edges, a three-point tick
 * when checked, the text beside the square and a dotted focus rectangle. Colours come from an
 * optional AppColor, or from the flat-control colours when none is set. CalculateLocs precomputes
 * the square, tick and text positions at construction and whenever the size, font or reading
 * direction changes, mirroring them for right-to-left. A change on the assigned AppColor triggers
 * a repaint, and after disposal the overrides return early.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using SyriFen.Controls.Library;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.Controls
{
	/// <summary>
	/// The designer removes properties whose values this control lays out itself.
	/// </summary>
	[Designer( typeof(CheckBoxControlDesigner) )]
	public class CheckBoxControl : CheckBox
	{
		private const int squareSize = 12;
		private Container components = null;
		/// <summary>
		/// Holds the three tick vertices; CalculateLocs refills the array in place.
		/// </summary>
		private readonly Point[] tickPoints;
		private Point squareLocation;
		private Point textLocation;
		private Rectangle squareRect;
		/// <summary>
		/// Dispose sets this first, and the size, font and paint handlers check it so they stop
		/// after disposal.
		/// </summary>
		private bool disposed;
		private readonly StringFormat stringFormat = new StringFormat();
		private AppColor color;

		public CheckBoxControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Double buffering with user painting avoids flicker. ResizeRedraw is needed because
			// every position depends on the size.
			SetStyle( ControlStyles.DoubleBuffer, true );
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );

			SetStyle( ControlStyles.ResizeRedraw, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, true );

			disposed = false;
			tickPoints = new Point[3];

			CalculateLocs();
		}

		public AppColor Color
		{
			get
			{
				return color;
			}
			set
			{
				// The handler is removed from the old colour before it is added to the new one, so
				// a replaced AppColor no longer triggers repaints. A null value means the defaults
				// are used.
				if ( color != null )
					color.Changed -= OnColorChanged;
				color = value;
				if ( color != null )
					color.Changed += OnColorChanged;
			}
		}

		private void OnColorChanged( object sender, System.EventArgs e )
		{
			Invalidate();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The finally block makes sure base disposal runs even if freeing the components or
			// the format throws.
			try
			{
				disposed = true;

				if ( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
					Gfx.DoDispose( stringFormat );
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		#region Overrides

		protected override void OnSizeChanged( System.EventArgs e )
		{
			if ( disposed )
				return;

			CalculateLocs();
			base.OnSizeChanged( e );
		}

		protected override void OnFontChanged( System.EventArgs e )
		{
			if ( disposed )
				return;

			CalculateLocs();
			base.OnFontChanged( e );
		}


		protected override void OnPaint( PaintEventArgs pe )
		{
			if ( disposed )
				return;

			// The base class paints only the background; the box and the text are drawn below.
			base.OnPaintBackground ( pe ); 
			Graphics g = pe.Graphics;
			
			Pen defTextPen, defBorderPen;
			Brush backBrush, surroundBrush, textBrush;
			if ( Enabled )
			{
				defTextPen = AppColors.EditArea.Text.MediumPen;
				defBorderPen = Pens.Black;
				// An assigned colour set takes precedence over the flat-control colours. The
				// border of an enabled box is always black.
				textBrush = (color ?? AppColors.FlatControl).Text.SolidBrush;
			}
			else
			{
				defTextPen = AppColors.EditArea.DisabledText.MediumPen;
				defBorderPen = (color ?? AppColors.FlatControl).DisabledOutline.ThinPen;
				textBrush = (color ?? AppColors.FlatControl).DisabledText.SolidBrush;
			}


			g.SmoothingMode = SmoothingMode.None;
			g.FillRectangle( AppColors.EditArea.Basis.SolidBrush, squareRect );

			// Thick shadow lines along the left and top inner edges are drawn before the border
			// goes over them.
			g.DrawLine
				( AppColors.EditArea.Shadow.ThickPen,
					squareLocation.X + 1, squareLocation.Y + squareSize,
					squareLocation.X + 1, squareLocation.Y );

			g.DrawLine
				( AppColors.EditArea.Shadow.ThickPen,
					squareLocation.X, squareLocation.Y + 1,
					squareLocation.X + squareSize, squareLocation.Y + 1 );

			g.DrawRectangle
				( defBorderPen, squareRect );

			if ( Checked )
			{
				g.DrawLines
					( defTextPen, tickPoints );
			}

			g.DrawString( Text, Font, textBrush, textLocation, stringFormat );

			if ( Focused )
			{
				// Without text, the focus rectangle is drawn in black, 2 pixels inside the box.
				// For example, a 12x12 box gives an 8x8 rectangle.
				if ( Text.Length == 0 )
				{
					Rectangle r = new Rectangle( squareRect.X + 2, squareRect.Y + 2, squareRect.Width - 4, squareRect.Height - 4 );
					using ( Pen p = (Pen) AppColors.FlatControl.Focus.DottedPen.Clone() )
					{
						p.Color = System.Drawing.Color.Black;
						g.DrawRectangle( p, r );
					}
				}
				else
				{
					// With text, the focus rectangle outlines the text: its measured width plus
					// one, and one font height tall.
					Rectangle r = new Rectangle
						( textLocation.X, textLocation.Y,
						StringTools.MeasureAccurateStringWidth( g, Text, Font ) + 1,
						Font.Height );
					g.DrawRectangle( color == null ? AppColors.FlatControl.Focus.DottedPen : color.Focus.DottedPen, r );
				}

			}
			
		}

		private void InitializeComponent()
		{
			components = new Container();
			this.ForeColor = AppColors.FlatControl.Text.Color;
			this.Anchor = ( (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left ) );
			this.Dock = DockStyle.None;
			CheckAlign = ContentAlignment.MiddleLeft;
			this.TextAlign = ContentAlignment.MiddleLeft;
		}

		protected override void OnEnter( System.EventArgs e )
		{
			base.OnEnter( e );
			this.Focus();
		}

		protected override void OnRightToLeftChanged( System.EventArgs e )
		{
			// The reading direction changes both the text format and the layout, so the positions
			// are recomputed.
			if ( this.RightToLeft == RightToLeft.Yes )
			{
				stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}
			else
			{
				stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
			}
			CalculateLocs();
			base.OnRightToLeftChanged( e );
		}

		
		#endregion

		private void CalculateLocs()
		{
			if ( RightToLeft == RightToLeft.No )
			{
				// For left-to-right, the box sits at x=0 and the text at x=18, both centred
				// vertically with integer division. For example, height 20 and font height 13 give
				// the box y=4 and the text y=3.
				squareLocation = new Point(0,(Size.Height -squareSize) / 2 ); 
				textLocation = new Point ( 18, ( Size.Height - Font.Height ) / 2 );
			}
			else
			{
				// For right-to-left, the box ends one pixel inside the right edge. For example,
				// width 100 puts the box at x=87 and the text point at x=82.
				squareLocation = new Point(Size.Width - squareSize - 1, (Size.Height -squareSize) / 2 ); 
				textLocation = new Point ( Size.Width - squareSize - 6, ( Size.Height - Font.Height ) / 2 );
			}

			// The tick points are offsets from the box corner. For example, a box at (0,4) gives
			// (2,10), (5,13) and (11,7).
			tickPoints[0] = new Point
				( squareLocation.X + 2, squareLocation.Y + 6 );
			tickPoints[1] = new Point
				( squareLocation.X + 6 - 1, squareLocation.Y + squareSize - 3 );
			tickPoints[2] = new Point
				( squareLocation.X + squareSize - 1, squareLocation.Y + 3 );

			squareRect = new Rectangle
				( squareLocation, new Size( squareSize, squareSize ) );
		}
	}
}
