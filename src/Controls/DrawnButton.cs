using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriFen.Controls
{
	/// <summary>
	/// Base of the small buttons that draw their own glyph (SideBarButton, PlaybackButton). It
	/// keeps the Normal, Pressed or Dimmed state the subclass paints from; the subclass overrides
	/// OnPaint.
	/// </summary>
	public class DrawnButton : System.Windows.Forms.Button
	{
		#region Members

		protected enum State {Normal, Pressed, Dimmed};
		protected State state = State.Normal;

		private bool m_pressed = false;

		#endregion

		#region Properties

		[Browsable( true )]
		[Category( "Appearance" )]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Dimmed
		{
			set
			{
				// A disabled button stays Dimmed; the setter changes nothing then.
				if( Enabled )
				{
					if( value && state != State.Dimmed )
					{
						state = State.Dimmed;
						Invalidate();
					}
					else if ( !value && state == State.Dimmed )
					{
						state = State.Normal;
						Invalidate();
					}
				}
			}
			get{ return state == State.Dimmed;}
		}

		#endregion

		#region Constructor

		public DrawnButton()
		{
			this.SetStyle( ControlStyles.DoubleBuffer, true );
			this.SetStyle( ControlStyles.UserPaint, true );
			this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			this.SetStyle( ControlStyles.ResizeRedraw, true );
			this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );

			// The glyphs are drawn for a 16x16 button.
			this.Size = new Size( 16, 16 );
		}

		#endregion

		#region Control Code

		protected override void OnEnabledChanged( System.EventArgs e )
		{
			state = Enabled ? State.Normal : State.Dimmed;
			base.OnEnabledChanged( e );
			Invalidate();
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );
			if( state != State.Dimmed && e.Button == MouseButtons.Left && ClientRectangle.Contains( e.X, e.Y ) )
			{
				state = State.Pressed;
				m_pressed = true;
				Invalidate();
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );
			if( m_pressed )
			{
				// While held, the pressed look follows the cursor going in and out of the button.
				State newState = ClientRectangle.Contains( e.X, e.Y ) ? State.Pressed : State.Normal;
				if( newState != state )
				{
					state = newState;
					Invalidate();
				}
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );
			if( m_pressed )
			{
				m_pressed = false;
				state = State.Normal;
				Invalidate();
			}
		}

		#endregion
	}
}
