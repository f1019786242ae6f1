/*
 * Wraps one Act activity as a calendar entry, storing the subject, plain-text content, date,
 * attendees and organizer in the base class with an act-prefixed ID. The item's Name is its
 * subject, Deleted is the inverse of the exists flag passed in, and Display opens the activity in
 * Act's activities window using the ID with its prefix removed.
 */
#region Using directives

using System;
using SyriFen.PIM.BaseClasses;
using SyriFen.Contacts;

#endregion

namespace SyriFen.PIM.Act
{
	class CalendarItem : BaseCalendarItem
	{
		private readonly IFolder parent;
		private readonly string name;
		private readonly bool deleted;

		public CalendarItem(IFolder parent, string subject,   string content, DateTime date, 
			bool exists, string id, IEmail[] recipients, IEmail organizer)
		{
			this.parent = parent;
			this.name = subject;
			this.deleted = (!exists);
			base.Subject = subject;
			base.Content = content;
			base.Date = date;
			base.Recipients = recipients;
			base.Organizer = organizer;
			base.ID = PIMID.BuildID("act", id);
		}

		#region Implementation of BaseCalendarItem

		public override bool CanDisplay
		{
			get
			{
				return true;
			}
		}

		public override bool Deleted
		{
			get
			{
				return this.deleted;
			}
		}

		public override bool Display()
		{
			// Strips Tools.IDPrefixLength characters from the ID to get the Act activity ID and
			// always reports success.
			string id = base.ID.Substring(Tools.IDPrefixLength);
			Tools.ShowItem((int)Constants.ActWindows.ACTIVITIES, id);
			return true;
		}

		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		public override IFolder Folder
		{
			get
			{
				return this.parent;
			}
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		#endregion
	}
}
