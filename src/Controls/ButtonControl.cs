using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SyriFen.Controls
{

	/// <summary>
	/// An owner-drawn button. Painting is handed to the current ButtonLook, and press state is
	/// tracked separately for the mouse, the Space key and mnemonics.
	/// </summary>
	public class ButtonControl : System.Windows.Forms.Control, IButtonControl
	{

		protected ButtonLook myLook;
        protected ButtonLookStyle myLookStyle;
		protected DialogResult myDialogResult;

		protected System.Drawing.Region originalClip, newClip;
		protected System.Drawing.Image image;

		/// <summary>
		/// buttonPressed drives the sunken drawing. mouseButtonDown gates whether OnClick raises
		/// Click. keyPressed blocks Space auto-repeat from pressing the button again.
		/// </summary>
		protected bool buttonPressed, isDefault, keyPressed, mouseButtonDown;

		protected bool IsDefault
		{
			get 
			{ 
				return isDefault; 
			}
			set 
			{ 
				isDefault = value; 
			}
		}

        [Browsable(true)]
        [Description("Determines the appearance of the button control.")]
        public ButtonLookStyle Look
		{
            get
            {
                return this.myLookStyle;
            }

            // The old look is disposed before it is replaced. A style that is neither Flat nor
            // Metallic leaves myLook pointing at the disposed object.
            set
            {
                this.myLookStyle = value;
                if (myLook != null)
                {
                    this.myLook.Dispose();
                }

                switch (this.myLookStyle)
                {
                    case ButtonLookStyle.Flat:
                        this.myLook = new ButtonFlatLook();
                        break;
                    case ButtonLookStyle.Metallic:
                        this.myLook = new ButtonSurfaceLook();
                        break;
                }
				// The new look starts without the control's size, so it has to be copied in here.
				this.myLook.Size = this.Size;
			    this.Invalidate();
            }
		}

		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Appearance")]
		public System.Drawing.Image Image
		{
			get
			{
				return image;
			}
			// Assigning an image replaces the reference only; the previous image is left to its
			// owner, since it may be the same object or shared with other controls.
			set
			{
				image = value;
			}
		}

		public void SetNoWrap()
		{
			myLook.SetNoWrap();
		}

		/// <summary>
		/// Initializes a new instance of the ButtonControl class. 
		/// </summary>
		public ButtonControl()
		{
			SetStyle( ControlStyles.DoubleBuffer, true);
			SetStyle( ControlStyles.UserPaint, true);
			SetStyle( ControlStyles.AllPaintingInWmPaint, true);
			SetStyle( ControlStyles.ResizeRedraw, true);
			SetStyle( ControlStyles.SupportsTransparentBackColor, true);
			IsDefault = false;
			myDialogResult = DialogResult.None;

			// The flat look is the default, but myLookStyle is left at its default enum value and
			// is not set to match.
			this.myLook = new ButtonFlatLook();
	}

		/// <summary>
		/// Releases the resources used by the button.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if ( disposing )
				{
					if ( myLook != null )
					{
						myLook.Dispose();
					}
					if ( image != null )
					{
						image.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			// The keyPressed check ignores auto-repeated KeyDown events while Space is held, so
			// the press is simulated only once.
			if ( !keyPressed && e.KeyData == Keys.Space )
			{
				keyPressed = true;
				OnMouseDown( new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
			}
		}
		/// <summary>
		/// Called when the Space key is released.
		/// </summary>
		protected override void OnKeyUp( KeyEventArgs e )
		{
			if ( buttonPressed && e.KeyData == Keys.Space )
			{			
				// The base OnClick is called directly to skip the mouseButtonDown gate in this
				// class's OnClick, since a keyboard press has no real mouse drag to check.
				base.OnClick( new EventArgs() );
				OnMouseUp( new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
			}
			keyPressed = false;
		}

		/// <summary>
		/// Simplifies a lot of the logic to deal with keys and mouse actions down, but not released.
		/// The button looks pressed in until the button is released.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			// Clears every press state so the button does not stay drawn as sunken when focus
			// leaves in the middle of a press.
			mouseButtonDown = false;
			buttonPressed = false;
			keyPressed = false;
			Invalidate();
			Update();
		}
		/// <summary>
		/// Invalidates the display to force a repaint.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate();
			Update();
		}
		/// <summary>
		/// Clips away the middle, with the idea of only the border being cared about.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs pevent )
		{
			// Any non-transparent back colour is replaced by the parent's back colour on every
			// paint, so a BackColor set on this control does not stay. This line throws if the
			// control has no parent.
			if ( this.BackColor != Color.Transparent )
				this.BackColor = this.Parent.BackColor;
			Graphics grfx = pevent.Graphics;
			originalClip = grfx.Clip;
			newClip = grfx.Clip.Clone();
			// Only a 5-pixel frame around the edge gets the background painted; the inner area is
			// left for OnPaint. On a control 10 pixels or smaller in either direction, the
			// excluded rectangle is empty.
			newClip.Exclude( new Rectangle( 5, 5, this.Width - 10, this.Height - 10 ) );
			grfx.Clip = newClip;
			base.OnPaintBackground (pevent);
			// The original clip is put back so the look paints over the whole control afterwards.
			grfx.Clip = originalClip;
			originalClip = null;
			newClip = null;
		}
		/// <summary>
		/// Paints the button.  Makes it look like being flat or sunken and draws the image.
		/// </summary>
		protected override void OnPaint( PaintEventArgs pe )
		{
			Graphics g = pe.Graphics;

			myLook.Paint( g, Text, Font, buttonPressed, Enabled );
			if( Focused ) 
				myLook.PaintFocus( g, Font );

			if ( image != null )
			{
				// The image is centred, then moved up and left by one pixel. For example, a 16x16
				// image on a 75x23 button is drawn at (28, 2).
				g.DrawImage( image, ( Width - image.Width ) / 2 - 1, ( Height - image.Height ) / 2 - 1 );	
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			myLook.Size = this.Size;
			base.OnSizeChanged (e);
		}

		protected override void OnMouseDown(MouseEventArgs args)
		{
			if ( args.Button == MouseButtons.Left ) 
			{
				buttonPressed = true;
				this.mouseButtonDown = true;
				Invalidate();
			}
			base.OnMouseDown(args);
		}

		protected override void OnMouseMove( MouseEventArgs args )
		{
			if ( this.mouseButtonDown )
			{
				// While dragging, the button looks pressed only while the pointer is inside the
				// bounds. It is still released on OnMouseUp wherever the pointer is.
				buttonPressed = args.X >= 0 && args.X < Width && args.Y >= 0 && args.Y < Height;
				Invalidate();
			}
		}

		/// <summary>
		/// The base OnMouseUp is not called, so MouseUp handlers attached to this control are not
		/// raised.
		/// </summary>
		protected override void OnMouseUp( MouseEventArgs args )
		{
			mouseButtonDown = false;
			keyPressed = false;
			buttonPressed = false;
			Invalidate();
		}
		/// <summary>
		/// Raises the Click event.  Won't raise the click if the mouse button
		/// was down on this display and the user moves beyond the button's extents, only
		/// to come back up, mouse button released.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			// A Click that arrives after the mouse state was cleared, for example by OnLostFocus,
			// is dropped.
			if ( this.mouseButtonDown )
			{
				base.OnClick (e);
			}
		}
		/// <summary>
		/// Invalidates the control to eventually cause a repainting.
		/// </summary>
		protected override void OnTextChanged( EventArgs e )
		{
			Invalidate();
		}
		/// <summary>
		/// ALl the work used to query to parent Form to see if the charCode matched any
		/// mnemonic in the form.  Turns out this code causes real problems when in a MDI
		/// form.  So this implementation simulates a mouse press, sleeps and simulates
		/// a mouse release if the charcode matched the control's mnemonic.
		/// </summary>
		protected override bool ProcessMnemonic( char charCode )
		{
			if ( Control.IsMnemonic( charCode, this.Text ) )
			{
				OnMouseDown( new MouseEventArgs( System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0 ) );
				System.Windows.Forms.Application.DoEvents();
				// The sleep blocks the UI thread for 100 ms so the pressed state painted by
				// DoEvents stays visible. PerformClick sets mouseButtonDown, which lets the click
				// through.
				System.Threading.Thread.Sleep( 100 );
				PerformClick();
				OnMouseUp( new MouseEventArgs( System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0 ) );
				System.Windows.Forms.Application.DoEvents();
				return true;
			}
			return base.ProcessMnemonic( charCode );
		}
		/// <summary>
		/// Simulates a button click by calling the OnClick procedure.  The mouseButtonDown state
		/// needs to be set to true for the OnClick to raise the event.  Otherwise the OnClick
		/// thinks the cursor was moved off the button and prevents the raising of the event.
		/// </summary>
		public virtual void PerformClick()
		{
			if (this.CanSelect)
			{
				// This flag has to be set before OnClick is called, or the click is suppressed.
				// OnClick does not clear it.
				this.mouseButtonDown = true;
				this.OnClick(EventArgs.Empty);
			}
		}

		protected override void OnRightToLeftChanged(EventArgs e)
		{
			myLook.RightToLeft = this.RightToLeft;
			base.OnRightToLeftChanged (e);
		}

		#region IButtonControl Members

		public virtual void NotifyDefault(bool value)
		{
			if (this.IsDefault != value)
			{
				this.IsDefault = value;
			}
		}

		[Category("Behavior"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public virtual DialogResult DialogResult
		{
			get
			{
				return this.myDialogResult;
			}
			set
			{
				// Values that are not members of DialogResult are ignored without error, and the
				// previous value is kept.
				if (Enum.IsDefined(typeof(DialogResult), value))
				{
					this.myDialogResult = value;
				}
			}
		}

		#endregion
	}
}
