/*
 * Read-only rich text viewer that hides the box's own scroll bar and drives a VScrollBarControl in
 * its place, keeping the two in step. SetLineHeight measures one line in pixels for the current
 * font, and that value converts between pixels and scroll-bar items. Content-resize and box-resize
 * events set the item counts; selection changes, appends and the mouse wheel set the position; the
 * bar's ScrollTo event sends WM_VSCROLL back to the box. Underlined strings are kept in a list so
 * that mouse moves and clicks over visible text can be hit-tested and raise UnderlinedTextClicked.
 * UpdateColorScheme rewrites RTF color-table entries for colors recorded while appending.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.Controls {
public class ScrollingRichTextPanelControl : UserControl {
    private VScrollBarControl scrollBar;
    private System.Windows.Forms.RichTextBox richTextBox;
    private MenuFormMenuItem menuCopy;

    private readonly Container components;

    /// <summary>
    /// Pixel height of one text line, set by SetLineHeight. It is the divisor for every
    /// pixel-to-item conversion, so it must be set before any of them run.
    /// </summary>
    private int lineSize;
    /// <summary>
    /// Contents taller than this many pixels are scrolled by proportion instead of by pixel
    /// position, because the thumb position travels in a 16-bit word.
    /// </summary>
    private const int MaxThumbPosition = 65535;
    private Panel panel;
    /// <summary>
    /// Last content height in pixels reported by ContentsResized; OnScrollTo uses it to pick a
    /// scrolling method.
    /// </summary>
    private int richTextContentsHeight;
    private event LinkClickedEventHandler linkClicked;

    public event LinkClickedEventHandler LinkClicked {
      add {
        linkClicked += value;
      }
      remove {
        linkClicked -= value;
      }
    }

    // The mouse has to go down and come back up over underlined text for
    // UnderlinedTextClicked to be called:
    private Point mouseDownPoint = Point.Empty;
    /// <summary>
    /// Every string passed to AppendUnderlinedText, in order and including duplicates. It is
    /// emptied only by ClearText.
    /// </summary>
    private readonly ArrayList underlinedTexts = new ArrayList();

    public delegate void UnderlinedTextClickedHandler(string text);

    private event UnderlinedTextClickedHandler underlinedTextClicked;

    public event UnderlinedTextClickedHandler UnderlinedTextClicked {
      add {
        underlinedTextClicked += value;
      }
      remove {
        underlinedTextClicked -= value;
      }
    }

    /// <summary>
    /// Handlers are attached before the line height is measured. SetLineHeight must run before the
    /// ItemsVisible division below, because that division uses lineSize.
    /// </summary>
    public ScrollingRichTextPanelControl() {
      InitializeComponent();
      richTextBox.BackColor = AppColors.FlatControl.Basis.Color;
      panel.BackColor = AppColors.FlatControl.Basis.Color;
      richTextBox.DetectUrls = true;
      richTextBox.LinkClicked +=
        new LinkClickedEventHandler(richTextBox_LinkClicked);

      richTextBox.MouseMove += new MouseEventHandler(richTextBox_MouseMove);
      richTextBox.MouseDown += new MouseEventHandler(richTextBox_MouseDown);
      richTextBox.MouseUp += new MouseEventHandler(richTextBox_MouseUp);

      richTextBox.MouseWheel += new MouseEventHandler(HandleChildMouseWheel);

      //  Toggles the automatic word selection option of the rich edit control.
      Win32Utility.SendMessage(richTextBox.Handle, EM_SETOPTIONS, ECOOP_XOR, ECO_AUTOWORDSELECTION);

      underlinedFont = new Font(richTextBox.Font, FontStyle.Underline);

      SetLineHeight();
      scrollBar.ItemCount = richTextBox.Lines.Length;
      scrollBar.ItemsVisible = richTextBox.Height / lineSize;

    }

    protected override void Dispose(bool disposing) {
      if(disposing) {
        if(components != null) {
          components.Dispose();
        }
        // Detaches the one handler added from outside InitializeComponent.
        richTextBox.LinkClicked -=
          new LinkClickedEventHandler(richTextBox_LinkClicked);
      }
      base.Dispose(disposing);
    }

    public override string Text {
      get {
        return richTextBox.Text;
      }
      set {
        richTextBox.Text = value;
      }
    }


    /// <summary>
    /// Turns text wrap on or off.
    /// </summary>
    public bool WordWrap {
      get {
        return (richTextBox.WordWrap);
      }
      set {
        richTextBox.WordWrap = value;
      }
    }

    public string Rtf {
      get {
        return richTextBox.Rtf;
      }
      set {
        richTextBox.Rtf = value;
      }
    }

    public void AppendText(string text) {
      // This won't update the scroll bar properly, so we fix it
      // after it's done:
      this.richTextBox.AppendText(text);

      // Pins the bar to the end once content exceeds the view. For example, ItemCount 51 and
      // ItemsVisible 10 give ScrollPos 42.
      if(0 < scrollBar.ItemCount - scrollBar.ItemsVisible) {
        scrollBar.ScrollPos = scrollBar.ItemCount - scrollBar.ItemsVisible + 1;
      }
    }

    /// <summary>
    /// Append text in the specified color.
    /// </summary>
    public void AppendText(string text, Color textColor) {
      // A zero-length selection at the end makes the color set next apply to the appended text
      // only.
      richTextBox.SelectionStart = richTextBox.Text.Length;
      richTextBox.SelectionLength = 0;

      Color originalColor = richTextBox.SelectionColor;
      richTextBox.SelectionColor = textColor;
      // Records the RTF color entry only when textColor matches the regular or disabled scheme
      // color, so that UpdateColorScheme can swap it later.
      StoreColorsForChanges(textColor);
      AppendText(text);
      richTextBox.SelectionColor = originalColor;
    }

    /// <summary>
    /// Append underlined text that appears in a different color
    /// than the regular text.  If the user clicks the mouse
    /// on this, then UnderlinedTextClicked is generated.
    /// </summary>
    public void AppendUnderlinedText(string text, Color textColor) {
      // Remember the link so that we can tell when the user's
      // mouse is hovering over.
      underlinedTexts.Add(text);

      richTextBox.SelectionStart = richTextBox.Text.Length;
      richTextBox.SelectionLength = 0;

      Color originalColor = richTextBox.SelectionColor;
      // SelectionFont is null when the selection spans mixed fonts, so a fallback is needed on
      // restore.
      Font originalFont = richTextBox.SelectionFont;
      richTextBox.SelectionColor = textColor;
      richTextBox.SelectionFont = underlinedFont;

      AppendText(text);

      richTextBox.SelectionColor = originalColor;
      if(originalFont == null) {
        richTextBox.SelectionFont = richTextBox.Font;
      }
      else {
        richTextBox.SelectionFont = originalFont;
      }
    }

    public void ClearText() {
      // Emptying the list together with the text keeps hit-testing from finding strings that are
      // no longer shown.
      underlinedTexts.Clear();
      richTextBox.Clear();
    }

    public void InitializeContextMenu(MenuForm menuForm) {
      ResourceManager rm = new ResourceManager("SyriFen.Controls.Messages",
                                               Assembly.
                                                 GetExecutingAssembly());

      ContextMenu contextMenu = new ContextMenu();
      // The caption comes from the "copy" entry of the assembly's Messages resources.
      menuCopy = new MenuFormMenuItem(LocalizationHelper.LoadString("copy",
                                                                    rm));
      menuCopy.Click += new EventHandler(menuCopy_Click);
      contextMenu.Popup += new EventHandler(OnPontextMenuPopup);
      contextMenu.MenuItems.Add(menuCopy);
      richTextBox.ContextMenu = contextMenu;

      // menuForm may be null; the menu then works without the extra setup.
      if(menuForm != null) {
        menuForm.InitializeMenu(richTextBox.ContextMenu);
      }
    }

    private void OnPontextMenuPopup(object sender, EventArgs e) {
      // Copy is offered only while some text is selected.
      menuCopy.Enabled = richTextBox.SelectedText.Length > 0;
    }

    private void InitializeComponent() {
      scrollBar = new VScrollBarControl();
      richTextBox = new System.Windows.Forms.RichTextBox();
      panel = new Panel();
      panel1 = new MirrorablePanel();

      panel.SuspendLayout();
      panel1.SuspendLayout();
      this.SuspendLayout();

      // scrollBar
      scrollBar.BackColor = Color.Transparent;
      scrollBar.DisableScrolling = false;
      scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
      scrollBar.ItemCount = 0;
      scrollBar.ItemsVisible = 0;
      scrollBar.Location = new Point(134,
                                     0);
      scrollBar.Name = "scrollBar";
      scrollBar.ScrollPos = 0;
      scrollBar.Size = new Size(16,
                                150);
      scrollBar.TabIndex = 0;
      scrollBar.TabStop = false;
      scrollBar.Text = "scrollBar";
      scrollBar.ScrollTo
        +=
        new System.EventHandler(OnScrollTo);

      // richTextBox
      richTextBox.Anchor =
        ((System.Windows.Forms.AnchorStyles)
         (System.Windows.Forms.AnchorStyles.Top |
          System.Windows.Forms.AnchorStyles.Bottom |
          System.Windows.Forms.AnchorStyles.Left |
          System.Windows.Forms.AnchorStyles.Right));
      richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      richTextBox.Cursor = Cursors.Default;
      richTextBox.Location = new Point(4,
                                       4);
      richTextBox.Name = "richTextBox";
      richTextBox.ReadOnly = true;
      richTextBox.ScrollBars = RichTextBoxScrollBars.None;
      richTextBox.Size = new Size(125,
                                  142);
      richTextBox.TabIndex = 0;
      richTextBox.Text = "";
      richTextBox.ContentsResized
        +=
        new ContentsResizedEventHandler(OnRichTextBoxContentsResized);
      richTextBox.Resize
        +=
        new System.EventHandler(OnRichTextBoxResized);
      richTextBox.SelectionChanged
        +=
        new System.EventHandler(OnRichTextBoxSelectionChanged);
      richTextBox.FontChanged
        +=
        new System.EventHandler(OnRichTextBoxFontChanged);

      // panel
      panel.Anchor =
        ((System.Windows.Forms.AnchorStyles)
         (System.Windows.Forms.AnchorStyles.Top |
          System.Windows.Forms.AnchorStyles.Bottom |
          System.Windows.Forms.AnchorStyles.Left |
          System.Windows.Forms.AnchorStyles.Right));
      panel.Controls.Add(richTextBox);
      panel.Location = new Point(0,
                                 0);
      panel.Name = "panel";
      panel.Padding = new System.Windows.Forms.Padding(4);
      panel.Size = new Size(133,
                            150);
      panel.TabIndex = 1;

      // panel1
      panel1.Anchor =
        ((System.Windows.Forms.AnchorStyles)
         (System.Windows.Forms.AnchorStyles.Top |
          System.Windows.Forms.AnchorStyles.Bottom |
          System.Windows.Forms.AnchorStyles.Left |
          System.Windows.Forms.AnchorStyles.Right));
      panel1.Controls.Add(panel);
      panel1.Controls.Add(scrollBar);
      panel1.Location = new Point(0,
                                  0);
      panel1.Name = "panel1";
      panel1.Size = new Size(150,
                             150);
      panel1.TabIndex = 2;

      // ScrollingRichTextPanelControl
      this.Controls.Add(panel1);
      this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.Name = "ScrollingRichTextPanelControl";
      panel.ResumeLayout(false);
      panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Reads the character at the bottom pixel row of the first line, then converts that character
    /// to its line number. The result is the index of the first visible line.
    /// </summary>
    private int GetCurrentTopLine() {
      int charIndex =
        richTextBox.GetCharIndexFromPosition(new Point(0,
                                                       lineSize - 1));
      return richTextBox.GetLineFromCharIndex(charIndex);
    }

    private void OnScrollTo(object sender, EventArgs e) {
      // Below the limit, the thumb position is the pixel offset lineSize × ScrollPos. Above it,
      // the pixel offset could exceed the 16-bit word, so a fraction of 65535 is sent instead.
      if(richTextContentsHeight < MaxThumbPosition) {
        // Use standard scrolling:
        Win32Utility.SendMessage(richTextBox.Handle,
                                 WM_VSCROLL,
                                 MakeScrollMessage(lineSize * scrollBar.ScrollPos),
                                 0);
      }
      else {
        // Scroll accurately using percentage method:
        if(0 < scrollBar.ItemCount - scrollBar.ItemsVisible) {
          // Example: ScrollPos 50 of ItemCount 200 gives 0.25, which sends position 16383.
          double lineRatio = (double) scrollBar.ScrollPos /
                             (double) scrollBar.ItemCount;
          Win32Utility.SendMessage(richTextBox.Handle,
                                   WM_VSCROLL,
                                   MakeScrollMessage((int) (lineRatio * 65535.0)),
                                   0);
        }
      }
    }

    private static int MakeScrollMessage(int location) {
      // Puts the position in the high word and the scroll code in the low word. For example, 300
      // becomes 300 × 65536 combined with SB_THUMBPOSITION; positions above 65535 do not fit.
      int param = location << 16 | Win32Utility.SB_THUMBPOSITION;
      return param;
    }

    private void OnRichTextBoxContentsResized(object sender,
                                              ContentsResizedEventArgs e) {
      richTextContentsHeight = e.NewRectangle.Height;
      // Example: contents 700 px high with lineSize 14 give 50 + 1 = 51 items.
      scrollBar.ItemCount = e.NewRectangle.Height / lineSize + 1;
    }

    private void OnRichTextBoxResized(object sender, EventArgs e) {
      // Counts only whole lines that fit, so a 142 px box with 14 px lines shows 10.
      scrollBar.ItemsVisible = richTextBox.Height / lineSize;
    }

    /// <summary>
    /// Measures a line by laying out ten lines of sample text in an off-screen box with the same
    /// font. The box height is divided by ten.
    /// </summary>
    private void SetLineHeight() {
      // Make sure we initialize lineSize:
      System.Windows.Forms.RichTextBox rtb = new System.Windows.Forms.RichTextBox();
      rtb.Multiline = true;
      rtb.BorderStyle = System.Windows.Forms.BorderStyle.None;
      rtb.Height = 2;
      rtb.Text = "ten" +
                 "Yy\r\n" +
                 "lines" +
                 "Yy\r\n" +
                 "Yy\r\n" +
                 "Yy\r\n" +
                 "Yy\r\n" +
                 "Yy\r\n" +
                 "Yy\r\n" +
                 "Yy\r\n" +
                 "Yy\r\n" +
                 "Yy.";
      rtb.Font = richTextBox.Font;
      float fHeight = richTextBox.Font.GetHeight();
      int iHeight = (int) (10.0 * fHeight);
      // Starts at ten times the font height, then grows to the bottom of the last line if the
      // layout is taller. Example: font height 13.6 gives 136; a last character at y 126 plus a
      // font height of 14 gives 140, so lineSize becomes 14.
      rtb.Height = iHeight;
      Point p = rtb.GetPositionFromCharIndex(rtb.TextLength - 1);
      p.Y += rtb.Font.Height;
      if(p.Y > rtb.Height) {
        rtb.Height = p.Y;
      }

      lineSize = rtb.Height / 10;
    }

    private void OnRichTextBoxFontChanged(object sender, EventArgs e) {
      // A new font changes line height, visible line count and the underlined font, so all three
      // are rebuilt.
      SetLineHeight();

      scrollBar.ItemsVisible = richTextBox.Height / lineSize;

      // Replace underlined font.
      underlinedFont = new Font(richTextBox.Font, FontStyle.Underline);
    }

    private void OnRichTextBoxSelectionChanged(object sender, EventArgs e) {
      // Any caret or selection move re-syncs the bar to the first visible line.
      scrollBar.ScrollPos = GetCurrentTopLine();
    }

    private void richTextBox_LinkClicked(object sender, LinkClickedEventArgs e) {
      // Passes detected-URL clicks on to subscribers, with the inner box as sender.
      if(linkClicked != null) {
        linkClicked(sender,
           e);
      }
    }

    /// <summary>
    /// Returns the first underlined string, in list order, that has a whole-word occurrence within
    /// the visible text whose lines cover y. It returns "" if there is none. Only the vertical
    /// coordinate is tested, so any x on a matching line counts.
    /// </summary>
    private string OverUnderlinedText(int y) {
      // We need to determine if the coordinates of the passed point
      // exist over top of text that we consider to be underlined.

      int loopStart = -1;
      // The character under the bottom-right pixel, plus one, bounds every search to what is on
      // screen. The search starts at the character under (1,1).
      int bottomCharIndex = richTextBox.GetCharIndexFromPosition(
        new Point(richTextBox.ClientRectangle.Width - 1,
                  richTextBox.Height - 1)) + 1;

      string link = string.Empty;
      for(int i = 0; i < underlinedTexts.Count; i++) {
        link = (string) underlinedTexts[i];
        Point pos;
        Point posEnd;

        // Set the character range:
        int charPos = richTextBox.GetCharIndexFromPosition(new Point(1,
                                                                     1));
        // Continually search the text control for all occurances of the underlined
        // text, all the while checking to see if the specified y coordinate is
        // anywhere within that text's lines.  If yes, then we have a hit:
        while(charPos < bottomCharIndex) {
          // The search is case-sensitive and leaves the selection untouched; a negative result
          // means no more matches.
          int findPos = richTextBox.Find(link,
                                         charPos,
                                         bottomCharIndex,
                                         RichTextBoxFinds.MatchCase |
                                         RichTextBoxFinds.NoHighlight);

          // No more occurrances found, so we need to do nothing:
          if(-1 >= findPos) {
            break;
          }
          else {
            charPos += link.Length;

            // The next character after this link must either be out
            // of range, or it must not be a letter or a digit.  If
            // either is true, then the findPos is valid.  Otherwise,
            // we must look for the next instance of the link:
            int charPosAfterLink = findPos + link.Length;
            // Rejects matches that run on into a word: "Go" found inside "Gone" is skipped because
            // 'n' is a letter. A match at the very end of the text is accepted.
            if(charPosAfterLink < richTextBox.TextLength) {
              char charAfterLink = richTextBox.Text[charPosAfterLink];
              if(Char.IsLetterOrDigit(charAfterLink)) {
                continue;
              }
            }

            pos = richTextBox.GetPositionFromCharIndex(findPos);
            // A hit needs y to lie between the top of the match's first line and one line below
            // the top of the character after it, which covers a match that wraps.
            if(y >= pos.Y) {
              posEnd =
                richTextBox.GetPositionFromCharIndex(charPosAfterLink);
              int lineSpace = lineSize;
              if(y <= posEnd.Y + lineSpace) {
                loopStart = i;
                break;
              }
            }
          }
        }
        // Stops at the first underlined string that hits.
        if(loopStart >= 0) {
          break;
        }
      }
      if(loopStart >= 0) {
        return link;
      }
      return "";
    }

    private void richTextBox_MouseMove(object sender, MouseEventArgs e) {
      // Shows the hand cursor only over underlined text. The cursor is assigned only when it
      // changes.
      string s = OverUnderlinedText(e.Y);
      if(s.Length != 0) {
        if(richTextBox.Cursor != Cursors.Hand) {
          richTextBox.Cursor = Cursors.Hand;
        }
      }
      else if(richTextBox.Cursor != Cursors.Default) {
        richTextBox.Cursor = Cursors.Default;
      }
    }

    private void richTextBox_MouseDown(object sender, MouseEventArgs e) {
      mouseDownPoint = new Point(e.X,
                                 e.Y);
    }

    private void richTextBox_MouseUp(object sender, MouseEventArgs e) {
      // Counts as a click only if the pointer moved at most 2 px on each axis. A press at (10,10)
      // and release at (12,9) qualifies; a release at (13,10) does not.
      if(Math.Abs(e.X - mouseDownPoint.X) <= 2 &&
         Math.Abs(e.Y - mouseDownPoint.Y) <= 2) {
        string overUnderlinedText = OverUnderlinedText(e.Y);
        if(overUnderlinedText.Length != 0) {
          if(underlinedTextClicked != null) {
            underlinedTextClicked(overUnderlinedText);
          }
        }
      }
      // Clearing the point keeps a later release from pairing with this press.
      mouseDownPoint = Point.Empty;
    }

    /// <summary>
    /// Example: one notch gives Delta 120, and with 3 wheel lines the delta is 3, so ScrollPos 10
    /// becomes 7. The result is clamped to the range 0 to ItemCount.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e) {
      // Not sure why, but our ScrollBarControl handles scrolling
      // a little backwards relative to the user.  Since we want
      // to neutralize that, negatify the Delta.
      int delta = e.Delta * SystemInformation.MouseWheelScrollLines / 120;
      int newScrollPos = scrollBar.ScrollPos - delta;

      if(newScrollPos > scrollBar.ItemCount) {
        scrollBar.ScrollPos = scrollBar.ItemCount;
      }
      else if(newScrollPos < 0) {
        scrollBar.ScrollPos = 0;
      }
      else {
        scrollBar.ScrollPos = newScrollPos;
      }
      base.OnMouseWheel(e);
    }

    private void HandleChildMouseWheel(object sender, MouseEventArgs e) {
      // Routes wheel input over the text box to this control's handler so that the custom bar
      // scrolls.
      OnMouseWheel(e);
    }

    private void menuCopy_Click(object sender, EventArgs e) {
      richTextBox.Copy();
    }

    private string disabledTextColor = string.Empty;
    private string regularTextColor = string.Empty;
    private Font underlinedFont;
    private MirrorablePanel panel1;

    /// <summary>
    /// Builds the color-table fragment as it appears in the RTF. Black becomes
    /// ";\red0\green0\blue0;".
    /// </summary>
    private void StoreColorsForChanges(Color c) {
      if(c == AppColors.FlatArea.Text.Color) {
        regularTextColor = (";\\red" + c.R + "\\green" + c.G + "\\blue" + c.B + ";");
      }
      else if(c == AppColors.FlatArea.DisabledText.Color) {
        disabledTextColor = (";\\red" + c.R + "\\green" + c.G + "\\blue" + c.B +
                             ";");
      }
    }

    /// <summary>
    /// Swaps each recorded color-table fragment for the current scheme's, then reloads the RTF so
    /// the existing text recolors.
    /// </summary>
    public void UpdateColorScheme() {
      this.BackColor = AppColors.FlatControl.Basis.Color;
      richTextBox.BackColor = AppColors.FlatControl.Basis.Color;
      panel.BackColor = AppColors.FlatControl.Basis.Color;

      string ss = richTextBox.Rtf;
      if(regularTextColor.Length != 0) {
        Color c = AppColors.FlatArea.Text.Color;
        string s = (";\\red" + c.R + "\\green" + c.G + "\\blue" + c.B + ";");
        ss = ss.Replace(regularTextColor,
                        s);
        // Remembers the new fragment so the next scheme change can find it again.
        regularTextColor = s;
      }
      if(disabledTextColor.Length != 0) {
        Color c = AppColors.FlatArea.DisabledText.Color;
        string s = (";\\red" +
                    c.R +
                    "\\green" +
                    c.G +
                    "\\blue" +
                    c.B +
                    ";");
        ss = ss.Replace(disabledTextColor,
                        s);
        disabledTextColor = s;
      }
      richTextBox.Rtf = ss;
    }

    //  Rich Edit control messages and options used by this control
    //  (see the constructor and OnScrollTo).
    private const int ECO_AUTOWORDSELECTION = 1;
    private const int ECOOP_XOR = 4;
    private const int WM_USER = 0x0400;
    private const int EM_SETOPTIONS = (WM_USER + 77);
    private const int WM_VSCROLL = 0x0115;
  }
}
