/*
 * A custom window titlebar: a tinted logo at the left and an ellipsis label for the title filling
 * the rest, over a gradient background with drawn borders. A MouseCapturer subscribed to the
 * control reports drag deltas. These move the parent form and are raised again as MouseDrag, and a
 * double-click restores a maximized form. A right-click on the control, the label or the logo
 * opens the form's system menu at the pointer. The untinted logo is kept in originalImage so
 * AppColors.Changed can recolour it, and Dispose unsubscribes both the capturer and that handler.
 */
namespace SyriFen.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using SyriFen.Application;
	using SyriFen.Controls.Library;
	using SyriFen.Controls.Services;
	using SyriFen.Library;
	using SyriFen.Text;
	using SyriFen.YA3;

	public class TitlebarControl : UserContainerControl
	{
		/// <summary>
		/// The gap in pixels between the logo and the title label. PreferredMinimalSize adds it
		/// too.
		/// </summary>
		private const int Distance = 8;

		/// <summary>
		/// Dispose sets this flag, and the mouse, resize and background handlers then return
		/// without doing anything.
		/// </summary>
		private bool disposed = false;
		private Pen drawingPen;
		private EllipsisLabel textLabel;
		private System.Windows.Forms.PictureBox titlebarLogo;
		private BrandingControl brandingControl1;
		private readonly MouseCapturer dragMouseCapturer;
		/// <summary>
		/// The backing delegate for MouseDrag. OnMouseMove invokes it after moving the form.
		/// </summary>
		private MouseMoveEventHandler MouseDragEvent;

		private Image coloredLogoImage;
		private Image originalImage;
		
		[Description("The current text displayed in the titlebar.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("Window Title")]
		[Browsable(true)]
		[Localizable(true)]
		public override string Text
		{
			get { return textLabel.Text; }
			set
			{ 
				textLabel.Text = value;
				Invalidate();
			}
		}

		[Browsable(true)]
		[Description("Fired when the control is captured and the mouse is being dragged.")]
		public event MouseMoveEventHandler MouseDrag
		{
			add
			{
				MouseDragEvent += value;
			}
			remove
			{
				MouseDragEvent -= value;
			}
		}

		/// <summary>
		/// Only the getter is overridden. Reading Font returns the label's font, while setting it
		/// still goes to the base control.
		/// </summary>
		[Browsable(false)]
		public override Font Font
		{
			get { return textLabel.Font; }
		}

		[Browsable(false)]
		public int AvailableTextWidth
		{
			get
			{  return textLabel.Width;
			}
		}

		[Browsable(false)]
		public Image LogoImage
		{
			get { return titlebarLogo.Image; }
            set
            {
            	// The getter returns the displayed tinted image, not this source. When the
            	// conversion yields an image, the previous tinted copy is disposed and replaced by
            	// one in the surface text colour. When it yields null, any earlier tinted image
            	// stays displayed.
            	originalImage = Images.ConvertGrayscaleToAlphaImage(value);
            	
				if (originalImage != null)
				{
					if (coloredLogoImage != null)
						coloredLogoImage.Dispose();

					coloredLogoImage = AppColors.Surface.ReplaceColor(originalImage, AppColors.Surface.Text.Color);
				}

            	titlebarLogo.Image = coloredLogoImage != null ? coloredLogoImage : originalImage;
            }
		}

		[Browsable(false)]
		public float PreferredMinimalSize
		{
			// The width that shows the logo and the whole title. With the logo at Left 8 and 63
			// wide, a 120-pixel title gives 63 + 8 + 120 + 8 = 199. The text is measured only when
			// it is non-empty.
			get
			{
				using (Graphics graphics = CreateGraphics())
				{
					using (StringFormat stringformat = (StringFormat)StringFormat.GenericTypographic.Clone())
					{
						stringformat.LineAlignment = StringAlignment.Center;
						int textWidth = 0;
						if (textLabel.Text.Length > 0)
							textWidth = StringTools.MeasureAccurateStringWidth(graphics, textLabel.Text, textLabel.Font, stringformat);

						return titlebarLogo.Width + titlebarLogo.Left + textWidth + Distance;
					}
				}
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitlebarControl));
			textLabel = new SyriFen.Controls.EllipsisLabel();
			titlebarLogo = new System.Windows.Forms.PictureBox();
			brandingControl1 = new BrandingControl();
			((System.ComponentModel.ISupportInitialize)(titlebarLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// textLabel
			// 
			textLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
			textLabel.BackColor = System.Drawing.Color.Transparent;
			textLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			textLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(76)))), ((int)(((byte)(76)))), ((int)(((byte)(76)))));
			textLabel.Location = new System.Drawing.Point(232, 6);
			textLabel.Name = "textLabel";
			textLabel.Size = new System.Drawing.Size(80, 24);
			textLabel.TabIndex = 1;
			textLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			textLabel.WordWrap = false;
			textLabel.MouseMove += new MouseEventHandler(OnTextMouseMove);
			textLabel.MouseDown += new MouseEventHandler(OnTextMouseDown);
			textLabel.MouseUp += new MouseEventHandler(OnTextMouseUp);
			// 
			// titlebarLogo
			// 
			titlebarLogo.BackColor = System.Drawing.Color.Transparent;
			titlebarLogo.Image = ((System.Drawing.Image)(resources.GetObject("titlebarLogo.Image")));
			titlebarLogo.Location = new Point(8, 7);
			titlebarLogo.Name = "titlebarLogo";
			titlebarLogo.Size = new Size(63, 18);
			titlebarLogo.TabIndex = 2;
			titlebarLogo.TabStop = false;
			titlebarLogo.MouseMove += new MouseEventHandler(OnLogoMouseMove);
			titlebarLogo.MouseDown += new MouseEventHandler(OnLogoMouseDown);
			titlebarLogo.MouseUp += new MouseEventHandler(OnLogoMouseUp);
			// 
			// brandingControl1
			// 
			brandingControl1.BackColor = System.Drawing.Color.Black;
			brandingControl1.Enabled = false;
			brandingControl1.Location = new System.Drawing.Point(128, 8);
			brandingControl1.Name = "brandingControl1";
			brandingControl1.Size = new System.Drawing.Size(16, 16);
			brandingControl1.TabIndex = 3;
			// 
			// TitlebarControl
			// 
			BackColor = System.Drawing.SystemColors.Control;
			Controls.Add(brandingControl1);
			Controls.Add(titlebarLogo);
			Controls.Add(textLabel);
			Name = "TitlebarControl";
			Size = new System.Drawing.Size(320, 30);
			DoubleClick += new System.EventHandler(TitlebarControl_DoubleClick);
			((System.ComponentModel.ISupportInitialize)(titlebarLogo)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Only a maximized form is restored here. A form in normal state is left as it is.
		/// </summary>
		private void TitlebarControl_DoubleClick(object sender, EventArgs e)
		{
			Form form = FindForm();

			if (form == null)
				return;

			if (form.WindowState == FormWindowState.Maximized)
				form.WindowState = FormWindowState.Normal;
		}

		protected override void OnResize(EventArgs e)
		{
			if (disposed)
				return;

			// Adapt inner controls to the size of the control itself.
			int widthRightOfLogo = Width - titlebarLogo.Width - titlebarLogo.Left;
			textLabel.Width = widthRightOfLogo - Distance;
			textLabel.Left = titlebarLogo.Width + Distance;

			// Every resize forces the height to 26, whatever the designer or the docking set. The
			// assignment raises OnResize again, which then finds 26 and stops.
			if (Height != 26)
				Height = 26;

			base.OnResize(e);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			// A form's autoscaling resizes this control before it scales the children, so the
			// label placed by OnResize was scaled a second time and its right-aligned title ran
			// past the right edge ("Enter a" of "Enter a number to dial"); it is placed again here.
			textLabel.Width = Width - titlebarLogo.Width - titlebarLogo.Left - Distance;
			textLabel.Left = titlebarLogo.Width + Distance;
			base.OnLayout(e);
		}

		protected override void OnRightToLeftChanged(EventArgs e)
		{
			// The title aligns away from the logo: right-aligned in left-to-right layout,
			// left-aligned otherwise.
			if (RightToLeft == RightToLeft.No)
			{
				textLabel.TextAlign = ContentAlignment.MiddleRight;
			}
			else
			{
				textLabel.TextAlign = ContentAlignment.MiddleLeft;
			}

			base.OnRightToLeftChanged(e);
		}

		/// <summary>
		/// The capturer's drag handler. It shifts the owning form by dx and dy, then raises
		/// MouseDrag with the same values. Exceptions are logged and rethrown to the caller.
		/// </summary>
		private void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs args, int dx, int dy)
		{
			try
			{
				Form form = FindForm();
				form.Location = new Point(form.Left + dx, form.Top + dy);

				if (MouseDragEvent != null)
					MouseDragEvent(this, args, dx, dy);
			}
			catch (Exception ex)
			{
				Log.LogError("TitleBarControl", "OnMouseMove", ex);
				throw;
			}
		}

		/// <summary>
		/// A right-click opens the system menu at the pointer. The label's offset is added because
		/// e is relative to the label. Other buttons go to this control's base OnMouseDown with e
		/// still in label coordinates.
		/// </summary>
		private void OnTextMouseDown(Object sender, MouseEventArgs e)
		{
			if (disposed)
				return;

			if (e.Button == MouseButtons.Right)
			{
				Point new_pos = PointToScreen(new Point(e.X + textLabel.Left, e.Y + textLabel.Top));
				ShowSystemMenu(new_pos.X, new_pos.Y);
				return;
			}
			base.OnMouseDown(e);

		}
		/// <summary>
		/// Only left-button releases are forwarded to this control.
		/// </summary>
		private void OnTextMouseUp(Object sender, MouseEventArgs e)
		{
			if (disposed)
				return;

			if (e.Button != MouseButtons.Left)
				return;

			base.OnMouseUp(e);
		}
		/// <summary>
		/// Moves with no button held are dropped. Moves during a drag are forwarded to this
		/// control.
		/// </summary>
		private void OnTextMouseMove(Object sender, MouseEventArgs e)
		{
			if (disposed)
				return;

			if (e.Button == MouseButtons.None)
				return;

			base.OnMouseMove(e);
		}

		public void ShowSystemMenu()
		{
			// Location is converted as a client point, and the menu opens on the control's bottom
			// row, Height - 1 below it.
			Point new_pos = PointToScreen(Location);
			ShowSystemMenu(new_pos.X, new_pos.Y + Height - 1);
		}

		private void ShowSystemMenu(int x, int y)
		{
			// The screen point is packed into one lParam, y in the high 16 bits and x in the low
			// 16. For x 100 and y 50 that is 50 * 65536 + 100 = 3276900. The message goes to
			// ParentForm's handle, so a parent form is required.
			Win32Utility.SendMessage(ParentForm.Handle, 0x313, 0, (y << 16) + x);
		}

		/// <summary>
		/// Like the label handler, with logo offsets added for right-clicks. Only left presses
		/// reach the base OnMouseDown.
		/// </summary>
		private void OnLogoMouseDown(Object sender, MouseEventArgs e)
		{
			if (disposed)
				return;

			if (e.Button == MouseButtons.Right)
			{
				Point new_pos = PointToScreen(new Point(e.X + titlebarLogo.Left, e.Y + titlebarLogo.Top));
				ShowSystemMenu(new_pos.X, new_pos.Y);
			}

			if (e.Button == MouseButtons.Left)
			{
				base.OnMouseDown(e);
			}
		}
		private void OnLogoMouseUp(Object sender, MouseEventArgs e)
		{
			if (disposed)
				return;

			if (e.Button != MouseButtons.Left)
				return;

			base.OnMouseUp(e);
		}
		private void OnLogoMouseMove(Object sender, MouseEventArgs e)
		{
			if (disposed)
				return;

			if (e.Button == MouseButtons.None)
				return;

			base.OnMouseMove(e);
		}

		/// <summary>
		/// The handler for this control's own MouseDown. A right-click opens the system menu at the
		/// pointer, then raises a one-click right-button mouse-up at (0, 0).
		/// </summary>
		private void OnMyMouseDown(Object sender, MouseEventArgs e)
		{
			if (disposed)
				return;

			if (e.Button == MouseButtons.Right)
			{
				Point new_pos = PointToScreen(new Point(e.X, e.Y));
				ShowSystemMenu(new_pos.X, new_pos.Y);
				OnMouseUp(new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The capturer is set once in the constructor, so it is unsubscribed without a
					// check. The tinted logo is detached from the PictureBox before it is
					// disposed.
					dragMouseCapturer.unsubscribe(this);

					if (titlebarLogo != null)
						titlebarLogo.Image = null;
					if (coloredLogoImage != null)
						coloredLogoImage.Dispose();

					// A new delegate to the same instance method compares equal, so this removes
					// the subscription added in the constructor.
					AppColors.Changed -=
						new MethodInvoker(OnAppColorsChanged);
				}

				disposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (disposed)
				return;

			Graphics graphics = e.Graphics;
			
			// The gradient is laid out over the whole client area but filled only inside the clip
			// rectangle, so a partial repaint matches a full one.
			System.Drawing.Drawing2D.LinearGradientBrush brush = AppColors.Surface.CreateGradientBrush(
				ClientRectangle, 0);

			using (brush)
				graphics.FillRectangle(brush, e.ClipRectangle);

			// BlackGlass adds a titlebar overlay one pixel larger than the control in each
			// direction.
			if (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass)
			{
				graphics.FillRectangle(AppColors.Surface.CreateTitleBarBrush(Height + 1),
					new Rectangle(
					0, 0,
					Width + 1, Height + 1));
			}

			// Draw the left, top and right borders of the control.
			drawingPen = System.Drawing.Pens.Black;
			// A black border on the left, top and right, with no bottom line. The side lines run
			// to y = Height.
			graphics.DrawLine(drawingPen, 0, Height, 0, 0);
			graphics.DrawLine(drawingPen, 0, 0, Width - 1, 0);
			graphics.DrawLine(drawingPen, Width - 1, 0, Width - 1, Height);

			// A highlight inside the left and top edges and a shadow inside the right edge sit one
			// pixel inside the black border.
			drawingPen = AppColors.Surface.Highlight.ThinPen;
			graphics.DrawLine(drawingPen, 1, Height, 1, 1);
			graphics.DrawLine(drawingPen, 1, 1, Width - 2, 1);

			drawingPen = AppColors.Surface.Shadow.ThinPen;
			graphics.DrawLine(drawingPen, Width - 2, 1, Width - 2, Height);
		}

		public TitlebarControl()
		{
			InitializeComponent();

			// Set various control styles that the titlebar requires.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			ResizeRedraw = true;
			Dock = DockStyle.Top;

			// Adapt inner controls to the size of the control itself.
			int widthRightOfLogo = Width - titlebarLogo.Width - titlebarLogo.Left;
			// At the designer width of 320 this gives a label 249 wide at Left 63. OnResize and
			// OnLayout later place it again with the Distance gap.
			textLabel.Width = widthRightOfLogo;
			textLabel.Left = titlebarLogo.Width;
			textLabel.ForeColor = AppColors.Surface.Text.Color;

			TabStop = false;

			// The capturer's MouseMove deltas drag the form, and its double-click restores a
			// maximized form.
			dragMouseCapturer = new MouseCapturer();
			dragMouseCapturer.subscribe(this);
			dragMouseCapturer.MouseMove += new MouseMoveEventHandler(OnMouseMove);
			dragMouseCapturer.DoubleCick +=  new EventHandler(TitlebarControl_DoubleClick);

			// Handles right-clicks on the titlebar surface itself, outside the label and the logo.
			MouseDown += new MouseEventHandler(OnMyMouseDown);

			// Tints the designer-supplied logo and keeps it in originalImage so the
			// colour-change handler can recolour it.
			if (LogoImage != null)
			{
				originalImage = LogoImage;
				coloredLogoImage = AppColors.Surface.ReplaceColor(LogoImage, AppColors.Surface.Text.Color);
				titlebarLogo.Image = coloredLogoImage;
			}
			
			// Dispose removes this subscription.
			AppColors.Changed +=
				new MethodInvoker(OnAppColorsChanged);
		}

		private void OnAppColorsChanged()
		{
			// The logo is re-tinted from the untinted originalImage, not from the displayed copy.
			// The previous tinted copy is disposed first, and the label colour is updated before
			// repainting.
			if (originalImage != null)
			{
				if (coloredLogoImage != null)
					coloredLogoImage.Dispose();

	            coloredLogoImage = AppColors.Surface.ReplaceColor(originalImage, AppColors.Surface.Text.Color);
				titlebarLogo.Image = coloredLogoImage;
			}

			textLabel.ForeColor = AppColors.Surface.Text.Color;

			Invalidate();
		}
	}

	/// <summary>
	/// Hides Size, Anchor and Dock from the property grid. The control docks itself to the top, and
	/// OnResize fixes its height.
	/// </summary>
	public class TitlebarControlDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		protected override void PostFilterProperties(System.Collections.IDictionary properties)
		{
			properties.Remove("Size");
			properties.Remove("Anchor");
			properties.Remove("Dock");
		}
	}
}
