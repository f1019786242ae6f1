/*
 * Panel that paints its own progress bar: an outlined box filled from one side in proportion to
 * Value between Minimum and Maximum, with a percentage label centered over it. Each property
 * setter stores its value and calls Refresh. Both bound setters recompute the cached range
 * (Maximum - Minimum), so OnPaint reads it directly. RightToLeft flips both the side the fill
 * starts from and the direction flag in the shared StringFormat. Any change to AppColors also
 * triggers a repaint.
 */
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Library;
#region Libraries

#endregion

namespace SyriFen.Controls {
    public class ProgressBar: Panel {
        private int currentValue = 50;
        private int minValue;

        private int maxValue = 100;
        /// <summary>
        /// Kept equal to maxValue - minValue by both bound setters; it starts at 100 to match the
        /// default bounds 0 and 100.
        /// </summary>
        private int range = 100;
        private readonly StringFormat stringFormat = new StringFormat();

        #region Constructors

        public ProgressBar ( ) {
            // Repaints whenever the shared AppColors change; Dispose removes this handler again,
            // because delegates built from the same method and target compare equal.
            AppColors.Changed += new MethodInvoker( StockPaintObjects_Changed );
            SetStyle( ControlStyles.AllPaintingInWmPaint, true );
            SetStyle( ControlStyles.DoubleBuffer, true );
        }

        #endregion Constructors

        #region private methods

        protected override void Dispose ( bool disposing ) {
            AppColors.Changed -= new MethodInvoker( StockPaintObjects_Changed );
            Gfx.DoDispose( stringFormat );
            base.Dispose( disposing );
        }

		#endregion private methods

		#region public properties

		public int Value {
			get {
				return currentValue;
			}
			set {
				// The value is stored as given, without clamping to Minimum..Maximum.
				currentValue = value;
				Refresh();
			}
		}

		public int Maximum {
			get {
				return maxValue;
			}
			set {
				maxValue = value;
				range = maxValue - minValue;
				Refresh();
			}
		}

		public int Minimum {
			get {
				return minValue;
			}
			set {
				minValue = value;
				range = maxValue - minValue;
				Refresh();
			}
		}

		#endregion public properties

		/// <summary>
		/// Handles the <see cref="E:RightToLeftChanged" /> event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		protected override void OnRightToLeftChanged ( System.EventArgs e ) {
			if ( RightToLeft == RightToLeft.Yes )
				stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			else
				stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
			base.OnRightToLeftChanged( e );
		}

		/// <summary>
		/// 	Raises the <see cref="Control.Paint"/> event.
		/// </summary>
		/// <param name="pe">A <see cref="PaintEventArgs"/> containing relevant event data.</param>
		protected override void OnPaint ( PaintEventArgs pe ) {
			Graphics graphics = pe.Graphics;
			// outline
			graphics.DrawRectangle( Pens.Black, 0, 0, Width - 1, Height - 1 );
			// The fill uses (currentValue - Minimum)/range. Example: value 25, Minimum 0,
			// range 100 gives 0.25 of (Width-6).
			float c = currentValue - minValue;
			float r = range;
			float perc = c / r;
			// The fill spans at most Width - 6 pixels inside a 3-pixel margin; e.g. perc 0.25 on a
			// 206-pixel-wide bar gives w = 50.
			int w = (int)( perc * ( Width - 6 ) );

			// clear the area
			graphics.FillRectangle( AppColors.FlatArea.Basis.SolidBrush, 1, 1, Width - 2, Height - 2 );
			// In right-to-left mode the fill is anchored at the right edge, so its left side is at
			// Width - 3 - w.
			if ( RightToLeft == RightToLeft.Yes )
				graphics.FillRectangle( AppColors.FlatControl.Basis.SolidBrush, Width - 3 - w, 3, w, Height - 6 );
			else
				// paint the progress bar
				graphics.FillRectangle( AppColors.FlatControl.Basis.SolidBrush, 3, 3, w, Height - 6 );

			// The cast truncates rather than rounds: perc 0.256 shows as 25%.
			string progressText = "" + (int)( perc * 100d ) + "%";

			SizeF l = graphics.MeasureString( progressText, Parent.Font );

			graphics.DrawString( progressText + "...", Parent.Font, Brushes.Black, ( Width - (int)( l.Width ) ) / 2,
			                     ( Height - (int)( l.Height ) ) / 2, stringFormat );
		}

		private void StockPaintObjects_Changed ( ) {
			Refresh();
		}
	}
}
