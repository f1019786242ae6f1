/*
 * Wraps a borderless RichTextBox whose own scroll bars are off, and drives it from a separate
 * VScrollBarControl docked beside it, keeping the two in step in line units. _lineSize, measured
 * by SetLineHeight, turns pixel heights into the bar's ItemCount (content lines) and ItemsVisible
 * (lines that fit). Content resizes, box resizes and font changes update those counts, selection
 * changes move the bar to the top visible line, and the bar's ScrollTo event sends a
 * thumb-position scroll message back to the box. Wheel, key, text and link events from the box are
 * re-raised through this control, and AppendText overloads can colour new text and scroll to the
 * bottom.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Library;

namespace SyriFen.Controls
{
    public class ScrollingRichTextBoxControl : UserControl
    {
        /// <summary>
        /// Largest position that fits in the 16-bit high word MakeScrollMessage builds; content
        /// taller than this many pixels is scrolled proportionally instead of by pixel.
        /// </summary>
        private const int _maxThumbPosition = 65535;
        /// <summary>
        /// Rich edit option flag sent with EM_SETOPTIONS; with ECOOP_XOR the message toggles this
        /// option rather than setting it.
        /// </summary>
        private const int ECO_AUTOWORDSELECTION = 0x1;
        private const int ECOOP_XOR = 0x4;
        private const int WM_USER = 0x400;
        private const int EM_SETOPTIONS = WM_USER + 77;
        private VScrollBarControl _scrollBar;
        private RichTextBox _richTextBox;
        private MenuFormMenuItem _menuCopy;
        private MenuFormMenuItem _menuCut;
        private MenuFormMenuItem _menuPaste;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Pixel height of one text line as measured by SetLineHeight; every pixel-to-line
        /// conversion divides by it, so it must be set before any of them run.
        /// </summary>
        private int _lineSize;
        private EditControlBackground editControlBackground1;
        private MirrorablePanel panel1;
        /// <summary>
        /// Last content height in pixels reported by ContentsResized; OnScrollTo compares it with
        /// _maxThumbPosition to pick its scrolling mode.
        /// </summary>
        private int _richTextContentsHeight;

        public event LinkClickedEventHandler LinkClicked;

        public ScrollingRichTextBoxControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            _richTextBox.DetectUrls = true;

            // Link clicks in the inner box are forwarded to this control's LinkClicked
            // subscribers.
            _richTextBox.LinkClicked += richTextBox_LinkClicked;

            // The inner box has focus while the user scrolls, so its wheel events are routed to
            // this control's OnMouseWheel, which moves the separate scroll bar.
            _richTextBox.MouseWheel += HandleChildMouseWheel;

            // Must run before the ItemsVisible division below, which would otherwise divide by a
            // zero _lineSize.
            SetLineHeight();

            // Reading Handle creates the native window if needed; the XOR operation flips
            // automatic word selection for the box.
            Win32Utility.SendMessage(_richTextBox.Handle, EM_SETOPTIONS, ECOOP_XOR, ECO_AUTOWORDSELECTION);

            _scrollBar.ItemCount = _richTextBox.Lines.Length;
            _scrollBar.ItemsVisible = _richTextBox.Height / _lineSize;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [System.ComponentModel.Description("Event fired when the value of Text property is changed on Control.")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Property Changed")]
        public event EventHandler TextChanged;

        public string Rtf
        {
            get { return _richTextBox.Rtf; }
            set { _richTextBox.Rtf = value; }
        }

        public bool DetectUrls
        {
            get { return _richTextBox.DetectUrls; }
            set { _richTextBox.DetectUrls = value; }
        }

        public override string Text
        {
            get { return _richTextBox.Text; }
            set { _richTextBox.Text = value; }
        }

        public void AppendText(string text)
        {
            _richTextBox.AppendText(text);
            // Only scrolls when there are more lines than fit; for example 50 lines with 20
            // visible sets ScrollPos to 30, showing the last 20.
            if (_scrollBar.ItemCount - _scrollBar.ItemsVisible > 0)
            {
                _scrollBar.ScrollPos = _scrollBar.ItemCount - _scrollBar.ItemsVisible;
            }
        }

        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.Description("Makes the text box read-only if set true.")]
        public bool ReadOnly
        {
            get { return _richTextBox.ReadOnly; }
            set { _richTextBox.ReadOnly = value; }
        }

        public void AppendText(string text, Color textColor)
        {
            AppendText(text, textColor, true);
        }

        public void AppendText(string text, Color textColor, bool scrollToBottom)
        {
            // A zero-length selection at the end makes SelectionColor apply to the text appended
            // next; the previous colour is restored afterwards so later typing is unaffected.
            _richTextBox.SelectionStart = _richTextBox.Text.Length;
            _richTextBox.SelectionLength = 0;
            Color oldColor = _richTextBox.SelectionColor;
            _richTextBox.SelectionColor = textColor;
            _richTextBox.AppendText(text);
            if (scrollToBottom && _scrollBar.ItemCount - _scrollBar.ItemsVisible > 0)
            {
                _scrollBar.ScrollPos = _scrollBar.ItemCount - _scrollBar.ItemsVisible;
            }
            _richTextBox.SelectionColor = oldColor;
        }

        public void ScrollToEnd()
        {
            if (_scrollBar.ItemCount - _scrollBar.ItemsVisible > 0)
            {
                _scrollBar.ScrollPos = _scrollBar.ItemCount - _scrollBar.ItemsVisible;
            }
            _richTextBox.SelectionStart = _richTextBox.Text.Length;
        }

        public void ClearText()
        {
            _richTextBox.Clear();
        }

        public void FocusOnTextEntry()
        {
            _richTextBox.Focus();
        }

        /// <summary>
        /// Cut and Paste are created only when the box is not read-only at the time of this call;
        /// changing ReadOnly later does not add or remove them, though their click handlers recheck
        /// it.
        /// </summary>
        public void InitializeContextMenu(MenuForm menuForm)
        {
            // Create the context menu
            System.Resources.ResourceManager resourceManager =
                new System.Resources.ResourceManager(
                "SyriFen.Controls.Messages", 
                System.Reflection.Assembly.GetExecutingAssembly());
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Popup += OnContextMenuPopup;

            _menuCopy = new MenuFormMenuItem(LocalizationHelper.LoadString("copy", resourceManager));
            _menuCopy.Click += menuCopy_Click;
            contextMenu.MenuItems.Add(_menuCopy);
            if (ReadOnly == false)
            {
                _menuCut = new MenuFormMenuItem(LocalizationHelper.LoadString("cut", resourceManager));
                _menuCut.Click += menuCut_Click;
                contextMenu.MenuItems.Add(_menuCut);
                _menuPaste = new MenuFormMenuItem(LocalizationHelper.LoadString("paste", resourceManager));
                _menuPaste.Click += menuPaste_Click;
                contextMenu.MenuItems.Add(_menuPaste);
            }

            _richTextBox.ContextMenu = contextMenu;

            if (menuForm != null)
            {
                menuForm.InitializeMenu(_richTextBox.ContextMenu);
            }
        }

        /// <summary>
        /// Enables Copy and Cut only when text is selected and Paste only when the clipboard holds
        /// text; Cut and Paste may be null if the menu was built read-only.
        /// </summary>
        private void OnContextMenuPopup(object sender, EventArgs e)
        {
            bool hasSelectionText = _richTextBox.SelectedText.Length > 0;
            if (_menuCut != null)
            {
                _menuCut.Enabled = hasSelectionText;
            }
            _menuCopy.Enabled = hasSelectionText;
            if (_menuPaste != null)
            {
                _menuPaste.Enabled = Clipboard.ContainsText();
            }
        }

        private void InitializeComponent()
        {
            this._scrollBar = new SyriFen.Controls.VScrollBarControl();
            this._richTextBox = new System.Windows.Forms.RichTextBox();
            this.editControlBackground1 = new SyriFen.Controls.EditControlBackground();
            this.panel1 = new SyriFen.Controls.MirrorablePanel();
            this.editControlBackground1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _scrollBar
            // 
            this._scrollBar.BackColor = System.Drawing.Color.Transparent;
            this._scrollBar.DisableScrolling = false;
            this._scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this._scrollBar.ItemCount = 0;
            this._scrollBar.ItemsVisible = 0;
            this._scrollBar.Location = new System.Drawing.Point(132, 0);
            this._scrollBar.Name = "scrollBar";
            this._scrollBar.ScrollPos = 0;
            this._scrollBar.Size = new System.Drawing.Size(18, 150);
            this._scrollBar.TabIndex = 0;
            this._scrollBar.Text = "scrollBar";
            this._scrollBar.ScrollTo += new System.EventHandler(this.OnScrollTo);
            // 
            // _richTextBox
            // 
            this._richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._richTextBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._richTextBox.Location = new System.Drawing.Point(6, 6);
            this._richTextBox.Name = "richTextBox";
            this._richTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this._richTextBox.Size = new System.Drawing.Size(120, 138);
            this._richTextBox.TabIndex = 0;
            this._richTextBox.Text = "";
            this._richTextBox.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.OnRichTextBoxContentsResized);
            this._richTextBox.Resize += new System.EventHandler(this.OnRichTextBoxResized);
            this._richTextBox.SelectionChanged += new System.EventHandler(this.OnRichTextBoxSelectionChanged);
            this._richTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnRichTextBoxKeyDown);
            this._richTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnRichTextBoxKeyPress);
            this._richTextBox.FontChanged += new System.EventHandler(this.OnRichTextBoxFontChanged);
            this._richTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnRichTextBoxOnKeyUp);
            this._richTextBox.TextChanged += new System.EventHandler(this.OnRichTextBoxTextChanged);
            // 
            // editControlBackground1
            // 
            this.editControlBackground1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.editControlBackground1.Controls.Add(this._richTextBox);
            this.editControlBackground1.Location = new System.Drawing.Point(0, 0);
            this.editControlBackground1.Name = "editControlBackground1";
            this.editControlBackground1.Padding = new System.Windows.Forms.Padding(6);
            this.editControlBackground1.Size = new System.Drawing.Size(132, 150);
            this.editControlBackground1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.editControlBackground1);
            this.panel1.Controls.Add(this._scrollBar);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(150, 150);
            this.panel1.TabIndex = 1;
            // 
            // ScrollingRichTextBoxControl
            // 
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ScrollingRichTextBoxControl";
            this.editControlBackground1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private int GetCurrentTopLine()
        {
            // A point one pixel above the bottom of the first line lies inside the topmost visible
            // line, so the line of the character there is the current top line.
            int charIndex = _richTextBox.GetCharIndexFromPosition(new Point(0, _lineSize - 1));
            int topLine = _richTextBox.GetLineFromCharIndex(charIndex);
            return topLine;
        }

        private void OnScrollTo(object sender, System.EventArgs e)
        {
            // Small content scrolls by pixels: ScrollPos 5 with _lineSize 13 sends position 65.
            if (_richTextContentsHeight < _maxThumbPosition)
            {
                Win32Utility.SendMessage(_richTextBox.Handle, 277/*wm_vscroll*/, MakeScrollMessage(_lineSize * _scrollBar.ScrollPos), 0);
                return;
            }
            // Tall content is mapped onto 0 to _maxThumbPosition by fraction: ScrollPos 100 of
            // ItemCount 400 gives 0.25, sending position 16383.
            if (_scrollBar.ItemCount - _scrollBar.ItemsVisible > 0)
            {
                double index = (double)_scrollBar.ScrollPos / _scrollBar.ItemCount;
                Win32Utility.SendMessage(_richTextBox.Handle, 277/*wm_vscroll*/, MakeScrollMessage((int)(index * _maxThumbPosition)), 0);
            }
        }

        private static int MakeScrollMessage(int location)
        {
            // Packs the position into the high word and the scroll code into the low word, as
            // WM_VSCROLL's wParam expects; a location of 30 becomes (30 << 16) with
            // SB_THUMBPOSITION in the low bits.
            int message = ((location << 16) | Win32Utility.SB_THUMBPOSITION);
            return message;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (this.TextChanged != null)
            {
                TextChanged(this, e);
            }
        }

        /// <summary>
        /// Moves the scroll bar to the left for right-to-left layout and shifts the edit background
        /// right by 18, the bar's width, so the two do not overlap.
        /// </summary>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            if (this.RightToLeft == RightToLeft.Yes)
            {
                _scrollBar.Dock = DockStyle.Left;
                editControlBackground1.Location = new Point(18, 0);
            }
            else
            {
                _scrollBar.Dock = DockStyle.Right;
                editControlBackground1.Location = new Point(0, 0);
            }
            base.OnRightToLeftChanged(e);
        }

        private void OnRichTextBoxContentsResized(object sender, ContentsResizedEventArgs e)
        {
            _richTextContentsHeight = e.NewRectangle.Height;
            // Converts the content height into a line count: 1300 pixels with _lineSize 13 gives
            // ItemCount 100.
            _scrollBar.ItemCount = e.NewRectangle.Height / _lineSize;
        }

        private void OnRichTextBoxResized(object sender, System.EventArgs e)
        {
            _scrollBar.ItemsVisible = _richTextBox.Height / _lineSize;
        }

        private void SetLineHeight()
        {
            // Set the lineSize by creating a text box with 10 test lines, and finding the height of 1 line.
            RichTextBox testRich = new RichTextBox();
            testRich.Multiline = true;
            testRich.BorderStyle = System.Windows.Forms.BorderStyle.None;
            testRich.Height = 2;
            // Ten lines of text whose letters include ascenders and descenders, so the measured
            // height covers a full line box.
            string lineTest = "tenYy\r\nlinesYy\r\nYy\r\nYy\r\nYy\r\nYy\r\nYy\r\nYy\r\nYy\r\nYy.";
            testRich.Text = lineTest;
            testRich.Font = _richTextBox.Font;

            float fontHeight = _richTextBox.Font.GetHeight();
            // Starts the test box ten font heights tall; if the last character's bottom lies below
            // that, the box is grown to reach it, and the final height divided by 10 gives the
            // per-line size.
            int initialHeight = (int)(fontHeight * 10d);
            testRich.Height = initialHeight;
            Point pos = testRich.GetPositionFromCharIndex(testRich.TextLength - 1);
            // GetPositionFromCharIndex gives the top of the last character, so one font height is
            // added to reach its bottom.
            pos.Y += testRich.Font.Height;
            if (pos.Y > testRich.Height)
            {
                testRich.Height = pos.Y;
            }

            _lineSize = testRich.Height / 10;
        }

        /// <summary>
        /// A new font changes the line height, so _lineSize is remeasured before the visible-line
        /// count is recomputed from it.
        /// </summary>
        private void OnRichTextBoxFontChanged(object sender, System.EventArgs e)
        {
            SetLineHeight();
            _scrollBar.ItemsVisible = _richTextBox.Height / _lineSize;
        }

        private void OnRichTextBoxSelectionChanged(object sender, System.EventArgs e)
        {
            _scrollBar.ScrollPos = GetCurrentTopLine();
        }

        private void OnRichTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        private void OnRichTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        private void OnRichTextBoxOnKeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        private void OnRichTextBoxTextChanged(object sender, System.EventArgs e)
        {
            OnTextChanged(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // One wheel notch reports 120; with three scroll lines per notch, Delta 120 gives 3
            // lines up and Delta -240 gives 6 lines down.
            int delta = (int)((double)e.Delta * SystemInformation.MouseWheelScrollLines / 120);
            int pos = _scrollBar.ScrollPos - delta;
            // Keeps the new position between 0 and ItemCount before assigning it to the bar.
            if (pos > _scrollBar.ItemCount)
            {
                _scrollBar.ScrollPos = _scrollBar.ItemCount;
            }
            else if (pos < 0)
            {
                _scrollBar.ScrollPos = 0;
            }
            else
            {
                _scrollBar.ScrollPos = pos;
            }

            base.OnMouseWheel(e);
        }

        private void HandleChildMouseWheel(object sender, MouseEventArgs e)
        {
            OnMouseWheel(e);
        }

        private void richTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            if (LinkClicked != null)
            {
                LinkClicked(sender, e);
            }
        }

        private void menuCopy_Click(object sender, EventArgs e)
        {
            _richTextBox.Copy();
        }

        void menuCut_Click(object sender, EventArgs e)
        {
            // Rechecked because the menu item may have been created while the box was editable.
            if (ReadOnly == false)
            {
                _richTextBox.Cut();
            }
        }

        void menuPaste_Click(object sender, EventArgs e)
        {
            if (ReadOnly == false)
            {
                // Pastes as plain text, so clipboard formatting is not brought into the box.
                _richTextBox.Paste(DataFormats.GetFormat(DataFormats.Text));
            }
        }
    }
}
