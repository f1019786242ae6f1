using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using AppColors = SyriFen.Controls.Library.AppColors;

namespace SyriFen.Controls {
    /// <summary>
    /// Summary description for TextBoxControl.
    /// </summary>
    [Designer(typeof(TextBoxControlDesigner))]
    public class TextBoxControl : UserControl {
        /// <summary>
        /// Wraps a borderless TextBox inside a rounded frame and raises the inner box's key, mouse,
        /// drag and text events as its own.
        /// </summary>
        private readonly Container components;

        // Height of TextBoxControl = Height of TextBox + HeightOverTextBox;
        private readonly int heightOverTextBox = 10;

        // Width of TextBoxControl = Width of TextBox + WidthOverTextBox;
        private readonly int widthOverTextBox = 7;
        private TextBox textBox;
        private GraphicsPath textBoxOutsideCurve;

        private bool disposed = false;

        private Region originalClip;
        private Region newClip;
        private bool selectAllOnFirstClick;
        private bool firstClick;

        public TextBoxControl() {
            InitializeComponent();

            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            textBox.Text = string.Empty;
            textBox.AllowDrop = false;
            textBox.AutoSize = true;
            // Copies the inner box's starting values into the base control so both begin the same.
            base.Text = textBox.Text;
            base.Font = textBox.Font;
            base.AllowDrop = textBox.AllowDrop;
            this.AutoSize = textBox.AutoSize;

            // The handler is removed again in Dispose so the static event does not keep this
            // control alive.
            AppColors.Changed += new MethodInvoker(OnAppColorsChanged);
            OnAppColorsChanged();

            // Sizes and places the inner box once at construction, before any resize happens.
            base.OnSizeChanged(new System.EventArgs());
        }

        private void OnAppColorsChanged() {
            textBox.ForeColor = AppColors.EditArea.Text.Color;
            textBox.BackColor = AppColors.EditArea.Basis.Color;
        }

        /// <summary>
        /// Hides the base Focus and sends focus straight to the inner text box.
        /// </summary>
        public bool Focus() {
            textBox.Select();
            return true;
        }

        /// <summary>
        /// Selects the Text in the TextBoxControl. You specify start and length of the Selection.
        /// </summary>
        /// <param name="start">Starting Point of Selection</param>
        /// <param name="length">Length of Selection</param>
        public void Select(int start, int length) {
            textBox.Select(start, length);
        }

        /// <summary>
        /// Adds the given text to the existing text.
        /// </summary>
        /// <param name="text">Text to be appended to exisitng Text.</param>
        public void AppendText(string text) {
            textBox.AppendText(text);
        }

