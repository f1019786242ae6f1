/*
 * A button drawn as one of three images, Normal, Pressed or Dimmed, in place of the standard
 * button look, and held at the size of its normal image. Each image setter keeps the supplied
 * original and, when an AppColor is set, displays a copy recolored by color.ReplaceColor. Setting
 * Color or a Changed event from it recolors again from the stored originals. Mouse handlers switch
 * to Pressed while the button is held over the control and back when it is released or dragged
 * off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections;

using SyriFen.Library;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
	[Designer(typeof(ImageButtonControlDesigner))]
	public class ImageButton : System.Windows.Forms.Button
	{
		#region Members

		private AppColor color;

		private enum State {Normal, Pressed, Dimmed};
		private State state;

		private int buttonHeight = 18;
		private int buttonWidth = 18;
		/// <summary>
		/// m_down and m_pressed track a press that started inside the button; m_pressed is cleared
		/// on every mouse up, which stops OnMouseMove from changing the state afterwards.
		/// </summary>
		private bool m_down = false;
		private bool m_pressed = false;
		// Whether an enabled button is to look dimmed when it is not pressed.
		private bool m_dimmed = false;
		private bool disposed = false;

		private Image pressedImage;
		private Image dimmedImage;

		private Image originalImage;
		private Image coloredImage;
		
		private Image originalPressedImage;
		private Image coloredPressedImage;

		private Image originalDimmedImage;
		private Image coloredDimmedImage;

		#endregion

		#region Properties

		[Browsable( true )]
		[Category( "Appearance" )]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Dimmed
		{
			set
			{
				// The value is ignored while the button is disabled; the getter also reports true
				// then, because disabling forces the Dimmed state.
				if( Enabled )
				{
					m_dimmed = value;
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
		
		public new Image Image
		{
			get{ return base.Image; }
			set
			{
				if( base.Image != null )
				{
					// The image currently displayed is disposed before it is replaced.
					base.Image.Dispose();
				}

				if( value != null )
				{
					originalImage = value;
					coloredImage = null;
					if( color != null )
					{
						coloredImage = color.ReplaceColor( originalImage );
					}

					base.Image = coloredImage ?? originalImage;

					// The button takes the image's size; SetBoundsCore then holds the control at
					// that size.
					buttonWidth = value.Size.Width;
					buttonHeight = value.Size.Height;
				
					this.Size = value.Size;
				}
				else
				{
					// A null value is replaced by a blank bitmap at the last known size.
					base.Image = new Bitmap( buttonWidth, buttonHeight );
				}

				Invalidate();
			}
		}

		public AppColor Color
		{
			get { return color; }
			set
			{
				if( color != null )
					color.Changed -= new EventHandler( OnColorChanged );

				color = value;

				if( color != null )
				{
					// Assigns base.Image directly, bypassing this class's Image setter, so the
					// stored originals and the button size stay unchanged.
					if( originalImage != null )
						base.Image = color.ReplaceColor( originalImage );
				
					if( originalPressedImage != null )
						pressedImage = color.ReplaceColor( originalPressedImage );

					if( originalDimmedImage != null )
						dimmedImage = color.ReplaceColor( originalDimmedImage );

					// The handler is removed from the previous color and again on dispose.
					color.Changed += new EventHandler( OnColorChanged );
				}

				Invalidate();
			}
		}

		private void OnColorChanged( object sender, EventArgs e )
		{
			if( originalImage != null )
				base.Image = color.ReplaceColor( originalImage );
				
			if( originalPressedImage != null )
				pressedImage = color.ReplaceColor( originalPressedImage );

			if( originalDimmedImage != null )
				dimmedImage = color.ReplaceColor( originalDimmedImage );
		}
		
		[Browsable( true )]
		[Category( "Appearance" )]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Image PressedImage
		{
			get{ return pressedImage; }
			set
			{
				if( pressedImage != null )
				{
					pressedImage.Dispose();
				}

				if( value != null )
				{
					originalPressedImage = value;
					coloredPressedImage = null;

					if( color != null )
					{
						coloredPressedImage = color.ReplaceColor( originalPressedImage );
					}

					pressedImage = coloredPressedImage ?? originalPressedImage;
				}
				else
				{
					pressedImage = new Bitmap( buttonWidth, buttonHeight );
				}
				
				Invalidate();
			}
		}
		
		[Browsable( true )]
		[Category( "Appearance" )]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Image DimmedImage
		{
			get{ return dimmedImage; }
			set
			{
				if( dimmedImage != null )
				{
					dimmedImage.Dispose();
				}

				if( value != null )
				{
					originalDimmedImage = value;
					coloredDimmedImage = null;
					if( color != null )
					{
						coloredDimmedImage = color.ReplaceColor( originalDimmedImage );
					}
					dimmedImage = coloredDimmedImage ?? originalDimmedImage;
				}
				else
				{
					dimmedImage = new Bitmap( buttonWidth, buttonHeight );
				}
				
				Invalidate();
			}
		}

		public new bool Enabled
		{
			get{ return base.Enabled; }
			set
			{
				if( value )
				{
					// Enabling keeps the current state if the button was already enabled,
					// otherwise it resets to Normal; disabling always shows the dimmed image.
					state = Enabled ? state : State.Normal;
				}
				else
				{
					state = State.Dimmed;
				}
				base.Enabled = value;

				Invalidate();
			}
		}

		#endregion

		#region Constructor

		public ImageButton()
		{
			InitializeComponent();

			this.SetStyle( ControlStyles.DoubleBuffer, true );
			this.SetStyle( ControlStyles.UserPaint, true );
			this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			this.SetStyle( ControlStyles.ResizeRedraw, true );
			this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );

			// The constructor starts every state with a blank 18 by 18 bitmap so OnPaint always
			// has an image to draw.
			this.Size = new Size( buttonWidth, buttonHeight );
			this.Image = new Bitmap( buttonWidth, buttonHeight );
			this.pressedImage = new Bitmap( buttonWidth, buttonHeight );
			this.dimmedImage = new Bitmap( buttonWidth, buttonHeight );
		}
		#endregion

		#region Control Code

		protected override void Dispose( bool disposing )
		{
			try
			{
				// A second Dispose call skips the cleanup but still reaches base.Dispose through
				// the finally block.
				if( disposed )
					return;

				if( disposing )
				{
					Gfx.DoDispose( pressedImage );
					Gfx.DoDispose( dimmedImage );

					if( color != null )
						color.Changed -= new EventHandler( OnColorChanged );
				}

				disposed = true;
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		protected override void OnPaint( PaintEventArgs pe )
		{
			if( disposed )
				return;
			
			Graphics g = pe.Graphics;
			
			// The background is painted first so transparent parts of the image show it;
			// base.OnPaint is not called, so the standard button look is never drawn.
			this.OnPaintBackground( pe );
			switch( state )
			{
				case State.Normal:
					g.DrawImage( this.Image, 0, 0, Image.Width, Image.Height );
					break;
				case State.Pressed:
					g.DrawImage( this.pressedImage, 0, 0, pressedImage.Width, pressedImage.Height );
					break;
				case State.Dimmed:
					g.DrawImage( this.dimmedImage, 0, 0, dimmedImage.Width, dimmedImage.Height );
					break;
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			if( disposed )
				return;

			base.OnMouseDown( e );
			if( e.X >= 0 && e.X < this.Width && e.Y >= 0 && e.Y < this.Height )
			{
				state = State.Pressed;
				m_down = true;
				m_pressed = true;
				this.Invalidate();
			}
		}	
		
		protected override void OnMouseMove( MouseEventArgs e )
		{
			if( disposed )
				return;

			base.OnMouseMove( e );
			if( m_down && m_pressed )
			{
				if( e.X >= 0 && e.X < this.Width && e.Y >= 0 && e.Y < this.Height )
				{
					state = State.Pressed;
				}
				else
				{
					// When a held button is dragged off the control, it shows its resting look;
					// dragging back shows Pressed again.
					state = m_dimmed ? State.Dimmed : State.Normal;
				}

				this.Invalidate();
			}
		}		

		protected override void OnMouseUp( MouseEventArgs e )
		{
			if( disposed )
				return;

			base.OnMouseUp( e );
			// The state returns to resting only when the button is released over the control after
			// a press that started there.
			if( e.X >= 0 && e.X < this.Width && e.Y >= 0 && e.Y < this.Height && m_pressed )
			{
				m_down = false;
				state = m_dimmed ? State.Dimmed : State.Normal;
				this.Invalidate();
			}
			m_pressed = false;	
		}
		
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if( disposed )
				return;

			// The requested width and height are ignored, so the button always keeps the size of
			// its image.
			base.SetBoundsCore(x, y, buttonWidth, buttonHeight, specified);
		}
		private void InitializeComponent()
		{

		}
		#endregion
	}


	public class ImageButtonControlDesigner : ControlDesigner 
	{ 
		/// <summary>
		/// Removes these properties from the designer's property grid, since this button fixes its
		/// size and draws no text.
		/// </summary>
		protected override void PostFilterProperties(IDictionary properties) 
		{ 
			properties.Remove( "Size" ); 
			properties.Remove( "Font" ); 
			properties.Remove( "ForeColor" ); 
			properties.Remove( "BackgroundImage" ); 
			properties.Remove( "Text" ); 
			properties.Remove( "ImageAlign" ); 
			properties.Remove( "ImageIndex" ); 
			properties.Remove( "ImageList" ); 
		}
	}
}
