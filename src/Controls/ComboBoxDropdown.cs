/*
 * An owner-drawn ComboBox that paints each item itself in one of two background styles, can draw
 * an image taken from the item, and can swallow all keyboard input. OnDrawItem fills the row
 * background, then draws the text and then the image. Dropdown visibility is tracked with a flag:
 * OnDropDown sets it, and WndProc clears it and raises DropDownHiding on the first message it
 * handles after the list is no longer dropped. A disposed flag, set first in Dispose, makes the
 * drawing, selection and message overrides return early once teardown has begun. TextAlignment is
 * kept in a stored StringFormat whose alignment OnDrawItem copies into the format it draws with.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

using SyriFen.Library;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
	internal class ComboBoxDropdown : ComboBox
	{
		/// <summary>
		/// Message that asks the combo box whether its list is dropped; reading DroppedDown sends
		/// it, so WndProc leaves it out of the hide check that reads DroppedDown.
		/// </summary>
		private const int CB_GETDROPPEDSTATE = 0x0157;

		public event EventHandler DropDownHiding;

		/// <summary>
		/// Defaults to false, so ProcessKeyMessage swallows every key message until a caller turns
		/// it on.
		/// </summary>
		private bool acceptKeyboardInput;
		private ComboBoxItemBackgroundStyle itemStyle;
		private ComboBoxControlDisplayMode mode;
		private StringFormat stringFormat;

		private bool dropDownShowing;
		private bool disposed;

		/// <summary>
		/// The 1x1 gradient made here is replaced before any metallic fill, so each fill uses a
		/// gradient sized to that item's bounds.
		/// </summary>
		private Brush metallicItemBrush = AppColors.Surface.CreateGradientBrush(new Rectangle(0, 0, 1, 1), 90);

		public ComboBoxDropdown()
		{
			this.stringFormat = new StringFormat(StringFormat.GenericTypographic);

			// OwnerDrawFixed makes the control call OnDrawItem for every item row at one fixed
			// height.
			this.DrawMode = DrawMode.OwnerDrawFixed;
		}

		protected override void Dispose(bool disposing)
		{
			// Set before any disposal so the overrides that test it stop at once, including for
			// messages handled while base.Dispose runs.
			this.disposed = true;

			if (disposing)
			{
				Gfx.DoDispose(this.stringFormat);
				this.stringFormat = null;

				Gfx.DisposeBrush(ref this.metallicItemBrush);
			}

			base.Dispose(disposing);
		}

		public bool AcceptKeyboardInput
		{
			get { return this.acceptKeyboardInput; }
			set { this.acceptKeyboardInput = value; }
		}

		public ComboBoxItemBackgroundStyle ItemStyle
		{
			get { return this.itemStyle; }
			set { this.itemStyle = value; }
		}

		public StringAlignment TextAlignment
		{
			get { return this.stringFormat.Alignment; }
			set { this.stringFormat.Alignment = value; }
		}

		public ComboBoxControlDisplayMode DisplayMode
		{
			get { return this.mode; }
			set { this.mode = value; }
		}

		protected override bool ProcessKeyMessage(ref Message m)
		{
			// Returning true reports the key as handled, so with the flag off no key reaches the
			// combo box's own processing.
			return (this.acceptKeyboardInput) ? base.ProcessKeyMessage(ref m) : true;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (this.disposed)
				return;

			Graphics g = e.Graphics;
			Rectangle r;

			bool selected = (e.State & DrawItemState.Selected) > 0;

			// Index -1 means there is no item to draw; the method returns before any fill or text.
			if (e.Index == -1)
				return;


			if (selected)
			{
				if (this.itemStyle == ComboBoxItemBackgroundStyle.Metallic)
				{
					// This brush is getting trashed for each item, all the time.
					Gfx.ReplaceBrush(ref this.metallicItemBrush, AppColors.Surface.CreateGradientBrush(e.Bounds, 0, 1, (AppColors.Surface.IsDark ? 16 : -12)));

					object item = this.Items[e.Index];

					// A selected ComboBoxItem that is disabled gets no selection fill or bevel;
					// any item that is not a ComboBoxItem counts as enabled.
					if (!(item is ComboBoxItem) || (item as ComboBoxItem).Enabled)
					{
						g.FillRectangle(metallicItemBrush, e.Bounds);

						// Shadow on the left and top edges and highlight on the right and bottom
						// gives the selected row a bevelled edge, inset one pixel from the left
						// and two from the right.
						e.Graphics.DrawLine(AppColors.Surface.Shadow.ThinPen, new Point(e.Bounds.Left + 1, e.Bounds.Top), new Point(e.Bounds.Left + 1, e.Bounds.Bottom - 1));
						e.Graphics.DrawLine(AppColors.Surface.Shadow.ThinPen, new Point(e.Bounds.Left + 1, e.Bounds.Top), new Point(e.Bounds.Right - 2, e.Bounds.Top));

						e.Graphics.DrawLine(AppColors.Surface.Highlight.ThinPen, new Point(e.Bounds.Right - 2, e.Bounds.Top), new Point(e.Bounds.Right - 2, e.Bounds.Bottom - 1));
						e.Graphics.DrawLine(AppColors.Surface.Highlight.ThinPen, new Point(e.Bounds.Left + 1, e.Bounds.Bottom - 1), new Point(e.Bounds.Right - 2, e.Bounds.Bottom - 1));
					}
				}
				else
				{
					// A selected non-metallic row is filled with the text colour; the MultiColor
					// branch below then draws its text in the background colour, inverting the
					// row.
					g.FillRectangle(AppColors.EditArea.Text.SolidBrush, e.Bounds);
				}
			}
			else
			{
				if (this.itemStyle == ComboBoxItemBackgroundStyle.Metallic)
				{
					// This brush is getting trashed for each item, all the time.
					Gfx.ReplaceBrush(ref this.metallicItemBrush, AppColors.Surface.CreateGradientBrush(e.Bounds, 0));

					g.FillRectangle(metallicItemBrush, e.Bounds);
				}
				else
				{
					g.FillRectangle(AppColors.EditArea.Basis.SolidBrush, e.Bounds);
				}
			}

			Rectangle itemRectangle = e.Bounds;

			int top = itemRectangle.Y + 1;

			// Tall mode rows sit one pixel lower than Short rows to match the taller control.
			if (this.mode == ComboBoxControlDisplayMode.Tall)
				++top;

			// Text is inset 3 px on the left and 2 px on the right: bounds at x 0, width 100 give
			// a text box from x 3 to x 98.
			r = new Rectangle(e.Bounds.X + 3, top, e.Bounds.Width - 5, e.Bounds.Height);


			// Actual Text
			StringFormat format = new StringFormat();
			format.FormatFlags = StringFormatFlags.NoWrap;
			format.Trimming = StringTrimming.EllipsisCharacter;
			format.LineAlignment = StringAlignment.Near;
			format.Alignment = this.stringFormat.Alignment;

			if (this.RightToLeft == RightToLeft.Yes)
			{
				format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}
			else
			{
				format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
			}


			// Only MultiColor uses the edit-area colours for text; every other style falls to the
			// surface colours below.
			if (this.itemStyle == ComboBoxItemBackgroundStyle.MultiColor)
			{
				if (selected)
				{
					g.DrawString(this.Items[e.Index].ToString(), AppFonts.TextFont, AppColors.EditArea.Basis.SolidBrush, r, format);
				}
				else
				{
					object item = this.Items[e.Index];
					if (item is ComboBoxItem && !(item as ComboBoxItem).Enabled)
					{
						g.DrawString(this.Items[e.Index].ToString(), AppFonts.TextFont, AppColors.EditArea.DisabledText.SolidBrush, r, format);
					}
					else
					{
						g.DrawString(this.Items[e.Index].ToString(), AppFonts.TextFont, AppColors.EditArea.Text.SolidBrush, r, format);
					}
				}
			}
			else // ItemBackgroundStyle.Metallic
			{
				object item = this.Items[e.Index];
				if (item is ComboBoxItem && !(item as ComboBoxItem).Enabled)
				{
					g.DrawString(this.Items[e.Index].ToString(), AppFonts.TextFont, AppColors.Surface.DisabledText.SolidBrush, r, format);
				}
				else
				{
					g.DrawString(this.Items[e.Index].ToString(), AppFonts.TextFont, AppColors.Surface.Text.SolidBrush, r, format);
				}
			}

			// Icon
			Type type = this.Items[e.Index].GetType();
			// Any item type with a public Image getter qualifies; InvokeMember reads it, and the
			// as cast yields null when the value is not an Image.
			if (type.GetMethod("get_Image") != null)
			{
				Image image = type.InvokeMember("Image", System.Reflection.BindingFlags.GetProperty, null, this.Items[e.Index], null) as System.Drawing.Image;
				if (image != null)
				{
					// The image goes on the side opposite the text: right-aligned text (Far
					// left-to-right, Near right-to-left) puts it 2 px from the left edge.
					if (this.RightToLeft == RightToLeft.Yes && this.stringFormat.Alignment == StringAlignment.Near ||
						this.RightToLeft == RightToLeft.No && this.stringFormat.Alignment == StringAlignment.Far)
					{
						g.DrawImage(image, e.Bounds.X + 2, e.Bounds.Y);
						return;
					}

					// Otherwise it sits 2 px from the right edge: bounds width 100 and a 16 px
					// image give x 82.
					g.DrawImage(image, e.Bounds.X + e.Bounds.Width - image.Width - 2, e.Bounds.Y);
				}
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (this.disposed)
				return;

			base.OnSelectedIndexChanged(e);
			// Repaints so the edit portion shows the newly selected item.
			this.Invalidate();
		}

		protected override void WndProc(ref Message m)
		{
			if (this.disposed)
				return;

			// The first message after the list closes, while the flag is still set, fires
			// DropDownHiding once and clears the flag so later messages do not fire it again.
			if (m.Msg != CB_GETDROPPEDSTATE &&
				this.dropDownShowing &&
				!this.DroppedDown)
			{
				this.dropDownShowing = false;
				if (this.DropDownHiding != null)
					this.DropDownHiding(this, EventArgs.Empty);
			}

			base.WndProc(ref m);
		}

		protected override void OnDropDown(EventArgs e)
		{
			if (this.disposed)
				return;

			base.OnDropDown(e);
			// Set after base.OnDropDown has raised DropDown, so WndProc starts watching for the
			// close only from here.
			this.dropDownShowing = true;
		}
	}
}
