/*
 * Builds a combo box from two child controls: a visible text-and-button part (comboBoxPiece) that
 * the user types into, and a hidden drop-down list (comboBox) that holds the items and opens when
 * the text part asks for it. Text, key, focus and mouse events from the text part, and selection
 * and drop-down events from the list, are handled here and raised again as this control's own
 * events with this control as sender. Items go through a FilteredObjectCollection that can hold
 * one special last entry; picking it raises LastItemSelected and restores the previous selection
 * instead of selecting it. When StoreKey is set, the items can be saved to and reloaded from a
 * StoreService found in the application's service registry, as a most-recent-first list.
 */
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Application;
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;

namespace SyriFen.Controls {
    public class ComboBoxControl: System.Windows.Forms.UserControl {
        /// <summary>
        /// Joined to StoreKey to form the StoreService key, so a StoreKey of "Search" is stored
        /// under "ComboBoxSearch".
        /// </summary>
        private const string StorePrefix = "ComboBox";

        private readonly System.ComponentModel.Container components;
        /// <summary>
        /// Set by OnSelectionChangeCommitted just before it restores the selection after a pick of
        /// the special last entry; OnSelectedIndexChanged clears it on the next change event it
        /// handles.
        /// </summary>
        private bool onLastItemSelecting;
        /// <summary>
        /// Mono raises a mouse pick's SelectedIndexChanged before its SelectionChangeCommitted,
        /// Windows after it.
        /// </summary>
        private static readonly bool pickChangesBeforeCommit = Type.GetType("Mono.Runtime") != null;
        /// <summary>
        /// The last selection recorded by OnSelectedIndexChanged. The selection getters return it
        /// while the list sits on the special last entry, and the revert paths restore the list to
        /// it.
        /// </summary>
        private int selectedIndex;
        private object selectedItem;
        private string storeKey = ""; // used to store the last few items typed in in the drop down list
        private int maxSavingLength = 20; // max number of saved items in dropdown list
        /// <summary>
        /// When false, the list is anchored top-right and DropDownWidth also moves it to the right
        /// edge.
        /// </summary>
        private bool fixedWidth = true;
        /// <summary>
        /// Text captured when a drop-down is requested; Escape puts it back when nothing is
        /// selected.
        /// </summary>
        private string oldText = "";

        /// <summary>
        /// The visible part: it shows the text, takes typing and asks for the list to open.
        /// </summary>
        private ComboBoxPiece comboBoxPiece;
        /// <summary>
        /// The list part: it stays invisible and only supplies the items, the selection and the
        /// drop-down window.
        /// </summary>
        private ComboBoxDropdown comboBox;

        /// <summary>
        /// Wraps the list part's item collection, so Items and the list part's items are the same
        /// data.
        /// </summary>
        private readonly FilteredObjectCollection filteredItems;

        /// <summary>
        /// InitializeComponent must run first, because it creates both child controls that the
        /// following lines use.
        /// </summary>
        public ComboBoxControl() {
            InitializeComponent();

            // Goes through the property so that both parts get the same style.
            DropDownStyle = ComboBoxStyle.DropDown;

            filteredItems = new FilteredObjectCollection(comboBox.Items);

            // Seeds the recorded selection from the list's starting state, so the selection
            // getters and the revert paths have a value before any pick.
            selectedIndex = comboBox.SelectedIndex;
            selectedItem = comboBox.SelectedItem;

            GotFocus += delegate { comboBoxPiece.Focus(); };
            // Focus that lands on the hidden list part is moved on to the text part.
            comboBox.GotFocus += delegate { comboBoxPiece.Focus(); };
        }

