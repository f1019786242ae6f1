/*
 * Two-state toggle button drawn by hand: a ButtonSurfaceLook paints the face, and two stacked
 * triangles point down when Collapsed and up otherwise. A mouse press shows the pressed look, and
 * the release flips Collapsed. Enter and Space replay the same mouse handlers. Each real change of
 * Collapsed raises StateChanged and repaints; focus changes and leaving the control clear the
 * pressed look.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.Controls {

public class ShutterControl : Control {
    private bool collapsed;
    private bool mouseDown;
    private readonly ButtonLook buttonLook;
    private bool keyWasDown;
    private event EventHandler stateChanged;

    public event EventHandler StateChanged {
      add {
        stateChanged += value;
      }
      remove {
        stateChanged -= value;
      }
    }

    public bool Collapsed {
      get {
        return collapsed;
      }
      // Setting the current value does nothing. On a change, StateChanged fires before the
      // synchronous repaint.
      set {
        if(collapsed != value) {
          collapsed = value;
          if(stateChanged != null) {
            stateChanged(this,
               EventArgs.Empty);
          }
          Refresh();
        }
      }
    }

    public ShutterControl() {
      // Double buffering with all painting in WM_PAINT avoids flicker; the last style lets
      // BackColor be Transparent below.
      SetStyle(ControlStyles.DoubleBuffer,
               true);
      SetStyle(ControlStyles.UserPaint,
               true);
      SetStyle(ControlStyles.AllPaintingInWmPaint,
               true);
      SetStyle(ControlStyles.SupportsTransparentBackColor,
               true);
      this.GotFocus += new EventHandler(OnFocusChanged);
      this.LostFocus += new EventHandler(OnFocusChanged);
      this.KeyDown += new KeyEventHandler(OnKeyDown);
      this.KeyUp += new KeyEventHandler(OnKeyUp);

      buttonLook = new ButtonSurfaceLook();
      // The look paints at its own Size, so it is kept equal to the control's here and in
      // OnSizeChanged.
      buttonLook.Size = Size;

      this.BackColor = Color.Transparent;

      // Repaints on app color changes. Dispose detaches this handler so a disposed control is not
      // called.
      AppColors.Changed += new MethodInvoker(OnAppColorsChanged);
    }

    protected override void Dispose(bool disposing) {
      if(disposing) {
        AppColors.Changed -= new MethodInvoker(OnAppColorsChanged);
      }
      base.Dispose(disposing);
    }

    private void OnAppColorsChanged() {
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs pe) {
      base.OnPaint(pe);
      Graphics g = pe.Graphics;

      // The face is drawn pressed while mouseDown is set.
      buttonLook.Paint(g,
                       string.Empty,
                       AppFonts.TextFont,
                       mouseDown,
                       Enabled);

      g.SmoothingMode = SmoothingMode.None;
      GraphicsPath p;
      // The transforms add up. Collapsed and pressed puts the first arrow at (4,6) and the second
      // at (4,11); expanded and not pressed puts them at (3,3) and (3,8).
      if(collapsed) {
        p = Gfx.MakeTriangleDownPath(6,
                                     4);
        g.TranslateTransform(1.0f,
                             2.0f);
      }
      else {
        // arbitrary pixel adjustments needed to get this arrow-shaped thing
        // to look good:
        p = Gfx.MakeTriangleUpPath(7,
                                   5);
      }

      // Offset if buttons are down to simulate 3d down look:
      if(mouseDown) {
        g.TranslateTransform(0.0f,
                             1.0f);
      }

      // move across and set across for arrows:
      g.TranslateTransform(3.0f,
                           3.0f);
      // Paint two arrows:
      g.FillPath(AppColors.Surface.Text.SolidBrush,
                 p);
      // move down to paint the bottom arrow-shaped thing
      g.TranslateTransform(0.0f,
                           5.0f);
      g.FillPath(AppColors.Surface.Text.SolidBrush,
                 p);

      // Reset any transforms:
      g.ResetTransform();

      // Paint focus rectangle if our button has focus:
      if(Focused) {
        // The focus cue is drawn after the transforms are reset, so it is not offset.
        PaintFocus(g);
      }
    }

    protected override void OnSizeChanged(EventArgs e) {
      base.OnSizeChanged(e);
      buttonLook.Size = Size;
    }

    private void PaintFocus(Graphics g) {
      buttonLook.PaintFocus(g,
                            AppFonts.TextFont);
    }

    public void Collapse() {
      Collapsed = true;
    }

    public void Expand() {
      Collapsed = false;
    }


    protected override void OnMouseDown(MouseEventArgs e) {
      mouseDown = true;
      // Refresh repaints at once so the pressed face shows before the button is released.
      Refresh();
    }

    protected override void OnMouseUp(MouseEventArgs e) {
      mouseDown = false;
      // Every release flips the state, including one that follows a leave.
      Collapsed = !Collapsed;
    }

    protected override void OnMouseLeave(EventArgs e) {
      mouseDown = false;
      Invalidate();
    }

    private void OnKeyDown(object sender, KeyEventArgs e) {
      // KeyData must equal the bare key, so Shift+Enter or Ctrl+Space are ignored.
      if(e.KeyData == Keys.Enter || e.KeyData == Keys.Space) {
        keyWasDown = true;
        OnMouseDown(new MouseEventArgs(MouseButtons.Left,
                                       1,
                                       0,
                                       0,
                                       0));
      }
    }

    private void OnKeyUp(object sender, KeyEventArgs e) {
      if(e.KeyData == Keys.Enter || e.KeyData == Keys.Space) {
        // A release toggles only if the matching press reached this control, so a key pressed
        // elsewhere and released after focus moves here does nothing.
        if(keyWasDown) {
          keyWasDown = false;
          OnMouseUp(new MouseEventArgs(MouseButtons.Left,
                                       1,
                                       0,
                                       0,
                                       0));
        }
      }
    }

    private void OnFocusChanged(object sender, EventArgs e) {
      // Clears any pressed look when focus moves.
      mouseDown = false;
      Invalidate();
    }
  }
}
