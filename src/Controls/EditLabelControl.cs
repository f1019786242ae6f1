/*
 * Shows a piece of text in a label that turns into a text box for editing when clicked, and back
 * into a label when editing ends. The label and the box are docked over the same area, and only
 * one of them is visible at a time. The text field holds the control's value: the box's
 * TextChanged handler keeps it in step with the box, and SetLabelText shows it in the label. A
 * mouse-down on the label arms a flag, and the matching mouse-up consumes it to open the box, on
 * the second click only when SelectBeforeEdit is on. Editing ends on Enter, Tab, validation or
 * FinishEditing, and FinishedEditing is raised only when the text differs from the value saved at
 * the last finish.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Library;

namespace SyriFen.Controls
{
    /// <summary>
    /// a control that a user can click on to edit the text inside
    /// </summary>
    public class EditLabelControl : System.Windows.Forms.UserControl
    {
        private Container components = null;
        private TextBox textBox;
        private EllipsisLabel label;

        /// <summary>
        /// Tooltips attach to the label because it covers the whole control whenever the box is
        /// hidden.
        /// </summary>
        public Control ToolTipTarget { get { return label; } } 
        /// <summary>
        /// Subscriptions go to the label, so hovering is reported only while the label is showing,
        /// not over the open edit box.
        /// </summary>
        public event EventHandler MouseHover
        {
            add { label.MouseHover += value; }
            remove { label.MouseHover -= value; }
        }

        /// <summary>
        /// The control's value; OnTextBoxTextChanged copies the box text into it trimmed, and the
        /// Text setter turns null into the empty string.
        /// </summary>
        private string           text                = String.Empty;
        /// <summary>
        /// Placeholder shown in italics while the text is empty; when it is empty too, the label is
        /// simply blank.
        /// </summary>
        private string           emptyLabel          = "";
        /// <summary>
        /// When false, an empty box stays open after validation and is reopened on every paint.
        /// </summary>
        private bool             autoHideEmptyEdit   = true;
        private bool             isEditable          = true;
        /// <summary>
        /// Value at the last FinishedEditing; it is null until then, so the first finish fires even
        /// for empty text, because null differs from "".
        /// </summary>
        private string           savedEditedText;
        private bool             editOnDoubleClick;
        private bool             selectBeforeEdit;
        /// <summary>
        /// Set by a first click when SelectBeforeEdit is on, by a double-click when
        /// EditOnDoubleClick is on, or by the Selected setter; cleared when the box closes or the
        /// back color becomes the flat theme color.
        /// </summary>
        private bool             isSelected;
        /// <summary>
        /// Armed by mouse-down on the label and consumed by the next mouse-up there; leaving the
        /// label, finishing or cancelling disarms it, so a press dragged off the label does not
        /// open the box.
        /// </summary>
        private bool             expectingMouseUpOnLabel;
        private bool             disposed;
        
        public bool          Editable                { get { return isEditable; } }
        /// <summary>
        /// Edit mode is defined by the box being visible, not by it having focus.
        /// </summary>
        public bool             IsInEditMode        { get { return this.textBox.Visible; } }
        public event EventHandler    TextChanged;
        public event EventHandler    LostFocus;
        public event EventHandler    StartedEditing;
        public event EventHandler    FinishedEditing;
        /// <summary>
        /// Write-only; pre-selecting lets the next click open the box even with SelectBeforeEdit
        /// on.
        /// </summary>
        public bool          Selected                { set { this.isSelected = value; } }
        
        /// <summary>
        /// Raises StartedEditing through Events.FireAsync, then selects the whole box text.
        /// </summary>
        protected void OnStartedEditing(EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            if (this.StartedEditing != null)
            {
                SyriFen.Library.Events.FireAsync(this.StartedEditing, this, e);
            }
            // Selecting all the text means the first keystroke replaces the old value.
            this.textBox.SelectionStart  = 0;
            this.textBox.SelectionLength = this.textBox.Text.Length;
        }

        /// <summary>
        /// Raises FinishedEditing only when the value changed since the last finish. Example: saved
        /// "ab" and text "ab" raise nothing; text "abc" sets saved to "abc" and raises it once, so
        /// a later call with no change stays silent.
        /// </summary>
        protected void OnFinishedEditing(EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            if (this.savedEditedText != this.text)
            {
                this.savedEditedText = this.text;
                if (this.FinishedEditing != null)
                {
                    SyriFen.Library.Events.Fire(this.FinishedEditing, this, e);
                }
            }
        }
        /// <summary>
        /// Tab moves focus out of the box; finishing here records the value first, so the Validated
        /// call that follows finds it unchanged and raises nothing more.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Tab && this.textBox.Visible)
            {
                this.OnFinishedEditing(new EventArgs());
            }
            return base.ProcessCmdKey (ref msg, keyData);
        }

        /// <summary>
        /// Raises this class's TextChanged event directly instead of calling the base method.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            if (this.TextChanged != null)
            {
                this.TextChanged(this, e);
            }
        }

        /// <summary>
        /// Hooked to the box's LostFocus; when focus only moved to another part of this control,
        /// nothing is raised.
        /// </summary>
        protected void OnLostFocus(object sender, EventArgs e)
        {
            if (this.ContainsFocus)
            {
                return;
            }

            // The base method raises Control's own LostFocus before this class's event is raised.
            base.OnLostFocus(e);
            if (this.LostFocus != null)
            {
                this.LostFocus(this, e);
            }
        }

        public EditLabelControl()
        {
            this.InitializeComponent();
            // Copies the background so the label blends in; after this, OnBackColorChanged keeps
            // the two in step.
            this.label.BackColor = this.BackColor;
        }

        /// <summary>
        /// The flag is set first, so guarded handlers that fire while the children are disposed
        /// return early; the finally block ensures base disposal runs even if disposing a child
        /// throws.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            try
            {
                this.disposed = true;
                if( disposing )
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                    if (this.textBox != null)
                    {
                        this.textBox.Dispose();
                        this.textBox = null;
                    }
                    if (this.label != null)
                    {
                        this.label.Dispose();
                        this.label = null;
                    }
                }
            }
            finally
            {
                base.Dispose( disposing );
            }
        }

        /// <summary>
        /// if true, then the first click on the label will not put the 
        /// label into edit mode.  If false, then the first click on
        /// the label will put it into edit mode, as well as the following
        /// click(s).  If in the now/then state, then a single click on the
        /// label will negate edit mode -- the edit textbox will become a label.
        /// Default value is true.
        /// </summary>
        [
        Browsable(true), 
        Category("Behavior"), 
        Description("If set true, then the first click on the label will not put the label into edit mode. The next click will put label into edit mode."), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public bool SelectBeforeEdit
        {
            get { return this.selectBeforeEdit; }
            set { this.selectBeforeEdit = value; }
        }

        /// <summary>
        /// If set true, then the edit box won't automatically return to the label state if the text
        /// is "" when the edit box loses focus.
        /// </summary>
        [
        Browsable(true), 
        Category("Behavior"), 
        Description("If set true, then the edit box won't automatically return to the label state if the text is \"\" when the edit box loses focus."), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public bool AutoHideEmptyEdit
        {
            get { return this.autoHideEmptyEdit; }
            set { this.autoHideEmptyEdit = value; }
        }

        /// <summary>
        /// maximum length of the edit text box
        /// </summary>
        [
        Browsable(true), 
        Category("Behavior"), 
        Description("Maximum length of the edit text box."), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public int MaxLength
        {
            get { return this.textBox.MaxLength; }
            // Zero or negative values are ignored and the previous limit stays.
            set { if (value > 0) { this.textBox.MaxLength = value; } }
        }

        /// <summary>
        /// Text to show when our Text property is the empty string.
        /// </summary>
        [
        Browsable(true), 
        Category("Appearance"), 
        Description("The text that should be displayed when the label is considered empty."), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public string EmptyLabel
        {
            get { return this.emptyLabel; }
            // Redraws the label at once, so a new placeholder appears while the text is empty.
            set { this.emptyLabel = value; this.SetLabelText(this.text); }
        }

        /// <summary>
        /// Controls whether the text of the edit control can span more than one line
        /// </summary>
        [
        Browsable(true), 
        Category("Behavior"), 
        Description("Controls whether the text of the edit control can span more than one line."), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public bool Multiline
        {
            get { return this.textBox.Multiline; }
            // Return is accepted as input only in multiline mode, yet the KeyPress handler still
            // ends editing on Enter in both modes.
            set { this.textBox.Multiline = value; this.textBox.AcceptsReturn = this.textBox.Multiline; }
        }
        /// <summary>
        /// If set to false, edit box will not show in any conditions.
        /// </summary>
        [
        Browsable(true), 
        Category("Behavior"), 
        Description("If set to false, edit box will not show in any conditions."), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public bool EditLabel
        {
            get { return this.isEditable; }
            set 
            { 
                // A disabled label receives no mouse input, so clicks can no longer open the box;
                // turning editing off also hides an open box without raising FinishedEditing.
                this.label.Enabled = value;
                this.isEditable    = value;
                if (!this.isEditable) { if (this.textBox.Visible) { this.textBox.Visible = false; } }
            }
        }
        /// <summary>
        /// determines the gray painting when the label is editable
        /// </summary>
        [
        Browsable(true), 
        Category("Appearance"), 
        Description("Determines the gray painting when the label is editable"), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public bool GrayPaint
        {
            get { return this.label.Enabled; }
            // Takes effect only on a non-editable control: true disables the label so it paints
            // gray, and false enables it again.
            set { if (!this.isEditable) { this.label.Enabled = !value; } }
        }
        /// <summary>
        /// Determines the position of the text in the label and in the edit box
        /// </summary>
        [
        Browsable(true), 
        Category("Appearance"), 
        Description("Determines the position of the text in the label and in the edit box."), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public ContentAlignment TextAlign
        {
            get { return this.label.TextAlign; }
            set 
            { 
                this.label.TextAlign = value;
                // The label's two-axis alignment maps to the box's horizontal one, and the
                // vertical part is dropped; for example, BottomRight becomes Right.
                switch (this.label.TextAlign)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        this.textBox.TextAlign = HorizontalAlignment.Left;
                        break;

                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        this.textBox.TextAlign = HorizontalAlignment.Center;
                        break;

                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        this.textBox.TextAlign = HorizontalAlignment.Right;
                        break;
                    
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// When true, a double-click on the label selects it, so the next click opens the box even
        /// with SelectBeforeEdit on; when false, a double-click clears the selection.
        /// </summary>
        public bool EditOnDoubleClick
        {
            get { return this.editOnDoubleClick; }
            set { this.editOnDoubleClick = value; }
        }


        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox = new System.Windows.Forms.TextBox();
            this.label = new EllipsisLabel();
            this.SuspendLayout();
			this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox.Enabled = false;
			this.textBox.Location = new System.Drawing.Point(0, 0);
			this.textBox.MaximumSize = new System.Drawing.Size(10000, 17);
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size(100, 17);
			this.textBox.TabIndex = 0;
			this.textBox.Visible = false;
			this.textBox.Enter += new System.EventHandler(this.OnTextBoxEnter);
			this.textBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnTextBoxMouseDown);
			this.textBox.Leave += new System.EventHandler(this.OnTextBoxLeave);
			this.textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnTextBoxKeyPress);
			this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKeyDown);
			this.textBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKeyUp);
			this.textBox.Validated += new System.EventHandler(this.OnTextBoxValidated);
			this.textBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnTextBoxMouseUp);
			this.textBox.TextChanged += new System.EventHandler(this.OnTextBoxTextChanged);
			this.textBox.LostFocus += new System.EventHandler(this.OnLostFocus);
			this.label.BackColor = System.Drawing.SystemColors.Control;
			this.label.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label.Location = new System.Drawing.Point(0, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(100, 18);
			this.label.TabIndex = 1;
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label.WordWrap = false;
			this.label.DoubleClick += new System.EventHandler(this.OnLabelDoubleClick);
			this.label.MouseLeave += new System.EventHandler(this.OnLabelMouseLeave);
			this.label.Click += new System.EventHandler(this.OnLabelClick);
			this.label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseDown);
			this.label.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseMove);
			this.label.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseUp);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.label);
			this.Controls.Add(this.textBox);
			this.Name = "EditLabelControl";
			this.Size = new System.Drawing.Size(100, 18);
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Forwarded so that key handlers on this control see keys typed in the box.
            this.OnKeyDown(e);
        }
        private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            this.OnKeyUp(e);
        }

        /// <summary>
        /// Value as of the last FinishedEditing, or null before the first one.
        /// </summary>
        public string GetSavedEditedText()
        {
            return this.savedEditedText;
        }
        
        public override string Text
        {
            get { return this.text; }

            // Writing the box raises its TextChanged, whose handler stores the value trimmed and
            // raises TextChanged; the lines after it repeat the label update and raise the event
            // again. Example: setting "  ab" leaves Text as "ab". When the box already holds the
            // new value, that handler does not run and the value stays untrimmed.
            set 
            {
                if (this.text != value)
                {
                    // Stored as empty rather than null, so the Length checks elsewhere never see
                    // null.
                    this.text = value ?? string.Empty;
                    this.textBox.Text = this.text;
                    this.SetLabelText(this.text);
                    this.OnTextChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Focus() alone would not raise Enter if the box already had focus, so the enter handler
        /// is called directly in that case to always raise StartedEditing.
        /// </summary>
        public void Edit()
        {
            if (this.disposed)
            {
                return;
            }

            // The box must be enabled and visible before Focus is called, because Focus fails on a
            // hidden or disabled control.
            this.label.Visible          = false;
            this.textBox.Enabled        = true;
            this.textBox.Visible        = true;
            if (this.textBox.Focused || !this.textBox.Focus())
            {
                this.OnTextBoxEnter(this, EventArgs.Empty); // fire the enter event manually
            }
        }

        /// <summary>
        /// Copies the box text into the value trimmed, then runs the validation path, which raises
        /// FinishedEditing if the value changed and closes the box unless an empty box must stay
        /// open.
        /// </summary>
        public void FinishEditing()
        {
            if (this.disposed)
            {
                return;
            }

            this.OnTextBoxTextChanged(this, EventArgs.Empty);
            this.OnTextBoxValidated(this, EventArgs.Empty);
            this.expectingMouseUpOnLabel = false;
        }

        /// <summary>
        /// Closes the box without raising FinishedEditing or touching the saved value; text already
        /// copied by OnTextBoxTextChanged stays in Text.
        /// </summary>
        public void CancelEdit()
        {
            if (this.disposed)
            {
                return;
            }

            this.expectingMouseUpOnLabel= false;
            this.textBox.Enabled        = false;
            this.textBox.Visible        = false;
            this.label.Visible          = true;
            this.isSelected             = false;
        }
        
        /// <summary>
        /// Reached both from the box's Enter event and from Edit when Enter cannot fire.
        /// </summary>
        private void OnTextBoxEnter(object sender, EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            this.OnStartedEditing(e);
        }

        private void OnTextBoxLeave(object sender, EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            // Goes through the Text setter; when the box already holds this text, its TextChanged
            // does not fire again.
            this.Text = this.textBox.Text;
        }

		private void OnLabelClick(object sender, System.EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            // Click is reported to users of this control only after the label has been selected
            // and while it is editable.
            if (this.isSelected && this.isEditable)
            {
                this.OnClick(e);
            }
        }

        /// <summary>
        /// Empty text with a placeholder shows the placeholder in an italic copy of the control's
        /// font; otherwise the text itself is shown in the control's font. Example: text "" with
        /// EmptyLabel "none" shows italic "none".
        /// </summary>
        private void SetLabelText(string s)
        {
            if (s.Length == 0 && this.emptyLabel.Length != 0)
            {
                this.label.Font =  new Font(this.Font, FontStyle.Italic);
                this.label.Text = this.emptyLabel;
            }
            else
            {
                this.label.Font = this.Font;
                this.label.Text = s;
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            base.OnBackColorChanged (e);
            if (this.label != null)
            {
                this.label.BackColor = this.BackColor;
                // Switching to the flat-control theme color drops the selection, so with
                // SelectBeforeEdit on, the next click only selects again.
                if (this.BackColor.Equals(SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color))
                {
                    this.isSelected = false;
                }
            }
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            base.OnForeColorChanged (e);
            this.label.ForeColor = this.ForeColor;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);

            // With AutoHideEmptyEdit off, an editable control with empty text reopens its box on
            // every paint, without focusing it.
            if (this.Editable && !this.AutoHideEmptyEdit && this.Text.Length == 0)
            {
                this.label.Visible          = false;
                this.textBox.Enabled        = true;
                this.textBox.Visible        = true;
            }
        }

        /// <summary>
        /// The finish event fires even if the box then stays open. An empty text with
        /// AutoHideEmptyEdit off keeps edit mode active. A box that is not shown is not being
        /// edited: Mono's form validates every hidden box as it closes.
        /// </summary>
        private void OnTextBoxValidated(object sender, EventArgs e)
        {
            if (this.disposed || !this.textBox.Visible)
            {
                return;
            }

            this.OnFinishedEditing(e);

            if (this.textBox.Text.Length == 0 && !this.autoHideEmptyEdit)
            {
                return;
            }

            this.textBox.Enabled = false;
            this.textBox.Visible = false;
            this.label.Visible   = true;
            // Clearing the selection means that, with SelectBeforeEdit on, the next edit again
            // needs a selecting click first.
            this.isSelected      = false;
        }
        private void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            // Stores the trimmed text, so " ab " in the box becomes "ab" in Text while the box
            // keeps its spaces.
            this.text = this.textBox.Text.Trim();
            this.SetLabelText(this.text);
            this.OnTextChanged(e);
        }

        private void OnLabelDoubleClick(object sender, EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            // A double-click can also clear the selection, when EditOnDoubleClick is false.
            this.isSelected = this.editOnDoubleClick;
        }

        private void OnLabelMouseDown(object sender, MouseEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            // Arms the open-on-mouse-up path and forwards the press as this control's MouseDown.
            this.expectingMouseUpOnLabel = true;
            this.OnMouseDown(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            base.OnLeave (e);
        }
        
        private void OnLabelMouseLeave(object sender, EventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            this.expectingMouseUpOnLabel = false;
        }
        
        private void OnLabelMouseUp(object sender, MouseEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            this.OnMouseUp(e); // call base method first

            if (this.expectingMouseUpOnLabel && this.isEditable)
            {
                // off so that clicking on the label won't match up with
                // other things (for example double-clicking on the label)
                this.expectingMouseUpOnLabel = false;

                if (e.Button == MouseButtons.Left)
                {
                    // With SelectBeforeEdit off, every left click opens the box. With it on, the
                    // first click only sets isSelected (in the block below), and the next click
                    // opens the box.
                    if (!this.selectBeforeEdit || this.isSelected)
                    {
                        this.textBox.Enabled = true;
                        this.textBox.Visible = true;
                        this.label.Visible   = false;
                        this.textBox.Focus();
                    }

                    // Placed after the open check, so one click can either select or open but not
                    // both.
                    if (this.selectBeforeEdit && !this.isSelected)
                    {
                        this.isSelected = true;
                    }
                }
            }
        }
        
        private void OnTextBoxMouseDown(object sender, MouseEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            // Presses inside the open box are reported as this control's Click.
            if (this.isEditable)
            {
                this.OnClick(e);
            }
        }

        private void OnTextBoxMouseUp(object sender, MouseEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }
        }

        private void OnLabelMouseMove(object sender, MouseEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            this.OnMouseMove(e);
        }

        private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.disposed)
            {
                return;
            }

            // Enter ends editing; marking the key handled keeps the character out of the box.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                this.FinishEditing();
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged (e);
            // The label follows the control's font; an italic placeholder reverts to the plain
            // font until SetLabelText runs again.
            this.label.Font = this.Font;
        }
    }
}
