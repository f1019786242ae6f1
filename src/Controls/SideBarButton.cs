/*
 * Small sidebar button that paints its own two-pixel bevel and then one glyph chosen by
 * ButtonType: a cross for Close, a bottom line for Minimize, or a pair of triangles for Expand and
 * Collapse. The base class's state sets the glyph color and the pressed offset.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.Controls {

public class SideBarButton : DrawnButton {
    private Type buttonType;

    public Type ButtonType {
      get {
        return buttonType;
      }
      set {
        // Invalidating makes a new glyph appear without any other change.
        buttonType = value;
        Invalidate();
      }
    }

    protected override void OnPaint(PaintEventArgs pe) {
      Graphics g = pe.Graphics;

      OnPaintBackground(pe);

      // Outer ring: top and left edges in shadow, right and bottom in highlight. The next four
      // lines draw an inner ring with the colors swapped, one pixel in.
      g.DrawLine(AppColors.Sidebar.Shadow.ThinPen,
                 0,
                 0,
                 0,
                 Height);
      g.DrawLine(AppColors.Sidebar.Shadow.ThinPen,
                 0,
                 0,
                 Width,
                 0);
      g.DrawLine(AppColors.Sidebar.Highlight.ThinPen,
                 Width - 1,
                 1,
                 Width - 1,
                 Height - 1);
      g.DrawLine(AppColors.Sidebar.Highlight.ThinPen,
                 1,
                 Height - 1,
                 Width - 1,
                 Height - 1);
      g.DrawLine(AppColors.Sidebar.Highlight.ThinPen,
                 1,
                 1,
                 1,
                 Height - 2);
      g.DrawLine(AppColors.Sidebar.Highlight.ThinPen,
                 1,
                 1,
                 Width - 2,
                 1);
      g.DrawLine(AppColors.Sidebar.Shadow.ThinPen,
                 Width - 2,
                 2,
                 Width - 2,
                 Height - 3);
      g.DrawLine(AppColors.Sidebar.Shadow.ThinPen,
                 2,
                 Height - 2,
                 Width - 3,
                 Height - 2);

      ColorDrawingPack textCDP = AppColors.Sidebar.Text;

      // Dimmed switches to the disabled text color. Pressed shifts the whole glyph one pixel right
      // and down; that offset adds to any glyph transform.
      switch(state) {
        case State.Dimmed:
          textCDP = AppColors.Sidebar.DisabledText;
          break;
        case State.Pressed:
          g.TranslateTransform(1.0f,
                               1.0f);
          break;
      }

      switch(buttonType) {
        case Type.Close:
          PaintCloseButton(g,
                           textCDP.MediumPen);
          break;
        case Type.Minimize:
          PaintMinimizeButton(g,
                              textCDP.MediumPen);
          break;
        // Expand passes true and so draws down-pointing triangles; Collapse draws up-pointing
        // ones.
        case Type.Expand:
          PaintExpandCollapseButton(g,
                                    textCDP.SolidBrush,
                                    true);
          break;
        case Type.Collapse:
          PaintExpandCollapseButton(g,
                                    textCDP.SolidBrush,
                                    false);
          break;
      }
      // Clears the pressed offset and any glyph transforms.
      g.ResetTransform();
    }

    private void PaintCloseButton(Graphics g, Pen pen) {
      g.SmoothingMode = SmoothingMode.AntiAlias;
      // On a 16×16 button the strokes run from (5,5) to (11,10) and from (5,10) to (11,5).
      g.DrawLine(pen,
                 5,
                 5,
                 Width - 5,
                 Height - 6);
      g.DrawLine(pen,
                 5,
                 Height - 6,
                 Width - 5,
                 5);
      g.SmoothingMode = SmoothingMode.None;
    }

    private void PaintMinimizeButton(Graphics g, Pen pen) {
      g.SmoothingMode = SmoothingMode.AntiAlias;
      // A single horizontal stroke, 6 px above the bottom edge.
      g.DrawLine(pen,
                 5,
                 Height - 6,
                 Width - 5,
                 Height - 6);
      g.SmoothingMode = SmoothingMode.None;
    }

    private void PaintExpandCollapseButton(Graphics g,
                                           Brush brush,
                                           bool collapsed) {
      g.SmoothingMode = SmoothingMode.None;
      GraphicsPath p;
      // Down triangles get an extra one-pixel shift. Both shapes are then moved by (5,3), and the
      // second copy is drawn 5 px lower.
      if(collapsed) {
        p = Gfx.MakeTriangleDownPath(6,
                                     4);
        g.TranslateTransform(1.0f,
                             1.0f);
      }
      else {
        // arbitrary pixel adjustments needed to get this arrow-shaped thing
        // to look
        // good:
        p = Gfx.MakeTriangleUpPath(7,
                                   5);
      }

      // move across and set across for arrows:
      g.TranslateTransform(5.0f,
                           3.0f);
      // Paint two arrows:
      g.FillPath(brush,
                 p);
      // move down to paint the bottom arrow-shaped thing
      g.TranslateTransform(0.0f,
                           5.0f);
      g.FillPath(brush,
                 p);
    }

    public enum Type {Close, Minimize, Expand, Collapse}
  }
}
