/*
 * A push button that paints its own face through a ButtonLook, then a fixed speaker icon, and
 * draws a red circle and slash over it while Muted is true. The mouse handlers track the press
 * themselves, so the face shows pressed only while a press that began inside stays within the
 * bounds. Setting Muted and every change of press state repaint the button. The ButtonLook's Size
 * follows the control's, both at construction and on every resize.
 */
namespace SyriFen.Controls
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using SyriFen.Controls.Library;

    public class MuteButton : Button
    {
        /// <summary>
        /// Static, so every MuteButton shares one 2-pixel red pen, and Dispose never touches it.
        /// </summary>
        private static Pen redPen = new System.Drawing.Pen(Color.Red, 2);
        private enum State { Normal, Pressed }

        private State                       state = State.Normal;
        /// <summary>
        /// A press inside the button sets both m_down and m_pressed. OnMouseMove restyles only
        /// while both are true, and OnMouseUp clears m_pressed on every release.
        /// </summary>
        private bool                        m_down = false;
        private bool                        m_pressed = false;

        private ButtonLook                  buttonLook;

        private bool muted;

        public MuteButton()
        {
            InitializeComponent();

            // With user painting, double buffering and all painting in WM_PAINT, OnPaint draws the
            // whole face in one buffered pass. ResizeRedraw repaints the face after each size
            // change.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // The six points outline the speaker in client pixels, x 7 to 11 and y 6 to 15.
            // FillPath closes the open figure. The icon keeps this fixed size whatever the
            // button's size.
            iconPoints[0] = new Point(7, 13);
            iconPoints[1] = new Point(8, 13);
            iconPoints[2] = new Point(11, 15);
            iconPoints[3] = new Point(11, 6);
            iconPoints[4] = new Point(8, 8);
            iconPoints[5] = new Point(7, 8);

            iconPath.Reset();
            iconPath.AddLines(iconPoints);

            // buttonLook must exist before any OnSizeChanged, which sets its Size without checking
            // for null.
            buttonLook = new ButtonSurfaceLook();
            buttonLook.Size = Size;
        }

        protected override void Dispose( bool disposing )
        {
            try
            {
                if( disposing )
                {
                    if (buttonLook != null)
                        buttonLook.Dispose();

                    if (iconPath != null)
                        iconPath.Dispose();
                }
            }
            finally
            {
                base.Dispose( disposing );
            }
        }

        public bool Muted
        {
            get { return muted; }
            set { muted = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics graphics = pe.Graphics;

            OnPaintBackground(pe);

            // The face is drawn pressed only while state is Pressed, and no caption text is
            // passed.
            buttonLook.Paint(graphics, string.Empty, AppFonts.TextFont, state == State.Pressed, Enabled);

            // Draw normal image
            graphics.FillPath(AppColors.Surface.Text.SolidBrush, iconPath);
            // Three 90-degree arcs, each spanning -45 to 45 degrees, are the sound waves to the
            // right of the speaker. Their right edges sit at x 14, 16 and 18.
            graphics.DrawArc(AppColors.Surface.Text.ThinPen, 6, 7, 8, 7, -45, 90);
            graphics.DrawArc(AppColors.Surface.Text.ThinPen, 2, 5, 14, 11, -45, 90);
            graphics.DrawArc(AppColors.Surface.Text.ThinPen, 0, 3, 18, 15, -45, 90);

            // Antialiasing is switched on only for the red mark and reset afterwards, so the focus
            // cue draws with SmoothingMode.None.
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            if (muted)
            {
                // The circle spans 5 to 19 by 4 to 18, and the slash runs across it from corner to
                // corner.
                graphics.DrawEllipse(MuteButton.redPen, 5, 4, 14, 14);
                graphics.DrawLine(MuteButton.redPen, 7, 6, 18, 17);
            }

            graphics.SmoothingMode = SmoothingMode.None;

            if (Focused)
            {
                buttonLook.PaintFocus(graphics, AppFonts.TextFont);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only a press within the client bounds arms the button. Coordinates are
            // client-relative, so X equal to Width already counts as outside.
            if (
                e.X >= 0 && e.X < Width &&
                e.Y >= 0 && e.Y < Height)
            {
                state = State.Pressed;
                m_down = true;
                m_pressed = true;
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While the press is held, leaving the bounds shows the Normal face and coming back
            // shows Pressed again.
            if( m_down && m_pressed )
            {
                if (
                    e.X >= 0 && e.X < Width &&
                    e.Y >= 0 && e.Y < Height)
                {
                    state = State.Pressed;
                }
                else
                {
                    state = State.Normal;
                }
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // After a release outside the bounds, state stays as OnMouseMove last set it.
            // m_pressed is cleared either way, so later moves no longer restyle the button.
            if( e.X >= 0 && e.X < Width &&
                e.Y >= 0 && e.Y < Height &&
                m_pressed )
            {
                m_down = false;
                state = State.Normal;
                Invalidate();
            }

            m_pressed = false;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Keeps the ButtonLook's drawing area the same size as the control, so the face fills
            // it.
            buttonLook.Size = Size;
        }

        private void InitializeComponent()
        {
        }
        private System.Drawing.Drawing2D.GraphicsPath iconPath = new System.Drawing.Drawing2D.GraphicsPath();
        private readonly System.Drawing.Point[] iconPoints = new System.Drawing.Point[6];
    }
}
