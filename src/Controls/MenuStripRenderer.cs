/*
 * Paints menu bars and context menus with AppColors.Surface colors and gradients. Initialize and
 * InitializeItem hide check and image margins and shortcut keys and give items a fixed height of
 * 18 with 3 pixels of left padding. The render overrides draw the strip background, a tick glyph,
 * separators, a raised border on selected top-level items and a sunken shaded highlight on
 * selected drop-down items. Outside Mono, drop-down items are widened to the strip's width while
 * they are painted.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using SyriFen.Controls.Library;

namespace SyriFen.Controls {
  #region MenuStripRenderer
  public class MenuStripRenderer : ToolStripRenderer {

    // Under Mono a drop-down lays its items out again to its own width once an item's width changes, and
    // paints them again: an item widened while it is painted never settles, the drop-down paints without
    // end and a submenu never opens. There the items keep the drop-down's width.
    private static readonly bool widenItems = System.Type.GetType("Mono.Runtime") == null;

    private Color menuBackgroundColor;
    private int menuBorderSize;

    public Color MenuBackgroundColor { get { return menuBackgroundColor; } set { menuBackgroundColor = value; } }

    /// <summary>
    /// Clamped to 0..3: -1 becomes 0 and 5 becomes 3.
    /// </summary>
    public int MenuBorderSize {
      get {
        return menuBorderSize;
      }
      set {
        if (value < 0 )
          value = 0;
        else if (value > 3)
          value = 3;
        menuBorderSize = value;
      }
    }

    protected override void Initialize(ToolStrip toolStrip) {

      // The foreach casts every top-level item to ToolStripMenuItem and each DropDown to
      // ToolStripDropDownMenu, so any other item type throws an InvalidCastException.
      if( toolStrip is MenuStrip ){
        foreach( ToolStripMenuItem item in toolStrip.Items ){
          InitializeDropDownMenu( (ToolStripDropDownMenu)item.DropDown );
        }
      }

      if( toolStrip is ContextMenuStrip ){
        InitializeDropDownMenu( (ToolStripDropDownMenu)toolStrip );
      }

      base.Initialize(toolStrip);
    }

    /// <summary>
    /// Only the menu's direct items are set up; nested drop-downs are not walked here. AutoSize is
    /// turned off so the fixed 18-pixel height holds, while the width is kept.
    /// </summary>
    protected static void InitializeDropDownMenu(ToolStripDropDownMenu menu){
      menu.ShowCheckMargin = false;
      menu.ShowImageMargin = false;

      foreach( ToolStripItem item in menu.Items ){
        if( item is ToolStripMenuItem  ){
          ToolStripMenuItem mitem = (ToolStripMenuItem)item;
          mitem.ShowShortcutKeys = false;
          mitem.AutoSize = false;
          mitem.Size = new Size( mitem.Size.Width, 18 );
          mitem.Padding = new Padding(3, 0, 0, 0 );
        }
      }

    }

    /// <summary>
    /// Unlike InitializeDropDownMenu, this leaves AutoSize as it is.
    /// </summary>
    protected override void InitializeItem(ToolStripItem item) {
      if (item is ToolStripMenuItem) {
        ToolStripMenuItem mi = (ToolStripMenuItem)item;
        mi.ShowShortcutKeys = false;
        mi.Size = new Size( mi.Size.Width, 18 );
        mi.Padding = new Padding(3, 0, 0, 0 );
        if (mi.DropDown != null) {
          // configure drop down
          InitializeDropDownMenu( (ToolStripDropDownMenu)mi.DropDown );
        }
      }
      base.InitializeItem(item);

    }

    protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e) {
      if( e.Item is CheckedImageToolStripMenuItem )
        return;

      // A 12-pixel tick is placed at the right edge of the image rectangle and centred vertically;
      // a 16x16 rectangle gives glyphPoint (4,2) and points (6,8), (9,11), (15,5). Only the
      // rectangle's size is used.
      int WidthAndHeight = 12;
      Point glyphPoint = new Point(e.ImageRectangle.Width - WidthAndHeight, (e.ImageRectangle.Height - WidthAndHeight) / 2);

      Point[] points = new Point[] {
        new Point(glyphPoint.X + 2 , glyphPoint.Y + WidthAndHeight/2 ),
        new Point(glyphPoint.X + WidthAndHeight / 2 - 1, glyphPoint.Y + WidthAndHeight - 3),
        new Point(glyphPoint.X + WidthAndHeight - 1, glyphPoint.Y + 3)
      };

      e.Graphics.DrawLines(Library.AppColors.Surface.Text.MediumPen, points);
    }

    protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e) {
      // ContextMenuStrip derives from ToolStripDropDownMenu, so both checks match for it and the
      // later margin of 2 wins. For an item 100 wide and 7 high in a drop-down, the line runs from
      // x 3 to 96 at y 3.
      int lMargin = 0;

      if( e.ToolStrip is ToolStripDropDownMenu)
        lMargin = 3;
      if( e.ToolStrip is ContextMenuStrip )
        lMargin = 2;

      //
      // Height of separator is button height / 2
      //
      int height = e.Item.Height / 2;

      e.Graphics.DrawLine(Library.AppColors.Surface.Shadow.ThinPen, lMargin, height, e.Item.Width - lMargin - 1, height);

      base.OnRenderSeparator(e);
    }

    protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
      //
      //	Draw background gradient.
      //
      Control parent = e.ToolStrip.Parent;

      // With a parent, the brush spans the parent's size and is shifted by the parent size minus
      // the strip's location before filling the strip's bounds. Without one, the gradient covers
      // the strip's own bounds and gets a 1-pixel shadow border.
      if (parent != null) {
        Rectangle rect = new Rectangle(Point.Empty, parent.Size);
        using (LinearGradientBrush brush = Library.AppColors.Surface.CreateGradientBrush(rect, 0.0f)) {
          brush.TranslateTransform(parent.Width - e.ToolStrip.Location.X, parent.Height - e.ToolStrip.Location.Y);
          e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.ToolStrip.Size));
        }

      }
      else {
        Rectangle bounds = new Rectangle(Point.Empty, e.ToolStrip.Size);
        using (LinearGradientBrush brush = Library.AppColors.Surface.CreateGradientBrush(bounds, 0.0f)) {
          e.Graphics.FillRectangle(brush, bounds);
          e.Graphics.DrawRectangle(Library.AppColors.Surface.Shadow.ThinPen, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
        }
      }
    }

    protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e) {

      ToolStripItem item = e.Item;          //cache copy of selected item
      // Only selected, enabled items are custom painted; all others fall through to the base
      // renderer.
      if (item.Selected && item.Enabled) {

        Rectangle r = new Rectangle(Point.Empty, item.Size);

        // Top-level items of a menu bar get highlight on the top and left, shadow on the bottom
        // and right.
        if (item.OwnerItem == null && !(e.ToolStrip is ContextMenuStrip)) {
          // top level item: raised border
          e.Graphics.DrawLine(Library.AppColors.Surface.Highlight.ThinPen, new Point(r.Left, r.Top), new Point(r.Left, r.Bottom - 1));
          e.Graphics.DrawLine(Library.AppColors.Surface.Highlight.ThinPen, new Point(r.Left, r.Top), new Point(r.Right - 1, r.Top));
          e.Graphics.DrawLine(Library.AppColors.Surface.Shadow.ThinPen, new Point(r.Right - 1, r.Top), new Point(r.Right - 1, r.Bottom - 1));
          e.Graphics.DrawLine(Library.AppColors.Surface.Shadow.ThinPen, new Point(r.Left, r.Bottom - 1), new Point(r.Right - 1, r.Bottom - 1));
        }
        else {
          // drop down item: shaded, sunken highlight
          if (widenItems)
            item.Width = e.ToolStrip.Width - 1;
          int leftMargin = 3;
          // A 150x18 item yields r = (3, 1, 145, 17): 3 pixels inset on the left, 2 in total off
          // the width, 1 off the top.
          r = new Rectangle(r.Left + leftMargin, r.Top + 1, r.Width - leftMargin - 2, r.Height - 1);

          ToolStripMenuItem owner = item.OwnerItem as ToolStripMenuItem;
          if (owner != null) {
            // For the owner's last item, r shrinks to height 16 when it is the only item,
            // otherwise moves up to y 0.
            if (owner.DropDownItems != null && owner.DropDownItems.Count > 0 && owner.DropDownItems[owner.DropDownItems.Count - 1] == item) {
              if (owner.DropDownItems.Count == 1)
                r.Height -= 1;
              else
                r.Y -= 1;
            }
          }

          // The gradient shift is 16 on dark surfaces and -12 on light ones; the border swaps the
          // raised colors to look sunken.
          using (LinearGradientBrush brush = Library.AppColors.Surface.CreateGradientBrush(r, 0.0f, 1.0f, Library.AppColors.Surface.IsDark ? 16 : -12)) {
            e.Graphics.FillRectangle(brush, r);
          }
          e.Graphics.DrawLine(Library.AppColors.Surface.Shadow.ThinPen, new Point(r.Left, r.Top), new Point(r.Left, r.Bottom - 1));
          e.Graphics.DrawLine(Library.AppColors.Surface.Shadow.ThinPen, new Point(r.Left, r.Top), new Point(r.Right - 1, r.Top));
          e.Graphics.DrawLine(Library.AppColors.Surface.Highlight.ThinPen, new Point(r.Right - 1, r.Top), new Point(r.Right - 1, r.Bottom - 1));
          e.Graphics.DrawLine(Library.AppColors.Surface.Highlight.ThinPen, new Point(r.Left, r.Bottom - 1), new Point(r.Right - 1, r.Bottom - 1));
          return;
        }
      }

      base.OnRenderMenuItemBackground(e);
    }

    /// <summary>
    /// Left and Top shift the origin, but only Right and Bottom shrink the size: (0,0,100,20) with
    /// padding (3,2,4,1) gives (3,2,96,19).
    /// </summary>
    private static Rectangle GetRectWithoutPadding(Rectangle rect, Padding padding) {
      rect.X += padding.Left;
      rect.Y += padding.Top;
      rect.Width -= padding.Right;
      rect.Height -= padding.Bottom;

      return rect;
    }

    protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) {
      if (!e.Item.Enabled) {
        e.TextColor = Library.AppColors.Surface.DisabledText.Color;
      }
      else {
        e.TextColor = Library.AppColors.Surface.Text.Color;
      }

      // widen drop down item text to the full menu width
      if (e.Item.OwnerItem != null) {
        if (widenItems)
          e.Item.Width = e.ToolStrip.Width - 1;
        e.TextRectangle = new Rectangle(e.TextRectangle.Left, e.TextRectangle.Top - 1, e.ToolStrip.Width - 1, e.TextRectangle.Height);
      }

      base.OnRenderItemText(e);
    }

  }
  #endregion
}
