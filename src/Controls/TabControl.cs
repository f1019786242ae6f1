/*
 * Draws a custom tab strip on top of the WinForms TabControl. OnPaintBackground fills the whole
 * control with one of two colors chosen by Light, and OnPaint draws the rounded outer border and
 * then every tab outline and label from left to right. While it draws, drawTabs rebuilds
 * hitRegionList with one Region per page, in page order. WndProc tests mouse-down points against
 * those regions to change SelectedIndex, so click selection depends on a paint having already run.
 * Right/Ctrl+Tab and Left/Ctrl+Shift+Tab cycle through the pages while focus is outside the
 * selected page.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AppColors = SyriFen.Controls.Library.AppColors;
using AppFonts = SyriFen.Controls.Library.AppFonts;

namespace SyriFen.Controls {
    /// <summary>
    /// Summary description for TabControl.
    /// </summary>
    public class TabControl : System.Windows.Forms.TabControl {

        #region Fields

        /// <summary>
        /// Holds one Region per tab page, at the same index as the page in TabPages. It is cleared
        /// and refilled on every paint and disposed in DoDispose.
        /// </summary>
        private readonly ArrayList hitRegionList = new ArrayList();
        /// <summary>
        /// One format is shared by every tab label. The constructor adds ellipsis trimming and
        /// centering, and OnRightToLeftChanged toggles its direction flag.
        /// </summary>
        private readonly StringFormat labelFormat = new StringFormat(StringFormatFlags.NoWrap);
        /// <summary>
        /// Read only when painting the background and when a page is added. The setter just stores
        /// the value, so pages added earlier keep their current back color.
        /// </summary>
        private bool light;

        #endregion

        #region Constructors

        public TabControl()
            : base() {
            InitializeComponent();

            // UserPaint and AllPaintingInWmPaint make OnPaintBackground and OnPaint do all drawing
            // in WM_PAINT, and DoubleBuffer avoids flicker. ResizeRedraw repaints on resize
            // because the border follows Width and Height.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            labelFormat.Trimming = StringTrimming.EllipsisCharacter;
            labelFormat.Alignment = StringAlignment.Center;
        }

        #endregion

        #region Properties

        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Sets the tab control to a light color scheme.")]
        public bool Light {
            get { return light; }
            set { light = value; }
        }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Hooks SelectedIndexChanged so that every change of selection repaints the control and
        /// its children.
        /// </summary>
        private void InitializeComponent() {
            SuspendLayout();
            SelectedIndexChanged += new EventHandler(TabControl_SelectedIndexChanged);
            ResumeLayout(false);
        }

        /// <summary>
        /// offset starts 5 px from the left and advances by each tab's width, so neighboring tabs
        /// share an edge x coordinate. Tabs left of the selection draw their left edge, tabs right
        /// of it draw their right edge, and the selected tab draws both, so each shared edge is
        /// drawn once.
        /// </summary>
        private void drawTabs(Graphics g) {
            hitRegionList.Clear();
            Pen p = AppColors.FlatControl.Outline.ThinPen;
            using (GraphicsPath path = new GraphicsPath()) {

                int offset = 5;
                foreach (TabPage tp in TabPages) {
                    // Measured text width rounded up, plus 1. Example: a label measuring 40.2 px
                    // gives 41 + 1 = 42, so the next tab starts at 5 + 42 = 47.
                    int tp_width = (int)Math.Ceiling(
                        (double)g.MeasureString(tp.Text, AppFonts.TextFont).Width)
                        + 1;
                    int pos = TabPages.IndexOf(tp);
                    if (pos < SelectedIndex) {
                        // Shifts unselected tabs 2 px down so the selected tab appears raised. The
                        // path is given the same transform so the hit region matches the drawing.
                        // ResetTransform below returns to identity before the next tab.
                        g.TranslateTransform(0, 2);
                        // Straight lines are drawn without smoothing to stay crisp; only the 3x3
                        // corner arcs are antialiased.
                        g.SmoothingMode = SmoothingMode.None;
                        g.DrawLine(p, offset, 1, offset, 19);
                        g.DrawLine(p, offset + 1, 0, offset + tp_width, 0);
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawArc(p, offset, 0, 3, 3, 180, 90);
                        g.DrawArc(p, offset + tp_width - 3, 0, 3, 3, 270, 90);

                        // Traces the tab outline as a closed figure: left edge, top-left arc, top
                        // edge, top-right arc, right edge and a short bottom segment. It is used
                        // only for hit testing, never filled.
                        path.AddLine(offset, 1, offset, 19);
                        path.AddArc(offset, 0, 3, 3, 180, 90);
                        path.AddLine(offset + 1, 0, offset + tp_width, 0);
                        path.AddArc(offset + tp_width - 3, 0, 3, 3, 270, 90);
                        path.AddLine(offset + tp_width, 1, offset + tp_width, 19);
                        path.AddLine(offset, 19, offset + 1, 19);
                        path.CloseFigure();
                        path.Transform(g.Transform);

                        hitRegionList.Add(new Region(path));
                        // Reset lets the same GraphicsPath be reused for the next tab.
                        path.Reset();

                        // The label box starts 2 px left of the tab and is 5 px wider, with
                        // labelFormat centering and trimming the text.
                        g.DrawString(tp.Text, AppFonts.TextFont,
                            AppColors.FlatControl.Text.SolidBrush,
                            new Rectangle(offset - 2, 3, tp_width + 5, 22), labelFormat);
                        g.ResetTransform();
                    }
                    else if (pos == SelectedIndex) {
                        // The selected tab is drawn untranslated, 1 px taller than the others.
                        g.SmoothingMode = SmoothingMode.None;
                        g.DrawLine(p, offset, 1, offset, 20);
                        g.DrawLine(p, offset + tp_width, 1, offset + tp_width, 20);
                        g.DrawLine(p, offset + 1, 0, offset + tp_width - 1, 0);
                        // Draws the baseline at y=22 on both sides of the selected tab, leaving a
                        // gap beneath it. The two lower arcs curve the tab's sides into that
                        // baseline.
                        g.DrawLine(p, 1, 22, offset - 1, 22);
                        g.DrawLine(p, offset + tp_width + 1, 22, Width - 2, 22);
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawArc(p, offset, 0, 3, 3, 180, 90);
                        g.DrawArc(p, offset + tp_width - 3, 0, 3, 3, 270, 90);
                        g.DrawArc(p, offset - 3, 19, 3, 3, 0, 90);
                        g.DrawArc(p, offset + tp_width, 19, 3, 3, 90, 90);

                        path.AddLine(offset, 1, offset, 20);
                        path.AddArc(offset, 0, 3, 3, 180, 90);
                        path.AddLine(offset + 1, 0, offset + tp_width - 1, 0);
                        path.AddArc(offset + tp_width - 3, 0, 3, 3, 270, 90);
                        path.AddLine(offset + tp_width, 1, offset + tp_width, 20);
                        path.AddLine(offset, 20, offset + 1, 20);
                        path.CloseFigure();

                        // No path transform is needed here because the graphics transform is still
                        // identity.
                        hitRegionList.Add(new Region(path));
                        path.Reset();

                        g.DrawString(tp.Text, AppFonts.TextFont,
                            AppColors.FlatControl.Text.SolidBrush,
                            new Rectangle(offset - 2, 3, tp_width + 5, 22), labelFormat);

                        // Draws a dotted focus cue under the label while focus is not inside the
                        // page.
                        if (!tp.ContainsFocus) {
                            g.DrawLine(AppColors.FlatControl.Focus.LooselyDottedPen, offset + 4, 16,
                            offset + tp.Location.X + tp_width - 8, 16);
                        }
                    }
                    else {
                        g.TranslateTransform(0, 2);
                        g.SmoothingMode = SmoothingMode.None;
                        g.DrawLine(p, offset + tp_width, 1, offset + tp_width, 19);
                        g.DrawLine(p, offset + 1, 0, offset + tp_width - 1, 0);

                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.DrawArc(p, offset, 0, 3, 3, 180, 90);
                        g.DrawArc(p, offset + tp_width - 3, 0, 3, 3, 270, 90);

                        path.AddLine(offset, 1, offset, 19);
                        path.AddArc(offset, 0, 3, 3, 180, 90);
                        path.AddLine(offset + 1, 0, offset + tp_width - 1, 0);
                        path.AddArc(offset + tp_width - 3, 0, 3, 3, 270, 90);
                        path.AddLine(offset + tp_width, 1, offset + tp_width, 19);
                        path.AddLine(offset, 19, offset + 1, 19);
                        path.CloseFigure();
                        path.Transform(g.Transform);

                        hitRegionList.Add(new Region(path));
                        path.Reset();

                        g.DrawString(tp.Text, AppFonts.TextFont,
                            AppColors.FlatControl.Text.SolidBrush,
                            new Rectangle(offset - 2, 3, tp_width + 5, 22), labelFormat);
                        g.ResetTransform();
                    }

                    offset += tp_width;
                }
            }

            // Leaves smoothing off for whatever draws next.
            g.SmoothingMode = SmoothingMode.None;
        }

        /// <summary>
        /// Draws the rounded frame below the tab strip, from y=22 to the bottom. Its top edge comes
        /// from the selected-tab baseline in drawTabs. With no pages, nothing is drawn.
        /// </summary>
        private void drawBorder(Graphics graphics) {
            if (TabCount <= 0)
                return;

            // The empty check runs first, so a control with no pages returns even when graphics is
            // null.
            if (graphics == null) {
                throw new ArgumentNullException("graphics", "Cannot use a null Graphics object.");
            }

            Pen borderpen = AppColors.FlatControl.Outline.ThinPen;

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.DrawArc(borderpen, 0, 22, 3, 3, 180, 90);
            graphics.DrawArc(borderpen, Width - 4, 22, 3, 3, 270, 90);
            graphics.DrawArc(borderpen, Width - 4, Height - 4, 3, 3, 0, 90);
            graphics.DrawArc(borderpen, 0, Height - 4, 3, 3, 90, 90);
            graphics.SmoothingMode = SmoothingMode.None;
            // The left, bottom and right edges stop 2 px short of the corners, where the arcs are
            // drawn.
            graphics.DrawLine(borderpen, 0, Height - 2, 0, 23);
            graphics.DrawLine(borderpen, 1, Height - 1, Width - 2, Height - 1);
            graphics.DrawLine(borderpen, Width - 1, Height - 2, Width - 1, 23);
        }

        /// <summary>
        /// Disposes every hit region and empties the list before disposing the list itself and the
        /// shared label format.
        /// </summary>
        private void DoDispose() {
            if (hitRegionList != null) {
                foreach (Region r in hitRegionList)
                    SyriFen.Library.Gfx.DoDispose(r);

                hitRegionList.Clear();
            }

            SyriFen.Library.Gfx.DoDispose(hitRegionList);
            SyriFen.Library.Gfx.DoDispose(labelFormat);
        }
        #endregion

        #region Overridden

        protected override void Dispose(bool disposing) {
            if (disposing) {
                DoDispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The border is drawn before the tabs. base.OnPaint is not called, so Paint event handlers
        /// are not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;

            drawBorder(g);
            drawTabs(g);
        }

        /// <summary>
        /// Handles navigation only when a page is selected and focus is outside it. With 3 pages:
        /// next from index 2 is (2 + 1) % 3 = 0, and previous from 0 wraps to 2. Returning true
        /// marks the key as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (SelectedTab != null && !SelectedTab.ContainsFocus) {
                if ((keyData == (Keys.Control | Keys.Tab)) ||
                    (keyData == (Keys.Right))) {
                    SelectedTab = TabPages[(SelectedIndex + 1) % TabCount];
                    return true;
                }
                if ((keyData == (Keys.Control | Keys.Shift | Keys.Tab)) ||
                    (keyData == (Keys.Left))) {
                    SelectedTab = TabPages[(SelectedIndex == 0) ? TabPages.Count - 1 : SelectedIndex - 1];
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The whole client area is filled with one color and the base background is not painted.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
            Graphics g = e.Graphics;
            if (light)
                g.FillRectangle(AppColors.FlatControl.Basis.SolidBrush, 0, 0, Width, Height);
            else {
                g.FillRectangle(AppColors.FlatArea.Basis.SolidBrush, 0, 0, Width, Height);
            }
        }

        /// <summary>
        /// Set the appropriate colors to users tabs as they are added
        /// </summary>
        /// <param name="e"></param>
        protected override void OnControlAdded(ControlEventArgs e) {
            // The added control is cast to TabPage, and its back color is set once, from Light at
            // the time it is added.
            TabPage tp = (TabPage)e.Control;
            if (light)
                tp.BackColor = AppColors.FlatControl.Basis.Color;
            else
                tp.BackColor = AppColors.FlatArea.Basis.Color;
        }

        protected override void WndProc(ref Message m) {
            // The Tab keydown is dropped before base.WndProc, so the base control never handles
            // it. Ctrl+Tab paging still works because ProcessCmdKey runs during message
            // preprocessing.
            if (m.Msg == 0x100) // if keydown is happening
                if (m.WParam.ToInt32() == 0x9) // if the key pressed is a tab
                    return;


            // These mouse messages never reach base.WndProc, so tab selection by mouse happens
            // only through the hit-region test here.
            if ((m.Msg == 0x0201) || // if mouse is down
                (m.Msg == 0x0209))   // or double-clicked
            {
                // Point(int) takes x from the low word and y from the high word of LParam, both in
                // client coordinates.
                Point p = new Point((int)m.LParam);

                foreach (TabPage tp in TabPages) {
                    int i = TabPages.IndexOf(tp);
                    // The index is valid only while the list matches TabPages, which drawTabs
                    // ensures on each paint.
                    Region r = (Region)hitRegionList[i];
                    if ((r != null) && (r.IsVisible(p))) {
                        // Setting SelectedIndex raises SelectedIndexChanged, which also
                        // invalidates. The loop stops at the first region containing the point.
                        SelectedIndex = TabPages.IndexOf(tp);
                        Invalidate();
                        break;
                    }
                }
            }
            else base.WndProc(ref m);
        }


        /// <summary>
        /// Keeps the label text direction in step with RightToLeft. Tab positions are still laid
        /// out left to right.
        /// </summary>
        protected override void OnRightToLeftChanged(System.EventArgs e) {
            if (RightToLeft == RightToLeft.Yes)
                labelFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            else
                labelFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            base.OnRightToLeftChanged(e);
        }

        #endregion

        #region Events

        private void TabControl_SelectedIndexChanged(object sender, System.EventArgs e) {
            // Passing true also repaints child controls.
            Invalidate(true);
        }

        #endregion

        #endregion
    }
}
