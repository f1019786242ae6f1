/*
 * A user-drawn combo box face: an embedded borderless text box holds editable text, and a
 * replaceable look object paints the background, arrow, focus and border and hit-tests the arrow.
 * Every appearance property and every resize rebuilds the look through SetLook, which also shows
 * the text box only for the DropDown style; for DropDownList, OnPaint draws the text itself. The
 * control never opens a list: mouse presses raise DropDownRequested, and ButtonDown lets the owner
 * show the arrow pressed. Key and text events of the text box are re-raised as this control's own,
 * and the app-wide colour subscription is released in Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.ComponentModel;

using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.Controls
{
	internal class ComboBoxPiece : UserControl
	{
		public event EventHandler DropDownRequested;

		[Browsable(true)]
		[Category("Property Changed")]
		public new event EventHandler TextChanged;

		private IContainer components = null;
		/// <summary>
		/// Rebuilt by SetLook whenever style, drop-down style, display mode, border, alignment or
		/// size changes; the old one is disposed first.
		/// </summary>
		private IComboBoxLook look;

		private ComboBoxStyle dropDownStyle;
		private ComboBoxControlStyle style;
		private ComboBoxControlDisplayMode mode;
		private bool border;
		private SelectOnFocusTextBox textBox;
		private StringFormat stringFormat;
		private StringAlignment stringAlignment;

		private bool painting;
		private bool buttonDown;


		public ComboBoxPiece()
		{
			InitializeStringFormat();

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Runs after InitializeComponent because the handler writes to textBox, which that
			// method creates.
			AppColors.Changed += new MethodInvoker(this.OnAppColorsChanged);
			this.OnAppColorsChanged();

			// With DoubleBuffer, UserPaint and AllPaintingInWmPaint, all drawing happens in
			// OnPaint into an off-screen buffer; ResizeRedraw repaints on every resize.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// Focus changes repaint at once so the focus drawing in OnPaint is brought up to date.
			this.GotFocus += new EventHandler(OnFocusChanged);
			this.LostFocus += new EventHandler(OnFocusChanged);
		}

		private void OnAppColorsChanged()
		{
			this.textBox.ForeColor = AppColors.EditArea.Text.Color;
			this.textBox.BackColor = AppColors.EditArea.Basis.Color;
		}

		private void OnFocusChanged(object sender, EventArgs e)
		{
			this.Invalidate(this.Bounds);
			this.Update();
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			Keys key = (keyData);

			// Arrow keys, which would otherwise move focus between dialog controls, are raised as
			// KeyDown on this control and reported handled.
			switch (key)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					this.OnKeyDown(new KeyEventArgs(keyData));
					return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}

				// A new delegate instance still unsubscribes, because delegates compare equal by
				// target and method.
				AppColors.Changed -= new MethodInvoker(this.OnAppColorsChanged);

				Gfx.DoDispose(look);
				Gfx.DoDispose(this.stringFormat);
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox = new ComboBoxPiece.SelectOnFocusTextBox();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox.Location = new System.Drawing.Point(5, 3);
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size(120, 14);
			this.textBox.TabIndex = 0;
			this.textBox.Enter += new System.EventHandler(this.OnTextBoxEnter);
			this.textBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKeyUp);
			this.textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnTextBoxKeyPress);
			this.textBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKeyDown);
			// 
			// ComboBoxPiece
			// 
			this.Controls.Add(this.textBox);
			this.Name = "ComboBoxPiece";
			this.Size = new System.Drawing.Size(152, 32);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public void Select(int start, int length)
		{
			this.textBox.Select(start, length);
		}

		public void SelectAll()
		{
			this.textBox.SelectionStart = 0;
			// Selects from the start through the whole current text; an empty text gives a
			// zero-length selection.
			this.textBox.SelectionLength = this.textBox.Text.Length;
		}

		private void InitializeStringFormat()
		{
			this.stringFormat = new StringFormat(StringFormat.GenericTypographic);
			this.stringFormat.Trimming = StringTrimming.EllipsisCharacter;
			// Without LineLimit the line is drawn even where the font's line is taller than the text
			// box it is drawn in (Mono's stand-in for Tahoma is), rather than left out whole.
			this.stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
			this.stringFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
		}

		public int MaxLength
		{
			get { return this.textBox.MaxLength; }
			set { this.textBox.MaxLength = value; }
		}

		public ComboBoxControlStyle Style
		{
			get { return this.style; }
			set
			{
				if (this.style != value)
				{
					this.style = value;
					this.SetLook();
				}
			}
		}

		public ComboBoxStyle DropDownStyle
		{
			get { return this.dropDownStyle; }
			set
			{
				if (this.dropDownStyle != value)
				{
					this.dropDownStyle = value;
					SetLook();
				}
			}
		}

		public ComboBoxControlDisplayMode DisplayMode
		{
			get { return this.mode; }
			set
			{
				if (this.mode != value)
				{
					this.mode = value;
					// OnSizeChanged reapplies the fixed height and text box top for the new mode
					// and calls SetLook itself, so SetLook runs twice on a mode change.
					this.OnSizeChanged(EventArgs.Empty);
					SetLook();
				}
			}
		}

		public bool Border
		{
			get { return this.border; }
			set
			{
				if (this.border != value)
				{
					this.border = value;
					this.SetLook();
				}
			}
		}

		public StringAlignment TextAlignment
		{
			get { return this.stringAlignment; }
			set
			{
				if (this.stringAlignment != value)
				{
					this.stringAlignment = value;
					// Keeps the editable text box aligned the same way as the caption OnPaint
					// draws for DropDownList.
					this.textBox.TextAlign = TranslateToHorizontalAlignment(value);
					this.SetLook();
				}
			}
		}

		private static HorizontalAlignment TranslateToHorizontalAlignment(StringAlignment stringAlignment)
		{
			switch (stringAlignment)
			{
				case StringAlignment.Center: return HorizontalAlignment.Center;
				case StringAlignment.Far: return HorizontalAlignment.Right;
				case StringAlignment.Near: return HorizontalAlignment.Left;
				// Any value other than the three named ones falls back to left alignment.
				default: return HorizontalAlignment.Left;
			}
		}

		public string Text
		{
			get { return this.textBox.Text; }
			set
			{
				if (this.textBox.Text != value)
				{
					this.textBox.Text = value;
				}
				// Repaints even when the text is unchanged; the DropDownList caption is drawn from
				// textBox.Text, so this refreshes it.
				this.Invalidate();
			}
		}

		public int SelectionStart
		{
			get { return this.textBox.SelectionStart; }
			set { this.textBox.SelectionStart = value; }
		}

		public int SelectionLength
		{
			get { return this.textBox.SelectionLength; }
		}


		public bool ButtonDown
		{
			get { return this.buttonDown; }
			set
			{
				// No equality check: every assignment repaints, so OnPaint picks the pressed or
				// normal arrow.
				this.buttonDown = value;
				this.Invalidate();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// Text box is 2px from left border, 1px from right padding, and
			// 1px from up arrow is 4, plus width of control should cover everything
			// else.  Then subtract 1 extra to avoid having the cursor 1px over the
			// combobox and showing a resize cursor.
			this.textBox.Width = this.Width - 22;

			// Position text box
			if (this.mode == ComboBoxControlDisplayMode.Short)
			{
				// Assigning Height raises another size change when it differs, re-entering this
				// method once with the height already fixed; the text box is Width - 22, so 152
				// gives 130.
				this.Height = 19;
				this.textBox.Top = 3;
			}
			else if (this.mode == ComboBoxControlDisplayMode.Tall)
			{
				this.Height = 22;
				this.textBox.Top = 4;
			}

			this.SetLook();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// In DropDownList the whole face requests the list; in DropDown only a press on the
			// arrow does.
			if (this.look.IsDropArrowHit(e.X, e.Y) || this.dropDownStyle == ComboBoxStyle.DropDownList)
			{
				if (this.DropDownRequested != null)
					this.DropDownRequested(this, EventArgs.Empty);
			}
		}

		protected override void OnRightToLeftChanged(EventArgs e)
		{
			if (this.RightToLeft == RightToLeft.Yes)
			{
				// Right-to-left keeps 4 px on the right: width 152 with a 130 px text box puts it
				// at left 18; left-to-right returns it to 5, as InitializeComponent placed it.
				this.textBox.Left = this.Width - this.textBox.Width - 4;
				this.stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}
			else
			{
				this.textBox.Left = 5;
				this.stringFormat.FormatFlags &= ~(StringFormatFlags.DirectionRightToLeft);
			}

			// Updates the current look; a look built later by SetLook takes the direction from its
			// constructor.
			this.look.RightToLeft = this.RightToLeft;

			base.OnRightToLeftChanged(e);
		}


		private void SetLook()
		{
			if (this.look != null)
			{
				this.look.Dispose();
				this.look = null;
			}

			switch (this.style)
			{
				case ComboBoxControlStyle.Flat:
					this.BackColor = AppColors.FlatControl.Basis.Color;

					if (this.DropDownStyle == ComboBoxStyle.DropDown)
						this.look = new FlatDropDownLook(this.ClientRectangle, this.mode, this.RightToLeft);
					else
						this.look = new FlatDropDownListLook(this.ClientRectangle, this.mode, this.RightToLeft);
					break;
				case ComboBoxControlStyle.Metallic:
				case ComboBoxControlStyle.Mixed:
					this.BackColor = AppColors.Surface.Basis.Color;

					if (this.DropDownStyle == ComboBoxStyle.DropDown)
						this.look = new MetallicDropDownLook(this.ClientRectangle, this.mode, this.RightToLeft);
					else
						this.look = new MetallicDropDownListLook(this.ClientRectangle, this.mode, this.RightToLeft);
					break;
			}

			// Only DropDown shows the editable box; DropDownList hides it and OnPaint draws its
			// text in the same rectangle.
			this.textBox.Visible = (this.DropDownStyle == ComboBoxStyle.DropDown);

			// Invalidate(true) also repaints child controls, so the text box reflects the change.
			this.Invalidate(true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// A paint call with the flag clear draws nothing; it only sets the flag and
			// invalidates the control and children, and the next paint draws and clears it, so
			// each visible draw takes two paint passes.
			if (this.painting)
			{
				this.painting = false;
				Graphics g = e.Graphics;

				this.look.PaintBackground(g);

				// A pressed arrow is drawn with the border flag, a normal one with the enabled
				// state.
				if (this.buttonDown)
					this.look.PaintArrowSelected(g, this.border);
				else
					this.look.PaintArrowNormal(g, this.Enabled);

				// Focus is drawn whenever anything inside the parent has focus; the border after
				// it is drawn for Metallic, Mixed or DropDown, so Border only changes the result
				// for Flat DropDownList.
				if (this.Parent.ContainsFocus)
					this.look.PaintFocus(g, border);

				// Paint Border
				if (this.border || this.style == ComboBoxControlStyle.Metallic || this.DropDownStyle == ComboBoxStyle.DropDown || this.style == ComboBoxControlStyle.Mixed)
					this.look.PaintBorder(g, this.Enabled);

				// Draw Selected Text if DropDownList
				if (this.DropDownStyle == ComboBoxStyle.DropDownList && this.textBox.Text != string.Empty)
				{
					// Copied in on each paint because the alignment is kept in stringAlignment,
					// not in the format.
					this.stringFormat.Alignment = this.stringAlignment;

					// The text box width is Width - 22, so a control 22 px wide or narrower skips
					// the caption.
					if (this.textBox.Width > 0)
					{
						if (this.Enabled)
							g.DrawString(this.textBox.Text, AppFonts.TextFont, AppColors.FlatControl.Text.SolidBrush, new Rectangle(this.textBox.Location, this.textBox.Size), this.stringFormat);
						else
							g.DrawString(this.textBox.Text, AppFonts.TextFont, AppColors.FlatControl.DisabledText.SolidBrush, new Rectangle(this.textBox.Location, this.textBox.Size), this.stringFormat);
					}
				}
			}
			else
			{
				this.painting = true;
				this.Invalidate(true);
			}

			base.OnPaint(e);
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			// Re-raised with this control as sender, so subscribers never see the inner text box.
			if (this.TextChanged != null)
				this.TextChanged(this, e);
		}

		private void OnTextBoxEnter(object sender, EventArgs e)
		{
			this.SelectAll();
		}

		private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			// Key events from the text box are re-raised as this control's own key events, so
			// handlers see one stream whether or not the text box has focus.
			this.OnKeyDown(e);
		}

		private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			this.OnKeyPress(e);
		}

		private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
		{
			this.OnKeyUp(e);
		}


		/// <summary>
		/// Text box that selects all of its text on the first left click after gaining focus with
		/// the cursor over it. A click that gives focus selects all on that same mouse down; when
		/// focus came by other means, the click must come within 50 ms of gaining focus.
		/// </summary>
		internal class SelectOnFocusTextBox : TextBox
		{
			private bool selectAll;
			private bool useTicks;
			private uint lastTicks;

			public SelectOnFocusTextBox()
			{
				this.selectAll = false;
				this.useTicks = false;
				this.lastTicks = 0;
				AppColors.Changed += new MethodInvoker(this.OnAppColorsChanged);
				this.OnAppColorsChanged();
			}

			private void OnAppColorsChanged()
			{
				// Only the text colour follows app colour changes; the background is painted in
				// OnPaintBackground.
				base.ForeColor = AppColors.EditArea.Text.Color;
			}

			protected override void Dispose(bool disposing)
			{
				try
				{
					if (disposing)
						AppColors.Changed -= new MethodInvoker(this.OnAppColorsChanged);
				}
				finally
				{
					base.Dispose(disposing);
				}
			}

			protected override void OnPaintBackground(PaintEventArgs pevent)
			{
				base.OnPaintBackground(pevent);

				// Fills the clip area with the edit-area background after the base background.
				pevent.Graphics.FillRectangle(AppColors.EditArea.Basis.SolidBrush, pevent.ClipRectangle);
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				// Only respond on left mouse down.
				if (e.Button != MouseButtons.Left)
				{
					base.OnMouseDown(e);
					return;
				}

				base.OnMouseDown(e);

				// Handle unfocusing while not in Captured mode.
				if (this.useTicks)
				{
					// Unsigned subtraction gives the right elapsed count even across a
					// tick-counter wrap: last 4294967290 and now 10 give 16.
					uint ticks = Win32Utility.GetTickCount() - this.lastTicks;

					// More than 50 ms between gaining focus and this click cancels the select-all.
					if (ticks > 50)
						this.selectAll = false;

					this.useTicks = false;
				}

				// Always select all text if told to do so.
				if (this.selectAll)
				{
					// Runs after base.OnMouseDown has placed the caret at the click, so the full
					// selection replaces it.
					this.SelectionStart = 0;
					this.SelectionLength = this.Text.Length;

					this.selectAll = false;
				}
			}

			protected override void OnGotFocus(EventArgs e)
			{
				base.OnGotFocus(e);

				// The cursor is compared in client coordinates, with the box from (0,0) to its
				// size.
				Point cursorPoint = this.PointToClient(Control.MousePosition);
				Rectangle clientRect = new Rectangle(new Point(0, 0), this.Size);
				if (clientRect.Contains(cursorPoint))
					this.selectAll = true;

				if (this.selectAll)
				{
					// A left button held while focus arrives means a click gave focus, so the next
					// mouse down selects all without a time limit.
					if (Control.MouseButtons == MouseButtons.Left)
					{
						// This case is for mouse down hittest style selections
						this.useTicks = false;
					}
					else
					{
						// This case is for tab hit test style selections
						this.useTicks = true;
						// Focus arriving by other means while the cursor is over the box starts
						// the 50 ms window OnMouseDown checks.
						this.lastTicks = Win32Utility.GetTickCount();
					}
				}
			}

			protected override void OnLostFocus(EventArgs e)
			{
				base.OnLostFocus(e);

				// Both flags are cleared so a pending select-all cannot carry over to a later
				// focus.
				this.selectAll = false;
				this.useTicks = false;
			}
		}
	}
}
