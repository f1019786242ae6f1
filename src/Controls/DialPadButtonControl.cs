using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SyriFen.Library;
using SyriFen.Controls.Services;

namespace SyriFen.Controls
{
	/// <summary>
	/// An oval dial-pad key. Clicks count only inside the ellipse, and it fires Click when a press
	/// slides out of the oval.
	/// </summary>
	[Designer(typeof(DialPadButtonControlDesigner))]
	public class DialPadButtonControl : Control
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// State of this button.
		bool pressed, mouseDown;
		string smallText;
		string largeText;
		MouseLocation lastMouseLocation;

		// The simple appearance of this control. More complicated controls
		// might use skins to offer radically different or animated
		// appearances.
		private readonly DialPadButtonBlackLook look;

		// Bit of efficiency whereby we only have to create a single hit Region
		// for this control.
		private Region hitRegion;

		private enum MouseLocation
		{
			InEllipse,
			OutEllipse,
		}

		[Localizable(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Appearance")]
		[DefaultValue(false)]

		public bool Pressed
		{
			get
			{ 
				// Locks on the control instance itself. The mouse handlers change the pressed
				// field directly, without taking this lock.
				lock (this)
				{
					return pressed;
				}
			}

			set
			{
				lock (this)
				{
					if (pressed != value)
					{
						pressed = value;
						Invalidate();
					}
				}
			}
		}

		[Localizable(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Appearance")]
		[DefaultValue("")]
		public string SmallText
		{
			get
			{
				return smallText;
			}

			set
			{
				smallText = value;
				look.SmallText = smallText;
				Invalidate();
			}
		}

		[Localizable(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Appearance")]
		[DefaultValue("")]
		public string LargeText
		{
			get
			{
				return largeText;
			}

			set
			{
				largeText = value;
				look.LargeText = largeText;
				Invalidate();
			}
		}

		//--- Implementation ---//

        public DialPadButtonControl()
        {
        	// Set styles and initialize.
            InitializeComponent();

            SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			BackColor = Color.Transparent;
			Capture = false;

			smallText = "";
			largeText = "";
			pressed = false;
			mouseDown = false;
			lastMouseLocation = MouseLocation.OutEllipse;

			look = new DialPadButtonBlackLook(smallText, largeText);
			Width = look.Width;
			Height = look.Height;

			// The hit region is built once from the look's fixed size. If the control is resized
			// later, the region keeps the old ellipse.
			createHitRegion();

			// The handler is removed in Dispose, so the appearance service does not keep a
			// reference to a disposed button.
			AppearanceService.Instance.Change += new AppearanceService.AppearanceChanged(
				OnAppearanceServiceChanged);
        }

        #region Component Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			components = new System.ComponentModel.Container();
        }
        #endregion

        // Repaints the button when the appearance changes.
		private void OnAppearanceServiceChanged()
		{
			Invalidate();
		}

		// Create a circular Region for the hit test.
        private void createHitRegion()
        {
        	GraphicsPath path = new GraphicsPath();
			using(path)
			{
				path.AddEllipse(0, 0, Width, Height);
				hitRegion = new Region(path);
			}
        }

		private bool hit(int x, int y)
		{
			return hitRegion.IsVisible(new Point(x, y));
		}

		//--- Event handlers --//

		protected override void OnClick(EventArgs args)
		{
		}

		protected override void OnMouseEnter(EventArgs args)
		{
		}

		protected override void OnMouseLeave(EventArgs args)
		{
		}

		protected override void OnMouseDown(MouseEventArgs args)
		{
			if (disposed)
			{
				return;
			}

			if (hit(args.X, args.Y))
			{
				// Capture makes the mouse-up arrive here even when it is released outside the
				// control.
				pressed = mouseDown = Capture = true;
				Invalidate();
				base.OnMouseDown(args);
			}
		}

		protected override void OnMouseUp(MouseEventArgs args)
		{
			if (disposed)
			{
				return;
			}

			// If the mouse is released outside the oval while still pressed, nothing happens: the
			// key stays pressed and captured.
			if (mouseDown && pressed)
			{
				if (hit(args.X, args.Y))
				{
					pressed = mouseDown = Capture = false;
					Invalidate();
					// It's a hit, so we call this to notify our observers of
					// a successful "click".
					base.OnClick(EventArgs.Empty);
				}
			}
			else
			{
				pressed = mouseDown = Capture = false;
				Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs args)
		{
			if (disposed)
			{
				return;
			}

			// Only crossings of the ellipse raise enter and leave events; crossings of the
			// rectangular bounds do not.
			bool hit = this.hit(args.X, args.Y);

			if (hit)
			{
				if (lastMouseLocation == MouseLocation.OutEllipse)
				{
					base.OnMouseEnter(args);
					lastMouseLocation = MouseLocation.InEllipse;
				}
			}
			else
			{
				if (lastMouseLocation == MouseLocation.InEllipse)
				{
					base.OnMouseLeave(args);
					lastMouseLocation = MouseLocation.OutEllipse;

					// A slide action that ends outside should press this
					// button.
					if (mouseDown && pressed)
					{
						// Click is raised before the state is cleared. The later mouse-up then
						// finds the key not pressed, so one slide gives only one Click.
						base.OnClick(EventArgs.Empty);
						pressed = false;
						mouseDown = false;
						Invalidate();
					}
				}
			}
		}

		protected override void OnRightToLeftChanged(EventArgs e)
		{
			// The look gets the new direction before the base handler raises events and repaints.
			look.RightToLeft = RightToLeft;
			base.OnRightToLeftChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (disposed)
			{
				return;
			}

			// In this case, the graphics are so simple that the Graphics
			// object itself serves this purpose quite well.
			Graphics graphics = e.Graphics;

			// Let the DialPadButtonLook paint itself on our graphics.
			IDialpadButtonLook viewDialpadButton = look;
			viewDialpadButton.Paint(graphics, pressed);
		}

		private bool disposed = false;

		protected override void Dispose(bool disposing)
		{
			disposed = true;

			if (disposing)
			{
				AppearanceService.Instance.Change -= new AppearanceService.AppearanceChanged(
					OnAppearanceServiceChanged);

				Gfx.DoDispose(components);

				Gfx.DoDispose(hitRegion);
				Gfx.DoDispose(look);
			}

			// Always do this, but after our special disposing tasks.
			base.Dispose(disposing);
		}
	}
}