        /// <summary>
        /// Gets or sets a value indicating whether pressing ENTER in a multiline TextBox control 
        /// creates a new line of text in the control or activates the default button for the form.
        /// </summary>
        [Description("Gets or sets a value indicating whether pressing ENTER in a multiline TextBox control creates a new line of text in the control or activates the default button for the form.")]
        [Category("Behavior")]
        [Localizable(true)]
        [DefaultValue(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AcceptsReturn {
            get { return textBox.AcceptsReturn; }
            set { textBox.AcceptsReturn = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether resizing behavior is automatically adjusted to font size.
        /// </summary>
        [Description("Enables automatic resizing based on font size for single-line edit controls.")]
        [Category("Behavior")]
        [Localizable(true)]
        [DefaultValue(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AutoSize {
            get { return textBox.AutoSize; }
            set { textBox.AutoSize = value; }
        }

        /// <summary>
        /// Gets the maximum number of characters the user can type into a textbox control
        /// </summary>
        [Description("Specifies the maximum number of characters that can be entered into the edit control.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int MaxLength {
            get {
                return textBox.MaxLength;
            }
            set {
                textBox.MaxLength = value;
            }
        }

        /// <summary>
        /// Textbox Text Alignment
        /// </summary>
        [Description("Indicates how the text should be aligned for edit controls.")]
        [Category("Appearance")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public HorizontalAlignment TextAlign {
            get { return textBox.TextAlign; }
            set { textBox.TextAlign = value; }
        }

        /// <summary>
        /// Hides selection when the control loses focus
        /// </summary>
        [Description("Indicates that the selection should be hidden when the edit control loses focus.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool HideSelection {
            get { return textBox.HideSelection; }
            set { textBox.HideSelection = value; }
        }

        /// <summary>
        /// Text in the Textbox
        /// </summary>
        [Description("The text contained in the control.")]
        [Category("Appearance")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        /// <summary>
        /// Determine if the textbox is enabled 
        /// </summary>
        [Description("Indicates whether the control is enabled.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new bool Enabled {
            get { return base.Enabled; }
            set {
                textBox.Enabled = value;
                base.Enabled = value;
            }
        }

        /// <summary>
        /// Determine if the textbox Read-Only
        /// </summary>
        [Description("Indicates whether the control is read-only.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ReadOnly {
            get { return textBox.ReadOnly; }
            set { textBox.ReadOnly = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is a multiline TextBox control.
        /// </summary>
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Multiline {
            get { return textBox.Multiline; }
            set { textBox.Multiline = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a multiline TextBox control automatically wraps 
        /// words to the beginning of the next line when necessary.
        /// </summary>
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool WordWrap {
            get { return textBox.WordWrap; }
            set { textBox.WordWrap = value; }
        }

        /// <summary>
        /// Gets and sets the password character of a TextBox control.
        /// </summary>
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public char PasswordChar {
            get { return textBox.PasswordChar; }
            set { textBox.PasswordChar = value; }
        }

        /// <summary>
        /// If true, all text in the textbox will be selected when the textbox is clicked for the first time.
        /// </summary>
        [Description("If true, all text in the textbox will be selected when the textbox is clicked for the first time.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool SelectAllOnFirstClick {
            get { return selectAllOnFirstClick; }
            set { selectAllOnFirstClick = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether tab characters are accepted as input for multi-line 
        /// edit conrols.
        /// </summary>
        [Description("Indicates if tab characters are accepted as input for multi-line edit conrols.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AcceptsTab {
            get { return textBox.AcceptsTab; }
            set { textBox.AcceptsTab = value; }
        }

        /// <summary>
        /// Return is caught here before dialog handling, so it comes out as this control's KeyDown
        /// and does not press the form's default button.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            Keys key = (keyData);
            switch (key) {
                case Keys.Return:
                    OnTextBoxKeyDown(textBox, new KeyEventArgs(keyData));
                    return true;

                default:
                    return base.ProcessDialogKey(keyData);
            }
        }

        /// <summary>
        /// Fires the event indicating that the textbox text has changed
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnTextChanged(System.EventArgs e) {
            // Raise TextChanged event
            if (TextChanged != null)
                TextChanged(this, e);
        }

        /// <summary>
        /// Fires the event indicating that the font has changed, and updates the textbox font.
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnFontChanged(System.EventArgs e) {
            // A font change can still arrive after disposal, when the inner box is already gone.
            if (disposed) return;

            textBox.Font = Font;
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            // The size is empty during creation, and the border path is not built then.
            if (Size.IsEmpty)
                return;

            // When auto-sizing, the outer height follows the inner box: a 14-pixel box gives 14 +
            // 10 = 24.
            if (textBox.AutoSize)
                Height = textBox.Height + heightOverTextBox;

            // Redefine the GraphicsPath which will used to draw the Border in the OnPaint(..)
            SyriFen.Library.Gfx.ReplacePath(ref textBoxOutsideCurve, SyriFen.Library.Gfx.MakeRoundRectPath(4, Width - 1, Height - 1));

            // Example: a 150 by 24 control gives a 143 by 14 inner box.
            textBox.Size = new Size(Width - widthOverTextBox, Height - heightOverTextBox);

            // Redefining the Lcoation of the TextBox
            if (textBox.AutoSize)
                textBox.Location = new System.Drawing.Point(6, Height / 2 - textBox.Height / 2);
            else
                textBox.Location = new System.Drawing.Point(6, 5);

            // The border path changed, so the frame must be redrawn.
            Invalidate();
        }

        /// <summary>
        /// Paints the Background of the Control
        /// </summary>
        /// <param name="pevent">Paint event args</param>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent) {
            // To Make the BackGround of the TextBox as in the Parent Control
            if (BackColor != Color.Transparent)
                BackColor = Parent.BackColor;

            Graphics g = pevent.Graphics;
            // Paints the background only in a 5-pixel ring around the edge, keeping it from
            // painting over the middle area.
            originalClip = g.Clip;
            newClip = g.Clip.Clone();
            newClip.Exclude(new Rectangle(5, 5, Width - 10, Height - 10));
            g.Clip = newClip;
            base.OnPaintBackground(pevent);
            // The original clip is restored so OnPaint gets a clip without the exclusion.
            g.Clip = originalClip;
            originalClip = null;
            newClip = null;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe) {
            Graphics g = pe.Graphics;

            //Draw the rounded rectangle
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.FillPath(AppColors.EditArea.Shadow.SolidBrush, textBoxOutsideCurve);
            // Disabled selects the DisabledOutline pen.
            g.DrawPath(Enabled ? AppColors.EditArea.Outline.ThinPen : AppColors.EditArea.DisabledOutline.ThinPen, textBoxOutsideCurve);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            // Fills the inside with the edit colour so the rounded shadow shows only in the
            // 4-pixel margin.
            g.FillRectangle(AppColors.EditArea.Basis.SolidBrush, new Rectangle(new Point(4, 4), new Size(Width - 6, Height - 6)));
        }

        protected override void OnRightToLeftChanged(EventArgs e) {
            textBox.RightToLeft = RightToLeft;
            base.OnRightToLeftChanged(e);
        }

        protected override void Dispose(bool disposing) {
            // Set first so handlers that run during disposal, such as OnFontChanged, see it.
            disposed = true;
            if (disposing) {
                if (components != null)
                    components.Dispose();

                SyriFen.Library.Gfx.DoDispose(textBoxOutsideCurve);

                if (textBox != null)
                    textBox.Dispose();

                AppColors.Changed -= new MethodInvoker(OnAppColorsChanged);
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            textBox = new TextBox();
            SuspendLayout();

            textBox.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
            textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            textBox.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            textBox.Location = new Point(8, 8);
            textBox.Name = "textBox";
            textBox.Size = new Size(128, 14);
            textBox.TabIndex = 0;
            textBox.WordWrap = false;
            textBox.MouseLeave += new EventHandler(OnTextBoxMouseLeave);
            textBox.DragOver += new DragEventHandler(OnTextBoxDragOver);
            textBox.MouseDown += new MouseEventHandler(OnTextBoxMouseDown);
            textBox.DragDrop += new DragEventHandler(OnTextBoxDragDrop);
            textBox.MouseMove += new MouseEventHandler(OnTextBoxMouseMove);
            textBox.DragEnter += new DragEventHandler(OnTextBoxDragEnter);
            textBox.Resize += new EventHandler(OnTextBoxResize);
            textBox.MouseEnter += new EventHandler(OnTextBoxMouseEnter);
            textBox.KeyUp += new KeyEventHandler(OnTextBoxKeyUp);
            textBox.KeyPress += new KeyPressEventHandler(OnTextBoxKeyPress);
            textBox.MouseUp += new MouseEventHandler(OnTextBoxMouseUp);
            textBox.DragLeave += new EventHandler(OnTextBoxDragLeave);
            textBox.TextChanged += new EventHandler(OnTextBoxTextChanged);
            textBox.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);

            AllowDrop = true;
            Controls.Add(textBox);
            Name = "TextBoxControl"; 
            Size = new Size(150, 32);

            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Textbox events
        /// <summary>
        /// Fires the OnKeyDown event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Any key press ends the first-click state, so a later click keeps the caret where it
            // lands.
            firstClick = false;
            OnKeyDown(e);
        }

        /// <summary>
        /// Fires the OnKeyPress event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
            OnKeyPress(e);
        }

        /// <summary>
        /// Fires the OnKeyUp event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxKeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            OnKeyUp(e);
        }

        /// <summary>
        /// Fires the Resize event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxResize(object sender, System.EventArgs e) {
            // The inner box's AutoSize height can change, for example with its font, so the outer
            // layout is recalculated.
            OnSizeChanged(new EventArgs());
        }

        /// <summary>
        /// Fires the OnDragOver event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxDragOver(object sender, System.Windows.Forms.DragEventArgs e) {
            OnDragOver(e);
        }

        /// <summary>
        /// Fires the OnDragDrop event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxDragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
            OnDragDrop(e);
        }

        /// <summary>
        /// Fires the OnDragEnter event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxDragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
            OnDragEnter(e);
        }

        /// <summary>
        /// Fires the OnDragLeave event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxDragLeave(object sender, System.EventArgs e) {
            OnDragLeave(e);
        }

        /// <summary>
        /// Fires the OnTextChanged event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxTextChanged(object sender, System.EventArgs e) {
            OnTextChanged(e);
        }

        /// <summary>
        /// Fires the OnMouseDown event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxMouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Selects all only on the first click after the mouse enters, and only when the option
            // is on.
            if (selectAllOnFirstClick && firstClick)
                textBox.SelectAll();
            firstClick = false;
            OnMouseDown(e);
        }

        /// <summary>
        /// Fires the OnMouseUp event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            OnMouseUp(e);
        }

        /// <summary>
        /// Fires the OnMouseMove event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxMouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            OnMouseMove(e);
        }

        /// <summary>
        /// Marks the next click as the first one
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxMouseEnter(object sender, System.EventArgs e) {
            // Set on entering, so a click made without entering the box does not select
            // everything.
            firstClick = true;
        }

        /// <summary>
        /// Clears the first click mark
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event args</param>
        private void OnTextBoxMouseLeave(object sender, System.EventArgs e) {
            firstClick = false;
        }
        #endregion

        /// <summary>
        /// Defines a custom delegate that is bound to the user controls' Textchanged
        /// event
        /// </summary>
        [Description("Event fired when the value of Text property is changed on Control.")]
        [Category("Property Changed")]
        [Browsable(true)]
        public event EventHandler TextChanged;
    }
}