        protected override void Dispose(bool disposing) {
            GotFocus -= delegate { comboBoxPiece.Focus(); };
            comboBox.GotFocus -= delegate { comboBoxPiece.Focus(); };
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required method for designer support - do not modify the contents of this method with the code editor.

        private void InitializeComponent() {
            this.comboBox = new SyriFen.Controls.ComboBoxDropdown();
            this.comboBoxPiece = new SyriFen.Controls.ComboBoxPiece();
            this.SuspendLayout();
            // 
            // comboBox
            // 
            this.comboBox.AcceptKeyboardInput = false;
            this.comboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.comboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.comboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            this.comboBox.Location = new System.Drawing.Point(0, 91);
            this.comboBox.Name = "comboBox";
            this.comboBox.Size = new System.Drawing.Size(208, 21);
            this.comboBox.TabIndex = 0;
            this.comboBox.TextAlignment = System.Drawing.StringAlignment.Center;
            this.comboBox.Visible = false;
            this.comboBox.SelectionChangeCommitted += new System.EventHandler(this.OnSelectionChangeCommitted);
            this.comboBox.DropDown += new System.EventHandler(this.OnDropDown);
            this.comboBox.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            this.comboBox.DropDownHiding += new System.EventHandler(this.OnDropDownHiding);
            this.comboBox.LostFocus += new System.EventHandler(this.OnComboBoxPieceLostFocus);
            // 
            // comboBoxPiece
            // 
            this.comboBoxPiece.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.comboBoxPiece.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.comboBoxPiece.Border = false;
            this.comboBoxPiece.ButtonDown = false;
            this.comboBoxPiece.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.comboBoxPiece.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this.comboBoxPiece.Location = new System.Drawing.Point(0, 0);
            this.comboBoxPiece.Name = "comboBoxPiece";
            this.comboBoxPiece.Size = new System.Drawing.Size(208, 22);
            this.comboBoxPiece.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.comboBoxPiece.TabIndex = 1;
            this.comboBoxPiece.TextAlignment = System.Drawing.StringAlignment.Near;
            this.comboBoxPiece.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnComboPieceKeyPress);
            this.comboBoxPiece.DropDownRequested += new System.EventHandler(this.OnDropDownRequested);
            this.comboBoxPiece.TextChanged += new System.EventHandler(this.OnComboBoxPieceTextChanged);
            this.comboBoxPiece.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnComboPieceKeyUp);
            this.comboBoxPiece.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnComboPieceKeyDown);
            this.comboBoxPiece.LostFocus += new System.EventHandler(this.OnComboBoxPieceLostFocus);
            this.comboBoxPiece.GotFocus += new System.EventHandler(this.OnComboBoxPieceGotFocus);
            this.comboBoxPiece.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnComboBoxPieceMouseDown);
            // 
            // ComboBoxControl
            // 
            this.Controls.Add(this.comboBoxPiece);
            this.Controls.Add(this.comboBox);
            this.Name = "ComboBoxControl";
            this.Size = new System.Drawing.Size(208, 112);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raises this control's MouseDown with this control as sender, so handlers see the
        /// composite control rather than its child.
        /// </summary>
        private void OnComboBoxPieceMouseDown(object sender, MouseEventArgs e) {
            if (MouseDown != null) {
                MouseDown(this, e);
            }
        }

        public new Color BackColor {
            get {
                return base.BackColor;
            }
            set {
                // these 2 lines can't go in the other order, as changing the color of the comboBoxPiece will change the color of the comboBox, which we don't want
                base.BackColor = value;
                comboBoxPiece.BackColor = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The default text in the combobox.")]
        [System.ComponentModel.DefaultValue("")]
        public new string Text {
            get {
                return comboBoxPiece.Text;
            }
            set {
                // The assignment is skipped when the text is already equal.
                if (comboBoxPiece.Text != value) {
                    comboBoxPiece.Text = value;
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("The maximum length allowed by the text box part of the combo box.")]
        [System.ComponentModel.Browsable(true)]
        public int MaxTextLength {
            get {
                return comboBoxPiece.MaxLength;
            }
            set {
                comboBoxPiece.MaxLength = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Determines the appearance of the ComboBox.")]
        public ComboBoxStyle DropDownStyle {
            get {
                return comboBoxPiece.DropDownStyle;
            }
            // Both parts take the same style so the text part and the list behave as one combo
            // box.
            set {
                comboBoxPiece.DropDownStyle = value;
                comboBox.DropDownStyle = value;
            }
        }

        [System.ComponentModel.Description("Determines the width of the dropdown box.")]
        [System.ComponentModel.Browsable(true)]
        public int DropDownWidth {
            get {
                return comboBox.DropDownWidth;
            }
            set {
                // Zero or negative widths are ignored and nothing changes.
                if (value <= 0) {
                    return;
                }
                comboBox.Width = value;
                comboBox.DropDownWidth = value;
                // With a free width the list is placed on the right edge in left-to-right layout.
                // For example, a control 208 wide and a value of 150 give Left = 58; in
                // right-to-left layout it starts at 0.
                if (fixedWidth == false) {
                    comboBox.Width = value;
                    if (RightToLeft == RightToLeft.No) {
                        comboBox.Left = (Width - value);
                    }
                    else {
                        comboBox.Left = 0;
                    }
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Determines whether the combobox is dropped down.")]
        public bool DroppedDown {
            get {
                return comboBox.DroppedDown;
            }
            set {
                // While the control is disabled, setting this has no effect; reading it still
                // reports the list's state.
                if (Enabled) {
                    comboBox.DroppedDown = value;
                }
            }
        }

        [
           System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content),
           System.ComponentModel.Editor("System.Windows.Forms.Design.StringCollectionEditor,System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing"),
           System.ComponentModel.Localizable(true),
           System.ComponentModel.Category("Data"),
           System.ComponentModel.Browsable(true),
           System.ComponentModel.Description("Gets an object representing the collection of items contained in this ComboBox")
        ]
        public FilteredObjectCollection Items {
            get {
                return filteredItems;
            }
        }

        [System.ComponentModel.Description("Gets or sets the index specifying the currently selected item.")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(-1)]
        public int SelectedIndex {
            get {
                // While the list part sits on the special last entry, the last recorded index is
                // returned instead, so callers never see that entry as selected.
                if (comboBox.SelectedItem != null && filteredItems.IsLastItem(comboBox.SelectedIndex))
                    return selectedIndex;
                return comboBox.SelectedIndex;
            }
            set {
                // Writes straight to the list part. OnSelectedIndexChanged then records the new
                // value, syncs the text and raises SelectedIndexChanged.
                comboBox.SelectedIndex = value;
            }
        }

        [System.ComponentModel.Description("Gets or sets the currently selected item in the ComboBox.")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        public object SelectedItem {
            get {
                // Same rule as SelectedIndex: the special last entry is hidden behind the last
                // recorded item.
                if (comboBox.SelectedItem != null && filteredItems.IsLastItem(comboBox.SelectedIndex))
                    return selectedItem;
                return comboBox.SelectedItem;
            }
            set {
                comboBox.SelectedItem = value;
            }
        }

        [System.ComponentModel.Description("If true, dropdown width will be equal to combobox control width")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(true)]

        public bool FixedWidth {
            get {
                return fixedWidth;
            }
            set {
                fixedWidth = value;
                // Only the false case re-anchors the list, to top and right, so it keeps its place
                // at the right edge when the control is resized.
                if (fixedWidth == false) {
                    comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                }
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Gets or sets the value indicating whether the items in the ComboBox are sorted.")]
        public bool Sorted {
            get {
                return comboBox.Sorted;
            }
            set {
                comboBox.Sorted = value;
            }
        }

        [System.ComponentModel.Description("Determines the appearance of the ComboBox.")]
        [System.ComponentModel.Browsable(true)]
        public ComboBoxControlStyle Style {
            get {
                return comboBoxPiece.Style;
            }
            set {
                comboBoxPiece.Style = value;
            }
        }

        [System.ComponentModel.Description("Determines the appearance of an Item in the drop down.")]
        [System.ComponentModel.Browsable(true)]
        public ComboBoxItemBackgroundStyle ItemStyle {
            get {
                return comboBox.ItemStyle;
            }
            set {
                comboBox.ItemStyle = value;
            }
        }

        [System.ComponentModel.Description("ComboBox Height Mode; Tall is 16 pixel high items, Short is 13 pixel high items")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        public ComboBoxControlDisplayMode DisplayMode {
            get {
                return comboBoxPiece.DisplayMode;
            }
            set {
                // Both parts switch together, and only on a real change.
                if (comboBoxPiece.DisplayMode != value) {
                    comboBoxPiece.DisplayMode = value;
                    comboBox.DisplayMode = value;
                }
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Determines whether or not a border should be drawn.")]
        public bool Border {
            get {
                return comboBoxPiece.Border;
            }
            set {
                comboBoxPiece.Border = value;
            }
        }

        [System.ComponentModel.Description("Determines the alignment of DropDownList box text.")]
        [System.ComponentModel.Browsable(true)]
        public StringAlignment TextAlignment {
            get {
                return comboBoxPiece.TextAlignment;
            }
            set {
                // Both parts get the alignment, so the text and the list entries line up the same
                // way.
                comboBoxPiece.TextAlignment = value;
                comboBox.TextAlignment = value;
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("ComboBox Accept Keyboard Input")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AcceptKeyboardInput {
            get {
                return comboBox.AcceptKeyboardInput;
            }
            set {
                comboBox.AcceptKeyboardInput = value;
            }
        }

        [System.ComponentModel.Description("The last item in the dropdown.  This is a special item that can be given special behaviour when the user clicks it. It never becomes the currently selected item.")]
        [System.ComponentModel.Localizable(true)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Behavior")]
        public string LastItem {
            get {
                // The special last entry is held by the filtered collection, not by this control.
                return filteredItems.LastItem;
            }
            set {
                filteredItems.LastItem = value;
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("StoreService Key")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Data")]
        public string StoreKey {
            get {
                return storeKey;
            }
            set {
                // A null key is stored as empty, which turns saving and loading off.
                if (value == null) 
                    storeKey = "";
                else
                    storeKey = value;
                // Setting a key at once replaces the items with the saved list, when a
                // StoreService can be found.
                LoadSavedDropdownList();
            }
        }

        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.DefaultValue(20)]
        [System.ComponentModel.Description("The number of the combobox items that will be stored, from 1 to 100")]
        [System.ComponentModel.Browsable(true)]
        public int MaxSavingItemsLength {
            get {
                return maxSavingLength;
            }
            set {
                // Values outside 1 to 100 are ignored and keep the previous limit.
                if (value > 0 && value <= 100)
                    maxSavingLength = value;
            }
        }

        public delegate void LastItemSelectedHandler(object sender, EventArgs args);

        [System.ComponentModel.Category("Action")]
        [System.ComponentModel.Browsable(true)]
        public event EventHandler DropDown;
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Action")]
        public event EventHandler DropDownHiding;
        /// <summary>
        /// Raised instead of SelectionChangeCommitted when the user picks the special last entry,
        /// and also by TCSelectLastItem.
        /// </summary>
        [System.ComponentModel.Category("Action")]
        [System.ComponentModel.Browsable(true)]
        public event LastItemSelectedHandler LastItemSelected;
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Action")]
        public event EventHandler SelectedIndexChanged;
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Action")]
        public event EventHandler GotFocus;
        [System.ComponentModel.Category("Action")]
        [System.ComponentModel.Browsable(true)]
        public event EventHandler LostFocus;
        [System.ComponentModel.Category("Action")]
        [System.ComponentModel.Browsable(true)]
        public event MouseEventHandler MouseDown;
        [System.ComponentModel.Category("Action")]
        [System.ComponentModel.Browsable(true)]
        public event EventHandler SelectionChangeCommitted;
        [System.ComponentModel.Category("Property Changed")]
        [System.ComponentModel.Browsable(true)]
        public event EventHandler TextChanged;

        public int FindString(string s) {
            // The search methods look only in the list part's items.
            return comboBox.FindString(s);
        }

        public int FindString(string s, int startIndex) {
            return comboBox.FindString(s, startIndex);
        }

        public int FindStringExact(string s) {
            return comboBox.FindStringExact(s);
        }

        public int FindStringExact(string s, int startIndex) {
            return comboBox.FindStringExact(s, startIndex);
        }

        public string GetItemText(object item) {
            return comboBox.GetItemText(item);
        }

        /// <summary>
        /// Selection and caret calls act on the text part, where the user types.
        /// </summary>
        public void Select(int start, int length) {
            comboBoxPiece.Select(start, length);
        }

        public void SelectAll() {
            comboBoxPiece.SelectAll();
        }

        public int SelectionStart {
            get {
                return comboBoxPiece.SelectionStart;
            }
            set {
                comboBoxPiece.SelectionStart = value;
            }
        }

        public int SelectionLength {
            get {
                return comboBoxPiece.SelectionLength;
            }
        }

        public void InsertItemIntoDropdownList(string item) {
            // An empty string adds nothing. A null item throws, because its Length is read.
            if (item.Length == 0)
                return;
            // Drops the empty placeholder that LoadSavedDropdownList adds when nothing is saved,
            // and any earlier copy of the item, so the item ends up once, at the front.
            Items.Remove("");
            Items.Remove(item);
            Items.Insert(0, item);
            Text = item;
            // Trims from the end so the oldest entries go first. For example, with a limit of 20
            // and 21 items, index 20 is removed once.
            while (Items.Count > maxSavingLength)
                Items.RemoveAt(maxSavingLength); 
            SaveDropdownList(); // save the item to the service if necessary
        }

        public void InsertItemIntoDropdownList() {
            InsertItemIntoDropdownList(Text);
        }

        private void SaveDropdownList() {
            // Without a key nothing is persisted.
            if (storeKey.Length == 0)
                return; // no store key
            StoreService storeService = (StoreService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
            // An empty list is not written, so any list saved earlier under this key stays as it
            // was.
            if (storeService != null && Items.Count > 0) {
                string[] itemsCopy = new string[Items.Count];
                // The items are copied into a string array, which is the form
                // LoadSavedDropdownList casts back to.
                Items.CopyTo(itemsCopy, 0);
                storeService[StorePrefix + storeKey] = itemsCopy;
            }
        }

        private void LoadSavedDropdownList() {
            if (storeKey.Length == 0)
                return; // no store key
            StoreService storeService = null;
            // A failing lookup is logged and leaves storeService null, so the current items are
            // kept unchanged.
            try {
                storeService = (StoreService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
            }
            catch {
                SyriFen.Application.Log.LogInfo("ComboBoxControl", "No saved drop down list");
            }
            if (storeService != null) {
                // Existing items are cleared before the saved ones are added, so repeated loads
                // don't pile up duplicates.
                Items.Clear();
                string[] itemsCopy = (string[]) storeService [StorePrefix + storeKey];
                if (itemsCopy != null) {
                    // A saved list longer than the current limit is cut to its first entries. For
                    // example, 30 saved with a limit of 20 loads items 0 to 19, the most recent
                    // ones.
                    if (itemsCopy.Length > maxSavingLength) {
                        string[] itemsCopy2 = new string[maxSavingLength];
                        Array.Copy(itemsCopy, itemsCopy2, maxSavingLength);
                        itemsCopy = itemsCopy2; // tooo many items to save, take the first maxSavingLength items
                    }
                    Items.AddRange(itemsCopy);
                }
                else {
                    // With nothing saved, one empty entry is added; InsertItemIntoDropdownList
                    // removes it again on the first insert.
                    Items.Add("");
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            // The control is kept only as tall as the text part, whatever height it is given.
            Height = comboBoxPiece.Height;
            // Places the hidden list so its bottom sits one pixel above the text part's bottom.
            // For example, a text-part bottom of 22 and a list height of 21 give Top = 0.
            comboBox.Top = comboBoxPiece.Bottom - comboBox.Height - 1;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e) {
            // This branch handles the change caused by restoring the selection after a last-entry
            // pick. It consumes the flag and sets the recorded selection again, or clears it when
            // the list is empty, without recording anything or raising SelectedIndexChanged.
            if (onLastItemSelecting) {
                onLastItemSelecting = false;
                if (comboBox.Items.Count == 0) {
                    comboBox.SelectedItem = null;
                    comboBox.SelectedIndex = -1;
                }
                else {
                    comboBox.SelectedIndex = selectedIndex;
                    comboBox.SelectedItem = selectedItem;
                }
            }
            // Under Mono a pick of the special last entry is neither recorded nor passed on: the
            // SelectionChangeCommitted that follows snaps it back.
            else if (!pickChangesBeforeCommit || comboBox.SelectedItem == null || !filteredItems.IsLastItem(comboBox.SelectedIndex)) {
                // Records the new selection so the getters and the revert paths can return to it
                // later.
                selectedIndex = comboBox.SelectedIndex;
                selectedItem = comboBox.SelectedItem;
                // Shows the chosen item in the text part. A null selection leaves the typed text
                // as it is.
                if (comboBox.SelectedItem != null && comboBoxPiece.Text != comboBox.SelectedItem.ToString()) {
                    comboBoxPiece.Text = comboBox.SelectedItem.ToString();
                }
                if (SelectedIndexChanged != null) {
                    SelectedIndexChanged(this, e);
                }
            }
        }

        private void OnSelectionChangeCommitted(object sender, EventArgs e) {
            // A pick of the special last entry never becomes the selection. The flag is set first,
            // so the change caused by the restore below is taken by the first branch of
            // OnSelectedIndexChanged.
            if (comboBox.SelectedItem != null && filteredItems.IsLastItem(comboBox.SelectedIndex)) {
                onLastItemSelecting = true;

                if (LastItemSelected != null) {
                    LastItemSelected(this, EventArgs.Empty);
                }

                // Puts back the recorded selection after the LastItemSelected handlers have run.
                // The public SelectionChangeCommitted is not raised for this pick.
                comboBox.SelectedIndex = selectedIndex;
                comboBox.SelectedItem = selectedItem;
            }
            else {
                if (SelectionChangeCommitted != null) {
                    SelectionChangeCommitted(this, EventArgs.Empty);
                }
            }
        }

        private void OnDropDown(object sender, EventArgs e) {
            // Reloads the saved list each time the list opens, so with a store key and a
            // StoreService the items are replaced by what is stored.
            LoadSavedDropdownList();
            // The button is shown pressed while the list is open; OnDropDownHiding releases it.
            comboBoxPiece.ButtonDown = true;
            if (DropDown != null) {
                DropDown(this, e);
            }
        }

        private void OnDropDownHiding(object sender, EventArgs e) {
            comboBoxPiece.ButtonDown = false;
            // Focus goes back to the text part when the list closes, so typing and arrow keys keep
            // working.
            comboBoxPiece.Focus();
            if (DropDownHiding != null) {
                DropDownHiding(this, e);
            }
        }

        private void OnDropDownRequested(object sender, EventArgs e) {
            // Remembers the text from before the list opened, so Escape can restore it.
            oldText = comboBoxPiece.Text;
            comboBox.DroppedDown = true;
        }

        private void OnComboBoxPieceTextChanged(object sender, EventArgs e) {
            // Keeps the hidden list's text equal to the typed text.
            if (comboBox.Text != comboBoxPiece.Text) {
                comboBox.Text = comboBoxPiece.Text;
            }
            if (TextChanged != null) {
                TextChanged(this, e);
            }
        }

        private void OnComboBoxPieceGotFocus(object sender, EventArgs e) {
            if (GotFocus != null) {
                GotFocus(this, e);
            }
        }

        private void OnComboBoxPieceLostFocus(object sender, EventArgs e) {
            // This handler is attached to both parts, so moving focus from one part to the other
            // doesn't count. Only when focus has left the whole control is the list closed and
            // LostFocus raised.
            if (!ContainsFocus && !comboBox.ContainsFocus) {
                DroppedDown = false;
                if (LostFocus != null) {
                    LostFocus(this, e);
                }
            }
        }

        private void OnComboPieceKeyDown(object sender, KeyEventArgs e) {
            // The text part's key events are routed through this control's own key handling, so
            // the override of OnKeyDown below sees them.
            OnKeyDown(e);
        }

        private void OnComboPieceKeyPress(object sender, KeyPressEventArgs e) {
            OnKeyPress(e);
        }

        private void OnComboPieceKeyUp(object sender, KeyEventArgs e) {
            OnKeyUp(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Tab while the list is open closes it. If the highlighted item differs from the
            // recorded one, the list is set back to it and SelectionChangeCommitted is raised.
            // Base processing still runs afterwards.
            if (keyData == Keys.Tab && DroppedDown) {
                DroppedDown = !DroppedDown;
                if (comboBox.SelectedIndex != selectedIndex) {
                    comboBox.SelectedIndex = selectedIndex;
                    if (SelectionChangeCommitted != null) {
                        SelectionChangeCommitted(this, EventArgs.Empty);
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnMouseWheel(MouseEventArgs e) {
            // Base is not called, so the wheel does nothing while the list is closed. A positive
            // delta means up, that is, the previous item.
            if (DroppedDown) {
                SelectNextItem(e.Delta > 0); // > 0 == up
            }
        }

        private void SelectNextItem(bool up) {
            // From no selection (-1), up gives -2 and stops, and down goes to item 0.
            int newIndex = comboBox.SelectedIndex + (up ? -1 : 1);
            if (up) {
                if (newIndex < 0) {
                    return;
                }
            }
            else {
                // When the special last entry is active, the highest reachable index is one lower,
                // so stepping down never lands on that entry. For example, 5 items with the last
                // entry active allow index 3 at most.
                int lastIndex = comboBox.Items.Count;
                if (filteredItems.LastItemActive) {
                    lastIndex--;
                }
                if (newIndex > lastIndex - 1) {
                    return;
                }
            }
            comboBox.SelectedIndex = newIndex;
            // Focus is kept on the text part after the selection moves.
            comboBoxPiece.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Right) {
                // Down and Up open a closed list without moving the selection. Right and Left only
                // move it while the list is open.
                if (e.KeyCode == Keys.Down && !DroppedDown) {
                    DroppedDown = true;
                    return;
                }
                if (DroppedDown) {
                    e.Handled = true;
                    SelectNextItem(false);
                }
            }
            else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left) {
                if (e.KeyCode == Keys.Up && !DroppedDown) {
                    DroppedDown = true;
                    return;
                }
                if (DroppedDown) {
                    e.Handled = true;
                    SelectNextItem(true);
                }
            }
            else if (e.KeyCode == Keys.F1) {
                // F1 and F4 both only close the list.
                e.Handled = true;
                comboBox.DroppedDown = false;
            }
            else if (e.KeyCode == Keys.F4) {
                e.Handled = true;
                comboBox.DroppedDown = false;
            }
            else if (e.KeyCode == Keys.Return) {
                e.Handled = true;
                // Return closes an open list, reverts to the last recorded selection (the one the
                // arrow keys moved to) and commits it, as a mouse pick does.
                if (DroppedDown) {
                    DroppedDown = !DroppedDown;
                    if (comboBox.SelectedIndex != selectedIndex) {
                        comboBox.SelectedIndex = selectedIndex;
                    }
                    if (SelectionChangeCommitted != null) {
                        SelectionChangeCommitted(this, EventArgs.Empty);
                    }
                }
            }
            else if (e.KeyCode == Keys.Escape) {
                // Escape closes the list and puts back the text. It uses the selected item through
                // the getter, which hides the special last entry, or else the text saved when the
                // list was requested, then raises SelectedIndexChanged with the key arguments.
                e.Handled = true;
                DroppedDown = false;
                comboBoxPiece.Text = SelectedItem != null ? SelectedItem.ToString() : oldText;
                if (SelectedIndexChanged != null) {
                    SelectedIndexChanged(this, e);
                }
            }
            else {
                // All other keys get the default handling.
                base.OnKeyDown(e);
            }
        }

        public void TCSelectLastItem() {
            // Raises LastItemSelected directly, with no pick and no change to the selection or the
            // text.
            if (LastItemSelected != null) {
                LastItemSelected(this, EventArgs.Empty);
            }
        }
    }
}
