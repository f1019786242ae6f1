using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

using SyriFen.Library;
using SyriFen.Controls;
using SyriFen.Controls.Library;
#region Libraries

#endregion

namespace SyriFen.Controls {
	/// <summary>
	///     A label that renders bold and underlined parts marked with \b and \u.
	/// </summary>
	public class RichLabelControl: Control {
        #region constructors and destructors

        /// <summary>
		///     Initializes a new instance of the <see cref="RichLabelControl" /> class.
		/// </summary>
		public RichLabelControl() {
			//This turns on double buffering which dramatically reduces flickering
			m_format = new StringFormat();
			m_format.LineAlignment = StringAlignment.Center;
			m_format.Trimming = StringTrimming.EllipsisCharacter;
			m_format.FormatFlags = StringFormatFlags.NoWrap;

			SetStyle( ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
			          ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
		}

		#endregion constructors and destructors

		#region private members

		/// <summary>
		///     Clean up any resources being used.
		/// </summary>
		protected override void Dispose ( bool disposing ) {
			if ( disposing ) {
				Gfx.DoDispose( m_format );
			}
			base.Dispose( disposing );
		}

		/// <summary>
		///     Jobs the specified g.
		/// </summary>
		/// <param name="g">The g.</param>
		/// <param name="_text">The _text.</param>
		/// <returns></returns>
		private Job[] Jobs ( Graphics g, string _text ) {
			// Splits the text into runs of one style. A backslash followed by b or u toggles bold
			// or underline, a doubled backslash gives a literal backslash, and any other escaped
			// character is kept together with its backslash.
			var jobs = new ArrayList();

			int w = Width;
			int distance = 0;

			bool isEscape = false;
			bool isBold = false;
			bool isUnderline = false;

			var accu = new StringBuilder();
			// Appending a trailing marker flushes the final run; it also toggles bold once more,
			// but nothing is emitted after it.
			string xtext = _text + "\\b";
			for ( int i = 0; i < xtext.Length; i++ ) {
				char c = xtext[ i ];
				// a closing marker
				if ( isEscape & c != '\\' ) {
					string text = accu.ToString();
					if ( text.Length > 0 ) {
						var job = new Job();
						job.text = accu.ToString();
						job.distance = distance;
						FontStyle fontstyle = FontStyle.Regular;
						if ( isBold )
							fontstyle |= FontStyle.Bold;
						if ( isUnderline )
							fontstyle |= FontStyle.Underline;
						// A new Font is allocated per run on every paint; these fonts are not
						// disposed here.
						job.font = new Font( Font, fontstyle );
						// Each run is measured within the width still left, so later runs get less
						// room and may be trimmed with an ellipsis.
						Size size = g.MeasureString( job.text, job.font, new SizeF( w, Height ), m_format ).ToSize();
						job.width = size.Width;
						jobs.Add( job );
						// Example: in a 200-pixel control, a first run 60 pixels wide leaves 140
						// pixels, and the next run starts at distance 60.
						w -= size.Width;
						distance += size.Width;
					}
					accu = new StringBuilder();
					if ( c == 'b' || c == 'B' ) {
						isBold = !isBold;
					}
					else if ( c == 'u' || c == 'U' ) {
						isUnderline = !isUnderline;
					}
					else if ( c == '\\' ) {
						accu.Append( c );
					}
					else {
						accu.Append( '\\' );
						accu.Append( c );
					}

					isEscape = false;
				}
					// an opening marker
				else if ( !isEscape && c == '\\' ) {
					isEscape = true;
				}
				else {
					accu.Append( c );
					isEscape = false;
				}
			}

			return (Job[])jobs.ToArray( typeof ( Job ) );
		}

		/// <summary>
		/// 	Raises the <see cref="Control.Paint"/> event.
		/// </summary>
		/// <param name="pe">A <see cref="PaintEventArgs"/> containing relevant event data.</param>
		protected override void OnPaint ( PaintEventArgs pe ) {
			Graphics graphics = pe.Graphics;

			int height = Height;

			Job[] jobs = Jobs( graphics, Text );

			Brush brush = AppColors.FlatControl.Text.SolidBrush;

			foreach ( Job job in jobs ) {
				RectangleF rect;
				// Each rectangle is 10 pixels wider than the measured width, giving room so the
				// trimming step does not cut the last glyph.
				if ( RightToLeft == RightToLeft.No )
					rect =
						new RectangleF( job.distance, 0, job.width + 10,
												height );
				else
					rect =
						new RectangleF( Width - job.distance - job.width - 10, 0, job.width + 10,
												height );

				graphics.DrawString( job.text, job.font, brush, rect, m_format );
			}

			base.OnPaint( pe );
		}

		/// <summary>
		///     Handles the <see cref="E:RightToLeftChanged" /> event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		protected override void OnRightToLeftChanged( EventArgs e ) {
			if ( RightToLeft == RightToLeft.Yes ) {
				m_format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				// Far alignment keeps each run against the right side of its rectangle.
				m_format.Alignment = StringAlignment.Far;
			}
			else {
				m_format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
				m_format.Alignment = StringAlignment.Near;
			}
			base.OnRightToLeftChanged( e );
		}

		#endregion private members

		#region Nested type: Job

		/// <summary>
		///     A run of text drawn with one font.
		/// </summary>
		private class Job {
			#region Fields

			/// <summary>
			///     The distance
			/// </summary>
			public int distance;

			/// <summary>
			///     The font
			/// </summary>
			public Font font;
			/// <summary>
			///     The text
			/// </summary>
			public string text;
			/// <summary>
			///     The width
			/// </summary>
			public int width;

			#endregion Fields
		}

		#endregion

		#region private fields

		/// <summary>
		///     The m_format
		/// </summary>
		private readonly StringFormat m_format;

		#endregion private fields
	}
}
