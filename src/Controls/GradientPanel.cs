/*
 * Paints a panel with a gradient brush built for its client size, plus optional one-pixel bevelled
 * edges chosen by a BorderStyle object. The brush is rebuilt on each size change and each
 * application color change while the client area is non-empty, using the dark or the light scheme
 * according to the Dark flag. OnPaintBackground only fills with the last brush and draws the
 * chosen edges. BorderStyle raises Changed from each setter, and the panel repaints in response. A
 * designer class hides properties the panel does not use.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using SyriFen.Library;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
    /// <summary>
    /// Panel with a *subtle* gradient
    /// </summary>
    [
    Designer(typeof(GradientPanelDesigner)),
    Designer("System.Windows.Forms.Design.ParentControlDesigner,System.Design", typeof(IDesigner))
    ]
    public class GradientPanel : System.Windows.Forms.Panel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Gets/Sets the border style for the gradient panel
        /// </summary>
        [Browsable(true), Description("Sets the border properties for the gradient panel."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BorderStyle PanelBorderStyle
        {
            get
            {
                return this.borderStyle;
            }
            set
            {
                // Invalidates so the new edges are drawn at the next paint.
                this.borderStyle = value;
                this.Invalidate();
            }
        }

        public GradientPanel()
        {
            this.InitializeComponent();
            
            // Forces the panel to fill its parent.
            base.Dock = DockStyle.Fill;
            
            // Double buffering with all painting done in WM_PAINT avoids flicker, and ResizeRedraw
            // repaints the whole panel on resize so the gradient covers the new size.
            this.SetStyle(ControlStyles.DoubleBuffer    , true);
            this.SetStyle(ControlStyles.UserPaint       , true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw    , true);
            
            // Created before the size handler call below, which reads Dark; all edges are off and
            // the light scheme is used. Changed is hooked only afterwards, so setting these
            // defaults triggers no repaint.
            this.borderStyle        = new BorderStyle();
            this.borderStyle.Bottom = false;
            this.borderStyle.Top    = false;
            this.borderStyle.Left   = false;
            this.borderStyle.Right  = false;
            this.borderStyle.Dark   = false;

            this.borderStyle.Changed+= new MethodInvoker(this.OnBorderStyleChanged);

            this.greyBorderPen          = Library.AppColors.Surface.Outline.ThinPen;

            // Calls the override so the gradient brush is built for the initial size; later size
            // changes rebuild it. This panel's own disposed flag is not
            // set here.
            this.OnSizeChanged(EventArgs.Empty);            
            this.disposed = false;
            // AppColors.Changed is static, so the panel stays subscribed until Dispose removes the
            // handler.
            AppColors.Changed += new MethodInvoker(OnAppColorsChanged);
        }

        /// <summary>
        /// Rebuilds the brush like a resize does, but for a theme change, then repaints because the
        /// size has not changed; nothing happens while the client area is empty.
        /// </summary>
        private void OnAppColorsChanged()
        {
            Rectangle r = this.ClientRectangle;
            if (r.Width > 0 && this.ClientRectangle.Height > 0)
            {
                if (this.borderStyle.Dark)
                {
                    Gfx.ReplaceBrush(ref this.gradientBrush, AppColors.DialPad.CreateGradientBrush(this.ClientRectangle, 2.0f));
                }
                else
                {
                    Gfx.ReplaceBrush(ref this.gradientBrush, AppColors.Surface.CreateGradientBrush(this.ClientRectangle, 0.0f));
                }
                this.Invalidate();
            }
        }

        protected override void Dispose( bool disposing )
        {
            // The flag is set first, so paint and size handlers return once teardown begins.
            // Removing a new delegate works because delegates with the same target and method
            // compare equal.
            this.disposed = true;
            if( disposing )
            {
                AppColors.Changed -= new MethodInvoker(OnAppColorsChanged);
                Gfx.DoDispose(this.gradientBrush);
                Gfx.DoDispose(this.components   );
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Paints the background of the gradient panel
        /// </summary>
        /// <param name="pevent">Paint event args</param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Needs a brush to exist, which takes at least one size or color change with a
            // positive client area.
            if (this.disposed)
            {
                return;
            }

            Graphics g = pevent.Graphics;
            g.FillRectangle(this.gradientBrush, this.ClientRectangle);
            // Dark scheme: black outer lines on each chosen side, with an inner highlight on top
            // and left only. Example with Width 100: black from 0 to 100 at y 0, highlight from 1
            // to 98 at y 1.
            if (this.borderStyle.Dark)
            {
                if (this.borderStyle.Top)
                {
                    g.DrawLine(Pens.Black, 0, 0, this.Width, 0);
                    g.DrawLine(AppColors.DialPad.Highlight.ThinPen , 1, 1, this.Width - 2, 1);
                }
                if (this.borderStyle.Left)
                {
                    g.DrawLine(Pens.Black, 0, 1, 0, this.Height - 2);
                    g.DrawLine(AppColors.DialPad.Highlight.ThinPen, 1, 2, 1, this.Height - 3);
                }
                if (this.borderStyle.Bottom)
                {
                    g.DrawLine(Pens.Black, 0, this.Height - 1, this.Width, this.Height - 1);
                }
                if (this.borderStyle.Right)
                {
                    g.DrawLine(Pens.Black, this.Width - 1, 1, this.Width - 1, this.Height - 2);
                }
            }
            else
            {
                // Light scheme: black outer lines with an inner highlight on top and left and an
                // inner shadow on bottom and right, giving a raised look.
                if (this.borderStyle.Top)
                {
                    g.DrawLine(Pens.Black, 0, 0, this.Width, 0);
                    g.DrawLine(AppColors.Surface.Highlight.ThinPen, 1, 1, this.Width - 2, 1);
                }
                if (this.borderStyle.Left)
                {
                    g.DrawLine(Pens.Black, 0, 1, 0, this.Height - 2);
                    g.DrawLine(AppColors.Surface.Highlight.ThinPen, 1, 2, 1, this.Height - 3);
                }
                if (this.borderStyle.Bottom)
                {
                    g.DrawLine(Pens.Black, 0, this.Height - 1, this.Width, this.Height - 1);
                    g.DrawLine(AppColors.Surface.Shadow.ThinPen, 1, this.Height - 2, this.Width - 2, this.Height - 2);
                }
                if (this.borderStyle.Right)
                {
                    g.DrawLine(Pens.Black, this.Width - 1, 1, this.Width - 1, this.Height - 2);
                    g.DrawLine(AppColors.Surface.Shadow.ThinPen, this.Width - 2, 1, this.Width - 2, this.Height - 2);                    
                }
            }
        }

        /// <summary>
        /// Intercepts OnSizeChanged events.  Rebuilds the gradient brush if the client rectangle
        /// is not empty
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            Rectangle r = this.ClientRectangle;
            // A zero width or height keeps the previous brush, or none if no brush has been built
            // yet.
            if (r.Width > 0 && this.ClientRectangle.Height > 0)
            {
                if (this.borderStyle.Dark)
                {
                    Gfx.ReplaceBrush(ref this.gradientBrush, AppColors.DialPad.CreateGradientBrush(this.ClientRectangle, 0.0f));
                }
                else
                {
                    Gfx.ReplaceBrush(ref this.gradientBrush, AppColors.Surface.CreateGradientBrush(this.ClientRectangle, 0.0f));
                }
            }
            base.OnSizeChanged (e);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }
        #endregion

        /// <summary>
        /// Invalidates the panel when the gradient changes.
        /// </summary>
        private void OnGradientChanged()
        {
            if (this.disposed)
            {
                return;
            }

            // Invalidates the child controls as well.
            this.Invalidate(true);
        }
        /// <summary>
        /// Invalidates the panel when the border style changes.
        /// </summary>
        private void OnBorderStyleChanged()
        {
            if (this.disposed)
            {
                return;
            }

            // Repaints only; a changed Dark flag gets its matching brush at the next size or color
            // change.
            this.Invalidate();
        }

        private BorderStyle     borderStyle;
        /// <summary>
        /// Owned by the panel and disposed in Dispose.
        /// </summary>
        private Brush           gradientBrush;
        private Pen             greyBorderPen;
        private bool            disposed;
    }

    /// <summary>
    /// A custom designer so the visual designer doesn't show properties it doesn't need
    /// </summary>
    public class GradientPanelDesigner : System.Windows.Forms.Design.ParentControlDesigner
    {
        /// <summary>
        /// Override that actually removes properties that we don't need/want
        /// </summary>
        /// <param name="properties">Properties Dictionary</param>
        protected override void PostFilterProperties(System.Collections.IDictionary properties)
        {
            // Removes Panel's own BorderStyle and the text properties from the property grid,
            // leaving PanelBorderStyle to control the edges.
            properties.Remove("BorderStyle");
            properties.Remove("Font");
            properties.Remove("ForeColor");
        }
    }

    /// <summary>
    /// For converting to/from a string
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class BorderStyle
    {
        /// <summary>
        /// Each setter raises Changed, even when the value does not change.
        /// </summary>
        public bool Top
        {
            get
            {
                return this.top;
            }
            set
            {
                this.top = value;
                this.FireChanged();
            }
        }
        public bool Bottom
        {
            get
            {
                return this.bottom;
            }
            set
            {
                this.bottom = value;
                this.FireChanged();
            }
        }
        public bool Left
        {
            get
            {
                return this.left;
            }
            set
            {
                this.left = value;
                this.FireChanged();
            }
        }
        public bool Right
        {
            get
            {
                return this.right;
            }
            set
            {
                this.right = value;
                this.FireChanged();
            }
        }
        public bool Dark
        {
            get
            {
                return this.dark;
            }
            set
            {
                this.dark = value;
                this.FireChanged();
            }
        }

        /// <summary>
        /// Signals when the border style object changes so the owner knows to call Invalidate()
        /// </summary>
        public event MethodInvoker Changed;
        
        /// <summary>
        /// Notifies when the border style changes
        /// </summary>
        private void FireChanged()
        {
            // With no subscribers a change raises nothing, as with the defaults set in the panel's
            // constructor.
            if (this.Changed != null)
            {
                this.Changed();
            }
        }
        
        /// <summary>
        /// All flags start false: no edges and the light scheme.
        /// </summary>
        private bool left;
        private bool right;
        private bool top;
        private bool bottom;
        private bool dark;
    }
}
