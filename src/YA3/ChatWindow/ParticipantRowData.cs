/*
 * Holds one chat participant's row state for the participant list: its contact, WiredRed contact
 * and MSN/LCS presence contacts, plus selection, focus and context-menu flags. The constructor
 * looks up the action list service once into a static field shared by every row, and keys the row
 * by the contact's ID string. Selecting a row pushes the contact's default phone to the
 * quick-connect display when that number parses as valid. Label is rebuilt from the display
 * settings service on each read, so name changes show without updating the row.
 */
using System;

using SyriFen.BootStrapper;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.MSN;
using SyriFen.Presence.WiredRedService;
using SyriFen.Controls.ListViewControl;
using SyriFen.YA3.Services;
using SyriFen.Text;


namespace SyriFen.YA3.ChatWindow
{
	/// <summary>
	/// Row data describing a chat participant in the participant list.
	/// </summary>
	public class ParticipantRowData : IRowData
	{
		private bool isSelected;
		private bool isFocused;
		private string primaryKey;
		private bool isContextMenuShowing;
        private static ActionListService actionList;
        public IContact Contact;
        public IWiredRedContact WiredRedContact;
		public IPresenceContact MsnMessengerContact;
		public IPresenceContact LcsMessengerContact;
		private string label = "";

		/// <summary>
		/// ParticipantRowData constructor
		/// </summary>
		/// <param name="contact">contact representing this participant</param>
		public ParticipantRowData(IContact contact, IWiredRedContact wrc)
		{
			if(actionList == null) 
			{
				// Looked up by its full type name as a literal string; if the service is missing
				// this throws, so no row can be built before the action list service is
				// registered.
				actionList = App.ServiceRegistry.Lookup("SyriFen.Framework.ActionListService") as ActionListService;
				if (actionList == null) throw new ApplicationException("Could not find ActionListService.");
			}
			Contact = contact;
			WiredRedContact = wrc;
			SetPrimaryKey();
		}

		private void SetPrimaryKey()
		{
			primaryKey = this.Contact.ID.ToString();
		}
		
		#region IRowData Members

		public object Data
		{
			get { return Contact; }
			// Assigning Data always throws, so a row's contact cannot be swapped through this
			// property.
			set { throw new Exception("Error!"); }
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				// Runs only on a false-to-true change; reselecting a selected row, or clearing it,
				// just stores the value.
				if ( !isSelected ) {
					if( value ) {
						if (Contact != null && Contact.DefaultPhone != null && PhoneParser.IsValidPhone(Contact.DefaultPhone.Number)) {
							actionList.ExecuteAction( "SetQuickConnectDisplay", this, new object[]{ Contact.DefaultPhone, null, false } );
						}
					}
				}
				isSelected = value;
			}
		}

		public string PrimaryKey
		{
			get
			{
				return this.primaryKey;
			}
		}

		public bool IsFocused
		{
			get { return this.isFocused; }
			set { this.isFocused = value; }
		}

		public string Label
		{
			get
			{
				if (Contact != null)
				{
					ContactDisplaySettingsService displaySvc = App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName) as ContactDisplaySettingsService;
					label = displaySvc.DisplayName(Contact);
				}
				else
				{
					label = "<"+SyriFen.Library.LocalizationHelper.LoadString("unknownuppercase",ResourceHelper.GetResourceManager())+">";
				}
				return label;
			}
			set
			{
			}
		}

		public object DragData
		{
			get
			{
				if (this.Contact == null)
					return null;

				// Dragging passes the whole row, so a drop target can read Contact and the
				// presence contacts; a row without a contact gives no drag data.
				return this;
			}
			set
			{
			}
		}

		public bool ExcludeFromMultiSelect
		{
			get { return false; }
			set {}
		}

		public bool IsContextMenuShowing
		{
			get { return this.isContextMenuShowing; }
			set { this.isContextMenuShowing = value; }
		}

		#endregion

	}
}
