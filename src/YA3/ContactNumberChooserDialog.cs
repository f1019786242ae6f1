/*
 * Offers a modal list of phone numbers and lets the user pick one, optionally preselecting a
 * default phone. OnLoad builds one row per non-null phone, and clicks move the single selection.
 * OK, Cancel and the side bar close button all go through OnButtonClick. That path hides the form,
 * raises DialogClosed with the contact and chosen phone (null unless OK), then closes. The
 * userButtonClicked flag lets OnClosing tell button closes from other closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.Library;

namespace SyriFen.YA3
{
	public class ContactNumberChooserDialog : System.Windows.Forms.Form
	{
		private SyriFen.Controls.SideBarControl sideBarControl1;
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.TitlebarControl titlebarControl1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.ButtonControl okButton;
		private SyriFen.Controls.ButtonControl cancelButton;

		private SyriFen.Controls.StaticListContainer staticListContainer1;

		private System.Collections.ArrayList numbers;
		private IPhone defaultPhone;
		private IContact contact;
		private System.ComponentModel.Container components;

		#region Events

		public delegate void DialogClosedHandler(object sender, IContact contact, IPhone phone);
		public event DialogClosedHandler DialogClosed;

		#endregion

		#region Members

		// Custom behavior
		private bool firstShow = true;

		#endregion

		#region Constructors

		/// <summary>
		/// The numbers list is held, not copied, and is read when the form loads.
		/// </summary>
		public ContactNumberChooserDialog(ArrayList/*IPhone*/ numbers, IContact contact)
		{
			this.numbers = numbers;
			this.contact = contact;
			
			if(contact != null)
				defaultPhone = contact.DefaultPhone;

			InitializeComponent();
			this.Icon = SyriFen.Framework.App.AppIcon;
			// Overrides the Multi mode set in InitializeComponent, so only one row can be
			// picked.
			this.staticListContainer1.SelectionMode = ListContainer.RowSelection.Single;

			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
		}

		/// <summary>
		/// The chained constructor skips the contact default because contact is null, so this
		/// argument is the only default.
		/// </summary>
		public ContactNumberChooserDialog(ArrayList/*IPhone*/ numbers, IPhone defaultPhone) : this(numbers, (IContact)null)
		{
			this.defaultPhone = defaultPhone;
		}

		#endregion

		#region Destructors

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

				#region Unregister Events

				// Drops all DialogClosed subscribers and detaches from the static colour event so
				// the closed form is not kept alive.
				if(this.DialogClosed != null)
				{
					DialogClosed = null;
				}

				AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);

				#endregion
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		protected override CreateParams CreateParams
		{
			get
			{
				// Adjusts the window style bits before the window is created: one group is added
				// and another removed.
				CreateParams cp = base.CreateParams;
				cp.Style |= 0x000A0000;
				cp.Style &= ~0x00010000;
				return cp;
			}
		}

		#endregion

		#region Methods

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactNumberChooserDialog));
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.staticListContainer1 = new SyriFen.Controls.StaticListContainer();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.gradientPanel1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl1
			// 
			resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
			this.sideBarControl1.CloseButton_ToolTip = "";
			this.sideBarControl1.CollapseButton_ToolTip = "";
			this.sideBarControl1.Collapsed = false;
			this.sideBarControl1.Dimmed = false;
			this.sideBarControl1.ExpandButton_ToolTip = "";
			this.sideBarControl1.HasCloseButton = true;
			this.sideBarControl1.HasCollapseExpandButton = false;
			this.sideBarControl1.HasMinimizeButton = false;
			this.sideBarControl1.MinimizeButton_ToolTip = "";
			this.sideBarControl1.Name = "sideBarControl1";
			this.sideBarControl1.Resizable = true;
			this.sideBarControl1.TabStop = false;
			this.sideBarControl1.UserMovable = true;
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
			// 
			// gradientPanel1
			// 
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			this.gradientPanel1.Controls.Add(this.titlebarControl1);
			this.gradientPanel1.Controls.Add(this.controlBackground1);
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.PanelBorderStyle.Bottom = true;
			this.gradientPanel1.PanelBorderStyle.Dark = false;
			this.gradientPanel1.PanelBorderStyle.Left = true;
			this.gradientPanel1.PanelBorderStyle.Right = true;
			this.gradientPanel1.PanelBorderStyle.Top = true;
			// 
			// dialogBackgroundControl1
			// 
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.Add(this.staticListContainer1);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// staticListContainer1
			// 
			resources.ApplyResources(this.staticListContainer1, "staticListContainer1");
			this.staticListContainer1.IsDragSource = false;
			this.staticListContainer1.Name = "staticListContainer1";
			this.staticListContainer1.RowHeight = 19;
			this.staticListContainer1.SelectedIndex = -1;
			this.staticListContainer1.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Multi;
			// 
			// titlebarControl1
			// 
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			this.titlebarControl1.TabStop = false;
			// 
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.cancelButton);
			this.controlBackground1.Controls.Add(this.okButton);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Image = null;
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Image = null;
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OnButtonClick);
			// 
			// ContactNumberChooserDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "ContactNumberChooserDialog";
			this.gradientPanel1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region EventHandlers

		/// <summary>
		/// Setting the flag first lets the Close call pass OnClosing without raising DialogClosed a
		/// second time.
		/// </summary>
		private void OnButtonClick(object sender, EventArgs e)
		{
			userButtonClicked = true;
			HandleButtonClick(sender, e);
			this.Close();
		}

		private void HandleButtonClick(object sender, EventArgs e)
		{
			ButtonControl button = sender as ButtonControl;

			if(button != null)
			{
				this.DialogResult = button.DialogResult;

				IPhone phone = null;

				if(button == this.okButton)
				{
					// Relies on single selection and on Populate having selected a row; the first
					// row item is always a ContactNumberListItem.
					int[] indices = staticListContainer1.SelectedIndices;

					IListRowItem item = staticListContainer1.GetRow(indices[0]).Items[0];
					phone = ((ContactNumberListItem) item).Phone;
					
				}

				this.Hide();
				if (DialogClosed != null)
				{
					DialogClosed(this, contact, phone);
				}
			}
		}

		private void OnCloseButtonClick()
		{
			OnButtonClick(cancelButton, EventArgs.Empty);
		}

		/// <summary>
		/// Null entries are skipped and do not consume a row index. The default is matched on label
		/// and number, and the first row is selected when nothing matches. For example, [a, null,
		/// b] with default b puts b at row 1 and selects index 1.
		/// </summary>
		private void Populate()
		{
			ListRow[] rows = new ListRow[numbers.Count];

			int index = 0;
			int rindex = 0;

			foreach (IPhone p in numbers)
			{
				if (p == null)
					continue;

				if (defaultPhone != null && p.Label == defaultPhone.Label && p.Number == defaultPhone.Number)
					index = rindex;

				ListRow r = new ListRow();
				ContactNumberListItem item = new ContactNumberListItem(p);

				item.Click += new EventHandler(OnListItemClick);
				item.DoubleClick += new EventHandler(OnListItemDoubleClick);

				r.AddItem(item);
				rows[rindex++] = r;
			}

			this.staticListContainer1.AddRows(rows);
			staticListContainer1.SelectedIndex = index;
		}

		/// <summary>
		/// Focus is given to the list only on the first show.
		/// </summary>
		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown (e);
			if (this.firstShow)
			{
				this.firstShow = false;
				this.staticListContainer1.Focus();
				this.staticListContainer1.Refresh();
			}
		}

		protected override void OnLoad(System.EventArgs e)
		{
			Populate();
			this.Activate();
			base.OnLoad(e);
		}

		/// <summary>
		/// Maps the clicked item back to its row by reference, since the item does not know its
		/// index.
		/// </summary>
		private void OnListItemClick(object sender, EventArgs e)
		{
			ContactNumberListItem phoneItem = (ContactNumberListItem) sender;
			ListRow[] rows = staticListContainer1.GetRows();

			for (int i = 0; i < rows.Length; i++)
			{
				if ((ContactNumberListItem) rows[i].Items[0] == phoneItem)
				{
					staticListContainer1.SelectedIndex = i;
					staticListContainer1.Focus();
					staticListContainer1.Refresh();
					return;
				}
			}
		}

		/// <summary>
		/// Selects the row first so the OK path reads the double-clicked phone.
		/// </summary>
		private void OnListItemDoubleClick(object sender, EventArgs e)
		{
			this.OnListItemClick(sender, e);
			OnButtonClick(this.okButton, e);
		}

		private void OnStockPaintObjectsChanged()
		{
			this.Invalidate(true);
		}
		#endregion

		#region Overrides

		/// <summary>
		/// A close that came from no button, such as the system close command, is cancelled. It is
		/// reported as Cancel and the form is hidden instead.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (!userButtonClicked)
			{
				e.Cancel = true;
				HandleButtonClick(cancelButton, EventArgs.Empty);
			}

			base.OnClosing (e);
		}

		#endregion

		// Custom behavior

		#region Custom Behavior
		private bool userButtonClicked = false;

		#endregion

	}

}
