using System;
using System.Diagnostics;
using Domino;
using SyriFen.Contacts;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
	internal class CalendarItem : BaseCalendarItem
	{
		private readonly IFolder parent;
		private readonly bool deleted;
		private readonly NotesDocument document;

		/// <summary>
		/// Initializes the <see cref="CalendarItem"/> class.
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="parent"></param>
		/// <param name="deleted"></param>
		public CalendarItem(NotesDocument doc, IFolder parent,bool deleted)
		{
			// The document is kept so Display can read its current URL later, not one cached at
			// construction.
			document = doc;
			this.deleted = deleted;
			this.parent = parent;
			Content = Tools.GetItemValue(doc, Constants.Body);
			Subject = Tools.GetItemValue(doc, Constants.Subject);
			Location = Tools.GetItemValue(doc, Constants.Location);
			string time = Tools.GetItemValue(doc, Constants.STARTDATETIME);
			// The start time is read as text and parsed by Tools.
			Date = Tools.StringToDate(time);
			ID = PIMID.BuildID(Constants.SourceName, "CalendarEntry/"+Tools.GetID(doc));

			string organizerEmail = Tools.GetItemValue(doc, Constants.Chair);
			Organizer = Tools.CreateEmail(organizerEmail);

			// Only required attendees become recipients.
			Recipients = Tools.GetRecipients(doc, Constants.RequiredAttendees);
		}
		
		#region IItem Members
		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Display()
		{
			if(document != null)
			{
				string notesUrl = document.NotesURL;
				// A missing URL or one that is not "notes:" opens nothing.
				if(notesUrl == null || !notesUrl.StartsWith("notes:", StringComparison.OrdinalIgnoreCase))
					return false;
				Process.Start("rundll32.exe", "url.dll,FileProtocolHandler "+ notesUrl);
				return true;
			}
			return false;
		}
		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Deleted
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override IFolder Folder
		{
			get
			{
				return parent;
			}
		}	

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Exists
		{
			get
			{
				return !deleted;
			}
		}

		#endregion
	}
}
