/*
 * A user control that serves as a row item: it acts as its own item control, always asks for a
 * variable width, and on each Paint call joins the control given in the paint data and switches
 * its back colour between the selected and unselected colours. OnPaint then uses that colour to
 * decide whether to draw a dotted focus rectangle, and focus changes repaint it at once. Under
 * right-to-left it mirrors its window layout.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
	/// <summary>
	/// A basic implmentation of IListRowItem to represent control rows in a List.
	/// </summary>
    public class ListRowItemBase : UserControl, IListRowItem
    {
        #region Win32 constants
        private const int WS_EX_LAYOUTRTL = 0x400000;
        private const int WS_EX_NOINHERITLAYOUT = 0x100000;
        #endregion

        protected System.ComponentModel.Container components;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams p = base.CreateParams;
                // Both extended styles are added only at run time and only when RightToLeft is
                // Yes, so the window is mirrored without its child windows inheriting the
                // mirroring.
                if (!this.DesignMode && this.RightToLeft == RightToLeft.Yes)
                    p.ExStyle =  p.ExStyle | WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;

                return p;
            }
        }
        
        protected ListRowItemBase()
        {
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            this.GotFocus += new EventHandler(this.OnFocusChanged);
            this.LostFocus += new EventHandler(this.OnFocusChanged);
        }

        protected override void Dispose(bool disposing)
        {
            this.GotFocus -= new EventHandler(this.OnFocusChanged);
            this.LostFocus -= new EventHandler(this.OnFocusChanged);

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void OnFocusChanged(object sender, EventArgs e)
        {
            // Invalidate followed by Update repaints at once, so the focus rectangle appears or
            // disappears together with the focus change.
            this.Invalidate();
            this.Update();
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);

            // The selected colour set in Paint doubles as the selection test here, so only a
            // selected item draws the focus rectangle.
            if (this.BackColor == AppColors.FlatArea.Basis.Color)
            {
                if (this.Focused || this.ContainsFocus || this.Parent.Focused)
                {
                    // Width - 1 and Height - 1 keep the right and bottom edges inside the client
                    // area; for a 100 by 18 item the rectangle spans x 0 to 99 and y 0 to 17.
                    e.Graphics.DrawRectangle(AppColors.FlatControl.Focus.DottedPen, 0, 0, this.Width - 1, this.Height - 1);
                }
            }
        }

        #region IListRowItem Members

        public Control ItemControl
        {
            get
            {
                return this;
            }
        }

        public bool FixedSize
        {
            get
            {
                // Because this is false, ListRow counts the item as variable and gives it an equal
                // share of the width left after fixed items.
                return false;
            }
        }

        public new void Dispose()
        {
            this.Dispose(true);
        }

        public void Paint(ListPaintData paintData)
        {
            this.BackColor = paintData.Selected ? AppColors.FlatArea.Basis.Color : AppColors.FlatControl.Basis.Color;
            // Setting Parent moves this control into the control supplied by the paint data.
            this.Parent = paintData.Parent;
        }

        #endregion

        #region Event handlers

        protected void OnClick (object sender, EventArgs e)
        {
            // These overloads fit event handler signatures, so they can be wired to another
            // control's events and raise the matching event on this item.
            this.OnClick(e);
        }

        protected void OnDoubleClick(object sender, EventArgs e)
        {
            this.OnDoubleClick(e);
        }

        protected void OnMouseDown(object sender, MouseEventArgs e)
        {
            this.OnMouseDown(e);
        }

        protected void OnMouseMove(object sender, MouseEventArgs e)
        {
            this.OnMouseMove(e);
        }

        protected void OnMouseUp(object sender, MouseEventArgs e)
        {
            this.OnMouseUp(e);
        }
        #endregion
    }
}
