/*
 * A tooltip service for the whole process: a static map from control to text, and one topmost
 * FloatingToolTip window that all controls share. SetToolTip subscribes to a control's hover,
 * leave, mouse-down and disposal when it first registers it. Hover shows the text just below the
 * pointer, leave or a press hides it, and disposal drops the entry. Null or empty text
 * unsubscribes the control and removes it, and DiagnosticsUpdateService counts the registrations.
 * ToolTipsComponent offers the same calls as a designer extender property on every Control.
 */
namespace SyriFen.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using SyriFen.Library;
    using SyriFen.YA3;

    public sealed class ToolTips
    {
        /// <summary>
        /// One entry per control. The map holds each control as a key until it is cleared or
        /// disposed.
        /// </summary>
        static readonly Dictionary<Control, string> toolTipStrings = new Dictionary<Control, string>();
        /// <summary>
        /// CreateControl creates its window on the thread that first uses ToolTips, and the
        /// handlers marshal to that thread with Invoke.
        /// </summary>
        static readonly FloatingToolTip toolTip = new FloatingToolTip();
        /// <summary>
        /// The control whose tip is showing, so disposal hides only that control's own tip.
        /// </summary>
        static Control currentControl = null;

        private ToolTips()
        {
        }

        public static void SetToolTip(Control control, string text)
        {
            // All three public accessors take the same lock, on the Type object of ToolTip.
            lock (typeof(ToolTip))
            {
                // Null or empty text removes the tip instead of storing it. Calling again for a
                // registered control only replaces its text, so each control gets its handlers
                // attached once.
                if (text == null || text == string.Empty)
                {
                    ClearToolTip(control);
                }
                else
                {
                    if (toolTipStrings.ContainsKey(control))
                    {
                        toolTipStrings[control] = text;
                    }
                    else
                    {
                        toolTipStrings.Add(control, text);
                        DiagnosticsUpdateService.Instance.UpdateCounterIncrement("Tooltips.ControlsCount");
                        control.MouseHover += new EventHandler(OnControlMouseHover);
                        control.MouseLeave += new EventHandler(OnControlMouseLeave);
                        control.MouseDown += new MouseEventHandler(OnControlMouseDown);
                        control.Disposed += new EventHandler(OnControlDisposed);
                    }
                }
            }
        }

        public static string GetToolTip(Control control)
        {
            lock (typeof(ToolTip))
            {
                if (toolTipStrings.ContainsKey(control))
                    return toolTipStrings[control];
                else
                    return string.Empty;
            }
        }

        public static void ClearToolTip(Control control)
        {
            lock (typeof(ToolTip))
            {
                if (control == null)
                    return;

                if (toolTipStrings.ContainsKey(control))
                {
                    UnsubscribeControlEvents(control);
                    
                    // Callers on another thread queue Hide with BeginInvoke and do not wait while
                    // holding the lock. Whatever tip is showing is hidden, even if it belongs to
                    // another control.
                    if (toolTip.InvokeRequired)
                        toolTip.BeginInvoke(new MethodInvoker(toolTip.Hide));
                    else
                        toolTip.Hide();

                    toolTipStrings.Remove(control);
                    DiagnosticsUpdateService.Instance.UpdateCounterDecrement("Tooltips.ControlsCount");
                }
            }
        }

        private static void UnsubscribeControlEvents(Control control)
        {
            // Removing a fresh delegate works because delegates to the same static method compare
            // equal. Removing a handler that was never attached does nothing.
            control.MouseHover -= new EventHandler(OnControlMouseHover);
            control.MouseLeave -= new EventHandler(OnControlMouseLeave);
            control.MouseDown -= new MouseEventHandler(OnControlMouseDown);
            control.Disposed -= new EventHandler(OnControlDisposed);
        }

        private delegate void ShowTooltipDelegate(string tip, Point position, RightToLeft rightToLeft);

        /// <summary>
        /// A bare window that draws its own frame and text. It is positioned and shown through
        /// Win32 calls, not placed on a form.
        /// </summary>
        private class FloatingToolTip : Control
        {
            private string text;
            private RightToLeft rightToLeft;
            private readonly IContainer components;

            public FloatingToolTip()
            {
                InitializeComponent();
                text = string.Empty;
                rightToLeft = RightToLeft.No;

                // necessary in order to prevent the tooltip taking
                // the focus from the mainform
                CreateControl();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (components != null)
                        components.Dispose();
                }

                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                BackColor = SystemColors.Info;
                Font = new Font("Tahoma", 8.25f);
            }

            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams parameters = base.CreateParams;
                    // Topmost keeps it above other windows, the tool-window style keeps it off the
                    // taskbar, and with no parent it is a top-level window.
                    parameters.ExStyle |= (WS_EX_TOPMOST | WS_EX_TOOLWINDOW);
                    parameters.Parent = IntPtr.Zero;
                    // Mono keeps a child window with no parent inside its hidden parking window,
                    // where SetParent cannot reach it: there it is made the top-level popup that
                    // SetParent makes of it on Windows, not shown until Show, as the parked
                    // window is not seen on Windows.
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                        parameters.Style = (parameters.Style & ~(WS_CHILD | WS_VISIBLE)) | WS_POPUP;
                    return parameters;
                }
            }

            private const int WS_EX_TOOLWINDOW = 0x00000080;
            private const int WS_EX_TOPMOST = 0x00000008;
            private const int WS_CHILD = 0x40000000;
            private const int WS_VISIBLE = 0x10000000;
            private const int WS_POPUP = unchecked((int)0x80000000);

            /// <summary>
            /// The text wraps at the given width. 4 pixels are added to the height, and 8 to the
            /// width unless the width is already within 8 of the limit. With a width of 1920, a
            /// 200-pixel text becomes 208 wide, while a 1915-pixel one stays 1915.
            /// </summary>
            private Size Measure(int screenWidth)
            {
                using (Graphics graphics = CreateGraphics())
                {
                    StringFormat format = StringFormat.GenericTypographic;

                    if (rightToLeft == RightToLeft.Yes)
                        format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    else
                        format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

                    Size size = graphics.MeasureString(text, Font, screenWidth, format).ToSize();

                    size.Height += 4;
                    if (size.Width < screenWidth - 8)
                        size.Width += 8;

                    return size;
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // A black one-pixel frame along the client edge, then the text inset 3 from the
                // left and 2 from the top. The right-to-left flag follows the control that owns
                // the tip.
                e.Graphics.DrawRectangle(Pens.Black, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
                Rectangle rectangle = new Rectangle(ClientRectangle.X + 3, ClientRectangle.Y + 2, ClientRectangle.Width - 3, ClientRectangle.Height - 2);
                StringFormat format = StringFormat.GenericTypographic;

                if (rightToLeft == RightToLeft.Yes)
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                else
                    format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

                e.Graphics.DrawString(
                    text,
                    Font,
                    Brushes.Black,
                    rectangle,
                    format);

                base.OnPaint(e);
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == 0x0084) // WM_NCHITTEST
                {
                    // HTTRANSPARENT - avoids flicker caused when tooltip is shown under the mouse cursor
                    m.Result = new IntPtr(-1);
                    return;
                }

                base.WndProc(ref m);
            }

            public void Show(string theText, Point position, RightToLeft theRightToLeft)
            {
                text = theText;
                rightToLeft = theRightToLeft;
                // A visible tip is hidden first, so it is always moved, resized and shown again
                // for the new text.
                if (Visible)
                    Hide();

                if (!Visible)
                {
                    // Added to make Tooltip's Y appear because it didn't when tooltips were added and removed dynamically
                    Point newPos = new Point(position.X, position.Y + 21);
                    Location = newPos;
                    // The position comes from Control.MousePosition, a screen point, so the window
                    // is kept without a parent.
                    Win32Utility.SetParent(Handle, IntPtr.Zero);
                    int width, leftBoundary;
                    // The working area of the screen under the pointer gives the width at which
                    // the tip wraps.
                    width = System.Windows.Forms.Screen.GetWorkingArea(position).Width;
                    leftBoundary = System.Windows.Forms.Screen.GetWorkingArea(position).Left;

                    Size = Measure(width);

                    // The tip is shifted left so it ends at the working area's right edge. For
                    // example, with left 0 and width 1920, X 1800 and a tip 208 wide gives X 1712.
                    if (Location.X + Size.Width > leftBoundary + width)
                        Location = new Point(leftBoundary + width - Size.Width, Location.Y);

                    // Mono shows a window only through its own Visible, which Hide then clears.
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                        Visible = true;
                    else
                        Win32Utility.ShowWindow(Handle, 1); // SW_SHOWNORMAL
                }
            }
        }

        #region Event handlers

        private static void OnControlMouseHover(object sender, EventArgs e)
        {
            // The tip shows only when no mouse button is held, so hovering during a drag shows
            // nothing. Invoke blocks until the tooltip's thread has shown it.
            if (Control.MouseButtons == MouseButtons.None)
            {
                Control control = sender as Control;
                if (
                    control != null &&
                    toolTipStrings.ContainsKey(control))
                {
                    currentControl = control;
                    /// Ensure tool tip is render in UI thread.
                    toolTip.Invoke(new ShowTooltipDelegate(toolTip.Show), new object[] { toolTipStrings[control], Control.MousePosition, control.RightToLeft });
                }
            }
        }

        private static void OnControlMouseLeave(object sender, EventArgs e)
        {
            /// Ensure tool tip is hidden in UI thread.
            toolTip.Invoke(new MethodInvoker(toolTip.Hide));
            currentControl = null;
        }

        private static void OnControlMouseDown(object sender, MouseEventArgs e)
        {
            /// Ensure tool tip is hidden in UI thread.
            toolTip.Invoke(new MethodInvoker(toolTip.Hide));
            currentControl = null;
        }

        private static void OnControlDisposed(object sender, EventArgs e)
        {
            Control control = sender as Control;
            if (control != null)
            {
                // Handlers are detached first. The tip is hidden only if it is visible and belongs
                // to this control, and then the entry and its count are removed.
                UnsubscribeControlEvents(control);

                if (toolTipStrings.ContainsKey(control))
                {
                    if (toolTip.Visible && currentControl == control)
                    {
                        /// Ensure tool tip is hidden in UI thread.
                        toolTip.Invoke(new MethodInvoker(toolTip.Hide));
                        currentControl = null;
                    }

                    toolTipStrings.Remove(control);
                    DiagnosticsUpdateService.Instance.UpdateCounterDecrement("Tooltips.ControlsCount");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds a ToolTip property to every Control in the designer. The values live in the static
    /// ToolTips map, not in this component.
    /// </summary>
    [ProvideProperty("ToolTip", typeof(Control))]
    public class ToolTipsComponent : Component, IExtenderProvider
    {
        bool IExtenderProvider.CanExtend(object extendee)
        {
            if (extendee is Control)
                return true;
            else
                return false;
        }

        [DefaultValue("")]
        [Category("Misc")]
        [Description("Determines the tool tip shown when the mouse hovers over the control")]
        public string GetToolTip(Control control)
        {
            // An unregistered control returns the empty string, which equals DefaultValue, so the
            // designer serializes nothing for it.
            return ToolTips.GetToolTip(control);
        }

        public void SetToolTip(Control control, string tipString)
        {
            // Null or empty text clears the control's tip.
            ToolTips.SetToolTip(control, tipString);
        }
    }
}
