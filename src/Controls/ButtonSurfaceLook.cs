/*
 * Button look for the surface area. It fills the background, then draws a glass face when the
 * appearance service selects BlackGlass; otherwise it draws a gradient face with bevel lines on
 * raised buttons. It then draws centred text. Gradient and glass brushes are cached in static
 * dictionaries keyed by button height and shared by every instance, and the bevel pens are static
 * as well. A static handler on AppColors.Changed disposes and clears these caches and recolours
 * the pens. Instance geometry is rebuilt when a positive Size is assigned, which Paint needs
 * beforehand.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Library;

namespace SyriFen.Controls
{
	public class ButtonSurfaceLook : ButtonLook
	{
		private RectangleF m_rect;
		private readonly StringFormat m_fmt;
		private GraphicsPath m_curve;

		/// <summary>
		/// These static bevel pens start black and get their real colours from SetPenColors.
		/// </summary>
		private static Pen m_leftCap0 = new Pen(Color.Black);
		private static Pen m_leftCap1 = new Pen(Color.Black);
		private static Pen m_rightCap0 = new Pen(Color.Black);
		private static Pen m_rightCap1 = new Pen(Color.Black);
		private static Pen m_topCap0 = new Pen(Color.Black);
		private static Pen m_topCap1 = new Pen(Color.Black);
		private static Pen m_bottomCap0 = new Pen(Color.Black);
		private static Pen m_bottomCap1 = new Pen(Color.Black);

		/// <summary>
		/// This runs once per type. Because the subscription is static, every colour change resets
		/// the caches however many instances exist.
		/// </summary>
		static ButtonSurfaceLook()
		{
			// NOTE: All buttons share the same brushes because they all
			// appear within the SurfaceArea.

			AppColors.Changed += new MethodInvoker( OnAppColorsChanged );
			// The pens are coloured here, before any instance paints.
			SetPenColors();
		}

		public ButtonSurfaceLook()
		{
			m_fmt = new StringFormat();
			m_fmt.Alignment = StringAlignment.Center;
			m_fmt.LineAlignment = StringAlignment.Center;
			m_fmt.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
		}
		
		#region ButtonLook overrides ---------------------------------------

		public override void Dispose()
		{
			Gfx.DisposePath( ref m_curve );
			Gfx.DoDispose( m_fmt );
		}

		public override void PaintFocus( Graphics g, Font f )
		{
			GraphicsPath gp = null;
			
			RectangleF r = m_curve.GetBounds();
			Gfx.ReplacePath( ref gp, Gfx.MakeRoundRectPath( 2, 2, 2, (int) r.Width - 3, (int) r.Height - 3 ) );
			g.DrawPath( AppColors.Surface.Focus.DottedPen, gp );
			g.DrawLine( AppColors.Surface.Focus.DottedPen, 3, 2, 4, 3 );
			gp.Dispose();
		}

		public override void Paint( Graphics g, string text, Font font, bool pressed, bool enabled )
		{
			// The whole control is painted first, so the corners outside the rounded face show the
			// surface colour.
			g.FillRectangle( AppColors.Surface.Basis.SolidBrush, m_rect );

			g.SmoothingMode = SmoothingMode.AntiAlias;

			if ( AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass )
			{
				// Disabled buttons and pressed buttons share the dimmed glass brush.
				g.FillPath
					( !enabled || pressed ? DimmedGlassBrush : GlassBrush, m_curve );
				g.DrawPath
					( enabled ? AppColors.Surface.Outline.ThinPen : AppColors.Surface.DisabledOutline.ThinPen, m_curve );
			}
			else
			{
				// Fill
				g.FillPath( pressed ? FillDownBrush : FillUpBrush, m_curve );
				g.DrawPath( enabled ? AppColors.Surface.Outline.ThinPen : AppColors.Surface.DisabledOutline.ThinPen, m_curve );
				int width = Size.Width;
				int height = Size.Height;

				// Only raised buttons get the bevel; a pressed button shows just the down
				// gradient.
				if ( !pressed )
				{
					// Two lines per side form a two-pixel bevel just inside the outline. For
					// example, width 40 and height 20 give right=38, maxc=37, bottom=18 and
					// maxr=17.
					int right = width - 1 - 1;
					int maxc = width - 2 - 1;

					int bottom = height - 1 - 1;
					int maxr = height - 2 - 1;

					g.DrawLine( m_leftCap0,		1,		1, 	1,			bottom	);
					g.DrawLine( m_leftCap1,		2,		1,	2,			bottom	);
					g.DrawLine( m_rightCap0,	maxc,	1, 	maxc,		bottom	);
					g.DrawLine( m_rightCap1,	right,	1, 	right,		bottom	);
					// The horizontal lines start at x=2, past the two left columns.
					g.DrawLine( m_topCap0,		2,		1, 	right,		1		);
					g.DrawLine( m_topCap1,		2,		2,	right,		2		);
					g.DrawLine( m_bottomCap0,	2,		maxr, right,	maxr	);
					g.DrawLine( m_bottomCap1,	2,		bottom, right,	bottom	);
				}
			}

			// Text
			g.SmoothingMode = SmoothingMode.None;
			Brush b =
				enabled
					? AppColors.Surface.Text.SolidBrush
					: AppColors.Surface.DisabledText.SolidBrush;

			g.DrawString
				( text, font, b, m_rect, m_fmt );

		}

		protected override void SizeChanged()
		{
			// A zero or negative size leaves the previous rectangle and shape in place.
			if ( Size.Width > 0 && Size.Height > 0 )
			{
				this.m_rect = new RectangleF( 0, 0, Size.Width, Size.Height );
				// The face is one pixel smaller than the control so the outline fits; there is no
				// shadow offset here.
				Gfx.ReplacePath( ref m_curve, Gfx.MakeRoundRectPath( 2, Size.Width - 1, Size.Height - 1 ) );
			}
		}

		public override void SetNoWrap()
		{
			m_fmt.Trimming = StringTrimming.EllipsisCharacter;
			m_fmt.FormatFlags |= StringFormatFlags.NoWrap;
		}
		
		private RightToLeft rightToLeft = RightToLeft.No;
		
		public override RightToLeft RightToLeft
		{
			get { return rightToLeft; }
			set
			{
				if ( this.rightToLeft != value )
				{
					rightToLeft = value;
					if ( this.RightToLeft == RightToLeft.Yes )
					{
						m_fmt.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
					}
					else
					{
						m_fmt.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
					}
				}
			}
		}
		
		#endregion



		#region Private brushes, memory-saving methods

		private static void OnAppColorsChanged()
		{
			// Brushes are disposed before the dictionaries are cleared. Any later lookup creates a
			// fresh brush in the new colours.
			foreach ( Brush b in fillDownBrushes.Values )
				b.Dispose();
			foreach ( Brush b in fillUpBrushes.Values )
				b.Dispose();
			foreach ( Brush b in glassBrushes.Values )
				b.Dispose();
			foreach ( Brush b in dimmedGlassBrushes.Values )
				b.Dispose();
			fillDownBrushes.Clear();
			fillUpBrushes.Clear();
			glassBrushes.Clear();
			dimmedGlassBrushes.Clear();
			SetPenColors();
		}

		private Brush FillDownBrush
		{
			get
			{
				// One brush is created lazily for each distinct height, and every button of that
				// height shares it, so no instance may dispose it.
				if ( !fillDownBrushes.ContainsKey( Size.Height ) )
				{
					// The key is the height alone, because the gradient rectangle has a fixed
					// width of 10. This brush uses angle 90, where FillUpBrush uses 270.
					fillDownBrushes.Add( Size.Height, AppColors.Surface.CreateGradientBrush( new Rectangle( 0, 0, 10, Size.Height ), 90, 1 ) );
				}
				return fillDownBrushes[Size.Height];
			}
		}

		private Brush FillUpBrush
		{
			get
			{
				if ( !fillUpBrushes.ContainsKey( Size.Height ) )
				{
					fillUpBrushes.Add( Size.Height, AppColors.Surface.CreateGradientBrush( new Rectangle( 0, 0, 10, Size.Height ), 270, 1 ) );
				}
				return fillUpBrushes[Size.Height];
			}
		}

		private Brush GlassBrush
		{
			get
			{
				if ( !glassBrushes.ContainsKey( Size.Height ) )
				{
					// The two glass brushes differ only in their second argument: 1.6 here and 0.8
					// for the dimmed brush.
					glassBrushes.Add( Size.Height, AppColors.Surface.CreateGlassBrush( Size.Height, 1.6f ) );
				}
				return glassBrushes[Size.Height];
			}
		}

		private Brush DimmedGlassBrush
		{
			get
			{
				if ( !dimmedGlassBrushes.ContainsKey( Size.Height ) )
				{
					dimmedGlassBrushes.Add( Size.Height, AppColors.Surface.CreateGlassBrush( Size.Height, 0.8f ) );
				}
				return dimmedGlassBrushes[Size.Height];
			}
		}

		/// <summary>
		/// Each dictionary starts with capacity 3 and grows as new heights appear. Entries stay
		/// until the next colour change.
		/// </summary>
		private static readonly Dictionary<int, Brush> fillDownBrushes = new Dictionary<int, Brush>( 3 );
		private static readonly Dictionary<int, Brush> fillUpBrushes = new Dictionary<int, Brush>( 3 );
		private static readonly Dictionary<int, Brush> glassBrushes = new Dictionary<int, Brush>( 3 );
		private static readonly Dictionary<int, Brush> dimmedGlassBrushes = new Dictionary<int, Brush>( 3 );

		/// <summary>
		/// Each pen is the basis colour with a luminance amount added: left 12 and 6, right -7 and
		/// -18, top 9 and 0, bottom 2 and -8.
		/// </summary>
		private static void SetPenColors()
		{
			m_leftCap0.Color =
				Luminance.AddLuminance( AppColors.Surface.Basis.Color, 12 );
			m_leftCap1.Color =
				Luminance.AddLuminance( AppColors.Surface.Basis.Color, 6 );
			m_rightCap0.Color =
				Luminance.AddLuminance( AppColors.Surface.Basis.Color, -7 );
			m_rightCap1.Color =
				Luminance.AddLuminance( AppColors.Surface.Basis.Color, -18 );
			m_topCap0.Color =
				Luminance.AddLuminance( AppColors.Surface.Basis.Color, 9 );
			m_topCap1.Color =
				Luminance.AddLuminance( AppColors.Surface.Basis.Color, 0 );
			m_bottomCap0.Color =
				Luminance.AddLuminance( AppColors.Surface.Basis.Color, 2 );
			m_bottomCap1.Color =
				Luminance.AddLuminance( AppColors.Surface.Basis.Color, -8 );
		}
		#endregion
		
	}
}
