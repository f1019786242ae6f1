using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SyriFen.Controls.Library;
using SyriFen.Library;
using SyriFen.Text;
#region Libraries

#endregion

namespace SyriFen.Controls {

	/// <summary>
	///     A custom painted radio button.
	/// </summary>
	[Designer( typeof ( RadioButtonControlDesigner ) )]
	public class RadioButtonControl: RadioButton {
		#region Fields

		/// <summary>
		///     Required designer variable.
		/// </summary>
		private Container components;

		/// <summary>
		///     The circle point
		/// </summary>
		private Point circleLocation;

		/// <summary>
		///     The circle rect
		/// </summary>
		private Rectangle circleRect;

		/// <summary>
		///     The circle size
		/// </summary>
		private int circleSize;

        /// <summary>
		///     The disposed
		/// </summary>
        private bool disposed;

		/// <summary>
		///     The point rect
		/// </summary>
		private Rectangle pointRect;

        /// <summary>
		///     The string format
		/// </summary>
        private StringFormat stringFormat = new StringFormat();

		/// <summary>
		///     The text point
		/// </summary>
		private Point textLocation;

		#endregion Fields

		#region constructors and destructors

		/// <summary>
		///     Initializes a new instance of the <see cref="RadioButtonControl" /> class.
		/// </summary>
		public RadioButtonControl() {
			// InitializeComponent must run first so the designer defaults exist before the style
			// flags and layout are set.
			InitializeComponent();
			SetStyle( ControlStyles.DoubleBuffer, true );
			// UserPaint hands all drawing to OnPaint, replacing the native radio button rendering.
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.ResizeRedraw, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, true );
			// The circle is 11 pixels wide; CalculateLocs depends on this value, so it is set
			// before the first layout.
			circleSize = 11;
			CalculateLocs() ;
		}

		#endregion constructors and destructors

		#region private methods

		/// <summary>
		///     Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Set before disposing so that size, font and paint events raised during teardown
			// return early instead of using the disposed StringFormat.
			disposed = true;
			if ( disposing ) {
				if ( components != null ) {
					components.Dispose();
				}
                    Gfx.DoDispose( stringFormat ) ;
			}
			base.Dispose( disposing );
		}

		/// <summary>
		///     Raises the <see cref="E:SizeChanged" /> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs" /> instance containing the event data.</param>
		protected override void OnSizeChanged( EventArgs e ) {
			// Layout and paint events can still arrive during disposal; this guard skips them.
			if ( disposed )
				return;
			CalculateLocs();
			base.OnSizeChanged( e );
		}

		/// <summary>
		///     Raises the <see cref="E:FontChanged" /> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs" /> instance containing the event data.</param>
		protected override void OnFontChanged( EventArgs e ) {
			if ( disposed )
				return;
			CalculateLocs();
			base.OnFontChanged( e );
		}

		/// <summary>
		///     Handles the <see cref="E:RightToLeftChanged" /> event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		protected override void OnRightToLeftChanged( EventArgs e ) {
			// Toggles only the right-to-left flag, leaving any other format flags as they are.
			if ( RightToLeft == RightToLeft.Yes )
				stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			else
				stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
			// Swaps the circle and text to the opposite side.
			CalculateLocs();
			base.OnRightToLeftChanged( e );
		}

		/// <summary>
		///     Raises the <see cref="E:Paint" /> event.
		/// </summary>
		/// <param name="pe">The <see cref="System.Windows.Forms.PaintEventArgs" /> instance containing the event data.</param>
		protected override void OnPaint( PaintEventArgs pe ) {
			if ( disposed )
				return;

			Graphics g = pe.Graphics;
			// Background is painted explicitly because AllPaintingInWmPaint routes all drawing
			// through OnPaint.
			OnPaintBackground( pe );

			Pen borderPen;
			Brush circleBrush;
			Brush textBrush;

			if ( Enabled ) {
				borderPen = AppColors.FlatControl.Outline.ThinPen;
				circleBrush = AppColors.FlatControl.Text.SolidBrush;
                    textBrush = AppColors.FlatControl.Text.SolidBrush ;
			}
			else {
				borderPen = AppColors.FlatControl.DisabledOutline.ThinPen;
				circleBrush = AppColors.FlatControl.DisabledText.SolidBrush;
                    textBrush = AppColors.FlatControl.DisabledText.SolidBrush ;
			}

			if ( Focused ) {
				// draw the focus rectangle
				Rectangle focusRect;
                    // With empty text, the focus box surrounds the circle with a 2-pixel margin
                    // instead of the text.
                    if ( Text.Length == 0 ) {
					focusRect = new Rectangle( circleRect.X - 2, circleRect.Y - 2, circleRect.Width + 4,
					                           circleRect.Height + 4 );
				}
				else {
					focusRect = new Rectangle( textLocation.X, textLocation.Y,
                                               StringTools.MeasureAccurateStringWidth ( g, Text, Font ) + 1, Font.Height );
				}
				g.DrawRectangle( AppColors.FlatControl.Focus.DottedPen, focusRect );
			}

			// draw the circle
			g.SmoothingMode = SmoothingMode.HighQuality;
            // erase it!
			g.FillRectangle( AppColors.FlatControl.Basis.SolidBrush, circleRect );
			// The circle square is filled with the base colour before the outline is drawn, so the
			// dot's previous state does not show through a transparent background.
			g.DrawEllipse( borderPen, circleRect );
			if ( Checked )
				g.FillEllipse( circleBrush, pointRect );
			// draw text
			g.DrawString( Text, Font, textBrush, textLocation, stringFormat );
		}

		/// <summary>
		///     calculate all positions
		/// </summary>
		private void CalculateLocs() {
			if ( RightToLeft == RightToLeft.Yes ) {
				// Right-to-left: the circle sits 3 pixels from the right edge; with Width 100 and
				// size 11 it starts at x = 86, and text is anchored at x = 81 to draw leftward.
				circleLocation = new Point( Size.Width - circleSize - 3, ( Size.Height - circleSize ) / 2 );
				textLocation = new Point( Size.Width - circleSize - 8, ( Size.Height - Font.Height ) / 2 );
			}
			else {
				// Left-to-right: the circle starts at x = 2, and the text starts at x = 20,
				// leaving a gap after the 11-pixel circle.
				circleLocation = new Point( 2, ( Size.Height - circleSize ) / 2 );
				textLocation = new Point( 20, ( Size.Height - Font.Height ) / 2 );
			}
            circleRect = new Rectangle( circleLocation, new Size( circleSize, circleSize ) )  ;
            // The checked dot is inset 2 pixels on each side, so an 11-pixel circle gets a 7-pixel
            // dot.
            pointRect = new Rectangle( circleLocation.X + 2, circleLocation.Y + 2, circleSize - 4, circleSize - 4 )  ;
		}

        /// <summary>
		///     Required method for Designer support - do not modify
		///     the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new Container();

			ForeColor = SystemColors.ControlText;
			Anchor = AnchorStyles.Top | AnchorStyles.Left;
			Dock = DockStyle.None;
			CheckAlign = ContentAlignment.MiddleLeft;
			TextAlign = ContentAlignment.MiddleLeft;
		}

		#endregion private methods
	}
}
