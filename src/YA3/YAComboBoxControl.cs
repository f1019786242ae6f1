/*
 * Wraps a custom combo box in a user control that forwards its properties, methods and events, and
 * adds drag-and-drop dialing on top. When one number is dropped on the inner box, the dial service
 * turns it into a dial handler, built from a contact, a call log entry or a bare phone. The
 * handler's edited number then becomes the text. Several dropped numbers open a chooser dialog,
 * and its close handler does the same with the picked phone. The dial handler is shared state:
 * text edits flow back into it, while setting Text, picking the last item, committing a selection
 * or starting a new drop all clear it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;

using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.YA3.Calllog;
using SyriFen.YA3.Library;
using SyriFen.YA3.Services.DialService;

namespace SyriFen.YA3
{
	/// <summary>
	/// Runs the "ShowMainWindow" action by handing a delegate to Events.FireAsync instead of
	/// calling it directly. The drop handler uses it when it is not running on the thread named
	/// "MainUIThread".
	/// </summary>
	class AsyncInvoker
	{
		public void ShowMainWindow()
		{
			Events.FireAsync(new MethodInvoker(ShowMainWindowAction));
		}

		[OneWay]
		void ShowMainWindowAction()
		{
			// The service is looked up by its type's full name on every call rather than cached.
			ActionListService actions = (ActionListService)App.ServiceRegistry.Lookup(typeof (ActionListService).FullName);

			actions.ExecuteAction("ShowMainWindow", this);
		}
	}
    
	/// <summary>
	/// Hosts a single inner ComboBoxControl and re-raises its events with this control as the
	/// sender, so subscribers see the wrapper rather than the child.
	/// </summary>
	public class YAComboBoxControl : System.Windows.Forms.UserControl
	{
        private Controls.ComboBoxControl comboBoxControl;

		public delegate void LastItemSelectedHandler(object sender, EventArgs args);
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set through the out parameter of PrepareToDial. While it is non-null, the text mirrors
		/// its EditedNumber; null means the text is not tied to a prepared dial.
		/// </summary>
		private IDialHandler dialHandler;
		/// <summary>
		/// Filled lazily by MyDialService.
		/// </summary>
		private DialService dialservice;
		/// <summary>
		/// Holds the one chooser dialog that may be open at a time. It is replaced when a new drop
		/// arrives and set to null when the dialog closes.
		/// </summary>
		private ContactNumberChooserDialog chooseDialog;
		/// <summary>
		/// Looked up and cached on the first single-number drop.
		/// </summary>
		private ActionListService actionListService;

		#region Events
		[Category("Action")]
		[Browsable(true)]
		public event EventHandler DropDown;
		[Browsable(true)]
		[Category("Action")]
		public event LastItemSelectedHandler LastItemSelected;
		[Category("Action")]
		[Browsable(true)]
		public event EventHandler SelectedIndexChanged;
		[Category("Action")]
		[Browsable(true)]
		public event EventHandler SelectionChangeCommitted;
		[Category("Action")]
		[Browsable(true)]
		public new event KeyPressEventHandler KeyPress;
		[Browsable(true)]
		[Category("Action")]
		public new event KeyEventHandler KeyUp;
		[Category("Property Changed")]
		[Browsable(true)]
		public new event EventHandler TextChanged;
		#endregion

		#region Properties
		public override Color BackColor
		{
			// The setter gives both the same colour. Reading the inner box's colour instead looped
			// forever while none was set, since that box asks its parent, this control, in turn.
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				comboBoxControl.BackColor = value;
			}
		} 

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The default text in the combobox.")]
		public new string Text
		{
			get { return comboBoxControl.Text; }
			set
			{
				// The handler is cleared before the text changes, so OnComboBoxTextChanged has no
				// handler to copy the new, unrelated text into.
				dialHandler = null;
				comboBoxControl.Text = value;
			}
		}

		[Description("The maximum length allowed by the text box part of the combo box.")]
		[Browsable(true)]
		[DefaultValue("")]
		public int MaxTextLength
		{
			get { return comboBoxControl.MaxTextLength; }
			set { comboBoxControl.MaxTextLength = value; }
		}

		[Description("Determines the appearance of the ComboBox.")]
		[Browsable(true)]
		public ComboBoxStyle DropDownStyle
		{
			get { return comboBoxControl.DropDownStyle; }
			set { comboBoxControl.DropDownStyle = value; }
		}

		[Browsable(true)]
		[Description("Determines the width of the dropdown box.")]
		public int DropDownWidth
		{
			get { return comboBoxControl.DropDownWidth; }
			set { comboBoxControl.DropDownWidth = value; }
		}

		[Description("Determines whether the combobox is dropped down.")]
		[Browsable(false)]
		[DefaultValue(false)]
		public bool DroppedDown
		{
			get { return comboBoxControl.DroppedDown; }
			set { comboBoxControl.DroppedDown = value; }
		}

		[Browsable(true)]
		[Description("Gets an object representing the collection of items contained in this ComboBox")]
		[Localizable(true)]
		[Category("Data")]
		[Editor("System.Windows.Forms.Design.StringCollectionEditor,System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Controls.FilteredObjectCollection Items
		{
			get { return comboBoxControl.Items; }
		}

		[Description("Gets or sets the index specifying the currently selected item.")]
		[Browsable(false)]
		[DefaultValue(-1)]
		public int SelectedIndex
		{
			get { return comboBoxControl.SelectedIndex; }
			set { comboBoxControl.SelectedIndex = value; }
		}

		[Description("Gets or sets the currently selected item in the ComboBox.")]
		[Browsable(false)]
		[DefaultValue(null)]
		public object SelectedItem
		{
			get { return comboBoxControl.SelectedItem; }
			set { comboBoxControl.SelectedItem = value; }
		}

		[Description("If true, dropdown width will be equal to combobox control width")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool FixedWidth
		{
			get { return comboBoxControl.FixedWidth; }
			set { comboBoxControl.FixedWidth = value; }
		}

		[Browsable(true)]
		[Description("Gets or sets the value indicating whether the items in the ComboBox are sorted.")]
		[DefaultValue(false)]
		public bool Sorted
		{
			get { return comboBoxControl.Sorted; }
			set { comboBoxControl.Sorted = value; }
		}

		[Browsable(true)]
		[Description("Determines the appearance of the ComboBox.")]
		public Controls.ComboBoxControlStyle Style
		{
			get { return comboBoxControl.Style; }
			set { comboBoxControl.Style = value; }
		}

		[Description("Determines the appearance of an Item in the drop down.")]
		[Browsable(true)]
		public Controls.ComboBoxItemBackgroundStyle ItemStyle
		{
			get { return comboBoxControl.ItemStyle; }
			set { comboBoxControl.ItemStyle = value; }
		}

		[Category("Appearance")]
		[Browsable(true)]
		[Description("ComboBox Height Mode; Tall is 16 pixel high items, Short is 13 pixel high items")]
		public Controls.ComboBoxControlDisplayMode DisplayMode
		{
			get { return comboBoxControl.DisplayMode; }
			set { comboBoxControl.DisplayMode = value; }
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Determines whether or not a border should be drawn.")]
		public bool Border
		{
			get { return comboBoxControl.Border; }
			set { comboBoxControl.Border = value; }
		}

		[Browsable(true)]
		[Description("Determines the alignment of DropDownList box text.")]
		public StringAlignment TextAlignment
		{
			get { return comboBoxControl.TextAlignment; }
			set { comboBoxControl.TextAlignment = value; }
		}

		[Category("Behavior")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("ComboBox Accept Keyboard Input")]
		public bool AcceptKeyboardInput
		{
			get { return comboBoxControl.AcceptKeyboardInput; }
			set { comboBoxControl.AcceptKeyboardInput = value; }
		}

		[Browsable(true)]
		[Localizable(true)]
		[Category("Behavior")]
		[DefaultValue("")]
		[Description("The last item in the dropdown. This is a special item that can be given special behaviour when the user clicks it. It never becomes the currently selected item.")]
		public string LastItem
		{
			get { return comboBoxControl.LastItem; }
			set { comboBoxControl.LastItem = value; }
		}

		[Browsable(true)]
		[Category("Data")]
		[Description("StoreService Key")]
		[DefaultValue("")]
		public string StoreKey
		{
			get { return comboBoxControl.StoreKey; }
			set { comboBoxControl.StoreKey = value; }
		}

		[Description("The number of the combobox items that will be stored, from 1 to 100")]
		[Category("Data")]
		[Browsable(true)]
		[DefaultValue(20)]
		public int MaxSavingItemsLength
		{
			get { return comboBoxControl.MaxSavingItemsLength; }
			set { comboBoxControl.MaxSavingItemsLength = value; }
		}

		/// <summary>
		/// Setting the handler shows its edited number, or empties the text when null, without
		/// moving focus.
		/// </summary>
		public IDialHandler DialHandler
		{
			get { return dialHandler; }
			set
			{
				dialHandler = value;
				UpdateText(false);
			}
		}
		#endregion


		#region Methods (delegated to child combobox)
		public int FindString(string s)
		{
			return comboBoxControl.FindString(s);
		}

		public int FindString(string s, int startIndex)
		{
			return comboBoxControl.FindString(s, startIndex);
		}

		public int FindStringExact(string s)
		{
			return comboBoxControl.FindStringExact(s);
		}
		public int FindStringExact(string s, int startIndex)
		{
			return comboBoxControl.FindStringExact(s, startIndex);
		}

		public string GetItemText(object item)
		{
			return comboBoxControl.GetItemText(item);
		}
        
		public void Select(int start, int length)
		{
			comboBoxControl.Select(start, length);
		}
        
		public void SelectAll()
		{
			comboBoxControl.SelectAll();
		}
		
		public int SelectionStart
		{
			get { return comboBoxControl.SelectionStart; }
			set { comboBoxControl.SelectionStart = value; }
		}
		/// <summary>
		/// Read-only here, unlike SelectionStart.
		/// </summary>
		public int SelectionLength
		{
			get { return comboBoxControl.SelectionLength; }
		}
		public void InsertItemIntoDropdownList(string item)
		{
			comboBoxControl.InsertItemIntoDropdownList(item);
		}
		
		public void InsertItemIntoDropdownList()
		{
			comboBoxControl.InsertItemIntoDropdownList();
		}
		#endregion

		#region Event Delegation
		/// <summary>
		/// An event with no subscribers is simply not raised.
		/// </summary>
		private void OnComboBoxControlDropDown(object sender, System.EventArgs e)
		{
			if (DropDown != null)
			{
				DropDown(this, e);
			}
		}

		private void OnComboBoxControlLastItemSelected(object sender, System.EventArgs args)
		{
			// Picking the special last item ends any prepared dial, so later text is not written
			// into the old handler.
			dialHandler = null;
			if (LastItemSelected != null)
			{
				LastItemSelected(this, args);
			}
		}

		private void OnComboBoxControlSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (SelectedIndexChanged != null)
			{
				SelectedIndexChanged(this, e);
			}
		}

		private void OnComboBoxControlSelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// A committed list selection replaces the dialled number, so the handler is dropped
			// before the chosen text arrives.
			dialHandler = null;
			if (SelectionChangeCommitted != null)
			{
				SelectionChangeCommitted(this, e);
			}
		}

		private void OnComboBoxTextChanged(object sender, System.EventArgs e)
		{
			// Keeps the handler's EditedNumber in step with user edits. It also runs when
			// UpdateText writes the handler's own number, which just stores the same value back.
			if (dialHandler != null)
			{
				dialHandler.EditedNumber = this.comboBoxControl.Text;
			}
			if (this.TextChanged != null)
			{
				TextChanged(this, e);
			}
		}

		private void OnComboBoxControlKeyPress(object sender, KeyPressEventArgs e)
		{
			if (this.KeyPress != null)
			{
				KeyPress(this, e);
			}
		}

		#endregion

		/// <summary>
		/// The drag handlers are wired here rather than in InitializeComponent, and Dispose removes
		/// them.
		/// </summary>
		public YAComboBoxControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.comboBoxControl.DragDrop += new DragEventHandler(OnComboBoxControlDragDrop);
			this.comboBoxControl.DragEnter += new DragEventHandler(OnComboBoxControlDragEnter);

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// Removing a freshly created delegate works because delegates with the same target
				// and method compare equal.
				this.comboBoxControl.DragDrop -= new DragEventHandler(OnComboBoxControlDragDrop);
				this.comboBoxControl.DragEnter -= new DragEventHandler(OnComboBoxControlDragEnter);
				
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.comboBoxControl = new SyriFen.Controls.ComboBoxControl();
            this.SuspendLayout();
            // 
            // comboBoxControl
            // 
            this.comboBoxControl.AllowDrop = true;
            this.comboBoxControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxControl.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.comboBoxControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.comboBoxControl.DropDownWidth = 184;
            this.comboBoxControl.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            this.comboBoxControl.Location = new System.Drawing.Point(0, 0);
            this.comboBoxControl.MaxTextLength = 32767;
            this.comboBoxControl.Name = "comboBoxControl";
            this.comboBoxControl.SelectionStart = 0;
            this.comboBoxControl.Size = new System.Drawing.Size(184, 22);
            this.comboBoxControl.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.comboBoxControl.TabIndex = 0;
            this.comboBoxControl.TextAlignment = System.Drawing.StringAlignment.Near;
            this.comboBoxControl.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.OnComboBoxControlLastItemSelected);
            this.comboBoxControl.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxControlSelectedIndexChanged);
            this.comboBoxControl.DropDown += new System.EventHandler(this.OnComboBoxControlDropDown);
            this.comboBoxControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnComboKeyUp);
            this.comboBoxControl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnComboBoxControlKeyPress);
            this.comboBoxControl.SelectionChangeCommitted += new System.EventHandler(this.OnComboBoxControlSelectionChangeCommitted);
            this.comboBoxControl.TextChanged += new System.EventHandler(this.OnComboBoxTextChanged);
            // 
            // YAComboBoxControl
            // 
            this.Controls.Add(this.comboBoxControl);
            this.Name = "YAComboBoxControl";
            this.Size = new System.Drawing.Size(184, 22);
            this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The first non-null lookup result is cached. Until one is found, each access looks the
		/// service up again.
		/// </summary>
		private DialService MyDialService
		{
			get
			{
				if (dialservice == null)
				{
					dialservice = (DialService)App.ServiceRegistry.Lookup(typeof (DialService).FullName);
				}
				return dialservice;
			}
		}

		/// <summary>
		/// Called with getFocus true after a drop or a chooser choice, and false from the
		/// DialHandler setter. A null handler empties the text instead of showing a number.
		/// </summary>
		void UpdateText(bool getFocus)
		{
			if (dialHandler != null)
			{
				this.comboBoxControl.Text = dialHandler.EditedNumber;
				if (getFocus)
				{
					comboBoxControl.Focus();
				}
			}
			else
			{
				this.comboBoxControl.Text = string.Empty;
			}
		}

		/// <summary>
		/// Static, so every instance shares it. It holds the contact from the latest drop (null if
		/// that drop carried none) or the contact chosen in the dialog.
		/// </summary>
		static Contacts.IContact contact;
		public static Contacts.IContact Contact
		{
			get { return contact; }
			set { contact = value; }
		}
		private void OnComboBoxControlDragDrop(object sender, DragEventArgs e)
		{
			// Cleared first, so any drop, even one carrying no numbers, ends the previous prepared
			// dial.
			dialHandler = null;

			ArrayList numbers = DragTools.NumbersFromDragEventArgs(e);

			if (numbers.Count == 0)
			{
				return;
			}
			// An earlier chooser still open is unsubscribed before it is closed, so closing it
			// cannot reach OnChoosePhoneDialogClosed with a stale choice.
			if (chooseDialog != null)
			{
				chooseDialog.DialogClosed -= new ContactNumberChooserDialog.DialogClosedHandler(OnChoosePhoneDialogClosed);
				chooseDialog.Close();
				chooseDialog = null;
			}

			comboBoxControl.SelectAll();

			contact = DragTools.ContactFromDragEventArgs(e);
			ICallLogEntry2 entry = DragTools.CallLogEntryFromDragEventArgs(e);

			// For a single number the sources are tried in order: contact, then call log entry,
			// then a bare phone. If none applies, dialHandler stays null and UpdateText empties
			// the text.
			if (numbers.Count == 1)
			{
				if (contact != null)
				{
					// numbers[0] is cast with "as", so a non-phone item reaches PrepareToDial as
					// null.
					MyDialService.PrepareToDial(contact, numbers[0] as Contacts.IPhone, out dialHandler);
				}

				else if (entry != null)
				{
					MyDialService.PrepareToDial(entry, out dialHandler);
				}
				else
				{
					Contacts.IPhone phone = numbers[0] as Contacts.IPhone;
					if (phone != null)
					{
						string number = phone.Number;
						// Only the first account code is appended. For example, number "12345"
						// with first code "67" dials "1234567".
						if (phone.AccountCodes != null && phone.AccountCodes.Length > 0)
						{
							number += phone.AccountCodes[0].Number;
						}
						MyDialService.PrepareToDial(number, out dialHandler);
					}
				}

				UpdateText(true);
				if (actionListService == null)
				{
					actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof (ActionListService).FullName);
				}

				// Bringing the main window forward happens only when this control sits on a
				// MainWindow form.
				if (this.FindForm() != null && this.FindForm() is MainWindow)
				{
					// The thread is identified only by its name. Any other thread, named or not,
					// goes through AsyncInvoker.
					if (Thread.CurrentThread.Name != null && Thread.CurrentThread.Name == "MainUIThread")
					{
						actionListService.ExecuteAction("ShowMainWindow", this);
					}
					else
					{
						AsyncInvoker asyncInvoker = new AsyncInvoker();
						asyncInvoker.ShowMainWindow();
					}
				}
			}
			else
			{
				// Several numbers open a non-modal chooser. The dial is prepared later in
				// OnChoosePhoneDialogClosed, and the contact passed in may be null.
				chooseDialog = new ContactNumberChooserDialog(numbers, contact);
				chooseDialog.DialogClosed += new ContactNumberChooserDialog.DialogClosedHandler(OnChoosePhoneDialogClosed);
				chooseDialog.Show();
			}
		}

		/// <summary>
		/// Static because it reads only the event arguments. Link is chosen only when Link is the
		/// whole allowed set; any other set, including Copy|Link, gets Copy. Data carrying no
		/// numbers is refused.
		/// </summary>
		private static void OnComboBoxControlDragEnter(object sender, DragEventArgs e)
		{
			ArrayList numbers = DragTools.NumbersFromDragEventArgs(e);

			if (numbers.Count > 0)
			{
				if (e.AllowedEffect == DragDropEffects.Link)
				{
					e.Effect = DragDropEffects.Link;
				}
				else
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// The dialog is unsubscribed and forgotten first. A null phone leaves dialHandler null, as
		/// the drop set it, and leaves both the text and the static contact unchanged.
		/// </summary>
		private void OnChoosePhoneDialogClosed(object sender, Contacts.IContact theContact, Contacts.IPhone phone)
		{
			chooseDialog.DialogClosed -= new ContactNumberChooserDialog.DialogClosedHandler(OnChoosePhoneDialogClosed);
			chooseDialog = null;

			if (phone != null)
			{
				MyDialService.PrepareToDial(theContact, phone, out dialHandler);
				contact = theContact;
				UpdateText(true);
			}
		}

		/// <summary>
		/// Forwards the inner box's key-up so the shadowing KeyUp event fires with this control as
		/// the sender.
		/// </summary>
		private void OnComboKeyUp(object sender, KeyEventArgs e)
		{
			if (KeyUp != null)
			{
				KeyUp(this, e);
			}
		}

	}
}
