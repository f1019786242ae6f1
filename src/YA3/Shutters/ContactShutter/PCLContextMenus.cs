/*
 * Keeps one lazily created set of WinForms context menus for the contact list and decides which
 * menu a right-clicked row gets. GetContextMenu picks a shared menu, or a fresh
 * ContactRowContextMenu, from the row's data and the view type. PopulateContactContextMenu then
 * fills that per-row menu through the shared parent shutter. BuildGroupsMenu rebuilds the "copy to
 * group" and "move to group" submenus from the group tree and attaches their click handlers. Row
 * click handlers reach their row through the menu's SourceControl. SetParentShutter should run
 * before menus are used, since it is the only member here that sets a shutter and it registers the
 * shared menus with the form.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using SyriFen.Library;
using SyriFen.Controls;
using SyriFen.YA3.CommunicationWindow;
using System.Resources;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// Possible context menu options in the PurelyContact Library
	/// New Contact
	/// New Group
	/// Delete Contact
	/// Copy Contact
	/// Move Contact
	/// </summary>
	public class PCLContextMenus
	{
		/// <summary>
		/// Shared instance, created on first use by any public static member; after DisposeInstance
		/// the next call builds fresh menus with no shutter.
		/// </summary>
		private static PCLContextMenus instance;

		/// <summary>
		/// Item text for separators; WinForms draws a menu item whose text is a single hyphen as a
		/// separator line.
		/// </summary>
		private const string devider = "-";

		/// <summary>
		/// Built once in the constructor and handed out shared, so every caller gets the same menu
		/// objects.
		/// </summary>
		private readonly ContextMenu groupContextMenu;
		private readonly ContextMenu emptyRowContextMenu;
		private readonly ContextMenu pCLPanelContextMenu;
		/// <summary>
		/// Has no items; returned whenever no menu should appear, such as while a modal dialog is
		/// open.
		/// </summary>
		private readonly ContextMenu emptyContextMenu;
		/// <summary>
		/// Set only by SetParentShutter and cleared by DisposeInstance; while null, GetContextMenu
		/// skips its modal-dialog check.
		/// </summary>
		private ContactShutter parentShutter;

		/// <summary>
		/// Nothing in this class adds to this list; BuildGroupsMenu uses it as its lock object and
		/// GetGroupPulloutItems hands it out.
		/// </summary>
		private readonly ArrayList groupPulloutMenuItems;
		private readonly ContextMenu contactCommonItems;
		/// <summary>
		/// Top-level Copy To and Move To items; BuildGroupsMenu clears and refills their submenus
		/// on every call.
		/// </summary>
		private readonly MenuFormMenuItem copyToGroupItem;
		private readonly MenuFormMenuItem moveToGroupItem;
		private readonly MenuFormMenuItem hidePresenceItem;
		private readonly MenuFormMenuItem showPresenceForThisSessionItem;
		private readonly MenuFormMenuItem showPresenceAlwaysItem;

		/// <summary>
		/// Returns the the context menu based on the content
		/// of the row passed in
		/// </summary>
		/// <param name="row">The row that you are getting the context menu from.</param>
		/// <returns></returns>
		public static ContextMenu GetContextMenu(PCLRowData row, ViewType viewType)
		{
			// Created on first use; every public static entry point repeats this check.
			if (instance == null)
			{
				instance = new PCLContextMenus();
			}

			// No menu actions are offered while the shutter shows a modal dialog.
			if(instance.parentShutter != null && instance.parentShutter.HasModalDialogShowing)
			{
				return instance.emptyContextMenu;
			}

			// A null row is a click away from any row: corporate and search views get nothing,
			// every other view gets the New Contact / New Group menu.
			if(row == null)
			{
				//if we are in the search shelf, we don't want a menu if
				//this is null
				if(viewType == ViewType.Corporate || viewType == ViewType.Search)
				{
					return instance.emptyContextMenu;
				}
				else
				{
					return instance.emptyRowContextMenu;
				}
			}

			// A group row gets the group menu only in the personal view and otherwise falls
			// through to the empty menu. Any other data gets a new ContactRowContextMenu on each
			// call, which PopulateContactContextMenu fills later. A row with null data also gets
			// the empty menu.
			if(row.Data != null)
			{
				if(row.Data is ContactTreeGroupItem)
				{
					if(viewType == ViewType.Personal)
					{
						return instance.groupContextMenu;
					}
				}
				else
				{
					return new ContactRowContextMenu();
				}
			}

			return instance.emptyContextMenu;
		}

		/// <summary>
		/// Populates the contact context menu for the popped row or the selected rows
		/// </summary>
		/// <param name="rows"></param>
		public static void PopulateContactContextMenu(ContactRowContextMenu menu, PCLRowData poppedRow, PCLRowData[] rows, bool online, ViewType viewType, int numGroups)
		{
			// Any missing argument or an empty selection leaves the menu unfilled.
			if(menu == null || poppedRow == null || poppedRow.Data == null || rows == null || rows.Length == 0)
			{
				return;
			}

			if (instance == null)
			{
				instance = new PCLContextMenus();
			}

			// Unlike GetContextMenu, this reads parentShutter with no null check, so
			// SetParentShutter must have supplied a shutter first.
			if(instance.parentShutter.HasModalDialogShowing)
			{
				return;
			}

			// With one selected row the menu is built for the right-clicked row; with several it
			// is built for the whole selection and poppedRow is not passed on.
			if(rows.Length == 1)
			{				
				menu.PopulateContextMenu(instance.parentShutter, poppedRow, online, viewType, numGroups);
			}
			else
			{
				menu.PopulateContextMenu(instance.parentShutter, rows, online, viewType, numGroups);
			}
		}

		/// <summary>
		/// Builds the sub menu items for the "Copy To" and "Move To" items
		/// </summary>
		private static void BuildGroupsMenuTree(ContactTreeGroupItem currentRoot)
		{
			// First pass walks the children of currentRoot through firstChildBranch and
			// nextPeerBranch, appending each child's GroupMenuItem to the root's SubItemArrowItem
			// submenu.
			ContactTreeGroupItem tempItem = currentRoot.firstChildBranch as ContactTreeGroupItem;
			
			while(tempItem != null)
			{
				currentRoot.SubItemArrowItem.MenuItems.Add(tempItem.GroupMenuItem);
				tempItem = tempItem.nextPeerBranch as ContactTreeGroupItem;
			}

			// Second pass stops at the first child that has children of its own; one such child is
			// enough.
			bool breakItems = false;
			tempItem = currentRoot.firstChildBranch as ContactTreeGroupItem;

			while(tempItem != null)
			{
				if(tempItem.firstChildBranch != null)
				{
					breakItems = true;
					break;
				}
				else
				{
					tempItem = tempItem.nextPeerBranch as ContactTreeGroupItem;
				}
			}

			// If one exists, every child's SubItemArrowItem is added after the group items, the
			// first with Break set so these start a new column. For example, children A (with
			// sub-groups) and B (none) give A, B, then A's arrow item in a new column, then B's.
			if(breakItems)
			{
				tempItem = currentRoot.firstChildBranch as ContactTreeGroupItem;

				bool firstItem = true;

				while(tempItem != null)
				{
					if(firstItem)
					{
						tempItem.SubItemArrowItem.Break = true;
						firstItem = false;
					}

					currentRoot.SubItemArrowItem.MenuItems.Add(tempItem.SubItemArrowItem);
					tempItem = tempItem.nextPeerBranch as ContactTreeGroupItem;
				}
			}

			// Recurses depth-first so each child's own arrow submenu is filled the same way.
			tempItem = currentRoot.firstChildBranch as ContactTreeGroupItem;

			while(tempItem != null)
			{
				BuildGroupsMenuTree(tempItem);
				tempItem = tempItem.nextPeerBranch as ContactTreeGroupItem;
			}
		}

		public static void BuildGroupsMenu(ContactTreeGroupItem root)
		{
			if (instance == null)
			{
				instance = new PCLContextMenus();
			}

			MenuForm parentShutter = instance.parentShutter;

			// Rebuilds run under a lock on the pullout list, and the Copy To and Move To submenus
			// are cleared first so they are refilled from scratch.
			lock(instance.groupPulloutMenuItems)
			{
				instance.copyToGroupItem.MenuItems.Clear();
				instance.moveToGroupItem.MenuItems.Clear();

				BuildGroupsMenuTree(root);

				// The root's live items are wrapped in a temporary item and passed to the form's
				// InitializeMenu before the copies below are cloned from them.
				if(parentShutter != null)
				{
					MenuFormMenuItem group = new MenuFormMenuItem();
					group.MenuItems.Add(root.GroupMenuItem);
					group.MenuItems.Add(root.SubItemArrowItem);
					parentShutter.InitializeMenu(group);
				}

				// Copy and move each get their own CloneMenu copies, since a WinForms MenuItem
				// belongs to only one parent menu.
				instance.copyToGroupItem.MenuItems.Add(root.GroupMenuItem.CloneMenu());
				// The sub-groups column is added only when the root's arrow submenu has entries;
				// Break starts it in a new column.
				if(root.SubItemArrowItem.MenuItems.Count > 0)
				{
					MenuItem item = root.SubItemArrowItem.CloneMenu();
					item.Break = true;
					AddSubGroups(instance.copyToGroupItem, item);
				}

				instance.moveToGroupItem.MenuItems.Add(root.GroupMenuItem.CloneMenu());
				if(root.SubItemArrowItem.MenuItems.Count > 0)
				{
					MenuItem item = root.SubItemArrowItem.CloneMenu();
					item.Break = true;
					AddSubGroups(instance.moveToGroupItem, item);
				}

				// Handlers are attached to the freshly cloned items after cloning, walking the
				// whole cloned tree.
				instance.SubscribeToCopyToItems(instance.copyToGroupItem);
				instance.SubscribeToMoveToItems(instance.moveToGroupItem);
			}
		}

		/// <summary>
		/// Adds the sub-groups' item. Mono draws neither an owner-drawn item past a column break
		/// nor its empty text, so there the sub-groups follow the root group item themselves.
		/// </summary>
		private static void AddSubGroups(Menu menu, MenuItem subGroups)
		{
			// Mono is detected by whether the Mono.Runtime type can be loaded; on other runtimes
			// the sub-groups item is added as a single entry.
			if(Type.GetType("Mono.Runtime") == null)
			{
				menu.MenuItems.Add(subGroups);
				return;
			}

			// On Mono the children are copied out and removed from subGroups first, so each has no
			// parent when it is added straight to menu.
			MenuItem[] items = new MenuItem[subGroups.MenuItems.Count];
			subGroups.MenuItems.CopyTo(items, 0);
			subGroups.MenuItems.Clear();
			menu.MenuItems.AddRange(items);
		}

		public static ArrayList GetGroupPulloutItems()
		{
			if (instance == null)
			{
				instance = new PCLContextMenus();
			}

			// The field itself is returned, so callers share the same list that BuildGroupsMenu
			// locks on.
			return instance.groupPulloutMenuItems;
		}

		public static Menu.MenuItemCollection GetCommonContactItems()
		{
			if (instance == null)
			{
				instance = new PCLContextMenus();
			}

			return instance.contactCommonItems.MenuItems;
		}

		public static ContextMenu GetPCLPanelContextMenu()
		{
			if (instance == null)
			{
				instance = new PCLContextMenus();
			}

			return instance.pCLPanelContextMenu;
		}

		public static ContextMenu GetEmptyContextMenu()
		{
			if (instance == null)
			{
				instance = new PCLContextMenus();
			}

			return instance.emptyContextMenu;
		}

		/// <summary>
		/// A null shutter clears the stored one and skips registration. Otherwise the group,
		/// empty-row, panel and common-contact menus are passed to the form's InitializeMenu;
		/// emptyContextMenu is not.
		/// </summary>
		public static void SetParentShutter(ContactShutter shutter)
		{
			if (instance == null)
			{
				instance = new PCLContextMenus();
			}

			instance.parentShutter = shutter;

			MenuForm form = instance.parentShutter;

			if(form != null)
			{
				form.InitializeMenu(instance.groupContextMenu);
				form.InitializeMenu(instance.emptyRowContextMenu);
				form.InitializeMenu(instance.pCLPanelContextMenu);
				form.InitializeMenu(instance.contactCommonItems);
			}
		}

		public static void DisposeInstance()
		{
			// Reads instance without a null check, so an instance must exist; the next static call
			// then builds a new one.
			instance.parentShutter = null;
			instance = null;
		}

		/// <summary>
		/// Builds every shared menu once. The same command gets a separate MenuFormMenuItem in each
		/// menu, since a MenuItem can belong to only one menu.
		/// </summary>
		private PCLContextMenus()
		{
			this.emptyContextMenu = new ContextMenu();

			#region GetContextMenus

			groupPulloutMenuItems = new ArrayList();

			System.Resources.ResourceManager clas_resources = ResourceHelper.GetResourceManager();
			#region Contact Common Items
			contactCommonItems = new ContextMenu();
			
			contactCommonItems.MenuItems.Add(new MenuFormMenuItem(devider));

			MenuFormMenuItem addContact = new MenuFormMenuItem(LocalizationHelper.LoadString("newcontact", clas_resources));
			addContact.Click += new EventHandler(OnAddContact);
			contactCommonItems.MenuItems.Add(addContact);

			MenuFormMenuItem deleteContact = new MenuFormMenuItem(LocalizationHelper.LoadString("deletecontact", clas_resources));
			deleteContact.Click += new EventHandler(OnDeleteContact);
			contactCommonItems.MenuItems.Add(deleteContact);

			MenuFormMenuItem addGroup = new MenuFormMenuItem(LocalizationHelper.LoadString("newgroup", clas_resources));
			
			addGroup.Click += new EventHandler(OnAddGroup);
			contactCommonItems.MenuItems.Add(addGroup);

			MenuFormMenuItem editContact = new MenuFormMenuItem(LocalizationHelper.LoadString("contactinformation", clas_resources));
			editContact.Click += new EventHandler(OnEditContact);
			contactCommonItems.MenuItems.Add(editContact);

			// Clicking Copy To or Move To itself also raises these handlers; that sender is not a
			// GroupMenuItem, so the handlers pass null as the group.
			copyToGroupItem = new MenuFormMenuItem(LocalizationHelper.LoadString("copytogroup", clas_resources));
			copyToGroupItem.Click += new EventHandler(OnCopyOrAddToGroupClick);
			contactCommonItems.MenuItems.Add(copyToGroupItem);

			moveToGroupItem = new MenuFormMenuItem(LocalizationHelper.LoadString("movetogroup", clas_resources));
			moveToGroupItem.Click += new EventHandler(OnMoveToGroupClick);
			contactCommonItems.MenuItems.Add(moveToGroupItem);

			hidePresenceItem = new MenuFormMenuItem(LocalizationHelper.LoadString("hidepresence", clas_resources));
			hidePresenceItem.Click += new EventHandler(OnHidePresenceClick);
			contactCommonItems.MenuItems.Add(hidePresenceItem);

			showPresenceForThisSessionItem = new MenuFormMenuItem(LocalizationHelper.LoadString("showpresenceforthissession", clas_resources));
			showPresenceForThisSessionItem.Click += new EventHandler(OnShowPresenceForThisSessionClick);
			contactCommonItems.MenuItems.Add(showPresenceForThisSessionItem);

			showPresenceAlwaysItem = new MenuFormMenuItem(LocalizationHelper.LoadString("showpresencealways", clas_resources));
			showPresenceAlwaysItem.Click += new EventHandler(OnShowPresenceAlwaysClick);
			contactCommonItems.MenuItems.Add(showPresenceAlwaysItem);

			#endregion

			#region Create Group context menu
			MenuFormMenuItem grpAddContact = new MenuFormMenuItem(LocalizationHelper.LoadString("newcontact", clas_resources));
			grpAddContact.Click += new EventHandler(OnAddContact);

			MenuFormMenuItem grpAddGroup = new MenuFormMenuItem(LocalizationHelper.LoadString("newgroup", clas_resources));
			grpAddGroup.Click += new EventHandler(OnAddGroup);

			MenuFormMenuItem grpRenameGroup = new MenuFormMenuItem(LocalizationHelper.LoadString("renamegroup", clas_resources));
			grpRenameGroup.Click += new EventHandler(OnRenameGroup);

			MenuFormMenuItem grpDeleteGroup = new MenuFormMenuItem(LocalizationHelper.LoadString("deletegroup", clas_resources));
			grpDeleteGroup.Click += new EventHandler(OnDeleteGroup);

			groupContextMenu = new ContextMenu();

			groupContextMenu.MenuItems.Add(grpAddContact);
			groupContextMenu.MenuItems.Add(new MenuFormMenuItem(devider));
			groupContextMenu.MenuItems.Add(grpAddGroup);
			groupContextMenu.MenuItems.Add(grpRenameGroup);
			groupContextMenu.MenuItems.Add(grpDeleteGroup);
			#endregion

			#region Create empty row context menu
			MenuFormMenuItem addContactSelectedRow = new MenuFormMenuItem(LocalizationHelper.LoadString("newcontact", clas_resources));
			addContactSelectedRow.Click += new EventHandler(OnAddContact);

			MenuFormMenuItem addGroupSelectedRow = new MenuFormMenuItem(LocalizationHelper.LoadString("newgroup", clas_resources));
			addGroupSelectedRow.Click += new EventHandler(OnAddGroup);

			emptyRowContextMenu = new ContextMenu();

			emptyRowContextMenu.MenuItems.Add(addContactSelectedRow);
			emptyRowContextMenu.MenuItems.Add(new MenuFormMenuItem(devider));
			emptyRowContextMenu.MenuItems.Add(addGroupSelectedRow);
			#endregion

			#region Create Panel context menu
			// These use instance handlers that act on the parent shutter rather than a row, so
			// parentShutter must be set before they are clicked.
			MenuFormMenuItem panelAddContact = new MenuFormMenuItem(LocalizationHelper.LoadString("newcontact", clas_resources));
			panelAddContact.Click += new EventHandler(OnAddContactOnPanel);

			MenuFormMenuItem panelAddGroup = new MenuFormMenuItem(LocalizationHelper.LoadString("newgroup", clas_resources));
			panelAddGroup.Click += new EventHandler(OnAddGroupOnPanel);

			pCLPanelContextMenu = new ContextMenu();

			pCLPanelContextMenu.MenuItems.Add(panelAddContact);
			pCLPanelContextMenu.MenuItems.Add(new MenuFormMenuItem(devider));
			pCLPanelContextMenu.MenuItems.Add(panelAddGroup);
			#endregion
			#endregion
		}

		/// <summary>
		/// Recursively adds the copy handler to every item that has text. A leaf with empty text is
		/// disabled, while an empty-text item that has children stays enabled and is searched.
		/// </summary>
		private void SubscribeToCopyToItems(Menu item)
		{
			foreach(MenuItem tempItem in item.MenuItems)
			{
				if(tempItem.Text.Length != 0)
				{
					tempItem.Click += new EventHandler(OnCopyOrAddToGroupClick);
				}

				if(tempItem.MenuItems.Count > 0)
				{
					this.SubscribeToCopyToItems(tempItem);
				}
				else if(tempItem.Text.Length == 0)
				{
					tempItem.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Same walk as SubscribeToCopyToItems, attaching the move handler instead.
		/// </summary>
		private void SubscribeToMoveToItems(Menu item)
		{
			foreach(MenuItem tempItem in item.MenuItems)
			{
				if(tempItem.Text.Length != 0)
				{
					tempItem.Click += new EventHandler(OnMoveToGroupClick);
				}

				if(tempItem.MenuItems.Count > 0)
				{
					this.SubscribeToMoveToItems(tempItem);
				}
				else if(tempItem.Text.Length == 0)
				{
					tempItem.Enabled = false;
				}
			}
		}

		/// <summary>
		/// The clicked item reaches its row through the owning ContextMenu's SourceControl, the
		/// control the menu was shown on; a source of another type gives null.
		/// </summary>
		private static PCLRowItem GetPCLRowFromSender(object sender)
		{
			MenuItem item = sender as MenuItem;
			if (item != null)
			{
				ContextMenu contextMenu = item.GetContextMenu();
				return contextMenu.SourceControl as PCLRowItem;
			}
			return null;
		}

		private static ParticipantRow GetParticipantRowFromSender(object sender)
		{
			MenuItem item = sender as MenuItem;
			if (item != null)
			{
				ContextMenu contextMenu = item.GetContextMenu();
				return contextMenu.SourceControl as ParticipantRow;
			}
			return null;
		}

		private static void OnAddContact(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.AddContact();
			}
		}

		private static void OnEditContact(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.EditContact();
			}
		}

		private static void OnDeleteContact(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.DeleteContacts();
			}
		}

		private static void OnAddGroup(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.AddGroup();
			}
		}

		private static void OnRenameGroup(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.RenameGroup();
			}
		}

		private static void OnDeleteGroup(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.DeleteGroup();
			}
		}

		/// <summary>
		/// Tries both row kinds: a contact-list row copies, a participant row copies or adds. A
		/// GroupMenuItem sender names the target group, while any other sender passes null.
		/// </summary>
		private static void OnCopyOrAddToGroupClick(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			GroupMenuItem menuItem = sender as GroupMenuItem;
			ParticipantRow participantRow = PCLContextMenus.GetParticipantRowFromSender(sender);

			if (row != null)
			{
				if (menuItem != null && menuItem.ContactTreeGroupItem != null)
				{
					row.CopyToGroup(menuItem.ContactTreeGroupItem.pimGroup);
				}
				else
				{
					row.CopyToGroup(null);
				}
			}
			else if (participantRow != null)
			{
				if (menuItem != null && menuItem.ContactTreeGroupItem != null)
				{
					participantRow.CopyOrAddToGroup(menuItem.ContactTreeGroupItem.pimGroup);
				}
				else
				{
					participantRow.CopyOrAddToGroup(null);
				}
			}
		}

		/// <summary>
		/// Only contact-list rows support moving; clicks from a participant row do nothing here.
		/// </summary>
		private static void OnMoveToGroupClick(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			GroupMenuItem menuItem = sender as GroupMenuItem;
			if (row != null)
			{
				if (menuItem != null && menuItem.ContactTreeGroupItem != null)
				{
					row.MoveToGroup(menuItem.ContactTreeGroupItem.pimGroup);
				}
				else
				{
					row.MoveToGroup(null);
				}
			}
		}

		private static void OnHidePresenceClick(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.HidePresence();
			}
		}


		private static void OnShowPresenceForThisSessionClick(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.ShowPresenceForThisSession();
			}
		}

		private static void OnShowPresenceAlwaysClick(object sender, System.EventArgs e)
		{
			PCLRowItem row = PCLContextMenus.GetPCLRowFromSender(sender);
			if (row != null)
			{
				row.ShowPresenceAlways();
			}
		}

		/// <summary>
		/// Unlike the row handlers, this acts on the shutter directly, so it depends on
		/// parentShutter being set.
		/// </summary>
		private void OnAddContactOnPanel(object sender, System.EventArgs e)
		{
			this.parentShutter.AddContact();
		}

		private void OnAddGroupOnPanel(object sender, System.EventArgs e)
		{
			this.parentShutter.AddGroup();
		}
	}
}
